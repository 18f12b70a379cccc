using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prinotix.Models;
using Prinotix.Public;

namespace Prinotix.Services
{
    /// <summary>
    /// The work done with the server: the installation's status, the sync of the local store and
    /// the online-order notice.
    /// </summary>
    static class ServerOperations
    {
        /// <summary>
        /// UploadData reads this source's token once, at its start, so it must be set before each
        /// run. Cancelling a source set later does not stop a run already going.
        /// </summary>
        public static CancellationTokenSource cancellation;

        /// <summary>
        /// The step the sync is on, shown while it runs.
        /// </summary>
        public static string DownloadingIndicator { get; set; }

        private static FormUrlEncodedContent Form(params (string key, string value)[] fields)
        {
            // A null value is posted as an empty string, so ("token", null) sends "token=" rather
            // than leaving the field out.
            return new FormUrlEncodedContent(fields.Select(x => new KeyValuePair<string, string>(x.key, x.value ?? "")));
        }

        /// <summary>
        /// Asks the server for this installation's status and records the check. A status the
        /// server answers is stored; only "active" lets the caller go on.
        /// </summary>
        public static async Task<bool> IsActive()
        {
            Query query = new Query();
            // A null result means the server could not be reached or its reply could not be read.
            ServerModel result = await ServerRequest.SendRequest<ServerModel>("status/", HttpMethod.Post, Form(("token", Helper.SystemSettings?.token)));

            // Only the first stored check row is reused. When there is none, a new row is made, so
            // one record is kept and overwritten on each call.
            List<InternetChecks> checks = await query.GetInternetCheckAsync();
            InternetChecks check = checks.Count > 0 ? checks[0] : new InternetChecks();
            check.checkDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Any reply that could be read counts as connected, even one with success false.
            check.connected = result != null;
            await query.SaveInternetCheckAsync(check);

            // A refused or unreadable reply leaves the stored status as it was.
            if (result == null || !result.success)
                return false;
            // Without settings loaded, the reply still decides the answer but nothing is stored.
            if (Helper.SystemSettings != null)
            {
                Helper.SystemSettings.status = result.message;
                // The message is stored whatever it says, so a status such as "expired" is kept
                // even though the call answers false.
                await query.update_table("Contact", "status", result.message, Helper.SystemSettings.ID.ToString(), "ID");
            }
            return result.message == "active";
        }

        public static Task<T> get_online_order_notice<T>()
        {
            return ServerRequest.SendRequest<T>("customerOnlineOrder", HttpMethod.Post, Form(("opx", "customers")));
        }

        /// <summary>
        /// Sends the rows and answers the server ids given to them, in their order; null when the
        /// server refused them.
        /// </summary>
        private static async Task<List<int>> Upload<T>(string table, List<T> rows)
        {
            Authentication result = await ServerRequest.SendRequest<Authentication>("upload/", HttpMethod.Post, Form(("table", table), ("data", JsonConvert.SerializeObject(rows))));
            // The ids are paired with the rows by position. A list whose length differs from the
            // rows is treated as a refusal, so no id goes to the wrong row.
            List<int> ids = (result?.data as JArray)?.ToObject<List<int>>();
            return result != null && result.success && ids != null && ids.Count == rows.Count ? ids : null;
        }

        /// <summary>
        /// The server's rows of the table whose ids are not among those held.
        /// </summary>
        private static async Task<List<T>> Download<T>(string table, List<Ids> held)
        {
            // Only the first Ids row's list is sent. With no row, an empty list is sent and the
            // server is asked for every row.
            string ids = held != null && held.Count > 0 ? held[0].iIdList : "";
            Authentication result = await ServerRequest.SendRequest<Authentication>("download/", HttpMethod.Post, Form(("table", table), ("ids", ids)));
            // A refused or unreadable reply gives an empty list, so a failed download looks like
            // nothing new and the sync goes on.
            return (result?.data as JArray)?.ToObject<List<T>>() ?? new List<T>();
        }

        /// <summary>
        /// Uploads the customers, sales and payments still waiting, downloads what is not held,
        /// applies the server's table changes and settings, then sets the next upload date. It
        /// stops between steps when the token it starts with is cancelled or when an upload gets no
        /// ids back, and then answers false.
        /// </summary>
        public static async Task<bool> UploadData()
        {
            CancellationToken token = cancellation.Token;
            Query query = new Query();

            DownloadingIndicator = "Uploading customers";
            List<Customer> customers = await query.GetCustomerToUploadAsync();
            if (customers.Count > 0)
            {
                // The server id is written back by the phones value, not by a local id.
                List<int> ids = await Upload("Customer", customers);
                if (ids == null) return false;
                for (int i = 0; i < ids.Count; i++)
                    await query.update_table("Customer", "customerId", ids[i], customers[i].phones, "phones");
            }
            // Cancellation is only checked between steps; a step already begun runs to its end.
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Uploading sales";
            List<Sale> sales = await query.GetSalesForUploadAsync();
            if (sales.Count > 0)
            {
                List<int> ids = await Upload("Sale", sales);
                // By this point the customers are already uploaded. A later run sends only the
                // sales still waiting.
                if (ids == null) return false;
                for (int i = 0; i < ids.Count; i++)
                {
                    // The id is set on the object before it is saved, so UpdateSalesAsync stores
                    // it with the rest of the row.
                    sales[i].serverId = ids[i];
                    await query.UpdateSalesAsync(sales[i]);
                }
            }
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Uploading payments";
            List<Payments> payments = await query.GetPaymentsForUploadAsync();
            if (payments.Count > 0)
            {
                List<int> ids = await Upload("Payments", payments);
                if (ids == null) return false;
                for (int i = 0; i < ids.Count; i++)
                    await query.update_table("Payments", "serverId", ids[i], payments[i].id.ToString(), "id");
            }
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Downloading staff";
            List<Users> users = await Download<Users>("Users", await query.GetUserIdsAsync());
            if (users.Count > 0) await query.SaveUserAsync(users);
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Downloading categories";
            List<Category> categories = await Download<Category>("Category", await query.GetCategoryIdsAsync());
            if (categories.Count > 0) await query.SaveCategoryAsync(categories);
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Downloading products";
            List<Product> products = await Download<Product>("Product", await query.GetProductIdsAsync());
            if (products.Count > 0) await query.SaveProductAsync(products);
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Downloading customers";
            List<Customer> newCustomers = await Download<Customer>("Customer", await query.GetCustomerIdsAsync());
            if (newCustomers.Count > 0) await query.SaveAllCustomerAsync(newCustomers);
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Downloading payments";
            List<Payments> newPayments = await Download<Payments>("Payments", await query.GetPaymentsServerIdsAsync());
            if (newPayments.Count > 0) await query.SaveAllPaymentAsync(newPayments);
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Downloading stock";
            // Passing null asks for every purchase, because stock rows that are held are updated
            // rather than skipped.
            List<Purchase> purchases = await Download<Purchase>("Purchase", null);
            List<Ids> heldIds = await query.GetPurchaseIdAsync();
            // The held ids must match productId exactly, split on commas only. For example, "4,7"
            // held: a row with "7" is updated and one with "9" is saved. No held row gives {""},
            // so every row is saved as new.
            HashSet<string> held = new HashSet<string>((heldIds.Count > 0 ? heldIds[0].iIdList ?? "" : "").Split(','));
            await query.SaveAllPurchaseAsync(purchases.FindAll(x => !held.Contains(x.productId)));
            await query.UpdateAllPurchaseAsync(purchases.FindAll(x => held.Contains(x.productId)));
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Applying changes";
            UpdatetableData updates = await ServerRequest.SendRequest<UpdatetableData>("updates/", HttpMethod.Post, Form());
            // No reply or no data applies no changes.
            foreach (UpdatedTable u in updates?.data ?? new List<UpdatedTable>())
                await query.update_table(u.tableName, u.updatedColumn, u.newValue, u.tableId, u.tableIdname);
            if (token.IsCancellationRequested) return false;

            DownloadingIndicator = "Downloading settings";
            SettingModel settings = await ServerRequest.SendRequest<SettingModel>("settings/", HttpMethod.Post, Form());
            // Only the first settings row is used. Helper.SystemSettings must already be loaded
            // here.
            if (settings?.data != null && settings.data.Count > 0)
            {
                await query.update_Settings(settings.data[0]);
                Helper.SystemSettings.allowPartPayment = settings.data[0].allowPartPayment;
                Helper.SystemSettings.allowPriceInput = settings.data[0].allowPriceInput;
                Helper.SystemSettings.allowreturn = settings.data[0].allowreturn;
            }

            // The next upload date moves only when every step has completed.
            Helper.SetUploadDate();
            DownloadingIndicator = "Done";
            return true;
        }
    }
}
