using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Prinotix.Models;
using Prinotix.ViewModels;
using Xunit;

namespace Prinotix.Tests
{
    /// <summary>
    /// The pages whose view models load without WPF, driven as their views drive them.
    /// </summary>
    public class ViewModelTests
    {
        /// <summary>
        /// The view models load in the background. This polls every 20 ms for up to 5 s, then
        /// asserts, so a timeout fails the test instead of passing on.
        /// </summary>
        private static async Task Until(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
                await Task.Delay(20);
            Assert.True(done());
        }

        [Fact]
        public async Task A_quotation_takes_a_product_once_at_its_price_and_quantity()
        {
            var query = Store.Fresh();
            await query.SaveCategoryAsync(new List<Category> { new Category { categoryId = 1, category = "Stationery" } });
            await query.SaveProductAsync(new List<Product> { new Product { productId = "P1", product = "Blue pen", unitSalePrice = 150, categoriesId = 1, company = "Bic" } });
            var vm = new QuotationViewModel();
            // The product list for a category is loaded only after a category is chosen.
            await Until(() => vm.Categories != null);

            vm.SelectedCategory = vm.Categories[0];
            await Until(() => vm.ItemsCategory != null);
            vm.ItemsCategory[0].SalectedItem.Execute("P1");
            vm.Quantity = 3;
            vm.AddQuotation.Execute(null);
            // The second add must not make a second line.
            vm.AddQuotation.Execute(null);

            var line = Assert.Single(vm.Quotations);
            // 3 × 150 = 450, shown in naira with two decimals.
            Assert.Equal(("Blue pen", 3, "₦450.00"), (line.item, line.quantity, line.total));
            line.removeItem.Execute("P1");
            Assert.Empty(vm.Quotations);
        }

        [Fact]
        public async Task Debtors_are_one_entry_per_customer_with_all_their_unpaid_sales()
        {
            var query = Store.Fresh();
            await query.SaveProductAsync(new List<Product> { new Product { productId = "A", product = "pen" } });
            await query.SaveAllCustomerAsync(new List<Customer> { new Customer { phones = "0801", name = "ada" }, new Customer { phones = "0802", name = "bola" } });
            await query.SaveAllSalesAsync(new List<Sale> { Store.Sale("A", 5, 500, "0801", "g1"), Store.Sale("A", 2, 200, "0801", "g2"), Store.Sale("A", 1, 100, "0802", "g3") });
            await query.SaveAllPaymentAsync(new List<Payments> { new Payments { paid = 300, salesIdentifier = "g1" }, new Payments { paid = 100, salesIdentifier = "g2" }, new Payments { paid = 50, salesIdentifier = "g3" } });

            var vm = new DebtorsViewModel();
            await Until(() => vm.debtors != null);

            Assert.Equal(2, vm.debtors.Count);
            var ada = vm.debtors.Find(x => x.phones == "0801");
            // ada owes 200 on g1 and 100 on g2, 300 in one entry, while bola owes 50 on g3.
            Assert.Equal(300, ada.total);
            // The order of the joined identifiers is not fixed, so they are sorted before
            // comparing.
            Assert.Equal(new[] { "1", "2" }, ada.identifier.Split(',').OrderBy(x => x));
        }
    }
}
