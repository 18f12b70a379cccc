/*
 * Data classes for sales rows shown in the WPF user interface. Records derives from
 * BasedNotificationChange, but only Active and IsSupplied route their setters through SetProperty,
 * so only those two can notify bindings; every other property is a plain auto-property. UnitPrice,
 * Amount, customer and SupliedVisiblity hold no state and are computed from other properties on
 * each read.
 */
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Prinotix.Public;
using Prinotix.Services;

namespace Prinotix.Models
{
    /// <summary>
    /// SalesRecord adds identifying and total fields to the members it inherits from SalesSumary.
    /// </summary>
    class SalesRecord : SalesSumary
    {
        public string name { get; set; }
        public string phones { get; set; }
        public string invoiceNumber { get; set; }
        public string soldDate { get; set; }
        public double Total { get; set; }

    }

    class Records : BasedNotificationChange
    {
        public double discount { get; set; }
        public string product { get; set; }
        public string total { get; set; }

        private SolidColorBrush active;

        public SolidColorBrush Active
        {
            get => active;
            set => SetProperty(ref active, value);
        }

        public string invoiceNumber { get; set; }

        public double unitPrice { get; set; }

        /// <summary>
        /// The text is rebuilt through Helper.CurrencyFormat on each read, and setting unitPrice
        /// notifies no binding that this text changed.
        /// </summary>
        public string UnitPrice => Helper.CurrencyFormat(unitPrice);

        public string name { set; get; }

        public string phones { get; set; }


        public string address { get; set; }

        /// <summary>
        /// Example: name "A", invoiceNumber "12" and paymentMethod "Cash" give "A [12] (Cash)".
        /// </summary>
        public string customer => $"{name} [{invoiceNumber}] ({paymentMethod})";

        public double amount { get; set; }

        public string Amount => Helper.CurrencyFormat(amount);

        public double paid { get; set; }

        public string soldDate { get; set; }
        public int quantity { get; set; }

        public int sn { get; set; }
        public ICommand Print { set; get; }
        public string print  { set; get; }
        public string paymentMethod { get; set; }
        public int serverId { get; set; }
        public int saleId { get; set; }

        /// <summary>
        /// A new record starts as not supplied.
        /// </summary>
        bool isSupplied = false;


        public bool IsSupplied
        {
            get => isSupplied;
            set => SetProperty(ref isSupplied, value);
        }


       

        public string supplied { get; set; }

        /// <summary>
        /// This returns Visible when supplied is null or empty and Collapsed for any other text, so
        /// the element is shown only while no supply entry is recorded.
        /// </summary>
        public System.Windows.Visibility SupliedVisiblity 
        {
            get
            {
               if(string.IsNullOrEmpty(supplied))return System.Windows.Visibility.Visible;
                else    return System.Windows.Visibility.Collapsed;
            }
        }
    }
}
