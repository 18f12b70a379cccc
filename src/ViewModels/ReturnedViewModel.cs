/*
 * Records product returns against sales in two steps: the user picks a day, then picks a sale from
 * that day's list. LoadRecords fills Products with that day's sales and gives each row a Print
 * command that calls SelectedProduct, which highlights the row and makes it the current Product.
 * saveReturn validates the form fields against Product, posts the return to the server, and only
 * after the server accepts it stores the return locally and reduces the sale's quantity and
 * amount. Changing Date reloads the list, and changing ReturnedQty re-checks it against the sold
 * quantity.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Prinotix.ViewModels
{
    class ReturnedViewModel : BasedNotificationChange, IPageViewModel
    {
        public ICommand SaveReturn { get; set; }
        private bool buttonEnable = true;
        /// <summary>
        /// Product starts as an empty Records so the form has an object to read before any row is
        /// picked; LoadRecords then loads today's sales.
        /// </summary>
        public ReturnedViewModel()
        {
            Product = new Records();
            SaveReturn = new BaseCommand(saveReturn);
            LoadRecords();
        }

        public bool ButtonEnable { 
            get { return buttonEnable; }
            set { 
                if(value != buttonEnable)
                {
                    buttonEnable = value; OnPropertyChanged("ButtonEnable");
                }
            } 
        }
        /// <summary>
        /// Only sales that already have a server id can be returned; the checks run in order and
        /// stop at the first failure, before any request is made.
        /// </summary>
        async void saveReturn(object obj)
        {
            if (Product != null && Product.serverId > 0)
            {
                // Any existing return stored for this sale blocks a second one, whatever quantity
                // it covered.
                var returns = await query.GetReturnAsync(Product.saleId);
                if(returns.Count > 0)
                {
                    MessageBox.Show("You have already return this item");
                    return;
                }
                if(ReturnedQty <= 0)
                {
                    MessageBox.Show("Please provide quantity");
                    return;
                }
                if (ReturnedQty >Product.quantity)
                {
                    MessageBox.Show("Quantity returned is more than quantity sold");
                    return;
                }
                if (string.IsNullOrEmpty(ReasonForReturn))
                {
                    MessageBox.Show("Please provide reasons");
                    return;
                }
                // The button stays disabled while the request and the local writes run, so a
                // second click cannot post the same return twice.
                ButtonEnable = false;
                Dictionary<string, string> post = new Dictionary<string, string>() { { "quantity", ReturnedQty.ToString() },{ "reasons", ReasonForReturn },{ "sale",Product.serverId.ToString() },{ "user", Helper.User.userId.ToString()} };
                var content = new FormUrlEncodedContent(post);
                var result = await ServerRequest.SendRequest<ServerModel>("returned/", HttpMethod.Post, content);
                // The server's message carries the new return's server id, so it must parse to a
                // positive number.
                if (result != null && result.success && Convert.ToInt32(result.message) > 0)
                {
                    Returns r = new Returns() { reasons = ReasonForReturn, returnedDate = DateTime.Now.ToString("yyyy-MM-dd"), returnedquantity = ReturnedQty, salesId = Product.saleId, serverId = Convert.ToInt32(result.message) };
                    try
                    {
                        int i = await query.SaveReturnAsync(r);
                        if (i > 0)
                        {
                            // The sale row is rewritten with what remains, for example 5 sold at a
                            // unit price of 2.5 with 2 returned leaves quantity 3 and amount 7.5.
                            int qty = Product.quantity - ReturnedQty;
                            double amt = Product.unitPrice * qty;
                            await query.update_table("Sale", "quantity", qty.ToString(), Product.saleId.ToString(), "saleId");
                            await query.update_table("Sale", "amount", amt.ToString(), Product.saleId.ToString(), "saleId");
                        }
                        MessageBox.Show("Saved");
                    } catch (Exception ex) { MessageBox.Show(ex.Message); }
                }
                else
                    MessageBox.Show(result?.message ?? "Unable to save return");
                ButtonEnable = true;
            }
        }
        List<Records> products;
        public List<Records> Products
        {
            get => products;
            set => SetProperty(ref products, value);
        }
        string fromDate = DateTime.Now.ToString("yyyy-MM-dd");
        public string Date
        {
            get
            {
                try
                {
                    DateTime d = DateTime.Parse(fromDate.Trim());
                    fromDate = d.ToString("yyyy-MM-dd");
                }
                catch
                {
                    fromDate = DateTime.Now.ToString("yyyy-MM-dd");
                }
                return fromDate; 
            }
            set
            {
                SetProperty(ref fromDate, value, "Date", LoadRecords);
            }
        }
        Services.Query query = new Services.Query();
        async void LoadRecords()
        {
            // Date parses to midnight while earliestDate keeps the current time of day, so with
            // allowreturn set to 7 a day exactly seven days back is already rejected; on rejection
            // Products keeps its previous list.
            var earliestDate = DateTime.Now.AddDays(-Helper.SystemSettings.allowreturn);
            if (earliestDate > Convert.ToDateTime(Date))
            {
                MessageBox.Show("Date exceeed maximun permitted days");
                return;
            }
            var sales = await query.GetSalesAsync(Date, Date, "");
            // Rows are numbered from 1 in the order the query returns them.
            int c = 1;
            foreach (var item in sales)
            {
                item.Print = new BaseCommand(SelectedProduct);
                item.sn = c;
                c++;
            }
            Products = sales;
        }
        Visibility viewSelectedProduct = Visibility.Collapsed;
        public Visibility ViewSelectedProduct
        {
            get => viewSelectedProduct;
            set => SetProperty(ref viewSelectedProduct, value);
        }
        void SelectedProduct(object obj)
        {
            // Every row is reset to transparent first, so only the matching row ends up
            // highlighted.
            for (int i = 0; i < Products.Count; i++)
            {
                Products[i].Active = new SolidColorBrush(Colors.Transparent);
                if (Products[i].saleId == Convert.ToInt32(obj.ToString()))
                {
                    Products[i].Active = new SolidColorBrush(Colors.White);
                    // Sales not yet on the server are highlighted but not selected, so Product
                    // keeps its earlier value.
                    if (Products[i].serverId == 0)
                    {
                        MessageBox.Show("You have to upload this sale to the server before you can perform this operation");
                    }
                    else
                    {
                        Product = Products[i];
                        if (ViewSelectedProduct == Visibility.Collapsed)
                            ViewSelectedProduct = Visibility.Visible;
                    }
                }
            }
        }
        string reasonForReturn;
        public string ReasonForReturn
        {
            get => reasonForReturn;
            set => SetProperty(ref reasonForReturn, value);
        }
        Records product;
        public Records Product
        {
            get => product;
            set => SetProperty(ref product, value);
        }
        int returnedQty = 0;
        public int ReturnedQty
        {
            get => returnedQty;
            set => SetProperty(ref returnedQty, value, "ReturnedQty", OnChangeQuantity);
        }
        /// <summary>
        /// Resetting to 0 runs the setter again, which ends the check because 0 never exceeds the
        /// sold quantity.
        /// </summary>
        void OnChangeQuantity()
        {
            if (Product != null)
            {
                if (ReturnedQty > Product.quantity)
                {
                    MessageBox.Show($"Entered quantity {ReturnedQty} is greater than sold quantity {Product.quantity}");
                    ReturnedQty = 0;
                }
            }
        }
    }
}
