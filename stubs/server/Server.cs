// A small working replacement for the vendor's back-office server, which is not to be had here.
// It holds the data of seed.json in memory and answers the program's requests as
// {success, message, data}. The licence endpoints always refuse.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Prinotix.StandIn
{
    public class Server
    {
        /// <summary>
        /// The column each table's rows are known by, in upload/ and download/.
        /// </summary>
        private static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
        {
            ["Users"] = "phone", ["Category"] = "categoryId", ["Product"] = "productId", ["Purchase"] = "productId",
            ["Customer"] = "customerId", ["Sale"] = "serverId", ["Payments"] = "serverId"
        };

        private JsonObject Data { get; }

        /// <summary>
        /// The password reset codes issued, by phone.
        /// </summary>
        private Dictionary<string, string> Codes { get; } = new Dictionary<string, string>();

        public Server(string seedPath)
        {
            Data = JsonNode.Parse(File.ReadAllText(seedPath)).AsObject();
        }

        public JsonArray Table(string name) => Data[name].AsArray();

        private JsonObject Find(string table, string column, string value)
        {
            return Table(table).Select(x => x.AsObject()).FirstOrDefault(x => x[column]?.ToString() == value);
        }

        private static IResult Reply(bool success, string message, object data = null)
        {
            return Results.Json(new { success, message, data });
        }

        /// <summary>
        /// The app listening on 127.0.0.1 at the port given (0 picks a free one), and the server
        /// behind it.
        /// </summary>
        public static WebApplication Build(string port, out Server server)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            WebApplication app = builder.Build();
            server = new Server(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            server.Map(app);
            return app;
        }

        private void Post(WebApplication app, string path, Func<IFormCollection, IResult> handle)
        {
            app.MapPost(path, async (HttpRequest request) =>
            {
                IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
                lock (Data)
                    return handle(form);
            });
        }

        private void Map(WebApplication app)
        {
            Post(app, "/authenticate/", f => Reply(false, "Invalid product key"));
            Post(app, "/securityQuestion/", f => Reply(false, "Wrong answer"));
            Post(app, "/token/", f => Reply(false, "Invalid token"));
            Post(app, "/status/", f => Reply(false, "This installation is not registered"));

            Post(app, "/serverLogin/", f =>
            {
                JsonObject user = Find("Users", "phone", f["username"]);
                return user != null && user["password"]?.ToString() == f["password"]
                    ? Reply(true, "Login successful") : Reply(false, "Wrong username and password");
            });
            Post(app, "/forgotPassword/", f =>
            {
                string phone = f["phone"];
                if (Find("Users", "phone", phone) == null)
                    return Reply(false, "Phone number not found");
                Codes[phone] = Random.Shared.Next(100000, 1000000).ToString();
                Console.WriteLine($"Password reset code for {phone}: {Codes[phone]}");
                return Reply(true, "confirm");
            });
            Post(app, "/otp_login/", f => Codes.TryGetValue(f["phone"].ToString(), out string code) && code == f["otp"]
                ? Reply(true, "confirm") : Reply(false, "Wrong code"));
            Post(app, "/changePassword/", f => ChangePassword(f, user => user["password"]?.ToString()));
            Post(app, "/changePasswordUsingOTP/", f => ChangePassword(f, user => Codes.GetValueOrDefault(user["phone"].ToString())));

            Post(app, "/returned/", Returned);
            Post(app, "/customerOnlineOrder", OnlineOrder);
            app.MapGet("/check_bms_update/{version}", (string version) =>
            {
                Version current = Version.Parse(version);
                lock (Data)
                    return Reply(true, "", Table("Versions").Where(x => Version.Parse(x["version"].ToString()) > current).Select(x => x.DeepClone()).ToList());
            });
            app.MapGet("/app/bizorganizer/{name}", (string name) =>
            {
                lock (Data)
                {
                    JsonObject entry = Find("Versions", "name", name);
                    return entry == null ? Results.NotFound() : Results.Text($"{entry["title"]}: {entry["message"]}\n");
                }
            });

            Post(app, "/upload/", Upload);
            Post(app, "/download/", Download);
            Post(app, "/updates/", f => Reply(true, "", Table("Updates").DeepClone()));
            Post(app, "/settings/", f => Reply(true, "", new[] { Data["Settings"].DeepClone() }));
        }

        /// <summary>
        /// data 1 when the old password (or the reset code) matched and the new one is stored,
        /// 0 when it did not.
        /// </summary>
        private IResult ChangePassword(IFormCollection f, Func<JsonObject, string> current)
        {
            JsonObject user = Find("Users", "userId", f["user"]);
            if (user == null)
                return Reply(false, "Unknown user");
            if (string.IsNullOrEmpty(f["newpassword"]) || current(user) != f["oldpassword"])
                return Reply(true, "Wrong password", 0);
            user["password"] = f["newpassword"].ToString();
            Codes.Remove(user["phone"].ToString());
            return Reply(true, "Password changed", 1);
        }

        /// <summary>
        /// A return takes the quantity off the sale and off the product's sold total, and answers
        /// the return's id.
        /// </summary>
        private IResult Returned(IFormCollection f)
        {
            JsonObject sale = Find("Sale", "serverId", f["sale"]);
            int.TryParse(f["quantity"], out int quantity);
            if (sale == null)
                return Reply(false, "Sale not found");
            if (quantity <= 0 || quantity > (int)sale["quantity"])
                return Reply(false, "Quantity returned is more than quantity sold");

            int id = Table("Returns").Count + 1;
            Table("Returns").Add(new JsonObject { ["returnId"] = id, ["quantity"] = quantity, ["reasons"] = f["reasons"].ToString(), ["sale"] = (int)sale["serverId"], ["user"] = f["user"].ToString() });
            sale["quantity"] = (int)sale["quantity"] - quantity;
            JsonObject purchase = Find("Purchase", "productId", sale["productsId"]?.ToString());
            if (purchase != null)
                purchase["sold"] = (int)purchase["sold"] - quantity;
            return Reply(true, id.ToString());
        }

        private IResult OnlineOrder(IFormCollection f)
        {
            List<JsonObject> pending = Table("OnlineOrders").Select(x => x.AsObject()).Where(x => (bool)x["pending"]).ToList();
            switch (f["opx"].ToString())
            {
                case "customers":
                    return Reply(true, "", Table("OnlineCustomers").Where(c => pending.Any(o => o["customerId"].ToString() == c["customerId"].ToString())).Select(x => x.DeepClone()).ToList());
                case "order":
                    return Reply(true, "", pending.Where(o => o["customerId"].ToString() == f["customer"])
                        .OrderBy(o => o["orderDate"].ToString()).Select(o => o.DeepClone()).ToList());
                case "confirm order":
                    List<JsonObject> lines = pending.FindAll(o => o["customerId"].ToString() == f["customer"] && o["orderDate"].ToString() == f["date"]);
                    foreach (JsonObject line in lines)
                    {
                        line["pending"] = false;
                        line["groupIdentifier"] = f["groupIdentifier"].ToString();
                    }
                    return Reply(true, "", lines.Count);
                default:
                    return Reply(false, "Unknown operation");
            }
        }

        /// <summary>
        /// Stores the rows under new ids, answered in their order; an uploaded sale adds to its
        /// product's sold total. A customer whose phone is held is answered with that customer's id.
        /// </summary>
        private IResult Upload(IFormCollection f)
        {
            string table = f["table"];
            if (!Keys.TryGetValue(table, out string key))
                return Reply(false, "Unknown table");
            JsonArray stored = Table(table);
            int next = stored.Select(x => int.TryParse(x[key]?.ToString(), out int n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            List<int> ids = new List<int>();
            foreach (JsonNode node in JsonNode.Parse(f["data"].ToString()).AsArray())
            {
                JsonObject row = node.DeepClone().AsObject();
                JsonObject customer = table == "Customer" ? Find("Customer", "phones", row["phones"]?.ToString()) : null;
                if (customer != null)
                {
                    ids.Add((int)customer[key]);
                    continue;
                }
                row[key] = next;
                ids.Add(next++);
                stored.Add(row);
                JsonObject purchase = table == "Sale" ? Find("Purchase", "productId", row["productsId"]?.ToString()) : null;
                if (purchase != null)
                    purchase["sold"] = (int)purchase["sold"] + (int)row["quantity"];
            }
            return Reply(true, "", ids);
        }

        /// <summary>
        /// The rows whose ids are not among those given. Staff passwords go out only as a hash,
        /// so the program checks a staff member's first login with serverLogin/.
        /// </summary>
        private IResult Download(IFormCollection f)
        {
            string table = f["table"];
            if (!Keys.TryGetValue(table, out string key))
                return Reply(false, "Unknown table");
            HashSet<string> held = new HashSet<string>(f["ids"].ToString().Split(',').Select(x => x.Trim(' ', '\'', '"')));
            List<JsonObject> rows = Table(table).Where(x => !held.Contains(x[key]?.ToString())).Select(x => x.DeepClone().AsObject()).ToList();
            if (table == "Users")
                foreach (JsonObject user in rows)
                    user["password"] = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(user["password"]?.ToString() ?? "")));
            return Reply(true, "", rows);
        }
    }
}
