/*
 * Builds the dashboard from queries started in the constructor: today's sales with their summed
 * amount, a gross-sales figure, a top customer, a top-selling item and the total owed by debtors.
 * Dash turns each summary list into one display item from its first row. GotoNaviage sends a
 * mediator notification carrying the command parameter, and GridWidth sets four column widths from
 * fixed fractions.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace Prinotix.ViewModels
{
    class DashboardViewModel:BasedNotificationChange, IPageViewModel
    {
        private string totaldebt;
        private string total;
        private DasboardSummary king;
        private DasboardSummary sold;
        private DasboardSummary gross;
        private List<Sale> todaysale;
        private List<Records> records;

        public DashboardViewModel()
        {
            // loadData is async void, so the constructor returns before any figure is set.
            GotoNaviage = new BaseCommand(gotoNaviage);
            loadData();
        }

        public string TotalDebt
        {
            get { return totaldebt; }
            set { SetProperty(ref totaldebt, value); }
        }

        public string Total
        {
            get { return total; }
            set { SetProperty(ref total, value); }
        }

        public string Debtor { get {
                return "Amount owned by debtors";
            } }

        public DasboardSummary King
        {
            get { return king; }
            set { SetProperty(ref king, value); }
        }

        public DasboardSummary Gross
        {
            get { return gross; }
            set { SetProperty(ref gross, value); }
        }

        public DasboardSummary Sold
        {
            get { return sold; }
            set { SetProperty(ref sold, value); }
        }
        /// <summary>
        /// Sends the GoToLoginView message with the command parameter as its second argument.
        /// </summary>
        private void gotoNaviage(object obj) => Mediator.Notify("GoToLoginView", obj.ToString());
        Query query = new Query();
        public List<Sale> TodaySale
        {
            get { return todaysale; }
            set { SetProperty(ref todaysale, value); }
        }




        public List<Records> Records
        {
            get { return records; }
            set { SetProperty(ref records, value); }
        }

        private async void loadData()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            // An empty filter string asks for all sales, with from and to both today's date.
            List<Records> r = await query.GetSalesAsync(today, today, "");

            // With no sales today, Total and Records keep their earlier values.
            if (r != null && r.Count>0) {
                double t = 0;
                foreach (Records z in r)
                    t += z.amount;
                Total = Helper.CurrencyFormat(t);
                Records = r;
            }

          
           
            // The four summary queries run one after another, each awaited before the next starts.
            List<DasboardSummary> s = await query.GetGrossSalesAsync();
            List<DasboardSummary> c = await query.GetKingCustomerAsync();
            List<DasboardSummary> highestSold = await query.GetHighestSoldItemAsync();
            List<Debtor> debtors = await query.GetDebtorsAsync();


            // Gross gets " Items Sold" appended and a currency value; King gets a currency value
            // with only a trailing space after its label; Sold keeps its raw value.
            Gross = Dash(s, "Items Sold",true);
            King = Dash(c, "", true);
            Sold = Dash(highestSold);



            // fetch debtors
            if (debtors != null && debtors.Count > 0)
            {
                // Sums the total of each debtor row; with no debtors TotalDebt is left unchanged.
                double tt = 0;
                foreach (Debtor d in debtors)
                {
                    tt += d.total;
                }
                TotalDebt = Helper.CurrencyFormat(tt);
            }


        }

        public ICommand GotoNaviage { get; set; }
      
        private DasboardSummary Dash(List<DasboardSummary> d, string att="", bool currency = false) {
            if (d != null && d.Count > 0)
            {
                if (d[0].info != null && d[0].value != null)
                {
                    try
                    {
                        return new DasboardSummary
                        {
                            info = Helper.Capitalize(d[0].info) + " " + att,
                            value = currency ? Helper.CurrencyFormat(Convert.ToDouble(d[0].value)) : d[0].value
                        };
                    }
                    catch
                    {
                        return new DasboardSummary
                        {
                            info = "",
                            value = ""
                        };
                    }
                }
            }
            return new DasboardSummary
            {
                info = "",
                value = ""
            };
        }
   
    

        private double inner45;

        public double Inner45
        {
            get { return inner45; }
            set { SetProperty(ref inner45, value); }
        }

        private double inner20;

        public double Inner20
        {
            get { return inner20; }
            set { if (inner20 != value) { inner20 = value; OnPropertyChanged("Inner20"); } }
        }

        private double inner10;

        public double Inner10
        {
            get { return inner10; }
            set { if (inner10 != value) { inner10 = value; OnPropertyChanged("Inner10"); } }
        }

        private double inner25;

        public double Inner25
        {
            get { return inner25; }
            set { if (inner25 != value) { inner25 = value; OnPropertyChanged("Inner25"); } }
        }

        private double gridWidth;

        public double GridWidth
        {
            get { return gridWidth; }
            set
            {
                if (value != gridWidth)
                {
                    gridWidth = value;
                    // Example: a width of 1000 gives Inner25 250, Inner10 100, Inner20 240 and
                    // Inner45 380.
                    Inner25 = gridWidth * 0.25;
                    Inner10 = gridWidth * 0.1;
                    Inner20 = gridWidth * 0.24;
                    Inner45 = gridWidth * 0.38;
                    OnPropertyChanged("GridWidth");
                }
            }
        }


    }


}
