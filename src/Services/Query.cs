/*
 * Reads and writes a SQLite store of sales, payments, products, customers, purchases and settings.
 * The constructor starts table setup for each model type, and every other method issues one
 * insert, update, delete or query and returns its task without awaiting it. Reads use either
 * sqlite-net LINQ over Table<T>() or raw SQL whose result columns are matched by name to
 * properties of classes such as DasboardSummary, Ids, Records and ItemsOnSale. Several queries
 * return comma-separated id lists built with GROUP_CONCAT, and the private SplitIdList and
 * Placeholders helpers turn such lists back into bound parameters for IN filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prinotix.Models;
using SQLite;

namespace Prinotix.Services
{
    class Query : DB
    {
        /// <summary>
        /// Starts InitializeAsync once for each of the twelve model types used below. Each returned
        /// task goes to SafeFireAndForget instead of being awaited.
        /// </summary>
        public Query()
        {
            InitializeAsync<Contact>().SafeFireAndForget();

            InitializeAsync<Purchase>().SafeFireAndForget();

            InitializeAsync<Customer>().SafeFireAndForget();

            InitializeAsync<Category>().SafeFireAndForget();

            InitializeAsync<Product>().SafeFireAndForget();

            InitializeAsync<Sale>().SafeFireAndForget();

            InitializeAsync<Users>().SafeFireAndForget();

            InitializeAsync<Payments>().SafeFireAndForget();

            InitializeAsync<InternetChecks>().SafeFireAndForget();
              InitializeAsync<Returns>().SafeFireAndForget();
                InitializeAsync<Supplies>().SafeFireAndForget();
            InitializeAsync<Purchases>().SafeFireAndForget();
        }

        public Task<List<Sale>> GetTodaySales()
        {
            // soldDate is compared as text in yyyy-MM-dd form. Today's date is computed on this
            // machine, before the query, and bound as a value.
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            return Database.Table<Sale>().Where(x => x.soldDate == today).ToListAsync();
        }

        /// <summary>
        /// Returns one row: total amount in value and total quantity in info. On an empty Sale
        /// table both SUMs are NULL rather than 0.
        /// </summary>
        public Task<List<DasboardSummary>> GetGrossSalesAsync()
        {
            string stmt = "SELECT SUM(amount) AS value,SUM(quantity) AS info FROM Sale";
            return Database.QueryAsync<DasboardSummary>(stmt);
        }

        /// <summary>
        /// Sales are linked to customers by comparing Customer.phones with Sale.customersId. The
        /// query groups the sales by customer and keeps the one with the largest total. The result
        /// is empty when no sale matches a customer, and ties are cut arbitrarily by LIMIT 1.
        /// </summary>
        public Task<List<DasboardSummary>> GetKingCustomerAsync()
        {
            string stmt = "SELECT SUM(s.amount) AS value, c.name AS info FROM sale s INNER JOIN";
            stmt += " Customer c ON c.phones=s.customersId GROUP BY s.customersId ORDER BY SUM(s.amount) DESC LIMIT 1";
            return Database.QueryAsync<DasboardSummary>(stmt);
        }

        /// <summary>
        /// The correlated subquery sums sale quantities per product and runs both for the selected
        /// value and for the sort. A product with no sales gets NULL, which SQLite sorts last under
        /// DESC. As long as any product exists, one row comes back even if nothing was sold.
        /// </summary>
        public Task<List<DasboardSummary>> GetHighestSoldItemAsync()
        {
            string stmt = "SELECT p.product AS info, (SELECT SUM(quantity) FROM sale WHERE productsId=p.productId) AS value ";
            stmt += " FROM product p ORDER BY (SELECT SUM(quantity) FROM sale WHERE productsId=p.productId) DESC LIMIT 1";
            return Database.QueryAsync<DasboardSummary>(stmt);
        }
        /// <summary>
        /// GROUP_CONCAT folds every distinct serverId into a single comma-separated string in one
        /// row, or NULL when Payments is empty.
        /// </summary>
        public Task<List<Ids>> GetPaymentsServerIdsAsync()
        {
            string stmt = "SELECT GROUP_CONCAT(DISTINCT p.serverId) AS iIdList FROM Payments p";
            return Database.QueryAsync<Ids>(stmt);
        }

        /// <summary>
        /// Table and column names are formatted straight into the SQL, and only value and tableId
        /// are bound. Callers must therefore pass real identifiers, not user text.
        /// </summary>
        public Task<List<object>> UpdateTableAsync(string tableName, string tableIdName, string tableId, string column, string value)
        {
            string stmt = string.Format("UPDATE {0} SET {1}=? WHERE {2}=?", tableName, column, tableIdName);
            return Database.QueryAsync<object>(stmt, value, tableId);
        }
        public Task<List<Ids>> GetCategoryIdsAsync()
        {
            string stmt = "SELECT GROUP_CONCAT(categoryId) AS iIdList FROM category";
            return Database.QueryAsync<Ids>(stmt);
        }
        public Task<List<Ids>> GetUserIdsAsync()
        {
            string stmt = "SELECT GROUP_CONCAT(phone) AS iIdList FROM Users";
            return Database.QueryAsync<Ids>(stmt);
        }
        public Task<List<Customer>> GetCustomerToUploadAsync()
        {
            string stmt = "SELECT * FROM Customer WHERE customerId=0";
            return Database.QueryAsync<Customer>(stmt);
        }
        public Task<List<Ids>> GetCustomerIdsAsync()
        {
            string stmt = "SELECT GROUP_CONCAT(customerId) AS iIdList FROM Customer WHERE customerId>0";
            return Database.QueryAsync<Ids>(stmt);
        }
        public Task<List<Ids>> GetProductIdsAsync()
        {
            // Products whose company is 'miscellaneous' are left out of the id list.
            string stmt = "SELECT GROUP_CONCAT(productId) AS iIdList FROM Product WHERE company<>'miscellaneous'";
            return Database.QueryAsync<Ids>(stmt);
        }
        //for authentication query
        public Task<List<Users>> GetUserAsync()
        {
            // Reads the [UserAuth] table but maps its rows into Users, so only columns whose names
            // match Users properties are filled. The newest row by ID comes first.
            string stmt = "SELECT * FROM [UserAuth] ORDER BY ID DESC LIMIT 1";
            return Database.QueryAsync<Users>(stmt);
        }
        /// <summary>
        /// identifiers is a comma-separated list of payment ids. Sales are found through payments
        /// whose salesIdentifier equals the sale's groupIdentifier.
        /// </summary>
        public Task<List<PurchaseItems>> GetPurchaseItemsAsync(string identifiers)
        {
            // DISTINCT matters when several listed payments share one groupIdentifier. The join
            // would otherwise repeat each sale once per payment.
            string stmt = "SELECT DISTINCT s.soldDate,s.amount,s.saleId,s.unitPrice,m.product,s.quantity,s.groupIdentifier FROM Sale s ";
            stmt += " INNER JOIN Product m ON m.productId=s.productsId INNER JOIN payments p ";
            object[] ids = SplitIdList(identifiers);
            stmt += " ON s.groupIdentifier=p.salesIdentifier WHERE p.id IN(" + Placeholders(ids.Length) + ") ORDER BY s.saleId";
            return Database.QueryAsync<PurchaseItems>(stmt, ids);
        }
        public Task<List<Payments>> GetPaymentsAsync(string identifiers)
        {
            object[] ids = SplitIdList(identifiers);
            string stmt = "SELECT * FROM payments WHERE id IN(" + Placeholders(ids.Length) + ") ORDER BY salesIdentifier";
            return Database.QueryAsync<Payments>(stmt, ids);
        }

        /// <summary>
        /// Splits a comma list into trimmed, non-empty strings, removing spaces and single or
        /// double quotes from each end. Example: "'3', 5,,\"7\"" gives "3", "5", "7". Null or empty
        /// input gives an empty array.
        /// </summary>
        private static object[] SplitIdList(string list)
        {
            var ids = new List<object>();
            foreach (var part in (list ?? string.Empty).Split(','))
            {
                var id = part.Trim(' ', '\'', '"');
                if (id.Length > 0)
                    ids.Add(id);
            }
            return ids.ToArray();
        }

        /// <summary>
        /// Builds count "?" marks joined by commas, for example 3 gives "?,?,?". For 0 it returns
        /// an empty string, and SQLite treats the resulting IN() as matching no rows.
        /// </summary>
        private static string Placeholders(int count)
        {
            return string.Join(",", Enumerable.Repeat("?", count));
        }
        /// <summary>
        /// Groups sales by groupIdentifier and subtracts that group's summed payments from its
        /// summed amounts. Example: sales of 300 and 200 with payments of 150 give total 350. The
        /// HAVING clause keeps only groups that owe more than they paid. A group with no payments
        /// at all compares against NULL and is dropped.
        /// </summary>
        public Task<List<Debtor>> GetDebtorsAsync()
        {
            // sn numbers rows by name descending, while the rows are returned ordered by phones,
            // so sn need not rise down the list.
            string stmt = "SELECT ROW_NUMBER() OVER(ORDER BY c.name DESC) AS sn,c.name,c.phones, ";
            // identifier is the comma list of that group's payment ids. That is the form
            // GetPaymentsAsync and GetPurchaseItemsAsync accept.
            stmt += " (SELECT GROUP_CONCAT(DISTINCT p.id) FROM payments p WHERE p.salesIdentifier=s.groupIdentifier ";
            stmt += " GROUP BY p.salesIdentifier) AS identifier,SUM(s.amount)-(SELECT SUM(x.paid) FROM ";
            stmt += " payments x WHERE x.salesIdentifier=s.groupIdentifier GROUP BY x.salesIdentifier) ";
            stmt += " AS total FROM Customer c INNER JOIN Sale s ON s.customersId=c.phones GROUP BY s.groupIdentifier HAVING ";
            stmt += " SUM(s.amount) > (SELECT SUM(x.paid) FROM payments x WHERE x.salesIdentifier=s.groupIdentifier ";
            stmt += " GROUP BY x.salesIdentifier) ORDER BY c.phones";
            return Database.QueryAsync<Debtor>(stmt);
        }

        /// <summary>
        /// Sales with serverId 0 are the ones returned for upload. Payments below also count a NULL
        /// serverId.
        /// </summary>
        public Task<List<Sale>> GetSalesForUploadAsync()
        {
            string stmt = "SELECT * FROM Sale WHERE serverId=0";
            return Database.QueryAsync<Sale>(stmt);
        }
        public Task<List<Payments>> GetPaymentsForUploadAsync()
        {
            string stmt = "SELECT * FROM Payments WHERE serverId=0 OR serverId is null";
            return Database.QueryAsync<Payments>(stmt);
        }
        //update given table
        public Task<int> update_table(string tbname, string column, object value, string tbId, string tbIdname)
        {
            string stmt = string.Format("UPDATE {0} SET {1}=? WHERE {2}=?", tbname, column, tbIdname);
            return Database.ExecuteAsync(stmt, value, tbId);
        }
        public Task<List<Users>> UserAuthenticationAsync(string username)
        {
            return Database.Table<Users>().Where(x => x.phone == username).ToListAsync();
        }
        public Task<int> SaveAllPaymentAsync(List<Payments> pay)
        {
            return Database.InsertAllAsync(pay);
        }
        public Task<int> SavePaymentAsync(Payments pay)
        {
            return Database.InsertAsync(pay);
        }

        public Task<int> DeleteDispatched(string id)
        {
            return Database.ExecuteAsync("DELETE FROM Supplies WHERE Id=?", id);
        }
        public Task<List<Supplies>> GetDispatchedAsync(int saleId)
        {
            return Database.Table<Supplies>().Where(x => x.saleId == saleId).ToListAsync();
        }
        public Task<int> SaveDispatch(Supplies dispatched)
        {
            return Database.InsertAsync(dispatched);
        }
        /// <summary>
        /// The true argument runs the whole batch inside one transaction. The other InsertAllAsync
        /// and UpdateAllAsync calls here do the same.
        /// </summary>
        public Task<int> SaveUserAsync(List<Users> user)
        {
            return Database.InsertAllAsync(user, true);
        }

        public Task<int> UpdateStaffAsync(Users user)
        {
            return Database.UpdateAsync(user);
        }


        public Task<int> SaveSalesAsync(Sale item)
        {
            return Database.InsertAsync(item);
        }
        public Task<int> SaveAllSalesAsync(List<Sale> item)
        {
            return Database.InsertAllAsync(item, true);
        }

        /// <summary>
        /// Both sides are converted to julianday and cast to INTEGER, so the from and to bounds are
        /// inclusive and compared as whole numbers. Rows whose soldDate does not parse give NULL
        /// and are excluded.
        /// </summary>
        public Task<List<Records>> GetSalesSummaryAsync(string from, string to)
        {

            string stmt = "SELECT p.product,SUM(s.quantity) AS quantity FROM Sale s INNER JOIN Product p ON p.productId=s.productsId ";
            stmt += @" WHERE CAST(julianday(s.soldDate) AS INTEGER) >= CAST(julianday(?) AS INTEGER) ";
            stmt += @" AND CAST(julianday(s.soldDate) AS INTEGER) <= CAST(julianday(?) AS INTEGER) GROUP BY s.productsId";
            return Database.QueryAsync<Records>(stmt, from, to);
        }

        public Task<List<CustomerSpend>> GetCustomerSpendAsync(string customer)
        {
            string stmt = "SELECT SUM(amount) AS amount FROM Sale WHERE customersId=?";
            // A null customer is bound as an empty string. When nothing matches, the single row
            // has a NULL amount.
            return Database.QueryAsync<CustomerSpend>(stmt, customer ?? string.Empty);
        }
        /// <summary>
        /// extension is pasted directly after WHERE and before the date test. It must therefore be
        /// empty or a complete condition ending in AND. paid and discount are per sale group and
        /// repeat on every sale row of that group.
        /// </summary>
        public Task<List<Records>> GetSalesAsync(string from, string to, string extension = "")
        {
            string stmt = "SELECT ROW_NUMBER() OVER() AS sn, p.product,s.invoiceNumber,s.supplied,s.paymentMethod,s.unitPrice,c.name,c.phones,c.address,s.amount,s.soldDate,s.quantity, ";
            stmt += "s.saleId,s.serverId,(SELECT SUM(x.paid) FROM payments x WHERE x.salesIdentifier=s.groupIdentifier GROUP BY x.salesIdentifier) AS paid, ";
            stmt += "(SELECT SUM(x.discounts) FROM payments x WHERE x.salesIdentifier=s.groupIdentifier GROUP BY x.salesIdentifier) AS discount ";
            stmt += @" FROM Sale s INNER JOIN Product p ON p.productId=s.productsId LEFT JOIN Customer c ON c.phones=s.customersId WHERE " + extension;
            stmt += @" CAST(julianday(s.soldDate) AS INTEGER) >= CAST(julianday(?) AS INTEGER) AND CAST(julianday(s.soldDate) AS INTEGER) <= CAST(julianday(?) AS INTEGER)";
            return Database.QueryAsync<Records>(stmt, from, to);

        }

        public Task<int> SaveProductAsync(List<Product> products)
        {
            return Database.InsertAllAsync(products, true);

        }
        public Task<int> UpdateProductAsync(Product product)
        {
            return Database.UpdateAsync(product);

        }
        public Task<List<ItemsOnSale>> GetProductsAsync(string categoryId)
        {
            // bought is the Purchase row's bought minus sold for the product, and sold sums only
            // the local sales with serverId 0. Example: bought 50, sold 20, and unsent sales of 3
            // and 4 give bought 30 and sold 7. A product with no Purchase row or no unsent sales
            // gets NULL.
            string stmt = "SELECT p.product,p.barcode,p.productId,p.visibility,p.unitSalePrice,p.categoriesId,(SELECT x.bought-x.sold FROM Purchase x WHERE x.productId=p.productId) AS bought,(SELECT SUM(y.quantity) FROM Sale y WHERE y.productsId=p.productId AND y.serverId=0) AS sold FROM Product p WHERE p.categoriesId=? ORDER BY p.product";
            return Database.QueryAsync<ItemsOnSale>(stmt, categoryId);
        }
        public Task<List<ItemsOnSale>> GetProductsInAsync(string productIds)
        {
            object[] ids = SplitIdList(productIds);
            // Same columns as GetProductsAsync, filtered to the listed ids instead of one
            // category.
            string stmt = string.Format("SELECT p.product,p.barcode,p.productId,p.visibility,p.unitSalePrice,p.categoriesId,(SELECT x.bought-x.sold FROM Purchase x WHERE x.productId=p.productId) AS bought,(SELECT SUM(y.quantity) FROM Sale y WHERE y.productsId=p.productId AND y.serverId=0) AS sold FROM Product p WHERE p.productId IN({0}) ORDER BY product", Placeholders(ids.Length));
            return Database.QueryAsync<ItemsOnSale>(stmt, ids);
        }

        public Task<List<ItemsOnSale>> GetProductByIdAsync(string productId)
        {
            string stmt = "SELECT p.product,p.barcode,p.productId,p.visibility,p.unitSalePrice,p.categoriesId,(SELECT x.bought-x.sold FROM Purchase x WHERE x.productId=p.productId) AS bought,(SELECT SUM(y.quantity) FROM Sale y WHERE y.productsId=p.productId AND y.serverId=0) AS sold FROM Product p WHERE p.productId=?";
            return Database.QueryAsync<ItemsOnSale>(stmt, productId);
        }
        
         /// <summary>
         /// Returns the product with the highest productId, or an empty list when the table is
         /// empty.
         /// </summary>
         public Task<List<Product>> GetProductLastAsync()
        {
            string stmt = "SELECT * FROM Product ORDER BY productId DESC LIMIT 1";
            return Database.QueryAsync<Product>(stmt);
        }

        public Task<List<Product>> GetProductAsync(Product p)
        {
            // Matches on either the same name or the same id, so it can return more than one row.
            return Database.Table<Product>().Where(x => x.product == p.product || x.productId == p.productId).ToListAsync();
        }
        public Task<List<ItemsOnSale>> SearchProductAsync(string name)
        {
            // Matches the text anywhere in the name or barcode, ignoring case by upper-casing both
            // sides. Miscellaneous-company products are excluded. name must not be null, because
            // ToUpper is called on it before the query runs.
            string stmt = "SELECT p.product,p.barcode,p.productId,p.visibility,p.unitSalePrice,p.categoriesId,(SELECT x.bought-x.sold FROM Purchase x WHERE x.productId=p.productId) AS bought,(SELECT SUM(y.quantity) FROM Sale y WHERE y.productsId=p.productId AND y.serverId=0) AS sold FROM Product p WHERE (";
            stmt += "UPPER(p.product) LIKE  '%' || ? || '%' OR ";
            stmt += "UPPER(p.barcode) LIKE  '%' || ? || '%') AND p.company !='miscellaneous' ORDER BY p.product";
            return Database.QueryAsync<ItemsOnSale>(stmt, name.ToUpper(), name.ToUpper());
        }

        public Task<List<ItemsOnSale>> SearchProductBarcodeAsync(string barcode)
        {
            string stmt = "SELECT p.product,p.barcode,p.productId,p.visibility,p.unitSalePrice,p.categoriesId,(SELECT x.bought-x.sold FROM Purchase x WHERE x.productId=p.productId) AS bought,(SELECT SUM(y.quantity) FROM Sale y WHERE y.productsId=p.productId AND y.serverId=0) AS sold FROM Product p WHERE p.barcode=?";
            return Database.QueryAsync<ItemsOnSale>(stmt, barcode);
        }
        public Task<List<Purchase>> GetPurchaseAsync()
        {
            return Database.Table<Purchase>().ToListAsync();
        }
        public Task<List<Category>> GetCategoriesAsync()
        {
            // A category with a NULL visibility counts as visible.
            return Database.Table<Category>().Where(x => x.visibility == null || x.visibility == "visible").ToListAsync();
        }
        public Task<int> SaveCategoryAsync(List<Category> user)
        {
            return Database.InsertAllAsync(user, true);
        }

        public Task<int> UpdateCategoryAsync(Category user)
        {
            return Database.UpdateAsync(user);
        }
        public Task<List<Customer>> GetCustomersAsync(string phone)
        {
            // Case-insensitive substring match on phone number or name. The same text is tried
            // against both.
            return Database.Table<Customer>().Where(x => x.phones.ToLower().Contains(phone.ToLower()) || x.name.ToLower().Contains(phone.ToLower())).ToListAsync();
        }
        public Task<List<Customer>> GetAllCustomersAsync()
        {
            return Database.Table<Customer>().OrderBy(x => x.name).ToListAsync();
        }

        public Task<int> SaveAllCustomerAsync(List<Customer> user)
        {
            return Database.InsertAllAsync(user, true);
        }
        public Task<int> SaveCustomerAsync(Customer user)
        {
            return Database.InsertAsync(user);
        }
        public Task<int> SaveAllPurchaseAsync(List<Purchase> product)
        {
            return Database.InsertAllAsync(product, true);
        }
        public Task<int> UpdateAllPurchaseAsync(List<Purchase> product)
        {
            return Database.UpdateAllAsync(product, true);
        }
        public Task<int> SavePurchaseAsync(Purchase product)
        {
            return Database.InsertAsync(product);
        }
        public Task<int> UpdatePurchaseAsync(Purchase product)
        {
            return Database.UpdateAsync(product);
        }
        public Task<int> SaveContactAsync(Contact contact)
        {
            return Database.InsertAsync(contact);
        }

        //setting
        public Task<List<Settings>> GetSettingsAsync()
        {
            // Rows of the Contact table are mapped into Settings by column name.
            string stmt = "SELECT * FROM Contact";
            return Database.QueryAsync<Settings>(stmt);
        }
        public Task<int> UpdateContactAsync(Contact contact)
        {
            return Database.UpdateAsync(contact);
        }

        //internet connectivity
        public Task<int> SaveInternetCheckAsync(InternetChecks check)
        {
            // A positive Id means the row already exists and is updated. Otherwise it is inserted.
            if (check.Id > 0)
                return Database.UpdateAsync(check);

            return Database.InsertAsync(check);
        }

        //get intenet table
        public Task<List<InternetChecks>> GetInternetCheckAsync()
        {
            string stmt = "SELECT * FROM InternetChecks";
            return Database.QueryAsync<InternetChecks>(stmt);
        }
        public Task<int> UpdateSalesAsync(Sale sale)
        {
            return Database.UpdateAsync(sale);
        }

        public Task<int> SaveReturnAsync(Returns r)
        {
            return Database.InsertAsync(r);
        }
        public Task<int> SavePurchasesAsync(List<Purchases> p)
        {
            return Database.InsertAllAsync(p, true);
        }
        public Task<List<Ids>> GetPurchasesIdAsync()
        {
            // Lists only Purchases rows whose updated flag is 0.
            return Database.QueryAsync<Ids>("SELECT GROUP_CONCAT(purchaseId) AS iIdList FROM Purchases WHERE updated=0");
        }
        public Task<List<Returns>> GetReturnAsync(int id)
        {
            return Database.Table<Returns>().Where(x => x.salesId == id).ToListAsync();
        }

        public Task<int> update_Settings(Contact set)
        {
            // WHERE 1 is always true, so every Contact row receives the same three flags.
            string stmt = "UPDATE Contact SET allowPartPayment=?,allowPriceInput=?, allowreturn=? WHERE 1";
            return Database.ExecuteAsync(stmt, set.allowPartPayment, set.allowPriceInput, set.allowreturn);
        }

        public Task<List<Ids>> GetPurchaseIdAsync()
        {
            return Database.QueryAsync<Ids>("SELECT GROUP_CONCAT(productId) AS iIdList FROM Purchase");
        }
    }
}
