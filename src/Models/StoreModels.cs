using System.Collections.Generic;
using System.Windows.Input;
using Prinotix.Public;
using SQLite;

namespace Prinotix.Models
{
    /// <summary>
    /// One sold line; the lines of one sale share groupIdentifier with their payments. serverId 0
    /// means the line is not uploaded yet.
    /// </summary>
    class Sale
    {
        [PrimaryKey, AutoIncrement]
        public int saleId { get; set; }
        public string invoiceNumber { get; set; }
        public double unitPrice { get; set; }
        public string soldDate { get; set; }
        public int quantity { get; set; }
        public string productsId { get; set; }
        public string groupIdentifier { get; set; }
        public double amount { get; set; }
        public string customersId { get; set; }
        public int usersId { get; set; }
        public string paymentMethod { get; set; }
        public int serverId { get; set; }
        public string supplied { get; set; }
    }

    /// <summary>
    /// A payment on a sale group; the members marked Ignore only carry the debtors screen.
    /// </summary>
    class Payments : BasedNotificationChange
    {
        [PrimaryKey, AutoIncrement]
        public int id { get; set; }
        public double paid { get; set; }
        public double discounts { get; set; }
        public string salesIdentifier { get; set; }
        public string paymentDate { get; set; }
        public string paymentTime { get; set; }
        public int? serverId { get; set; }

        [Ignore]
        public List<Payments> data { get; set; }
        [Ignore]
        public List<PurchaseItems> purchaseItems { get; set; }
        [Ignore]
        public double balance { get; set; }
        [Ignore]
        public double total { get; set; }
        [Ignore]
        public ICommand Pay { get; set; }
        [Ignore]
        public object fontWeight { get; set; }

        private bool buttonEnable = true;
        [Ignore]
        public bool ButtonEnable
        {
            get => buttonEnable;
            set => SetProperty(ref buttonEnable, value);
        }
    }

    /// <summary>
    /// The phone is the key the sales use; customerId is the server's id, 0 until uploaded.
    /// </summary>
    class Customer
    {
        [PrimaryKey]
        public string phones { get; set; }
        public int customerId { get; set; }
        public string name { get; set; }
        public string address { get; set; }
    }

    class Category
    {
        [PrimaryKey]
        public int categoryId { get; set; }
        public string category { get; set; }
        public string visibility { get; set; }
    }

    /// <summary>
    /// Names are unique, so an ad-hoc item entered again under the same name is found, not
    /// saved twice.
    /// </summary>
    class Product
    {
        [PrimaryKey]
        public string productId { get; set; }
        [Unique]
        public string product { get; set; }
        public string barcode { get; set; }
        public string visibility { get; set; }
        public double unitSalePrice { get; set; }
        public int categoriesId { get; set; }
        public string company { get; set; }
    }

    /// <summary>
    /// The server's running totals of a product bought and sold.
    /// </summary>
    class Purchase
    {
        [PrimaryKey]
        public string productId { get; set; }
        public int bought { get; set; }
        public int sold { get; set; }
    }

    class Purchases
    {
        [PrimaryKey]
        public int purchaseId { get; set; }
        public int updated { get; set; }
    }

    /// <summary>
    /// The last check of the server: when it was made and whether the server answered.
    /// </summary>
    class InternetChecks
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string checkDate { get; set; }
        public bool connected { get; set; }
    }
}
