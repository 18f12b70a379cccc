using System.Collections.Generic;
using System.Windows.Input;
using Newtonsoft.Json;

namespace Prinotix.Models
{
    /// <summary>
    /// A web-shop customer with pending orders. Active holds the row's highlight brush; it is
    /// typed object so that the JSON reply can be read where WPF is absent.
    /// </summary>
    class OnlineCustomer
    {
        public string customerId { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
        public string addDate { get; set; }
        public int sn { get; set; }
        public object Active { get; set; }
        public ICommand SelectedCustomer { get; set; }
    }

    class OnlineCustomerData : ServerModel
    {
        [JsonProperty]
        public List<OnlineCustomer> data { get; set; }
    }

    /// <summary>
    /// One pending line of a web-shop order.
    /// </summary>
    class OnlineOrder
    {
        public string orderDate { get; set; }
        public string productsId { get; set; }
        public string product { get; set; }
        public int quantity { get; set; }
        public double price { get; set; }
        public double amount { get; set; }
    }

    class OnlineOrderData : ServerModel
    {
        [JsonProperty]
        public List<OnlineOrder> data { get; set; }
    }

    /// <summary>
    /// A customer's order lines of one date, confirmed together.
    /// </summary>
    class CustomerOrder
    {
        public string OrderDate { get; set; }
        public List<OnlineOrder> OrderItems { get; set; }
        public string CustomerId { get; set; }
        public ICommand ConfirmOrder { get; set; }
        public double Total { get; set; }
        public string CurrencyTotal { get; set; }
    }

    /// <summary>
    /// The reply to a confirmed order: data is the number of lines confirmed.
    /// </summary>
    class Online : ServerModel
    {
        [JsonProperty]
        public int data { get; set; }
    }
}
