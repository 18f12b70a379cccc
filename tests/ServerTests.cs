using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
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
        public async Task The_licence_checks_refuse()
        {
            await using var server = await StandIn.Start();
            var query = Store.Fresh();

            // ProductKeyViewModel shows "Invalid product key" for a reply without a contact.
            var key = await ServerRequest.SendRequest<SettingModel>("authenticate/", HttpMethod.Post, ServerOperations.Form(("productkey", "ABCD-1234")));
            Assert.False(key.success);
            Assert.Null(key.data);

            Helper.SystemSettings.status = "active";
            Assert.False(await ServerOperations.IsActive());
            Assert.Equal("active", Helper.SystemSettings.status);
            Assert.True(Assert.Single(await query.GetInternetCheckAsync()).connected);
        }

        [Fact]
        public async Task Staff_log_in_through_the_server_until_their_password_is_held()
        {
            await using var server = await StandIn.Start();
            var query = Store.Fresh();
            ServerOperations.cancellation = new CancellationTokenSource();
            await ServerOperations.UploadData();

            // A downloaded password is a hash, so LoginViewModel asks serverLogin/.
            Assert.True(Assert.Single(await query.UserAuthenticationAsync("08030000001")).password.Length > 50);
            var right = await ServerRequest.SendRequest<ServerModel>("serverLogin/", HttpMethod.Post, ServerOperations.Form(("username", "08030000001"), ("password", "ada-pass")));
            var wrong = await ServerRequest.SendRequest<ServerModel>("serverLogin/", HttpMethod.Post, ServerOperations.Form(("username", "08030000001"), ("password", "bola-pass")));
            Assert.True(right.success);
            Assert.False(wrong.success);
            Assert.Equal("Wrong username and password", wrong.message);
        }

        [Fact]
        public async Task A_forgotten_password_gives_a_code_that_logs_in_and_changes_the_password()
        {
            await using var server = await StandIn.Start();
            const string phone = "08030000002";

            var forgot = await ServerRequest.SendRequest<ServerModel>("forgotPassword/", HttpMethod.Post, ServerOperations.Form(("phone", phone)));
            Assert.Equal("confirm", forgot.message);
            string code = server.Server.Codes[phone];
            Assert.False((await ServerRequest.SendRequest<ServerModel>("otp_login/", HttpMethod.Post, ServerOperations.Form(("phone", phone), ("otp", "000000")))).success);
            Assert.True((await ServerRequest.SendRequest<ServerModel>("otp_login/", HttpMethod.Post, ServerOperations.Form(("phone", phone), ("otp", code)))).success);

            var changed = await ServerRequest.SendRequest<Authentication>("changePasswordUsingOTP/", HttpMethod.Post, ServerOperations.Form(("oldpassword", code), ("newpassword", "new-pass"), ("user", "2")));
            Assert.Equal("1", changed.data.ToString());
            Assert.True((await ServerRequest.SendRequest<ServerModel>("serverLogin/", HttpMethod.Post, ServerOperations.Form(("username", phone), ("password", "new-pass")))).success);
            Assert.False((await ServerRequest.SendRequest<ServerModel>("forgotPassword/", HttpMethod.Post, ServerOperations.Form(("phone", "0000")))).success);
        }

        [Fact]
        public async Task A_password_changes_only_with_the_right_old_one()
        {
            await using var server = await StandIn.Start();

            var wrong = await ServerRequest.SendRequest<Authentication>("changePassword/", HttpMethod.Post, ServerOperations.Form(("oldpassword", "guess"), ("newpassword", "x1"), ("user", "1")));
            var right = await ServerRequest.SendRequest<Authentication>("changePassword/", HttpMethod.Post, ServerOperations.Form(("oldpassword", "ada-pass"), ("newpassword", "x1"), ("user", "1")));

            // ProfileViewModel reads data: 0 is "Failed to change password".
            Assert.Equal(("0", "1"), (wrong.data.ToString(), right.data.ToString()));
            Assert.True((await ServerRequest.SendRequest<ServerModel>("serverLogin/", HttpMethod.Post, ServerOperations.Form(("username", "08030000001"), ("password", "x1")))).success);
        }

        [Fact]
        public async Task A_return_of_an_uploaded_sale_is_answered_with_its_id()
        {
            await using var server = await StandIn.Start();
            var query = Store.Fresh();
            var sale = Store.Sale("1", 4, 600);
            await query.SaveSalesAsync(sale);
            ServerOperations.cancellation = new CancellationTokenSource();
            await ServerOperations.UploadData();
            int serverId = (int)Assert.Single(server.Server.Table("Sale"))["serverId"];

            var tooMany = await ServerRequest.SendRequest<ServerModel>("returned/", HttpMethod.Post, ServerOperations.Form(("quantity", "5"), ("reasons", "broken"), ("sale", serverId.ToString()), ("user", "1")));
            var result = await ServerRequest.SendRequest<ServerModel>("returned/", HttpMethod.Post, ServerOperations.Form(("quantity", "1"), ("reasons", "broken"), ("sale", serverId.ToString()), ("user", "1")));

            Assert.False(tooMany.success);
            Assert.True(result.success);
            Assert.Equal(1, int.Parse(result.message));
            Assert.Equal(10 + 4 - 1, (int)server.Server.Table("Purchase")[0]["sold"]);
        }

        [Fact]
        public async Task Online_orders_are_listed_by_customer_and_date_and_confirmed()
        {
            await using var server = await StandIn.Start();

            var notice = await ServerOperations.get_online_order_notice<OnlineCustomerData>();
            Assert.Equal("Ngozi Okafor", Assert.Single(notice.data).name);

            var order = await ServerRequest.SendRequest<OnlineOrderData>("customerOnlineOrder", HttpMethod.Post, ServerOperations.Form(("opx", "order"), ("customer", "21")));
            Assert.Equal(new[] { "2026-12-01", "2026-12-01", "2026-12-02" }, order.data.Select(x => x.orderDate));

            // As OnlineOrderViewModel confirms one date's lines.
            var confirm = await ServerRequest.SendRequest<Online>("customerOnlineOrder", HttpMethod.Post, ServerOperations.Form(("opx", "confirm order"), ("groupIdentifier", "online 1 TILL"), ("date", "2026-12-01"), ("customer", "21")));
            Assert.True(confirm.success);
            Assert.Equal(2, confirm.data);
            order = await ServerRequest.SendRequest<OnlineOrderData>("customerOnlineOrder", HttpMethod.Post, ServerOperations.Form(("opx", "order"), ("customer", "21")));
            Assert.Equal("Bottled water", Assert.Single(order.data).product);

            await ServerRequest.SendRequest<Online>("customerOnlineOrder", HttpMethod.Post, ServerOperations.Form(("opx", "confirm order"), ("groupIdentifier", "online 2 TILL"), ("date", "2026-12-02"), ("customer", "21")));
            Assert.Empty((await ServerOperations.get_online_order_notice<OnlineCustomerData>()).data);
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
            ServerOperations.cancellation = new CancellationTokenSource();

            Assert.True(await ServerOperations.UploadData());

            // Uploaded: server ids written back, the rows on the server, the sale in its sold total.
            Assert.Equal(2, (await query.GetCustomersAsync("Emeka"))[0].customerId);
            Assert.Empty(await query.GetSalesForUploadAsync());
            Assert.Empty(await query.GetPaymentsForUploadAsync());
            Assert.Equal("g-local", server.Server.Table("Sale")[0]["groupIdentifier"].ToString());
            Assert.Equal("g-local", server.Server.Table("Payments")[1]["salesIdentifier"].ToString());
            // Downloaded: what was not held; the purchase held is updated.
            Assert.Equal("08030000001,08030000002", (await query.GetUserIdsAsync())[0].iIdList);
            Assert.Equal("1,2,3", (await query.GetCategoryIdsAsync())[0].iIdList);
            Assert.Equal(2, (await query.GetAllCustomersAsync()).Count);
            Assert.Equal(2, (await query.GetPaymentsAsync("1,2")).Count);
            var pen = Assert.Single(await query.GetProductByIdAsync("1"));
            Assert.Equal(100 - 13, pen.AvalableQuantity);
            Assert.Equal(24, Assert.Single(await query.GetProductByIdAsync("3")).AvalableQuantity);
            // The server's table change, then the next upload date.
            Assert.Equal(450, Assert.Single(await query.GetProductByIdAsync("2")).unitSalePrice);
            Assert.Equal(System.DateTime.Now.AddDays(7).ToString("yyyy-MM-dd"), Helper.SystemSettings.nextuploaddate);

            // A second run finds everything held.
            Assert.True(await ServerOperations.UploadData());
            Assert.Equal(3, (await query.GetProductIdsAsync())[0].iIdList.Split(',').Length);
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

            Assert.False(await ServerOperations.UploadData());
            Assert.Single(await query.GetSalesForUploadAsync());
            Assert.Null((await query.GetUserIdsAsync())[0].iIdList);
        }
    }
}
