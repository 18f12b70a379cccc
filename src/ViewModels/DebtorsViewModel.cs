/*
 * Lists debtors merged by phone, and for a chosen debtor shows each sale's items beside its
 * payments, with a Pay command that records a payment and reloads. load_debtors folds the query
 * rows into one Debtor per phone, joining distinct identifiers with commas and summing totals.
 * _SelectedDebtor then queries payments and items by that joined identifier and builds one
 * Payments entry per sale. The last selected phone is kept so a reload after a payment reselects
 * the same debtor, and the static AllDebtors holds the full list that Search filters.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Prinotix.ViewModels
{
    class DebtorsViewModel:BasedNotificationChange, IPageViewModel
    {
        List<Debtor> _debtors;
        static List<Debtor> AllDebtors;
        List<Payments> _purchaseDetails;
        private string search;
        Query query = new Query();

        public DebtorsViewModel()
        {
            load_debtors();
        }

        /// <summary>
        /// Merging depends on rows with the same phone being adjacent, since a phone met again
        /// after a different one starts a new entry. Example: rows P1 10 id a, P1 5 id b, P2 3 id c
        /// give P1 with total 15 and identifier "a,b", and P2 with 3 and "c".
        /// </summary>
        private async void load_debtors()
        {
            List<Debtor> debts = await query.GetDebtorsAsync();
            string p = "";
            List<string> identifiers = new List<string>();
            List<Debtor> deb = new List<Debtor>();
            if (debts != null && debts.Count > 0)
            {
                // The first row is seeded here and visited again by the loop, which adds its total
                // once and skips its identifier as already present.
                deb.Add(debts[0]);
                identifiers.Add(debts[0].identifier);
                p = debts[0].phones;

                double t = 0;

                foreach (Debtor d in debts)
                {
                    if (p != d.phones)
                    {
                        // Closes the finished entry before the next phone's row is added, since
                        // set_debtors_values writes to the last item.
                        set_debtors_values(ref deb, t, identifiers);
                        p = d.phones;
                        deb.Add(d);
                        identifiers = new List<string>();
                        t = 0;
                    }

                    t += d.total;
                    if (!identifiers.Contains(d.identifier))
                        identifiers.Add(d.identifier);


                }

                // The final group is closed after the loop.
                set_debtors_values(ref deb, t, identifiers);



            }

            debtors = deb;
            AllDebtors = deb;

            // After a reload, reselects the debtor last chosen so the details panel is rebuilt.
            if (!String.IsNullOrEmpty(selectedPhone))
                _SelectedDebtor(selectedPhone);
        }

        string selectedPhone = null;

        /// <summary>
        /// The summed total and joined identifiers overwrite the fields of the first row kept for
        /// that phone.
        /// </summary>
        private void set_debtors_values(ref List<Debtor> deb, double t,List<string> identifiers) {
            deb[deb.Count - 1].SelectedDebtor = new BaseCommand(_SelectedDebtor);
            deb[deb.Count - 1].identifier = String.Join(",", identifiers);
            deb[deb.Count - 1].total = t;
        }


        private async void _SelectedDebtor(object obj)
        {
            // Stored before the lookup so load_debtors can reselect this phone after a payment.
            selectedPhone=obj.ToString();

            List<Debtor> d = debtors;
            int i = d.FindIndex(x => x.phones == obj.ToString());
            if (i > -1)
            {
                for (int x = 0; x < d.Count; x++)
                {
                    if (i == x)
                        d[x].Active = new SolidColorBrush(Colors.White);

                    else
                        d[x].Active = new SolidColorBrush(Colors.Transparent);
                }

                debtors = null;
                debtors = d;

                // The identifier passed is the comma-joined list built in load_debtors.
                List<Payments> pay = await query.GetPaymentsAsync(d[i].identifier);
                List<PurchaseItems> items = await query.GetPurchaseItemsAsync(d[i].identifier);
                string id = "";
                double total = 0;
                List<Payments> payList = new List<Payments>();

                // A sale is handled only when its salesIdentifier differs from the row before, and
                // its payments are then gathered at once with FindAll, so payments should arrive
                // grouped by sale.
                for (int x = 0; x < pay.Count; x++)
                {
                    if (id != pay[x].salesIdentifier)
                    {
                        total = 0;
                        // Items of this sale; their amounts sum to the sale total.
                        List<PurchaseItems> px = items.FindAll(z => z.groupIdentifier == pay[x].salesIdentifier);

                        if (px != null)
                        {
                            foreach (PurchaseItems n in px)
                                total += n.amount;

                            // append paymentDate and paid from list of payments
                            double sum = 0;
                            double discount = 0;
                            List<Payments> dx = pay.FindAll(z=>z.salesIdentifier== pay[x].salesIdentifier);
                            for (int o = 0; o < dx.Count; o++)
                            {
                                // paid is reduced by the discount on the shared objects. Those
                                // objects are still held by pay.
                                dx[o].paid = dx[o].paid - dx[o].discounts;
                                sum += dx[o].paid;
                                discount += dx[o].discounts;
                                // The "on " prefix also goes onto the shared objects.
                                dx[o].paymentDate = "on " + dx[o].paymentDate;
                            }

                            int t = 0;
                            // Pads the shorter of the items and payments lists with zero rows so
                            // both columns line up; for example 3 items and 1 payment add 2 empty
                            // payments.
                            if (dx.Count > px.Count)
                            {
                                t = dx.Count - px.Count;
                                for (int xx = 0; xx < t; xx++)
                                    px.Add(new PurchaseItems
                                    {
                                        amount = 0,
                                        unitPrice = 0
                                    });
                            }
                            else{
                                t = px.Count - dx.Count;
                                for (int xx = 0; xx < t; xx++)
                                    dx.Add(new Payments
                                    {
                                        paid = 0,
                                        paymentDate = ""
                                    });
                            }

                            string discountText = discount > 0 ? "Discount: " + Helper.CurrencyFormat(discount) : "";
                            // A bold summary row ends each column: the paid sum with the discount
                            // text for payments, and the item total for items.
                            dx.Add(new Payments
                            {
                                paid = sum,
                                paymentDate = discountText,
                                fontWeight = FontWeights.Bold
                            });

                            px.Add(new PurchaseItems
                            {
                                amount=total,
                                fontWeight = FontWeights.Bold
                            });
                            // balance starts as what is still owed, total minus paid and
                            // discounts; for example total 100, paid 60 after the discount and
                            // discount 10 give 30. _Pay uses balance as the amount of the new
                            // payment.
                            payList.Add(new Payments {
                                data=dx,
                                paymentDate= px[0].soldDate,
                                purchaseItems= px,
                                balance = total- (sum+discount),
                                Pay = new BaseCommand(_Pay),
                                salesIdentifier= px[0].groupIdentifier,
                                paid= sum,
                                discounts = discount,
                                total=total}) ;

                        }

                        id = pay[x].salesIdentifier;
                    }
                }

                purchaseDetails = new List<Payments>();

                purchaseDetails = payList;
            }
        }

        /// <summary>
        /// Pay command target; obj is the sale identifier. The amount saved is the entry's balance,
        /// which may not exceed total minus paid minus discounts.
        /// </summary>
        private async void _Pay(object obj)
        {
            int i = purchaseDetails.FindIndex(x => x.salesIdentifier == obj.ToString());
            if (i > -1) {

                double bal = (purchaseDetails[i].total - purchaseDetails[i].paid - purchaseDetails[i].discounts);

                if (purchaseDetails[i].balance > bal)
                {
                    MessageBox.Show("amount entered is more than the balance");
                    return;
                }
                // The button is disabled while saving and enabled again only if the save throws.
                purchaseDetails[i].ButtonEnable = false;
                Payments p = new Payments()
                {
                    paid = purchaseDetails[i].balance,
                    salesIdentifier = obj.ToString(),
                    paymentDate = DateTime.Now.ToString("yyyy-MM-dd"),
                    paymentTime = DateTime.Now.ToString("hh:mm:ss tt")
                };

                try {
                    await query.SavePaymentAsync(p);
                    MessageBox.Show("saved");
                    // On success the details are cleared and load_debtors runs again, which
                    // reselects the stored phone and rebuilds them.
                    purchaseDetails = new List<Payments>();
                    load_debtors();
                }
                catch (Exception ex)
                {
                    purchaseDetails[i].ButtonEnable = true;
                    MessageBox.Show(ex.Message);
                }
            }
        }


        public List<Debtor> debtors
        {
            get { return _debtors; }
            set { SetProperty(ref _debtors, value); }
        }


        public List<Payments> purchaseDetails
        {
            get { return _purchaseDetails; }
            set { SetProperty(ref _purchaseDetails, value); }
        }

        public string Search
        {
            get { return search; }
            set { SetProperty(ref search, value, search_debtors); }
        }

        void search_debtors()
        {
            debtors = AllDebtors;
            if (!String.IsNullOrEmpty(Search))
            {
                // Case-insensitive name match against the full list; an empty search restores it.
                List<Debtor> c = AllDebtors.FindAll(x => x.name.ToLower().Contains(Search.ToLower()));
                debtors = c;
            }
        }
    }
}
