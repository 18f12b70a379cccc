/*
 * Lets a user pick a sale from a date-filtered list, see what has already been dispatched for it,
 * and record or delete dispatches. LoadRecords fills Records and AllRecords and gives each sale a
 * Print command that runs SelectedProduct. SelectedProduct highlights the sale, sets Record,
 * reloads its dispatches and totals them into previousSupplied. saveSupply checks a new dispatch
 * against that total, and both saving and deleting call SelectedProduct again so the list, the
 * total and the suggested Quantity stay current.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using System.Collections.Generic;
using System.Windows;

namespace Prinotix.ViewModels
{
    class DispatchViewModel : BasedNotificationChange, IPageViewModel
    {
        /// <summary>
        /// Total already dispatched for the current Record, recomputed by SelectedProduct; being
        /// static, it is shared by every instance of this view model.
        /// </summary>
        static int previousSupplied = 0;
        private int quantity = 0;
        /// <summary>
        /// Each date starts as today's date in yyyy-MM-dd form.
        /// </summary>
        private string fromDate = System.DateTime.Now.ToString("yyyy-MM-dd"),
            dispatchedDate = System.DateTime.Now.ToString("yyyy-MM-dd"),
            toDate = System.DateTime.Now.ToString("yyyy-MM-dd");
        private Services.Query query = new Services.Query();

        private string route, destination, dispatcher, phone;

        public System.Windows.Input.ICommand SaveSupply { get; set; }

        public DispatchViewModel()
        {
            SaveSupply = new Public.BaseCommand(saveSupply);
            LoadRecords();
        }

        /// <summary>
        /// Saves only a positive Quantity that keeps the running total within the sale: with
        /// Record.quantity 10 and previousSupplied 7, Quantity 3 is saved but 4 is dropped with no
        /// message. An empty DispatchedDate or no selected Record also ends it silently.
        /// </summary>
        private async void saveSupply(object obj)
        {
            if (Record == null)
                return;

            if (!string.IsNullOrEmpty(this.DispatchedDate) && Quantity>0 && Quantity+previousSupplied <= Record.quantity)
            {
                var addSupply = new Supplies
                {
                    dispatchedQuantity = Quantity,
                    destination = Destination,
                    dispatchedDate = DispatchedDate,
                    dispatcher = Dispatcher,
                    dispatcherPhone = Phone,
                    route = Route,
                    saleId = Record.saleId
                };

                await query.SaveDispatch(addSupply);
                // Reloads this sale so previousSupplied includes the new row before the next save
                // is checked.
                SelectedProduct(addSupply.saleId);
            }
        }

        public string Phone
        {
            get { return phone; }
            set { this.SetProperty(ref phone, value); }
        }


        public string Dispatcher
        {
            get { return dispatcher; }
            set { this.SetProperty(ref dispatcher, value); }
        }


        public string Route
        {
            get { return route; }
            set { this.SetProperty(ref route, value); }
        }

        public string Destination
        {
            get { return destination; }
            set { this.SetProperty(ref destination, value); }
        }

        public int Quantity
        {
            get { return quantity; }
            set { this.SetProperty(ref quantity, value); }
        }


        public string FromDate
        {
            get { return Helper.GetSelectedDate(fromDate); }
            set
            {
                // LoadRecords is passed to SetProperty as its follow-up; it reads both FromDate
                // and ToDate for the query.
                this.SetProperty(ref fromDate, value, LoadRecords);
            }
        }

        public string DispatchedDate
        {
            get { return Helper.GetSelectedDate(dispatchedDate); }
            set { this.SetProperty(ref dispatchedDate, value); }
        }

        public string ToDate
        {
            get { return Helper.GetSelectedDate(toDate); }
            set
            {
                this.SetProperty(ref toDate, value, LoadRecords);
            }
        }

        private async void LoadRecords()
        {
            var sales = await query.GetSalesAsync(FromDate, ToDate);
            foreach (var i in sales)
            {
                // The command parameter from the view reaches SelectedProduct, which reads it as a
                // sale id.
                i.Print = new Public.BaseCommand(SelectedProduct);
            }
            // Both properties refer to the same list, so a fresh load drops any earlier search
            // filter.
            Records = sales;
            AllRecords = sales;
        }

        private Visibility viewSelectedProduct = Visibility.Collapsed;
        public Visibility ViewSelectedProduct
        {
            get { return viewSelectedProduct; }
            set { this.SetProperty(ref viewSelectedProduct, value); }
        }

        private List<Records> records;
        public List<Records> Records
        {
            get { return records; }
            set
            {
                // Compares by reference, so only a different list object raises the change.
                if (this.records == value) return;
                this.records = value;
                OnPropertyChanged();
            }
        }

        private List<Records> allRecords;
        public List<Records> AllRecords
        {
            get { return allRecords; }
            set { this.SetProperty(ref allRecords, value); }
        }

        private Records record;
        public Records Record
        {
            get { return record; }
            set { this.SetProperty(ref record, value); }
        }

        private List<SupplyData> dispatches;
        public List<SupplyData> Dispatches
        {
            get { return dispatches; }
            set { this.SetProperty(ref dispatches, value); }
        }


        /// <summary>
        /// obj may be a boxed int from saving or deleting, or a row's command parameter; it is
        /// turned into text and then an int, so it must hold a whole-number sale id. Every row is
        /// reset to transparent and only the matching sale is painted white.
        /// </summary>
        private async void SelectedProduct(object obj)
        {
            for(int j = 0; j < Records.Count; j++)
            {
                Records[j].Active = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);

                if (Records[j].saleId == System.Convert.ToInt32(obj.ToString()))
                {
                    Records[j].Active = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White);
                    Record = Records[j];
                    if (this.ViewSelectedProduct == Visibility.Collapsed)
                        this.ViewSelectedProduct = Visibility.Visible;

                    var dispatched = await query.GetDispatchedAsync(Record.saleId);
                    var supplies = new List<SupplyData>();

                    // Reset before summing so the total covers only this sale, e.g. rows of 3 and
                    // 4 give 7.
                    previousSupplied = 0;
                    foreach (var d in dispatched)
                    {
                        previousSupplied += d.dispatchedQuantity;
                        supplies.Add(new SupplyData
                        {
                            destination = d.destination,
                            dispatchedDate = d.dispatchedDate,
                            dispatchedQuantity = d.dispatchedQuantity,
                            dispatcher = d.dispatcher,
                            dispatcherPhone = d.dispatcherPhone,
                            Id = d.Id,
                            route = d.route,
                            saleId = d.saleId,
                            Delete = new Public.BaseCommand(deleteDispatched)
                        });
                    }
                    Dispatches = supplies;
                    // Prefills the remainder: 10 ordered minus 7 dispatched gives 3. A fully
                    // dispatched sale gives 0 and keeps the save button collapsed.
                    Quantity = Record.quantity - previousSupplied;
                    CanSaveDispatch = Visibility.Collapsed;
                    if (previousSupplied < Record.quantity)
                        CanSaveDispatch = Visibility.Visible;
                }
            }
        }

        private Visibility canSaveDispatch = Visibility.Collapsed;
        public Visibility CanSaveDispatch
        {
            get { return canSaveDispatch; }
            set { this.SetProperty(ref canSaveDispatch, value); }
        }

        /// <summary>
        /// obj is the row's Delete parameter, sent to DeleteDispatched as text; after a confirmed
        /// delete the sale is reloaded so previousSupplied drops by the removed amount. Failures
        /// only show a message box.
        /// </summary>
        private async void deleteDispatched(object obj)
        {
            if (Dispatches != null)
            {
                if (MessageBox.Show("Are you sure you want to delete this item?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    try
                    {
                        await query.DeleteDispatched(obj.ToString());
                        SelectedProduct(Record.saleId);
                    }
                    catch (System.Exception ex) { MessageBox.Show(ex.Message); }
                }
            }
        }

        private string search;
        public string Search
        {
            get { return search; }
            set
            {
                this.SetProperty(ref search, value, OnSearch);
            }
        }

        private void OnSearch()
        {
            if (string.IsNullOrEmpty(Search))
            {
                Records = AllRecords;
                return;
            }

            // Matches customer or product as a case-insensitive substring; AllRecords itself is
            // never filtered, so clearing Search brings every row back.
            Records = AllRecords.FindAll(x => x.customer.ToLower().Contains(Search.ToLower()) || x.product.ToLower().Contains(Search.ToLower()));
        }
    }
}
