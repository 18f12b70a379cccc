using System.Threading;
using System.Threading.Tasks;
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using Xunit;

namespace Prinotix.Tests
{
    /// <summary>
    /// The server jobs, sent as the view models send them, against the server's stand-in.
    /// </summary>
    public class ServerTests
    {
        [Fact]
        public async Task The_status_check_refuses()
        {
            await using var server = await StandIn.Start();
            var query = Store.Fresh();

            Helper.SystemSettings.status = "active";
            // A refused status check answers false but leaves the saved status as it was, and
            // still records that the connection worked.
            Assert.False(await ServerOperations.IsActive());
            Assert.Equal("active", Helper.SystemSettings.status);
            Assert.True(Assert.Single(await query.GetInternetCheckAsync()).connected);
        }

        [Fact]
        public async Task The_sync_uploads_what_waits_and_downloads_what_is_not_held()
        {
            await using var server = await StandIn.Start();
            var query = Store.Fresh();
            await query.SaveCustomerAsync(new Customer { phones = "08039999999", name = "Emeka" });
            var sale = Store.Sale("1", 3, 450, "08039999999", "g-local");
            await query.SaveSalesAsync(sale);
            await query.SavePaymentAsync(new Payments { paid = 450, salesIdentifier = "g-local" });
            await query.SavePurchaseAsync(new Purchase { productId = "1", bought = 90, sold = 2 });
            // UploadData reads the static token, so each run needs a fresh one.
            ServerOperations.cancellation = new CancellationTokenSource();

            Assert.True(await ServerOperations.UploadData());

            // Uploaded: server ids written back, the rows on the server, the sale in its sold total.
            Assert.Equal(2, (await query.GetCustomersAsync("Emeka"))[0].customerId);
            Assert.Empty(await query.GetSalesForUploadAsync());
            Assert.Empty(await query.GetPaymentsForUploadAsync());
            Assert.Equal("g-local", server.Server.Table("Sale")[0]["groupIdentifier"].ToString());
            // The server already held one payment, so the uploaded payment comes second.
            Assert.Equal("g-local", server.Server.Table("Payments")[1]["salesIdentifier"].ToString());
            // Downloaded: what was not held; the purchase held is updated.
            Assert.Equal("08030000001,08030000002", (await query.GetUserIdsAsync())[0].iIdList);
            Assert.Equal("1,2,3", (await query.GetCategoryIdsAsync())[0].iIdList);
            Assert.Equal(2, (await query.GetAllCustomersAsync()).Count);
            Assert.Equal(2, (await query.GetPaymentsAsync("1,2")).Count);
            var pen = Assert.Single(await query.GetProductByIdAsync("1"));
            // The held purchase takes the server's figures, whose sold total already includes the
            // 3 units just uploaded.
            Assert.Equal(100 - 13, pen.AvalableQuantity);
            Assert.Equal(24, Assert.Single(await query.GetProductByIdAsync("3")).AvalableQuantity);
            // The server's table change and settings, then the next upload date.
            Assert.Equal(450, Assert.Single(await query.GetProductByIdAsync("2")).unitSalePrice);
            Assert.Equal(7, Helper.SystemSettings.allowreturn);
            // After a sync that succeeds, the next upload date is set a week from today.
            Assert.Equal(System.DateTime.Now.AddDays(7).ToString("yyyy-MM-dd"), Helper.SystemSettings.nextuploaddate);

            // A second run finds everything held.
            Assert.True(await ServerOperations.UploadData());
            Assert.Equal(3, (await query.GetProductIdsAsync())[0].iIdList.Split(',').Length);
            // The second run uploads nothing again, so the payment count stays at 2.
            Assert.Equal(2, server.Server.Table("Payments").Count);
        }

        [Fact]
        public async Task A_cancelled_sync_stops_and_answers_false()
        {
            await using var server = await StandIn.Start();
            var query = Store.Fresh();
            await query.SaveSalesAsync(Store.Sale("1", 1, 150));
            ServerOperations.cancellation = new CancellationTokenSource();
            ServerOperations.cancellation.Cancel();

            // The run picks up the cancelled token when it starts, so replacing the token
            // afterwards does not rescue it.
            Task<bool> sync = ServerOperations.UploadData();
            // A second Upload makes a fresh token while the cancelled run goes on.
            ServerOperations.cancellation = new CancellationTokenSource();
            Assert.False(await sync);
            Assert.Single(await query.GetSalesForUploadAsync());
            // A cancelled run downloads nothing either.
            Assert.Null((await query.GetUserIdsAsync())[0].iIdList);
        }

        [Fact]
        public async Task A_sync_whose_upload_gets_no_ids_answers_false_and_keeps_the_dates()
        {
            var server = await StandIn.Start();
            var query = Store.Fresh();
            await query.SaveSalesAsync(Store.Sale("1", 1, 150));
            Helper.SystemSettings.nextuploaddate = "2026-12-01";
            // The server stops after the status check.
            await server.DisposeAsync();
            ServerOperations.cancellation = new CancellationTokenSource();

            Assert.False(await ServerOperations.UploadData());
            Assert.Single(await query.GetSalesForUploadAsync());
            // A failed sync leaves the next upload date unchanged.
            Assert.Equal("2026-12-01", Helper.SystemSettings.nextuploaddate);
        }
    }
}
