/*
 * Runs a point-of-sale screen: category buttons and a product grid feed a cart, the cart feeds a
 * running total, and the payment fields turn that total into paid, discount and balance amounts
 * before the sale is stored and printed. Category, text and barcode searches all pass their
 * results through display_products, which reconciles stock with the lines already in the cart. The
 * cart is one list that CartItem normally also points at. After changing it in place, the code
 * reassigns CartItem so its setter recomputes the total and notifies the view. Carts can be held
 * under a customer name and restored later, and a completed or cancelled sale empties the cart and
 * reloads the current category.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using Prinotix.Views;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Prinotix.ViewModels
{
    /// <summary>
    /// View model bound to the sales page; change notification, SetProperty with its optional
    /// callback, and IsBusy are inherited members.
    /// </summary>
    class SalesViewModel : BasedNotificationChange, IPageViewModel
    {
        /// <summary>
        /// Bound to the page's buttons; the constructor points each one at its handler.
        /// </summary>
        public ICommand SaleButton { get; set; }
        public ICommand CancelButton { get; set; }
        public Settings Settings { get; set; }

        public ICommand PreserveButton { get; set; }
        public ICommand SaveMescilleanous { get; set; }
        public ICommand CloseMescilleanous { get; set; }

        /// <summary>
        /// Commands are wired before load_categories starts. That load is asynchronous, so the
        /// constructor returns before Categories is filled, and a failed load leaves it null.
        /// </summary>
        public SalesViewModel()
        {
            Settings = Helper.SystemSettings;
            CancelButton = new BaseCommand(cancelButton);
            SaleButton = new BaseCommand(SaveandPrint);
            PreserveButton = new BaseCommand(preserveButton);
            SaveMescilleanous = new BaseCommand(saveMescilleanous);
            CloseMescilleanous = new BaseCommand(closeMescilleanous);
            load_categories();
        }


        /// <summary>
        /// Width left for the product area: GridWidth minus 330, recomputed on every GridWidth
        /// change, so a width below 330 gives a negative value.
        /// </summary>
        internal double inner40 = 0;
        public double Inner40
        {
            get { return inner40; }
            set
            {
                if (inner40 != value)
                {
                    inner40 = value;
                    OnPropertyChanged("Inner40");
                }
            }
        }
        /// <summary>
        /// Set by the view; each change also updates Inner40. Example: 1000 gives Inner40 670.
        /// </summary>
        double gridWidth = 0;
        public double GridWidth
        {
            get { return gridWidth; }
            set
            {
                if (value != gridWidth)
                {
                    gridWidth = value;
                    Inner40 = gridWidth - 330;
                    OnPropertyChanged("GridWidth");
                }
            }
        }
        /// <summary>
        /// Width available for category buttons; each change recomputes buttonWidth and rebuilds
        /// the category buttons with it.
        /// </summary>
        double gridCPWidth = 0;
        public double GridCPWidth
        {
            get { return gridCPWidth; }
            set
            {
                if (value != gridCPWidth)
                {
                    gridCPWidth = value;
                    // Fits as many 90-unit buttons as the width allows, splits the width evenly
                    // among them and takes 6 off each. Example: width 600 gives 6.67, floored to
                    // 6, so 600 / 6 - 6 = 94. Below 90 no whole button fits, and dividing a
                    // double by zero raises nothing, so such a width is split by 6.
                    buttonWidth = gridCPWidth / 90;

                    try
                    {
                        buttonWidth = gridCPWidth / (Math.Abs(buttonWidth) >= 1 ? Math.Floor(Math.Abs(buttonWidth)) : 6);
                    }
                    catch
                    {
                        buttonWidth = gridCPWidth / 6;
                    }

                    buttonWidth -= 6;


                    // New button objects are built instead of editing the old ones, because the
                    // Categories setter only notifies when the list reference changes. Labels are
                    // normalised, so "Food and Drinks" becomes "FOOD & DRINKS".
                    if (Categories != null && Categories.Count > 0)
                    {
                        List<CategoryButton> buttons = new List<CategoryButton>();
                        for (int i = 0; i < Categories.Count; i++)
                        {
                            buttons.Add(new CategoryButton
                            {
                                SaveEdit = Categories[i].SaveEdit,
                                ButtonWidth = buttonWidth,
                                category = Categories[i].category.ToLower().Replace(" and ", " & ").ToUpper(),
                                categoryId = Categories[i].categoryId
                            });
                        }
                        Categories = buttons;
                    }

                    OnPropertyChanged("GridCPWidth");
                }
            }
        }

        /// <summary>
        /// Width shared by category buttons and product tiles; it stays 90 until GridCPWidth is
        /// first set.
        /// </summary>
        double buttonWidth = 90;

        /// <summary>
        /// Shows the customer suggestion list; search_customers, onselect and _OnLostFocus set it.
        /// </summary>
        Visibility searchClientVisibility = Visibility.Collapsed;
        public Visibility SearchClientVisibility
        {
            get
            {
                return searchClientVisibility;
            }
            set
            {
                SetProperty(ref searchClientVisibility, value, "SearchClientVisibility");
            }
        }

        /// <summary>
        /// Kept as text in yyyy-MM-dd form and defaults to today.
        /// </summary>
        internal string salesDate = DateTime.Now.ToString("yyyy-MM-dd");
        public string SalesDate
        {
            // The getter normalises whatever was typed: text that parses under the invariant
            // culture is rewritten as yyyy-MM-dd, and anything else is replaced by today's date.
            // The field changes here without a change notification.
            get
            {

                try
                {
                    DateTime dt = DateTime.Parse(salesDate.Trim(), CultureInfo.InvariantCulture);
                    salesDate = dt.ToString("yyyy-MM-dd");
                }
                catch
                {
                    salesDate = DateTime.Now.ToString("yyyy-MM-dd");
                }

                return salesDate;
            }
            set
            {
                if (salesDate != value)
                {
                    salesDate = value;


                    OnPropertyChanged("SalesDate");
                }
            }
        }

        /// <summary>
        /// Stored on every sale row; SaveandPrint puts back "Cash" if it has been emptied.
        /// </summary>
        internal string paymentMethod = "Cash";
        public string PaymentMethod
        {
            get
            {
                return paymentMethod;
            }
            set
            {
                SetProperty(ref paymentMethod, value, "PaymentMethod");

            }
        }

        /// <summary>
        /// Validates the cart and payment, then writes the customer, one sale row per cart line and
        /// one payment row, prints, and resets the screen. Each failed check shows a message and
        /// returns before anything is stored.
        /// </summary>
        private async void SaveandPrint(object obj)
        {

            if (string.IsNullOrEmpty(PaymentMethod))
                PaymentMethod = "Cash";

            // Every line needs a positive unit price and quantity; the message lists each
            // offending product, one per line.
            bool goahead = true;
            string msg = "Please provide unit price for\n";
            foreach (ItemsOnSale ss in CartItem)
            {
                if (ss.unitSalePrice <= 0 || ss.Quantity <= 0)
                {
                    msg += string.Format(" {0}\n", ss.product);
                    goahead = false;
                }
            }

            if (!goahead)
            {
                MessageBox.Show(msg);
                return;
            }

            // A payment above the cart total is refused.
            if (Paid > _total)
            {
                MessageBox.Show("Payment cannot exceed total cost");
                return;
            }

            // Paid plus discount below the total leaves a balance owed, and such a sale needs both
            // a customer name and a phone.
            if ((Paid + Discounts) < _total && (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(Phone)))
            {
                MessageBox.Show("Provide customer details ");
                return;
            }

            // A number containing + must be exactly + followed by 10 to 15 digits; otherwise it
            // must be 9 to 12 digits and nothing else. Example: "123456789" passes, "12345" and
            // "+123" fail.
            if (!string.IsNullOrEmpty(Phone))
            {
                if (Phone.Contains("+") && !Regex.Match(Phone, @"^(\+[0-9]{10,15})$").Success)
                {
                    MessageBox.Show("Wrong phone number");
                    return;
                }
                else if (!Phone.Contains("+") && !Regex.Match(Phone, @"^([0-9]{9,12})$").Success)
                {
                    MessageBox.Show("Wrong phone number");
                    return;
                }
            }



            // Name and phone must be given together or left out together; this applies to fully
            // paid sales too.
            if ((string.IsNullOrEmpty(phone) && !string.IsNullOrEmpty(Name)) || (!string.IsNullOrEmpty(phone) && string.IsNullOrEmpty(Name)))
            {
                MessageBox.Show("You cannot fill the Phone number without filling the name or vice versa");
                return;
            }


            // The sale grouping includes the device serial number, so it is fetched when not yet
            // known.
            if (string.IsNullOrEmpty(ServerRequest.SerialNumber))
            {
                ServerRequest.serialNumber();
            }


            // Disabled while saving so the sale cannot be submitted twice. It is enabled again when
            // a line is added to the emptied cart.
            ButtonEnable = false;

            // The invoice number is the local time to the second, so two sales saved within the
            // same second share it. groupIdentifier, built from ticks and the serial number, is
            // what links the payment row to these sale rows.
            string serialNum = DateTime.Now.ToString("yyyyMMddHHmmss");
            string date = SalesDate;
            string groupIdentifier = DateTime.Now.Ticks.ToString() + " " + ServerRequest.SerialNumber;


            // The customer is stored with id 0 whenever both name and phone are present; a failure
            // to save it is ignored and the sale continues.
            if (!string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Phone))
            {
                Customer ss = new Customer();
                ss.address = Address;
                ss.phones = Phone;
                ss.name = Name;
                ss.customerId = 0;
                try
                {
                    await query.SaveCustomerAsync(ss);
                }
                catch { }
            }

            // Lines are saved one at a time on a worker thread, in cart order. Each row references
            // the customer by phone, or by "0" when there is none.
            await Task.Run(async () =>
            {
                foreach (ItemsOnSale ss in CartItem)
                {
                    // The cart lines themselves also get the date and invoice number, and the same
                    // objects are later passed to Printer.Print.
                    ss.date = SalesDate;
                    ss.invoiceNumber = serialNum;

                    Sale s = new Sale();
                    s.invoiceNumber = serialNum;
                    s.unitPrice = ss.unitSalePrice;
                    s.soldDate = date;
                    s.quantity = ss.Quantity;
                    s.productsId = ss.productId;
                    s.groupIdentifier = groupIdentifier;
                    s.amount = ss.Total;
                    s.customersId = !string.IsNullOrEmpty(Phone) ? Phone : "0";
                    s.usersId = Helper.User.userId;
                    s.paymentMethod = PaymentMethod;
                    await query.SaveSalesAsync(s);
                }
            });
            // The recorded paid amount includes the discount, so it equals total minus balance;
            // the discount is also stored on its own. Example: total 100, discount 10 and paid 60
            // give paid 70 and a balance of 30.
            Payments p = new Payments
            {
                paid = Paid + Discounts,
                paymentTime = DateTime.Now.ToString("hh:mm:ss tt"),
                salesIdentifier = groupIdentifier,
                paymentDate = date,
                discounts = Discounts
            };

            await query.SavePaymentAsync(p);

            // The receipt gets the cash Paid value, not the sum stored above, and the paper format
            // from Print.
            Printer.Print(Name, Phone, Address, CartItem, serialNum, Paid, Print, Discounts);

            // The discount is cleared before the cart, so the next sale starts without one.
            Discounts = 0;
            // The sold lines are the grid's own objects, so the grid is reloaded with the stock
            // left after this sale.
            cancelButton("");

        }


        /// <summary>
        /// Data access object used for every load and save in this class.
        /// </summary>
        Query query = new Query();
        internal string name = "";
        /// <summary>
        /// Each change starts a customer search with the new name, unless clickSelected is set.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    name = value;
                    search_customers(name);
                    OnPropertyChanged("Name");
                }
            }
        }

        internal string phone = "";
        /// <summary>
        /// Each change starts a customer search with the new number, unless clickSelected is set.
        /// The same value is used as the customer reference on sale rows.
        /// </summary>
        public string Phone
        {
            get
            {
                return phone;
            }
            set
            {
                if (phone != value)
                {
                    phone = value;
                    search_customers(phone);
                    OnPropertyChanged("Phone");
                }
            }
        }



        /// <summary>
        /// The view writes "lost focus" here when the customer field loses focus.
        /// </summary>
        string onLostFocus;
        public string OnLostFocus
        {
            get
            {
                return onLostFocus;
            }
            set
            {
                SetProperty(ref onLostFocus, value, "OnLostFocus", _OnLostFocus);
            }
        }

        /// <summary>
        /// Only that exact text acts. The value is emptied again straight away, so it is empty
        /// between focus losses, and the suggestion list is hidden.
        /// </summary>
        void _OnLostFocus()
        {
            if (OnLostFocus == "lost focus")
            {
                OnLostFocus = "";
                SearchClientVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Only copied into customers, held carts and the receipt; changing it starts no search.
        /// </summary>
        internal string address = "";
        public string Address
        {
            get
            {
                return address;
            }
            set
            {
                if (address != value)
                {
                    address = value;
                    OnPropertyChanged("Address");
                }
            }
        }



        /// <summary>
        /// Paper format passed to Printer.Print; defaults to "a4".
        /// </summary>
        string print = "a4";
        public string Print
        {
            get
            {
                return print;
            }
            set
            {
                SetProperty(ref print, value, "Print");
            }
        }

        /// <summary>
        /// Set by onselect and cancelButton just before they write the customer fields themselves.
        /// </summary>
        bool clickSelected = false;
        /// <summary>
        /// Runs on every change of Name or Phone, with the text just changed. Nothing is searched
        /// when both fields are empty. clickSelected suppresses exactly one search and is then
        /// cleared.
        /// </summary>
        private async void search_customers(string text)
        {
            // Suggestions are hidden first and shown again only when the search returns at least
            // one customer. The query uses the text of the field just changed, not both fields.
            SearchClientVisibility = Visibility.Collapsed;
            if (string.IsNullOrEmpty(Phone) && string.IsNullOrEmpty(Name) || clickSelected)
            {
                clickSelected = false;
                return;
            }

            List<Customer> c = await query.GetCustomersAsync(text);
            if (c != null && c.Count > 0)
            {
                SearchCustomers = c;
                SearchClientVisibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// Shows the miscellaneous item panel. The Miscellaneous category button opens it;
        /// closeMescilleanous or any save that gets past validation closes it.
        /// </summary>
        Visibility miscellaneeousAdd = Visibility.Collapsed;
        public Visibility MiscellaneeousAdd
        {
            get
            {
                return miscellaneeousAdd;
            }
            set
            {
                SetProperty(ref miscellaneeousAdd, value, "MiscellaneeousAdd");
            }
        }

        /// <summary>
        /// Unit price for the miscellaneous item; it must be above 0 to save.
        /// </summary>
        double msAmount = 0;
        public double MsAmount
        {
            get
            {
                return msAmount;
            }
            set
            {
                SetProperty(ref msAmount, value, "MsAmount");
            }
        }
        /// <summary>
        /// Quantity put on the new cart line; it must be above 0.
        /// </summary>
        internal int msQuantity = 0;
        public int MsQuantity
        {
            get
            {
                return msQuantity;
            }
            set
            {
                SetProperty(ref msQuantity, value, "MsQuantity");
            }
        }

        void closeMescilleanous(object obj)
        {
            MiscellaneeousAdd = Visibility.Collapsed;
        }

        /// <summary>
        /// Name of the miscellaneous product; it must not be empty.
        /// </summary>
        internal string msProduct = "";
        public string MsProduct
        {
            get
            {
                return msProduct;
            }
            set
            {
                SetProperty(ref msProduct, value, "MsProduct");
            }
        }

        /// <summary>
        /// Adds an ad hoc product to the cart. It stores the product as new, or reuses the stored
        /// one when saving reports no rows, then closes the panel. IsBusy blocks a second save
        /// while one is pending. Invalid input returns before IsBusy is set and leaves the panel
        /// open.
        /// </summary>
        async void saveMescilleanous(object obj)
        {
            if (IsBusy) return;
            if (string.IsNullOrEmpty(MsProduct) || MsAmount <= 0 || MsQuantity <= 0) return;
            IsBusy = true;

            // A fresh GUID becomes the product id, in category 0 and company "miscellaneous".
            string pid = Guid.NewGuid().ToString();
            List<Product> p = new List<Product>
            {
                new Product
                {

                    product = msProduct,
                    unitSalePrice = MsAmount,
                    categoriesId = 0,
                    productId = pid,
                    company = "miscellaneous",
                    visibility = "1"
                }
            };

            int i = 0;
            try
            {
                i = await query.SaveProductAsync(p);
            }
            catch { }
            // A positive count from SaveProductAsync means the new row was stored; zero or an
            // exception falls through to the lookup below.
            if (i > 0)
            {
                add_miscellaneous_item(p[0]);
            }
            else
            {

                try
                {
                    // The stored product found by GetProductAsync is used with the price entered
                    // now, not its stored price.
                    List<Product> pr = await query.GetProductAsync(p[0]);
                    if (pr != null && pr.Count > 0)
                    {
                        pr[0].unitSalePrice = MsAmount;
                        add_miscellaneous_item(pr[0]);
                    }
                    else
                        MessageBox.Show("Operation failed. Please try again later", "Error", MessageBoxButton.OK, MessageBoxImage.Stop);

                }
                catch (Exception er)
                {
                    MessageBox.Show("Operation failed. Please try again later " + er.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                }
            }



            // The panel closes and IsBusy clears even when the save failed; the entered name,
            // price and quantity are kept.
            MiscellaneeousAdd = Visibility.Collapsed;
            IsBusy = false;

        }

        /// <summary>
        /// Builds a cart line outside stock control: bought and stock are 10000 with nothing sold,
        /// so AddQuantity allows up to 10000 units of it.
        /// </summary>
        void add_miscellaneous_item(Product p)
        {
            Cart.Add(new ItemsOnSale
            {
                product = p.product,
                bought = 10000,
                productId = p.productId.ToString(),
                unitSalePrice = p.unitSalePrice,
                Available = Settings.AllowPriceInput,
                categoriesId = "0",
                Quantity = MsQuantity,
                sold = 0,
                stock = 10000,
                AllowPriceInput = true,
                UniqueKey = DateTime.Now.Ticks.ToString(),
                AddQuantity = new BaseCommand(AddQuantity),
                RemoveItem = new BaseCommand(RemoveItem),
                RemoveQuantity = new BaseCommand(RemoveQuantity),
                BorederColor = Settings.BorederColor,
            });
            // CartItem usually already points at Cart, so assigning Cart alone would not pass the
            // setter's reference check. The empty list in between forces the setter to run, which
            // recomputes the total and notifies the view. The same two-step assignment is used
            // wherever the cart is changed in place.
            CartItem = new List<ItemsOnSale>();
            CartItem = Cart;
        }


        /// <summary>
        /// Red by default; exposed for binding and not changed anywhere in this class.
        /// </summary>
        SolidColorBrush focuseColor = new SolidColorBrush(Colors.Red);
        public SolidColorBrush FocuseColor
        {
            get { return focuseColor; }
            set
            {
                SetProperty(ref focuseColor, value, "FocuseColor");
            }
        }

        /// <summary>
        /// Written by the scanner input; each change runs OnBarcode.
        /// </summary>
        string barcode = "";
        public string Barcode
        {
            get
            {
                return barcode;
            }
            set
            {
                SetProperty(ref barcode, value, "Barcode", OnBarcode);
            }
        }

        /// <summary>
        /// Codes of 3 or more characters are looked up. The results replace the product grid, and
        /// the first match goes into the cart when it is available. display_products sets
        /// ItemsCategory before its first await, so selectItem can already find the item there. An
        /// empty result throws on it[0], and the exception is swallowed.
        /// </summary>
        private async void OnBarcode()
        {
            try
            {

                if (!string.IsNullOrEmpty(Barcode) && Barcode.Length > 2)
                {
                    List<ItemsOnSale> it = await query.SearchProductBarcodeAsync(Barcode);
                    display_products(it);
                    if (it[0].Available)
                        selectItem(it[0].productId);
                }
            }
            catch { }
            // The field is cleared whether or not the lookup succeeded, ready for the next scan.
            Barcode = "";



        }
        /// <summary>
        /// Builds one button per stored category, each running _category with its id. Any failure
        /// is swallowed and leaves Categories as it was.
        /// </summary>
        private async void load_categories()
        {
            try
            {
                List<Models.Category> c = await query.GetCategoriesAsync();
                List<CategoryButton> buttons = new List<CategoryButton>();
                for (int i = 0; i < c.Count; i++)
                {
                    buttons.Add(new CategoryButton
                    {

                        SaveEdit = new BaseCommand(_category),
                        ButtonWidth = buttonWidth,
                        category = c[i].category,
                        categoryId = c[i].categoryId
                    });
                }
                // The extra button has categoryId 0 and opens the miscellaneous panel instead of
                // loading products.
                if (Helper.SystemSettings.useMiscellaneous > 0)
                {
                    buttons.Add(new CategoryButton
                    {
                        SaveEdit = new BaseCommand(_showmiscellaneous),
                        ButtonWidth = buttonWidth,
                        category = "Miscellaneaous",
                        categoryId = 0
                    });
                }

                Categories = buttons;


            }
            catch { }
        }

        void _showmiscellaneous(object obj)
        {
            MiscellaneeousAdd = Visibility.Visible;
        }

        /// <summary>
        /// Static, so shared by every instance of this class. It holds the last chosen category id
        /// as text, which cancelButton and OnSeletedPreservered reload; null means no category has
        /// been chosen yet.
        /// </summary>
        static string selectedCategory = null;

        internal List<Customer> searchCustomers;
        public Customer SelectedCustomerOption
        {
            get
            {
                return selectedCustomerOption;
            }
            set
            {
                SetProperty(ref selectedCustomerOption, value, "SelectedCustomerOption", onselect);
            }
        }

        /// <summary>
        /// Copies the picked suggestion into the customer fields. clickSelected is set first so
        /// that the first of these writes does not start a new search.
        /// </summary>
        private void onselect()
        {
            if (SelectedCustomerOption != null)
            {
                clickSelected = true;
                Phone = SelectedCustomerOption.phones;
                Name = SelectedCustomerOption.name;
                Address = SelectedCustomerOption.address;
                SearchClientVisibility = Visibility.Collapsed;
            }
        }

        internal Customer selectedCustomerOption = null;
        public List<Customer> SearchCustomers
        {
            get { return searchCustomers; }
            set
            {
                SetProperty(ref searchCustomers, value, "SearchCustomers");
            }
        }

        /// <summary>
        /// Carts on hold, each with its customer details and its own list of lines.
        /// </summary>
        internal List<Preserve> preservers = null;
        public List<Preserve> Preservers
        {
            get
            {
                return preservers;
            }
            set
            {
                SetProperty(ref preservers, value, "Preservers");
            }
        }
        /// <summary>
        /// Holds the current cart only when it has lines and a customer name; phone and address may
        /// be empty. The held entry keeps the cart list itself, which stays intact because
        /// cancelButton then gives the screen a new list instead of clearing this one.
        /// </summary>
        private void preserveButton(object obj)
        {
            if (CartItem != null && CartItem.Count > 0)
            {
                if (string.IsNullOrEmpty(Name))
                {
                    MessageBox.Show("Please provide the customer info");
                    return;
                }

                List<Preserve> temp = new List<Preserve>();
                // When a list exists, temp is that same list, so the new entry is appended in
                // place.
                if (Preservers != null)
                {
                    temp = Preservers;
                }

                temp.Add(new Preserve
                {
                    label = Name,
                    phone = Phone,
                    address = Address,
                    items = CartItem,
                    preserverId = DateTime.Now.Ticks.ToString()
                });
                // Passing through an empty list makes the setter see a new reference and notify.
                Preservers = new List<Preserve>();
                Preservers = temp;
                cancelButton("");
            }
        }

        /// <summary>
        /// Set only while a held cart is being restored, so that display_products also checks stock
        /// for cart lines the current grid does not show; display_products clears it after that
        /// check.
        /// </summary>
        bool IsPreserver = false;
        public List<Preserve> pre = new List<Preserve>();
        internal Preserve seletedPreservered = null;
        public Preserve SeletedPreservered
        {
            get
            {
                return seletedPreservered;
            }
            set
            {
                SetProperty(ref seletedPreservered, value, "SeletedPreservered", OnSeletedPreservered);
            }
        }

        /// <summary>
        /// Restores the picked held cart: its lines replace whatever is in the cart, its customer
        /// details fill the fields, and it is removed from the hold list. clickSelected is not set
        /// here, so the Name and Phone writes start customer searches. When a category is chosen,
        /// its products are reloaded with IsPreserver set, so stock is rechecked for every restored
        /// line.
        /// </summary>
        private async void OnSeletedPreservered()
        {
            if (SeletedPreservered != null)
            {

                pre = preservers;

                int i = pre.FindIndex(x => x.preserverId == SeletedPreservered.preserverId);
                if (i > -1)
                {

                    CartItem = new List<ItemsOnSale>();
                    Cart = SeletedPreservered.items;
                    CartItem = Cart;
                    Name = SeletedPreservered.label;
                    Phone = SeletedPreservered.phone;
                    Address = SeletedPreservered.address;

                    pre.RemoveAt(i);
                    // pre is the same list object as preservers, so the setter is given null first
                    // to make it notify.
                    Preservers = null;
                    Preservers = pre;
                    if (selectedCategory != null)
                    {
                        List<ItemsOnSale> it = await query.GetProductsAsync(selectedCategory);
                        IsPreserver = true;
                        display_products(it);
                    }

                }
            }
        }


        /// <summary>
        /// Starts a new empty cart list, reloads the chosen category so the grid shows stored stock
        /// again, and clears the customer fields. clickSelected is set so clearing them starts no
        /// search.
        /// </summary>
        private async void cancelButton(object obj)
        {
            Cart = new List<ItemsOnSale>();
            CartItem = Cart;
            if (selectedCategory != null)
            {
                List<ItemsOnSale> it = await query.GetProductsAsync(selectedCategory);
                display_products(it);
            }
            clickSelected = true;
            Name = "";
            Phone = "";
            Address = "";
        }

        internal string searchItem = "";
        public string SearchItem
        {
            get
            {
                return searchItem;
            }
            set
            {
                SetProperty(ref searchItem, value, "SearchItem", search_products);
            }
        }



        /// <summary>
        /// Searches from 3 characters on. An empty box clears the grid, while 1 or 2 characters
        /// leave the previous results shown. Errors are swallowed.
        /// </summary>
        private async void search_products()
        {
            try
            {
                if (!string.IsNullOrEmpty(SearchItem) && SearchItem.Length > 2)
                {
                    List<ItemsOnSale> it = await query.SearchProductAsync(SearchItem);

                    display_products(it);
                }
                else
                {
                    if (string.IsNullOrEmpty(SearchItem))
                        ItemsCategory = null;

                }


            }
            catch { }
        }

        /// <summary>
        /// Prepares a product list for the grid and reconciles it with the cart, leaving out items
        /// marked "hidden". For a product already in the cart, the grid shows the cart's own line
        /// object, so quantity and stock changes appear in both places.
        /// </summary>
        private async void display_products(List<ItemsOnSale> it)
        {
            try
            {
                List<ItemsOnSale> o = new List<ItemsOnSale>();

                for (int i = 0; i < it.Count; i++)
                {
                    if (it[i].visibility == "hidden")
                        continue;

                    it[i].SalectedItem = new BaseCommand(selectItem);
                    it[i].ButtonWidth = buttonWidth;
                    it[i].AddQuantity = new BaseCommand(AddQuantity);
                    it[i].RemoveItem = new BaseCommand(RemoveItem);
                    it[i].RemoveQuantity = new BaseCommand(RemoveQuantity);

                    // Available is only cleared here, never set: a product becomes unavailable
                    // when nothing was bought or everything bought is sold, and otherwise keeps
                    // the value it came with.
                    if (it[i].bought <= it[i].sold || it[i].bought == 0)
                        it[i].Available = false;

                    // Stock is what has been bought and not yet sold, so bought 10 and sold 7
                    // gives 3.
                    it[i].stock = it[i].bought - it[i].sold;
                    it[i].AllowPriceInput = Settings.AllowPriceInput;
                    it[i].BorederColor = Settings.BorederColor;


                    if (CartItem != null && CartItem.Count > 0)
                    {
                        int x = CartItem.FindIndex(z => z.productId == it[i].productId);


                        if (x > -1)
                        {
                            // The cart line's stock is the fresh stock minus what the cart holds:
                            // stock 3 with 2 in the cart gives 1. When the cart holds more, for
                            // example 5 against 3, the result is -2 and the line is dropped from
                            // the cart.
                            CartItem[x].stock = it[i].stock - CartItem[x].Quantity;
                            CartItem[x].CartFound = true;

                            if (CartItem[x].stock < 0)
                            {
                                //remove item from cart

                                RemoveItemFromCartItem(x);
                            }
                            else
                                it[i] = CartItem[x];
                        }
                    }


                    o.Add(it[i]);
                }

                ItemsCategory = o;



                // After a held cart is restored, lines never marked CartFound are checked against
                // their stored product. No stock left removes the line, and too little lowers its
                // quantity to what is left. Going from the end keeps the lower indexes valid when
                // a line is removed.
                if (CartItem != null && CartItem.Count > 0 && IsPreserver)
                {
                    //are in cartitems but are not in item category

                    for (int i = CartItem.Count - 1; i >= 0; i--)
                    {
                        if (!CartItem[i].CartFound)
                        {
                            List<ItemsOnSale> p = await query.GetProductByIdAsync(CartItem[i].productId);
                            if (p != null && p.Count > 0)
                            {
                                p[0].stock = p[0].bought - p[0].sold;

                                if (p[0].stock <= 0)
                                {
                                    RemoveItemFromCartItem(i);
                                }
                                else if (p[0].stock < CartItem[i].Quantity)
                                    CartItem[i].Quantity = p[0].stock;

                            }
                        }
                    }
                }

                IsPreserver = false;

            }
            catch { }
        }

        /// <summary>
        /// Removes the line at x from the list CartItem points at, then reassigns through an empty
        /// list so the total and the view update.
        /// </summary>
        void RemoveItemFromCartItem(int x)
        {
            Cart = CartItem;
            Cart.RemoveAt(x);
            CartItem = new List<ItemsOnSale>();
            CartItem = Cart;
        }

        /// <summary>
        /// Runs for a category button, with the category id as parameter. Clearing the search box
        /// first empties the grid until this category's products arrive. The chosen button then
        /// turns gray and the others steel blue.
        /// </summary>
        async void _category(object obj)
        {
            SearchItem = string.Empty;
            try
            {
                selectedCategory = obj.ToString();

                List<ItemsOnSale> it = await query.GetProductsAsync(selectedCategory);
                display_products(it);



                for (int i = 0; i < Categories.Count; i++)
                {
                    if (Categories[i].categoryId.ToString() == selectedCategory)
                        Categories[i].CatButtonColour = new SolidColorBrush(Colors.Gray);
                    else
                        Categories[i].CatButtonColour = new SolidColorBrush(Colors.SteelBlue);

                }

            }
            catch { }
        }


        /// <summary>
        /// Takes one unit off the line with the given product id. The cart is re-set afterwards, so
        /// the total updates through the CartItem setter.
        /// </summary>
        void RemoveQuantity(object obj)
        {
            Cart = CartItem;

            int c = Cart.FindIndex(x =>
            x.productId == obj.ToString());

            if (c > -1)
            {
                CartItem = new List<ItemsOnSale>();

                // The unit goes back to the displayed stock, and removing the last unit drops the
                // line.
                Cart[c].stock += 1;
                if (Cart[c].Quantity > 1)
                    Cart[c].Quantity--;
                else
                    Cart.RemoveAt(c);

                CartItem = Cart;

            }

        }

        /// <summary>
        /// Drops the whole line and gives all its units back to its stock. The line can be the same
        /// object the grid shows, so the grid's stock figure rises too.
        /// </summary>
        void RemoveItem(object obj)
        {
            Cart = CartItem;
            CartItem = new List<ItemsOnSale>();
            int c = Cart.FindIndex(x => x.productId == obj.ToString());
            if (c > -1)
            {
                Cart[c].stock += Cart[c].Quantity;
                Cart.RemoveAt(c);
            }

            CartItem = Cart;
        }

        /// <summary>
        /// Adds one unit while quantity plus sold stays below bought. Example: bought 10, sold 7
        /// and quantity 2 give 9 &lt; 10, so quantity becomes 3; at 3 the check is 10 &lt; 10 and
        /// the out-of-stock message is shown.
        /// </summary>
        void AddQuantity(object obj)
        {

            int c = CartItem.FindIndex(x =>
            x.productId == obj.ToString());

            if (c > -1)
            {
                if (CartItem[c].Quantity + CartItem[c].sold < CartItem[c].bought)
                {
                    CartItem[c].Quantity++;
                    CartItem[c].stock--;
                    // The list itself is the same, so its setter does not fire and the total is
                    // recalculated explicitly.
                    updateTotal();
                }
                else
                    MessageBox.Show("Cannot add more quantity. Out of stock");
            }
        }



        /// <summary>
        /// Puts the grid product with the given id into the cart. A product already in the cart
        /// gets one more unit through AddQuantity; otherwise the grid's own object is added with
        /// quantity 1 and one unit taken off its stock. OnBarcode checks Available before calling,
        /// and this method adds whatever it finds.
        /// </summary>
        void selectItem(object obj)
        {
            ItemsOnSale d = ItemsCategory.Find(x => x.productId == obj.ToString());
            if (d != null)
            {


                bool found = false;
                if (CartItem != null && CartItem.Count > 0)
                {
                    foreach (ItemsOnSale p in CartItem)
                    {
                        if (p.productId == d.productId)
                        {
                            found = true;
                            break;
                        }
                    }

                }

                if (found)
                    AddQuantity(d.productId);
                else
                {
                    CartItem = new List<ItemsOnSale>();
                    d.UniqueKey = DateTime.Now.Ticks.ToString();
                    d.Quantity = 1;
                    d.stock -= 1;
                    Cart.Add(d);
                    CartItem = Cart;
                }

            }

        }


        /// <summary>
        /// The setter notifies only when a different list is assigned, not when the current one is
        /// edited.
        /// </summary>
        List<CategoryButton> categories;
        public List<CategoryButton> Categories
        {
            get
            {
                return categories;
            }
            set
            {
                if (categories != value)
                {
                    categories = value;
                    OnPropertyChanged("Categories");
                }
            }
        }
        List<ItemsOnSale> items;
        public List<ItemsOnSale> Items
        {
            get
            {
                return items;
            }
            set
            {
                if (items != value)
                {
                    items = value;
                    OnPropertyChanged("Items");
                }
            }
        }

        /// <summary>
        /// Products shown in the grid; null clears it, and like the other list setters it notifies
        /// only on a new reference.
        /// </summary>
        List<ItemsOnSale> itemsCategory;
        public List<ItemsOnSale> ItemsCategory
        {
            get
            {
                return itemsCategory;
            }
            set
            {
                if (itemsCategory != value)
                {
                    itemsCategory = value;
                    OnPropertyChanged("ItemsCategory");
                }
            }
        }

        /// <summary>
        /// Working cart list. CartItem normally refers to this same object, and the cart methods
        /// change it in place before reassigning CartItem.
        /// </summary>
        List<ItemsOnSale> Cart = new List<ItemsOnSale>();
        string calculateTotal;
        /// <summary>
        /// Any new value written here recomputes the total from the current lines; the text itself
        /// is only stored.
        /// </summary>
        public string CalculateTotal
        {
            get
            {
                return calculateTotal;
            }
            set
            {
                if (value != calculateTotal)
                {
                    calculateTotal = value;
                    updateTotal();
                    OnPropertyChanged("CalculateTotal");
                }
            }
        }

        double _total = 0;
        string total = "0.00";
        /// <summary>
        /// Sums each line's Total into _total and formats it through Helper.CurrencyFormat; the
        /// Total setter reacts only if the formatted text changed.
        /// </summary>
        void updateTotal()
        {
            _total = 0;
            foreach (ItemsOnSale i in CartItem)
            {
                _total += i.Total;
            }
            Total = Helper.CurrencyFormat(_total);
        }

        List<ItemsOnSale> cartItem;
        /// <summary>
        /// The setter recomputes the total only when a different list is assigned.
        /// </summary>
        public List<ItemsOnSale> CartItem
        {
            get
            {
                return cartItem;
            }
            set
            {
                if (cartItem != value)
                {
                    cartItem = value;
                    updateTotal();
                    OnPropertyChanged("CartItem");
                }
            }
        }

        /// <summary>
        /// A changed total enables the sale button only when it is above 0, and resets Paid to the
        /// whole total, which recomputes the balance. Example: lines of 40 and 60 give 100, so Paid
        /// becomes 100 and the balance 0.
        /// </summary>
        public string Total
        {
            get
            {
                return total;
            }
            set
            {

                if (value != total)
                {
                    total = value;
                    ButtonEnable = false;
                    if (_total > 0)
                    {
                        ButtonEnable = true;

                    }

                    Paid = _total;
                    OnPropertyChanged("Total");
                }
            }
        }

        /// <summary>
        /// balance is the formatted text. _balance is static, so every instance of this class
        /// shares it, and it holds the amount still owed after payment and discount.
        /// </summary>
        string balance = "0.00";
        static double _balance = 0;


        double paid = 0;
        double discounts = 0;


        /// <summary>
        /// Each change runs calculate_balance.
        /// </summary>
        public double Paid
        {
            get
            {
                return paid;
            }
            set
            {
                SetProperty(ref paid, value, "Paid", calculate_balance);
            }
        }

        /// <summary>
        /// Each change runs calculate_discount.
        /// </summary>
        public double Discounts
        {
            get { return discounts; }
            set
            {
                SetProperty(ref discounts, value, "Discounts", calculate_discount);
            }
        }

        /// <summary>
        /// Keeps the balance fixed and takes the discount out of the paid amount. A discount larger
        /// than total minus balance, which is what paid and the previous discount cover, is refused
        /// and reset to 0 through the setter. Example: total 100, paid 100 and balance 0 with a
        /// discount of 10 give Paid 90 and a balance still 0. With paid 60 and balance 40, a
        /// discount of 70 is refused and Paid stays 60.
        /// </summary>
        private void calculate_discount()
        {
            if (Discounts > (_total - _balance))
            {
                MessageBox.Show("invalide input");
                Discounts = 0;
            }
            Paid = _total - (Discounts + _balance);
        }

        public string Balance
        {
            get
            {
                return balance;
            }
            set
            {
                SetProperty(ref balance, value, "Balance");
            }
        }



        /// <summary>
        /// Caps Paid at total minus discount, writing the capped value back through the Paid
        /// setter; the balance is whatever neither covers. Example: with total 100 and discount 10,
        /// Paid 95 is cut to 90 with balance 0, while Paid 50 leaves a balance of 40.
        /// </summary>
        private void calculate_balance()
        {
            if (Paid > (_total - Discounts))
            {
                MessageBox.Show("invalide input");
                Paid = _total - Discounts;
            }

            _balance = _total - (Paid + Discounts);
            Balance = Helper.CurrencyFormat(_balance);
        }


        /// <summary>
        /// Enables the sale button. The Total setter sets it only when the total is above 0, and
        /// SaveandPrint clears it while a sale is being saved.
        /// </summary>
        bool buttonEnable = false;
        public bool ButtonEnable
        {
            get
            {
                return buttonEnable;
            }
            set
            {
                if (value != buttonEnable)
                {
                    buttonEnable = value;
                    OnPropertyChanged("ButtonEnable");
                }
            }
        }
    }
}
