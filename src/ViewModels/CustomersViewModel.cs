/*
 * Shows the customer list with a name search. For a chosen customer it loads that customer's sales
 * between two dates, groups the lines by invoice, and puts a print command on the last line of
 * each invoice. A row click reaches _SelectedDebtor through the command built in get_customers.
 * That highlights the row, fetches total spend and calls LoadRecords, and changing FromDate or
 * ToDate also reloads. The selected customer is a static field, so every instance of this class
 * shares it. Records is shown through its default CollectionView, filtered by SearchProduct on the
 * product name, and GridWidth drives the column widths.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Prinotix.ViewModels
{
    class CustomersViewModel:BasedNotificationChange,IPageViewModel
    {
        /// <summary>
        /// Column widths derived from GridWidth; see its setter for the fractions.
        /// </summary>
        private double inner10;
        private double inner5;
        private double inner15;
        private double inner25;
        private double gridWidth;
        private List<Debtor> customers;
        private List<Debtor> allcustomers;
        private static Debtor SelectedCustomer;
        private string search;
        /// <summary>
        /// Dates are kept as yyyy-MM-dd strings and start as today.
        /// </summary>
        private string fromDate = DateTime.Now.ToString("yyyy-MM-dd");
        private string toDate = DateTime.Now.ToString("yyyy-MM-dd");
        public List<Records> SalesPrint;
        private string netTotal;
        private string totalSpent;
        private CollectionView view;
        private string searchProduct;
        private Visibility _isSelectedCustomer = Visibility.Visible;
        /// <summary>
        /// Paper format passed to Printer.Print.
        /// </summary>
        private string print = "a4";
        Query query = new Query();
 
        private List<Records> records;
        public double Inner10
        {
            get { return inner10; }
            set { SetProperty(ref inner10, value); }
        }

        public double Inner5
        {
            get { return inner5; }
            set { SetProperty(ref inner5, value); }
        }

        public double Inner15
        {
            get { return inner15; }
            set { if (inner15 != value) { inner15 = value; OnPropertyChanged("Inner15"); } }
        }

        public double Inner25
        {
            get { return inner25; }
            set { if (inner25 != value) { inner25 = value; OnPropertyChanged("Inner25"); } }
        }

        public double GridWidth
        {
            get { return gridWidth; }
            set
            {
                if (value != gridWidth)
                {
                    gridWidth = value;
                    // Example: a width of 1000 gives Inner10 100, Inner15 150, Inner5 50 and
                    // Inner25 230, since Inner25 uses 0.23.
                    Inner10 = gridWidth * 0.1;
                    Inner15 = gridWidth * 0.15;
                    Inner5 = gridWidth * 0.05;
                    Inner25 = gridWidth * 0.23;
                    OnPropertyChanged("GridWidth");
                }
            }
        }

        public CustomersViewModel()
        {
            get_customers();
            // The detail panel starts hidden and is shown on the first selection.
            isSelectedCustomer = Visibility.Hidden;
        }

        public List<Debtor> Customers
        {
            get { return customers; }
            set { SetProperty(ref customers, value); }
        }

        public List<Debtor> AllCustomers
        {
            get { return allcustomers; }
            set { SetProperty(ref allcustomers, value); }
        }
        /// <summary>
        /// Command target for a row click; obj is the customer's phone, and the first row with that
        /// phone is selected, with -1 meaning no match.
        /// </summary>
        async void _SelectedDebtor(object obj)
        {
            if (isSelectedCustomer == Visibility.Hidden)
                isSelectedCustomer = Visibility.Visible;

            List<Debtor> d = Customers;
            int i = d.FindIndex(x => x.phones == obj.ToString());
            if (i > -1)
            {


                SelectedCustomer = d[i];
                for (int x = 0; x < d.Count; x++)
                {
                    if (i == x)
                        d[x].Active = new SolidColorBrush(Colors.White);

                    else
                        d[x].Active = new SolidColorBrush(Colors.Transparent);
                }

                // Resetting to null and back gives the property two real changes, so bound lists
                // rebuild and pick up the new Active brushes set inside the same list object.
                Customers = null;
                Customers = d;

                /// for spend

                List<CustomerSpend> s = await query.GetCustomerSpendAsync(d[i].phones);
                // SUM with no GROUP BY always gives one row; a customer with no sales gets 0, so
                // the previous customer's figure never stays.
                if (s != null && s.Count > 0)
                    TotalSpent = Helper.CurrencyFormat(s[0].amount);


            }
            // Runs even when no row matched, reloading for whichever customer was selected before.
            LoadRecords();

        }

        private async void get_customers()
        {
            // The shared serial counter is reset; rows here number themselves through i instead.
            Helper.SerialNumber = 0;
            List<Customer> c = await query.GetAllCustomersAsync();
            List<Debtor> d = new List<Debtor>();
            int i = 1;
            foreach (Customer ccc in c)
            {
                d.Add(new Debtor()
                {
                    name = ccc.name,
                    phones = ccc.phones,
                    sn = i,
                    SelectedDebtor = new BaseCommand(_SelectedDebtor)
                });
                // Rows are numbered from 1 in the order the query returns them.
                i++;
            }

            Customers = d;
            // Both properties start as the same list; a search replaces Customers with a filtered
            // list while AllCustomers keeps the full set.
            AllCustomers = d;

        }


        public string Search
        {
            get { return search; }
            // search_customers is handed to SetProperty as the callback for a new search value.
            set { SetProperty(ref search, value, search_customers); }
        }


        void search_customers()
        {
            Customers = AllCustomers;
            if (!String.IsNullOrEmpty(Search))
            {
                // Case-insensitive substring match on name; an empty search restores the full
                // list.
                List<Debtor> c = AllCustomers.FindAll(x => x.name.ToLower().Contains(Search.ToLower()));
                Customers = c;
            }
        }


        public string FromDate
        {
            get {
                // The getter rewrites any text DateTime.Parse accepts as yyyy-MM-dd, and text it
                // cannot parse becomes today's date.
                try
                {
                    DateTime f = DateTime.Parse(fromDate.Trim());
                    fromDate = f.ToString("yyyy-MM-dd");
                }
                catch
                {
                    fromDate = DateTime.Now.ToString("yyyy-MM-dd");
                }
                
                return fromDate;
            }
            set
            {
                // A new value reloads the sales at once; the getter reformats it when LoadRecords
                // reads FromDate.
                if (fromDate != value)
                {
                    fromDate = value;
                    OnPropertyChanged("FromDate");
                    LoadRecords();
                }
            }
        }

        public string ToDate
        {
            get
            {
                try
                {
                    DateTime t = DateTime.Parse(toDate.Trim());
                    toDate = t.ToString("yyyy-MM-dd");
                    
                }
                catch
                {
                    toDate = DateTime.Now.ToString("yyyy-MM-dd");
                }

                return toDate;
            }
            set
            {
                if (toDate != value)
                {
                    toDate = value;
                    OnPropertyChanged("ToDate");
                    LoadRecords();
                }
            }
        }
         
        /// <summary>
        /// Lines are expected with each invoice's lines next to each other, because a new invoice
        /// is detected only when invoiceNumber differs from the line before.
        /// </summary>
        async void LoadRecords()
        {
            if (SelectedCustomer == null)
                return;

            // Emptied first so the list does not keep another customer's lines if the load throws.
            SalesPrint = new List<Records>();

            try
            {

                // Extra condition for GetSalesAsync; single quotes in the phone are doubled so the
                // value stays inside the quoted literal.
                string q = String.Format(" s.customersId='{0}' AND ", (SelectedCustomer.phones ?? "").Replace("'", "''"));


            List<Records> c = await query.GetSalesAsync(FromDate, ToDate, q);
            SalesPrint = c;

            List<Records> cc = new List<Records>();
            string invoice = "";
            double total = 0;
            double grandtotal = 0;

            if (c!=null && c.Count>0)            {
                for (int i = 0; i < c.Count; i++) {
                    c[i].sn = i + 1;
                    // When the invoice number changes after the first line, the previous line
                    // closes that invoice with its summed total via Helper.gettotalinfo, using its
                    // own discount and paid, plus the print glyph and command. Example: lines A
                    // 10, A 5, B 7 close A on its second line from 15, and B is closed after the
                    // loop from 7.
                    if (c[i].invoiceNumber != invoice && !String.IsNullOrEmpty(invoice))
                    {
                        c[i - 1].total = Helper.gettotalinfo(total, c[i - 1].discount, c[i - 1].paid);
                        c[i - 1].print = "\uF02F";
                        c[i - 1].Print = new BaseCommand(_print);
                        total = 0;
                    }
                    invoice = c[i].invoiceNumber;
                    total += c[i].amount;
                    grandtotal += c[i].amount;
                    cc.Add(c[i]);
                }
                // The loop never closes the final invoice, so it is closed here; cc holds the same
                // items as c in the same order, so index cc.Count - 1 is the same last line in
                // both.
                cc[cc.Count - 1].total = Helper.gettotalinfo(total, cc[cc.Count - 1].discount, cc[cc.Count - 1].paid);

                c[cc.Count - 1].print = "\uF02F";
                c[cc.Count - 1].Print = new BaseCommand(_print);
            }
            // The grand total sums every line's amount, before discounts or payments.
            NetTotal = Helper.CurrencyFormat(grandtotal);

            Records = cc;
            // The filter is attached to the default view of the new list, so SearchProduct applies
            // to the rows just loaded.
            view = (CollectionView)CollectionViewSource.GetDefaultView(Records);
            view.Filter = RecordFilter;

            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }


        /// <summary>
        /// Print command target; obj is the invoice number, matched case-insensitively against
        /// Records. Name, phone, address, discount and paid come from the first matching line, and
        /// paid minus discount is passed as the amount paid.
        /// </summary>
        private void _print(object obj)
        {
            
            List<Records> c = Records.FindAll(x => x.invoiceNumber.ToLower()== obj.ToString().ToLower());

            if (c != null)
            {
                List<ItemsOnSale> products = new List<ItemsOnSale>();
                foreach (Records cc in c)
                {
                    products.Add(new ItemsOnSale
                    {
                        Printing = true,
                        Quantity = cc.quantity,
                        product = cc.product,
                        unitSalePrice = cc.unitPrice,
                        Total = cc.amount,
                        date = cc.soldDate
                    });
                }

                Printer.Print(c[0].name,c[0].phones, c[0].address, products, c[0].invoiceNumber, c[0].paid - c[0].discount, Print,c[0].discount);
            }
        }
        public Visibility isSelectedCustomer
        {
            get { return _isSelectedCustomer; }
            set { SetProperty(ref _isSelectedCustomer, value); }
        }

        public string Print
        {
            get { return print; }
            set { SetProperty(ref print, value); }
        }

        public string NetTotal
        {
            get { return netTotal; }
            set { SetProperty(ref netTotal, value); }
        }

        public string TotalSpent
        {
            get { return totalSpent; }
            set { SetProperty(ref totalSpent, value); }
        }

        private bool RecordFilter(object item)
        {
            // An empty product search keeps every row; otherwise a row stays when its product
            // contains the text, ignoring case.
            if (String.IsNullOrEmpty(SearchProduct))
                return true;
            else
                return ((item as Records).product.IndexOf(SearchProduct, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public string SearchProduct
        {
            get { return searchProduct; }
            set
            {
                if (searchProduct != value)
                {
                    searchProduct = value;
                    OnPropertyChanged("SearchProduct");
                    // Refresh re-runs RecordFilter over the current Records view.
                    CollectionViewSource.GetDefaultView(Records).Refresh();
                }
            }
        }

      




       

        public List<Records> Records
        {
            get { return records; }
            set { SetProperty(ref records, value); }
        }

    }
}
