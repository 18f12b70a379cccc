using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using Prinotix.Public;
using SQLite;

namespace Prinotix.Models
{
    /// <summary>
    /// One sold line of a debtor's sale, as GetPurchaseItemsAsync reads it.
    /// </summary>
    class PurchaseItems
    {
        public string soldDate { get; set; }
        public double amount { get; set; }
        public int saleId { get; set; }
        public double unitPrice { get; set; }
        public string product { get; set; }
        public int quantity { get; set; }
        public string groupIdentifier { get; set; }
        public object fontWeight { get; set; }
    }

    /// <summary>
    /// A product on the sale grid and, once picked, a cart line. Total is unit price times
    /// quantity, except on a printed line from the records, where it is the amount stored.
    /// </summary>
    class ItemsOnSale : BasedNotificationChange
    {
        private double salePrice;
        private int quantity;
        private double total;
        private int inStock;

        public string product { get; set; }
        public string barcode { get; set; }
        public string productId { get; set; }
        public string visibility { get; set; }
        public string categoriesId { get; set; }
        public int bought { get; set; }
        public int sold { get; set; }
        public int stock
        {
            get => inStock;
            set => SetProperty(ref inStock, value);
        }

        public bool Printing { get; set; }
        public string date { get; set; }
        public string invoiceNumber { get; set; }
        public bool Available { get; set; } = true;
        public bool AllowPriceInput { get; set; }
        [Ignore]
        public SolidColorBrush BorederColor { get; set; }
        public double ButtonWidth { get; set; }
        public string UniqueKey { get; set; }
        public bool CartFound { get; set; }
        public int AvalableQuantity => bought - sold;
        public ICommand SalectedItem { get; set; }
        public ICommand AddQuantity { get; set; }
        public ICommand RemoveItem { get; set; }
        public ICommand RemoveQuantity { get; set; }

        public double unitSalePrice
        {
            get => salePrice;
            set => SetProperty(ref salePrice, value, () => OnPropertyChanged(nameof(Total)));
        }

        public int Quantity
        {
            get => quantity;
            set => SetProperty(ref quantity, value, () => OnPropertyChanged(nameof(Total)));
        }

        public double Total
        {
            get => Printing ? total : unitSalePrice * Quantity;
            set => total = value;
        }
    }

    /// <summary>
    /// A customer row on the customers and debtors screens; total is what the customer owes.
    /// </summary>
    class Debtor : BasedNotificationChange
    {
        private SolidColorBrush active;

        public int sn { get; set; }
        public string name { get; set; }
        public string phones { get; set; }
        public string identifier { get; set; }
        public double total { get; set; }
        public ICommand SelectedDebtor { get; set; }

        [Ignore]
        public SolidColorBrush Active
        {
            get => active;
            set => SetProperty(ref active, value);
        }
    }

    class CategoryButton : BasedNotificationChange
    {
        private SolidColorBrush catButtonColour = new SolidColorBrush(Colors.SteelBlue);

        public string category { get; set; }
        public int categoryId { get; set; }
        public double ButtonWidth { get; set; }
        public ICommand SaveEdit { get; set; }

        public SolidColorBrush CatButtonColour
        {
            get => catButtonColour;
            set => SetProperty(ref catButtonColour, value);
        }
    }

    /// <summary>
    /// A parked cart with the customer it was parked for.
    /// </summary>
    class Preserve
    {
        public string preserverId { get; set; }
        public string label { get; set; }
        public string phone { get; set; }
        public string address { get; set; }
        public List<ItemsOnSale> items { get; set; }
    }

    class SalesSumary
    {
    }
}
