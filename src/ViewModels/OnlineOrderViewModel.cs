/*
 * Lists customers with pending online orders, shows the selected customer's orders grouped by
 * date, and turns a confirmed order into local sales. Construction loads the customers. Selecting
 * one fetches that customer's order lines, groups them into orders and loads local stock for their
 * products. Confirming checks the order against that stock, asks the server to confirm, then saves
 * the sales, a payment and a customer record locally and reloads the orders. Search filters a
 * static copy of the full customer list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;

namespace Prinotix.ViewModels
{
    class OnlineOrderViewModel : BasedNotificationChange, IPageViewModel
    {
        private List<OnlineCustomer> _customers;

        /// <summary>
        /// Starts as an empty customer; _ConfirmOrder reads its phone, id, name and address.
        /// </summary>
        private OnlineCustomer SelectedCustomer = new OnlineCustomer();

        private List<CustomerOrder> myOrder;

        private Visibility busyVisibility;

        /// <summary>
        /// Local stock for the products in the loaded orders; _ConfirmOrder checks quantities
        /// against it.
        /// </summary>
        private List<ItemsOnSale> Products;

        private List<string> ProductIds;
        private List<Sale> SaleList;

        private string customerId;

        private string search;

        private Query query = new Query();

        /// <summary>
        /// loaddata is async void, so the list fills after the constructor returns.
        /// </summary>
        public OnlineOrderViewModel()
        {
            loaddata();
        }

        /// <summary>
        /// Numbers customers from 1 for display and wires each selection command. The items are
        /// changed in place.
        /// </summary>
        private void set_data(List<OnlineCustomer> data)
        {
            int count = 1;
            foreach (OnlineCustomer cus in data)
            {
                cus.SelectedCustomer = new BaseCommand(_SelectedCustomer);
                cus.Active = new SolidColorBrush(Colors.Transparent);
                cus.sn = count;
                count++;
            }
            // Both properties hold the same list, so the brushes set on selection also show up in
            // search results.
            Customers = data;
            AllCustomers = data;
        }

        private async void loaddata()
        {

            BusyVisibility = Visibility.Visible;
            OnlineCustomerData result = await ServerOperations.get_online_order_notice<OnlineCustomerData>();
            // A successful response with no customers shows nothing; only a null or unsuccessful
            // result shows a message.
            if (result != null && result.data != null && result.data.Count > 0)
            {
                set_data(result.data);
            }
            else
            {
                try
                {
                    // A null result is a request that did not reach the server.
                    if(result == null || !result.success)
                        MessageBox.Show(result?.message ?? "operation failed please try again.");
                }
                catch { }
            }
            BusyVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Records the group under the current CustomerId, keeping the total both as a number and
        /// in currency format.
        /// </summary>
        private void add_customer_order(ref List<CustomerOrder> orders, string date, List<OnlineOrder> items, double total)
        {
            orders.Add(new CustomerOrder()
            {
                OrderDate = date,
                OrderItems = items,
                CustomerId = CustomerId,
                ConfirmOrder = new BaseCommand(_ConfirmOrder),
                Total = total,
                CurrencyTotal = Helper.CurrencyFormat(total)
            });
        }

        /// <summary>
        /// Clears MyOrder first so the previous customer's orders vanish while loading. Request
        /// failures are swallowed by the outer catch and leave MyOrder null.
        /// </summary>
        private async Task loadCustomerOrder()
        {
            MyOrder = null;
            try
            {
                Dictionary<string, string> post = new Dictionary<string, string>(){
                    { "opx", "order" },
                    { "customer", CustomerId },
                };

                // tell the server the any other thing using opx
                HttpContent content = new FormUrlEncodedContent(post);
                OnlineOrderData result = await ServerRequest.SendRequest<OnlineOrderData>("customerOnlineOrder", HttpMethod.Post, content);
                if (result != null && result.data != null && result.data.Count > 0)
                {
                    ProductIds = new List<string>();
                    Products = new List<ItemsOnSale>();
                    try
                    {
                        List<CustomerOrder> orders = new List<CustomerOrder>();
                        List<OnlineOrder> items = new List<OnlineOrder>();
                        // Lines with the same orderDate form one order only when they are next to
                        // each other. For dates A, A, B, A there are three orders: A with 2 lines,
                        // B with 1, and A with 1.
                        string date = result.data[0].orderDate;
                        double total = 0;
                        for (int i = 0; i < result.data.Count; i++)
                        {
                            if (i > 0 && date != result.data[i].orderDate)
                            {
                                add_customer_order(ref orders, date, items, total);
                                items = new List<OnlineOrder>();
                                total = 0;
                            }

                            date = result.data[i].orderDate;
                            items.Add(result.data[i]);
                            total += result.data[i].amount;
                            ProductIds.Add(result.data[i].productsId);
                        }

                        // The last group has no following date change to close it, so it is added
                        // here.
                        if (items.Count > 0)
                            add_customer_order(ref orders, date, items, total);

                        MyOrder = orders;
                        // Product ids are joined with commas, repeats included, for one stock
                        // query.
                        Products = await query.GetProductsInAsync(string.Join(",", ProductIds.ToArray()));
                    }
                    catch (Exception ex)
                    {
                        // Without the stock there is no check, so no order is offered to confirm.
                        MyOrder = null;
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            catch { }
            
        }

        /// <summary>
        /// IsBusy blocks a second selection while a customer's orders are loading.
        /// </summary>
        private async void _SelectedCustomer(dynamic obj)
        {
            if (IsBusy)
                return;

            int index = Customers.FindIndex(x => x.customerId == obj.ToString());
            if (index > -1)
            {
                SelectedCustomer = Customers[index];
                IsBusy = true;
                BusyVisibility = Visibility.Visible;
                CustomerId = Customers[index].customerId;

                for (int i = 0; i < Customers.Count; i++)
                {
                    Customers[i].Active = new SolidColorBrush(Colors.Transparent);
                }

                Customers[index].Active = new SolidColorBrush(Colors.White);
                // The brushes were changed on the existing items. Setting the property to null and
                // back gives the setter two changes, so the list view redraws.
                var list = Customers;
                Customers = null;
                Customers = list;

                // Orders are fetched only when the contact has a website.
                if (Helper.OurContact.website != null)
                {
                    await loadCustomerOrder();
                }
                
                IsBusy = false;
                BusyVisibility = Visibility.Collapsed;
            }
        }

        public Visibility BusyVisibility { get => busyVisibility; set => SetProperty(ref busyVisibility, value); }

        /// <summary>
        /// Picks the first order with the given date. Lines whose product is missing from the stock
        /// list are not checked but are still sold. Any shortage stops the confirmation before the
        /// server call; otherwise the server confirms first and local saves follow.
        /// </summary>
        private async void _ConfirmOrder(dynamic obj)
        {
            CustomerOrder order = MyOrder.Find(x => x.OrderDate == obj.ToString());
            if (order == null)
            {
                MessageBox.Show("no data found");
                return;
            }

            BusyVisibility = Visibility.Visible;

            bool goahead = true;
            string error = "The following product(s) is out of stock:\n";

            SaleList = new List<Models.Sale>();

            // The invoice number is precise to the second. The tick-based group identifier links
            // these sales to the payment saved below.
            string serialNum = "online " + DateTime.Now.ToString("yyyyMMddHHmmss");
            string date = DateTime.Now.ToString("yyyy-MM-dd");
            
            string groupIdentifier = "online " + DateTime.Now.Ticks.ToString() + " " + ServerRequest.SerialNumber;

            foreach (OnlineOrder o in order.OrderItems)
            {
                int index = Products.FindIndex(x => x.productId == o.productsId);
                if (index > -1)
                {
                    if (Products[index].AvalableQuantity < o.quantity)
                    {
                        goahead = false;
                        // Each short line adds the product name, the available quantity and the
                        // ordered quantity: 3 in stock against 5 ordered appends "<product>3 <=>
                        // 5".
                        error += Products[index].product + string.Format("{0} <=> {1}\n", Products[index].AvalableQuantity, o.quantity);
                    }
                }

                SaleList.Add(new Sale()
                {
                    invoiceNumber = serialNum,
                    unitPrice = o.price,
                    soldDate = date,
                    quantity = o.quantity,
                    productsId = o.productsId,
                    groupIdentifier = groupIdentifier,
                    amount = o.amount,
                    customersId = !string.IsNullOrEmpty(SelectedCustomer.phone) ? SelectedCustomer.phone : "0",
                    usersId = Helper.User.userId,
                });

            }
            if (!goahead)
            {
                MessageBox.Show(error);
                BusyVisibility = Visibility.Collapsed;
                return;
            }

            Dictionary<string, string> post = new Dictionary<string, string>(){
                    { "opx", "confirm order" },
                    { "groupIdentifier", groupIdentifier },
                    { "date", order.OrderDate },
                    { "customer", SelectedCustomer.customerId },
                };

            // tell the server the any other thing using opx
            HttpContent content = new FormUrlEncodedContent(post);
            Models.Online result = await ServerRequest.SendRequest<Models.Online>("customerOnlineOrder", HttpMethod.Post, content);
            // Local sales and payment are saved only when the server reports success with a
            // positive data value.
            if (result != null && result.success && result.data > 0)
            {
                await query.SaveAllSalesAsync(SaleList);
                // record the payment
                Payments p = new Payments()
                {
                    paid = order.Total,
                    paymentTime = DateTime.Now.ToString("hh:mm:ss tt"),
                    salesIdentifier = groupIdentifier,
                    paymentDate = date,
                };

                await query.SavePaymentAsync(p);


                //Save the customer
                Customer c = new Customer()
                {
                    address = SelectedCustomer.address,
                    phones = SelectedCustomer.phone,
                    name = SelectedCustomer.name
                };
                // Zero here is passed as the id of a new local customer; a failed save is ignored.
                c.customerId = 0;
                try
                {
                    await query.SaveCustomerAsync(c);
                }
                catch { }

                // reload the orders
                await loadCustomerOrder();
            }
            else
                MessageBox.Show("operation failed please try again.");
            BusyVisibility = Visibility.Collapsed;
        }

        public List<OnlineCustomer> Customers
        {
            get => _customers;
            set
            {
                SetProperty(ref _customers, value);
            }
        }

        public List<CustomerOrder> MyOrder { get => myOrder; set => SetProperty(ref myOrder, value); }

        public string CustomerId { get => customerId; set => SetProperty(ref customerId, value); }

        /// <summary>
        /// Each change of the search text refilters the list through search_customers.
        /// </summary>
        public string Search { get => search; set=>SetProperty(ref search,value,search_customers); }
        /// <summary>
        /// Static, so it is shared by all instances and holds the list from the latest set_data.
        /// </summary>
        private static List<OnlineCustomer> AllCustomers;
        /// <summary>
        /// Matches case-insensitively anywhere in the name. An empty search restores the full list.
        /// </summary>
        private void search_customers()
        {
            Customers = AllCustomers; 
            if (!string.IsNullOrEmpty(Search) && AllCustomers != null)
            {
                List<OnlineCustomer> cus = AllCustomers.FindAll(x => x.name.ToLower().Contains(Search.ToLower()));
                Customers = cus;
            }
        }

    }
}
