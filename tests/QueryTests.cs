using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinotix.Models;
using SQLite;
using Xunit;

namespace Prinotix.Tests
{
    /// <summary>
    /// The local store as the view models use it, each test on a new database file.
    /// </summary>
    public class QueryTests
    {
        /// <summary>
        /// Gross counts every saved sale whatever its date, while today's list counts only sales
        /// dated today.
        /// </summary>
        [Fact]
        public async Task Dashboard_figures_follow_the_saved_sales()
        {
            var query = Store.Fresh();
            await query.SaveProductAsync(new List<Product> { new Product { productId = "A", product = "pen" }, new Product { productId = "B", product = "ink" } });
            await query.SaveCustomerAsync(new Customer { phones = "0801", name = "ada" });
            await query.SaveCustomerAsync(new Customer { phones = "0802", name = "bola" });
            var older = Store.Sale("B", 1, 20, "0801", "g3");
            older.soldDate = "2026-01-01";
            // The older sale keeps its group g3 apart from the two sales made today.
            await query.SaveAllSalesAsync(new List<Sale> { Store.Sale("A", 2, 200, "0801"), Store.Sale("B", 5, 100, "0802", "g2"), older });

            var gross = (await query.GetGrossSalesAsync())[0];
            var king = (await query.GetKingCustomerAsync())[0];
            var best = (await query.GetHighestSoldItemAsync())[0];

            // Gross value is the sum of amounts across all dates (200 + 100 + 20 = 320), and info
            // is the sum of quantities (2 + 5 + 1 = 8).
            Assert.Equal(320, double.Parse(gross.value));
            Assert.Equal(8, double.Parse(gross.info));
            // The top customer goes by amount: ada has 200 + 20 = 220 against bola's 100.
            Assert.Equal(("ada", 220.0), (king.info, double.Parse(king.value)));
            // The best item goes by quantity: ink sold 5 + 1 = 6 against pen's 2, though pen took
            // more money (200 against 120).
            Assert.Equal("ink", best.info);
            // Only groups sold today appear, in saved order, so the older g3 is left out.
            Assert.Equal(new[] { "g1", "g2" }, (await query.GetTodaySales()).Select(x => x.groupIdentifier));
        }

        [Fact]
        public async Task A_debtor_owes_the_sales_less_the_payments_and_lists_both()
        {
            var query = Store.Fresh();
            await query.SaveProductAsync(new List<Product> { new Product { productId = "A", product = "pen" }, new Product { productId = "B", product = "ink" } });
            await query.SaveCustomerAsync(new Customer { phones = "0801", name = "ada" });
            await query.SaveCustomerAsync(new Customer { phones = "0802", name = "bola" });
            // Group g1 holds two lines for ada (500 + 300 = 800), and g2 is bola's single line of
            // 100.
            await query.SaveAllSalesAsync(new List<Sale> { Store.Sale("A", 5, 500, "0801", "g1"), Store.Sale("B", 3, 300, "0801", "g1"), Store.Sale("A", 1, 100, "0802", "g2") });
            await query.SavePaymentAsync(new Payments { paid = 600, salesIdentifier = "g1" });
            await query.SavePaymentAsync(new Payments { paid = 100, salesIdentifier = "g2" });

            var debtors = await query.GetDebtorsAsync();

            // bola paid g2 in full, so only ada is listed.
            var debtor = Assert.Single(debtors);
            // Debt is the group's sales less its payments: 800 - 600 = 200.
            Assert.Equal(("0801", 200.0), (debtor.phones, debtor.total));
            var items = await query.GetPurchaseItemsAsync(debtor.identifier);
            // The items come back in the order they were saved.
            Assert.Equal(new[] { "pen", "ink" }, items.Select(x => x.product));
            Assert.Equal(600, Assert.Single(await query.GetPaymentsAsync(debtor.identifier)).paid);
        }

        [Fact]
        public async Task A_sale_with_no_payment_is_no_debt()
        {
            var query = Store.Fresh();
            await query.SaveProductAsync(new List<Product> { new Product { productId = "A", product = "pen" } });
            await query.SaveCustomerAsync(new Customer { phones = "0801", name = "ada" });
            await query.SaveSalesAsync(Store.Sale("A", 1, 100, "0801"));

            // A group with no payment row is not reckoned as debt, so an unpaid sale alone lists
            // no debtor.
            Assert.Empty(await query.GetDebtorsAsync());
        }

        [Fact]
        public async Task Staff_are_found_by_phone_for_login()
        {
            var query = Store.Fresh();
            // An empty table still yields one row, with a null list.
            Assert.Null((await query.GetUserIdsAsync())[0].iIdList);
            await query.SaveUserAsync(new List<Users> { new Users { userId = 1, name = "ada", phone = "0801", password = "pw" }, new Users { userId = 2, name = "bola", phone = "0802" } });

            // The list joins the users' phones, not their userIds.
            Assert.Equal("0801,0802", (await query.GetUserIdsAsync())[0].iIdList);
            Assert.Equal("ada", Assert.Single(await query.UserAuthenticationAsync("0801")).name);
            Assert.Empty(await query.UserAuthenticationAsync("0803"));
        }

        [Fact]
        public async Task A_second_customer_with_the_same_phone_is_refused()
        {
            var query = Store.Fresh();
            await query.SaveCustomerAsync(new Customer { phones = "0801", name = "ada" });

            // The phone is unique, so the second save throws and the first row stays.
            await Assert.ThrowsAsync<SQLiteException>(() => query.SaveCustomerAsync(new Customer { phones = "0801", name = "bola" }));
            Assert.Equal("ada", Assert.Single(await query.GetAllCustomersAsync()).name);
        }

        [Fact]
        public async Task Hidden_categories_are_left_out()
        {
            var query = Store.Fresh();
            await query.SaveCategoryAsync(new List<Category> { new Category { categoryId = 1, category = "a", visibility = "visible" }, new Category { categoryId = 2, category = "b", visibility = "hidden" }, new Category { categoryId = 3, category = "c" } });

            // A category with no visibility set is kept, and only "hidden" is dropped. The result
            // order is not fixed, so it is sorted before comparing.
            Assert.Equal(new[] { 1, 3 }, (await query.GetCategoriesAsync()).Select(x => x.categoryId).OrderBy(x => x));
        }

        [Fact]
        public async Task Customers_are_found_by_part_of_name_or_phone()
        {
            var query = Store.Fresh();
            await query.SaveAllCustomerAsync(new List<Customer> { new Customer { phones = "08031112222", name = "Adeola Obi" }, new Customer { phones = "07059998888", name = "Bola Ade" } });

            Assert.Equal("Adeola Obi", Assert.Single(await query.GetCustomersAsync("0803")).name);
            // The match is on any part of the name or phone and ignores case: "ADE" finds both
            // "Adeola" and "Ade".
            Assert.Equal(2, (await query.GetCustomersAsync("ADE")).Count);
        }

        [Fact]
        public async Task The_grid_shows_stock_with_uploaded_sales_counted_once_and_searches_name_or_barcode()
        {
            var query = Store.Fresh();
            await query.SaveProductAsync(new List<Product>
            {
                new Product { productId = "A", product = "Blue pen", barcode = "5901234", categoriesId = 1, company = "Bic" },
                new Product { productId = "M", product = "Blue bag", company = "miscellaneous" }
            });
            // sold here is the server's total, which already includes the uploaded sale.
            await query.SavePurchaseAsync(new Purchase { productId = "A", bought = 10, sold = 3 });
            // The uploaded sale is already in the server's sold total; the other is not.
            await query.SaveAllSalesAsync(new List<Sale> { Store.Sale("A", 3, 30, serverId: 9), Store.Sale("A", 2, 20) });

            // The miscellaneous product has no category, so only A is found under category 1.
            var item = Assert.Single(await query.GetProductsAsync("1"));
            // 10 bought - 3 sold on the server - 2 sold locally and not yet uploaded = 5. The
            // uploaded sale is not subtracted twice.
            Assert.Equal(5, item.AvalableQuantity);
            // "Blue bag" also matches, but miscellaneous products are left out of the search.
            Assert.Equal("A", Assert.Single(await query.SearchProductAsync("blue")).productId);
            // The search also matches any part of the barcode.
            Assert.Equal("A", Assert.Single(await query.SearchProductAsync("9012")).productId);
            Assert.Equal("A", Assert.Single(await query.SearchProductBarcodeAsync("5901234")).productId);
        }

        [Fact]
        public async Task A_dispatch_is_saved_listed_and_deleted()
        {
            var query = Store.Fresh();
            await query.SaveDispatch(new Supplies { saleId = 4, dispatchedQuantity = 2, destination = "Ikeja" });
            await query.SaveDispatch(new Supplies { saleId = 5, dispatchedQuantity = 1 });

            var dispatched = Assert.Single(await query.GetDispatchedAsync(4));
            Assert.Equal("Ikeja", dispatched.destination);
            // The dispatch is deleted by its Id passed as a string, and only that row goes.
            await query.DeleteDispatched(dispatched.Id.ToString());
            Assert.Empty(await query.GetDispatchedAsync(4));
            Assert.Single(await query.GetDispatchedAsync(5));
        }

        [Fact]
        public async Task A_sale_takes_one_return_and_its_quantity_and_amount_follow()
        {
            var query = Store.Fresh();
            var sale = Store.Sale("A", 5, 100);
            await query.SaveSalesAsync(sale);

            // The first return saves one row.
            Assert.Equal(1, await query.SaveReturnAsync(new Returns { salesId = sale.saleId, returnedquantity = 2, serverId = 7 }));
            // A sale takes only one return, so a second one for the same sale throws.
            await Assert.ThrowsAsync<SQLiteException>(() => query.SaveReturnAsync(new Returns { salesId = sale.saleId, returnedquantity = 1, serverId = 8 }));
            // The sale's quantity and amount are updated separately. At 20 a unit, 5 - 2 = 3 units
            // give 60.
            await query.update_table("Sale", "quantity", "3", sale.saleId.ToString(), "saleId");
            await query.update_table("Sale", "amount", "60", sale.saleId.ToString(), "saleId");

            Assert.Single(await query.GetReturnAsync(sale.saleId));
            // The sale has no serverId, so it still waits for upload with the new figures.
            var updated = Assert.Single(await query.GetSalesForUploadAsync());
            Assert.Equal((3, 60.0), (updated.quantity, updated.amount));
        }

        [Fact]
        public async Task An_ad_hoc_item_is_saved_once_and_found_again()
        {
            var query = Store.Fresh();
            var first = new Product { productId = "guid-1", product = "Repair", unitSalePrice = 50, company = "miscellaneous" };
            var again = new Product { productId = "guid-2", product = "Repair", unitSalePrice = 70, company = "miscellaneous" };

            // Each ad hoc item gets a fresh id, so the same name must be caught by the store.
            Assert.Equal(1, await query.SaveProductAsync(new List<Product> { first }));
            // A second row with the same name is refused even with a new id and price.
            await Assert.ThrowsAsync<SQLiteException>(() => query.SaveProductAsync(new List<Product> { again }));

            // Lookup by the item finds the first row by its name, not by the new id.
            Assert.Equal("guid-1", Assert.Single(await query.GetProductAsync(again)).productId);
            Assert.Empty(await query.SearchProductAsync("repair"));
            // Miscellaneous products stay out of both the search and the id list.
            Assert.Null((await query.GetProductIdsAsync())[0].iIdList);
        }
    }
}
