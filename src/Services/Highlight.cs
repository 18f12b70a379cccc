using System.Windows.Media;
using Prinotix.Public;

namespace Prinotix.Services
{
    /// <summary>
    /// The menu's colours: a brush for each page's entry and its border, plus eCommerce, which
    /// marks the online-order entry when an order notice is opened.
    /// </summary>
    class Highlight : BasedNotificationChange
    {
        private SolidColorBrush dashboard, dashboardBorder, sales, salesBorder, customers, customersBorder,
            debtors, debtorsBorder, dispatch, dispatchBorder, returned, returnedBorder, quotation, quotationBorder,
            onlineOrder, onlineOrderBorder, settings, settingsBorder, profile, profileBorder, ecommerce;

        public Highlight()
        {
            dashboard = dashboardBorder = sales = salesBorder = customers = customersBorder = debtors = debtorsBorder =
                dispatch = dispatchBorder = returned = returnedBorder = quotation = quotationBorder = onlineOrder =
                onlineOrderBorder = settings = settingsBorder = profile = profileBorder = ecommerce = new SolidColorBrush(Colors.Transparent);
        }

        public SolidColorBrush Dashboard { get => dashboard; set => SetProperty(ref dashboard, value); }
        public SolidColorBrush DashboardBorder { get => dashboardBorder; set => SetProperty(ref dashboardBorder, value); }
        public SolidColorBrush Sales { get => sales; set => SetProperty(ref sales, value); }
        public SolidColorBrush SalesBorder { get => salesBorder; set => SetProperty(ref salesBorder, value); }
        public SolidColorBrush Customers { get => customers; set => SetProperty(ref customers, value); }
        public SolidColorBrush CustomersBorder { get => customersBorder; set => SetProperty(ref customersBorder, value); }
        public SolidColorBrush Debtors { get => debtors; set => SetProperty(ref debtors, value); }
        public SolidColorBrush DebtorsBorder { get => debtorsBorder; set => SetProperty(ref debtorsBorder, value); }
        public SolidColorBrush Dispatch { get => dispatch; set => SetProperty(ref dispatch, value); }
        public SolidColorBrush DispatchBorder { get => dispatchBorder; set => SetProperty(ref dispatchBorder, value); }
        public SolidColorBrush Returned { get => returned; set => SetProperty(ref returned, value); }
        public SolidColorBrush ReturnedBorder { get => returnedBorder; set => SetProperty(ref returnedBorder, value); }
        public SolidColorBrush Quotation { get => quotation; set => SetProperty(ref quotation, value); }
        public SolidColorBrush QuotationBorder { get => quotationBorder; set => SetProperty(ref quotationBorder, value); }
        public SolidColorBrush OnlineOrder { get => onlineOrder; set => SetProperty(ref onlineOrder, value); }
        public SolidColorBrush OnlineOrderBorder { get => onlineOrderBorder; set => SetProperty(ref onlineOrderBorder, value); }
        public SolidColorBrush Settings { get => settings; set => SetProperty(ref settings, value); }
        public SolidColorBrush SettingsBorder { get => settingsBorder; set => SetProperty(ref settingsBorder, value); }
        public SolidColorBrush Profile { get => profile; set => SetProperty(ref profile, value); }
        public SolidColorBrush ProfileBorder { get => profileBorder; set => SetProperty(ref profileBorder, value); }
        public SolidColorBrush eCommerce { get => ecommerce; set => SetProperty(ref ecommerce, value); }

        /// <summary>
        /// Marks the entry and border named; a page without a menu entry, such as the login page,
        /// marks nothing.
        /// </summary>
        public void HighlightSelectMenu(string menu, string border)
        {
            GetType().GetProperty(menu)?.SetValue(this, new SolidColorBrush(Colors.SteelBlue));
            GetType().GetProperty(border)?.SetValue(this, new SolidColorBrush(Colors.White));
        }
    }
}
