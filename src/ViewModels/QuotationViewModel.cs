/*
 * Builds a price quotation from products. Choosing a category loads its products, and choosing a
 * product fills Name, Price, Quantity and Total. AddQuotation then appends that product as a
 * Quotation row unless its id is already listed. Changing Price or Quantity recomputes Total.
 * Quotations is always reassigned through null after its list is changed in place, so bindings see
 * a new value. Exporttoword uses Word interop to build a document with a header, footer, title, a
 * preparer block, a table of the rows plus a total row, and a signature line. GridWidth also
 * drives Inner40.
 */
using Prinotix.Models;
using Prinotix.Public;
using Prinotix.Services;
using Prinotix.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Prinotix.ViewModels
{
    class QuotationViewModel : BasedNotificationChange , IPageViewModel
    {
        public ICommand Exporttoword { get; set; }

        private double inner40;
        public double Inner40
        {
            get { return inner40; }
            set
            {
                if (inner40 != value)
                {
                    inner40 = value;
                    OnPropertyChanged("Inner40");
                }
            }
        }

        private double gridWidth;
        public double GridWidth
        {
            get { return gridWidth; }
            set
            {
                if (value != gridWidth)
                {
                    gridWidth = value;
                    // Inner40 is half the width left after 350 units; for example, a width of 1000
                    // gives (1000 - 350) / 2 = 325.
                    Inner40 = (gridWidth - 350) / 2;
                    OnPropertyChanged("GridWidth");
                }
            }
        }
        private List<Quotation> quotations;
        public List<Quotation> Quotations
        {
            get { return quotations; }
            set { SetProperty(ref quotations, value); }
        }
        public ICommand AddQuotation { get; set; }
        private double total;
        public double Total
        {
            get { return total; }
            set { SetProperty(ref total, value); }
        }

        private double price;
        public double Price
        {
            get { return price; }
            set { SetProperty(ref price, value , OnQtyPriceChange); }
        }
        private int quantity;
        public int Quantity
        {
            get { return quantity; }
            set { SetProperty(ref quantity, value , OnQtyPriceChange); }
        }

        /// <summary>
        /// Runs after Price or Quantity changes. For example, Price 12.5 with Quantity 4 gives
        /// Total 50.
        /// </summary>
        private void OnQtyPriceChange()
        {
            try
            {
                Total = Price * Quantity;
            }
            catch { }
        }
        /// <summary>
        /// One Query instance serves both the category and product lookups.
        /// </summary>
        Query query = new Query();
        public QuotationViewModel()
        {
            AddQuotation = new BaseCommand(addQuotation);
            Exporttoword = new BaseCommand(exporttoword);
            // LoadCategories is async void, so the constructor returns before Categories is
            // filled. A failed load leaves Categories null.
            LoadCategories();
        }
        private bool buttonEnable = true;
        public bool ButtonEnable
        {
            get { return buttonEnable; }
            set { SetProperty(ref buttonEnable, value); }
        }
        /// <summary>
        /// Does nothing when there are no rows. ButtonEnable is false during the export. Any
        /// exception stops the export silently, and ButtonEnable is still set back to true
        /// afterwards.
        /// </summary>
        void exporttoword(object obj)
        {
            if (Quotations == null) return;
            if (Quotations.Count == 0) return;
            ButtonEnable = false;
            try
            {
                var wordApp = new Microsoft.Office.Interop.Word.Application();
                wordApp.ShowAnimation = false;
                wordApp.Visible = true;
                object missing = System.Reflection.Missing.Value;
                Microsoft.Office.Interop.Word.Document aDoc = wordApp.Documents.Add(ref missing, ref missing, ref missing, ref missing);

                // Each section's primary header is styled and given the uppercased system name. An
                // exception in one section is ignored, so the rest of the export goes on.
                foreach (Microsoft.Office.Interop.Word.Section wordSection in aDoc.Sections)
                {
                    try
                    {
                        Microsoft.Office.Interop.Word.Range headerRange = wordSection.Headers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range;
                        headerRange.Fields.Add(headerRange, Microsoft.Office.Interop.Word.WdFieldType.wdFieldPage);
                        headerRange.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphRight;
                        headerRange.Font.ColorIndex = Microsoft.Office.Interop.Word.WdColorIndex.wdGray25;
                        headerRange.Font.Size = 10;
                        headerRange.Text = $"{Helper.SystemSettings.name} Quotations".ToUpper();
                    }
                    catch { }
                }
                foreach (Microsoft.Office.Interop.Word.Section wordSection in aDoc.Sections)
                {
                    try
                    {
                        Microsoft.Office.Interop.Word.Range footerRange = wordSection.Footers[Microsoft.Office.Interop.Word.WdHeaderFooterIndex.wdHeaderFooterPrimary].Range;
                        footerRange.Font.ColorIndex = Microsoft.Office.Interop.Word.WdColorIndex.wdGray25;
                        footerRange.Font.Size = 10;
                        footerRange.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
                        footerRange.Text = $"{ Helper.SystemSettings.name} Quotations".ToUpper();
                    }
                    catch { }
                }

                // The body starts as a single line break, and the title and preparer paragraphs
                // are then added to it.
                aDoc.Content.SetRange(0, 0);
                aDoc.Content.Text = Environment.NewLine;
                var paragraph1 = aDoc.Content.Paragraphs.Add(ref missing);
                paragraph1.Range.Font.Size = 18;
                paragraph1.Range.Font.Bold = 1;
                paragraph1.Range.Font.Name = "Times New Roman";
                paragraph1.Range.Text = $"PRICE QUOTATION{Environment.NewLine}";
                paragraph1.Range.InsertParagraphAfter();
                var paragraph2 = aDoc.Content.Paragraphs.Add(ref missing);
                paragraph2.Range.Font.Bold = 1;
                paragraph2.Range.Font.Size = 12;
                paragraph2.Range.Font.Name = "Times New Roman";
                // "\v" puts a manual line break inside one Word paragraph, so the preparer and
                // client lines stay in two paragraphs.
                paragraph2.Range.Text = $"Prepared By\v{Helper.User.name.Capitalize()}\v{Helper.SystemSettings.email.Capitalize()} {Helper.SystemSettings.phone.Capitalize()}{Environment.NewLine}To: Client Name\vClient Address{Environment.NewLine}";
                paragraph2.Range.InsertParagraphAfter();
                // The table and signature block are added only when the document has no table yet.
                if (aDoc.Tables.Count == 0)
                {
                    // There is one header row, one row per quotation and one total row; for
                    // example, 3 quotations give 5 rows by 5 columns.
                    var table = aDoc.Tables.Add(paragraph1.Range, Quotations.Count + 2, 5, ref missing, ref missing);
                    table.Borders.Enable = 1;
                    // rowno starts at -1 because the header row moves it to 0 before the first
                    // data row. Word row k+2 therefore shows Quotations[k], and once rowno equals
                    // Quotations.Count the total row branch is taken.
                    int rowno = -1, colno = 0;
                    // This local hides the Total property. Each data row adds to it when its first
                    // cell is written, and because rows are visited in order the sum is complete
                    // when the total row is reached.
                    double Total = 0;
                    List<string> headerTitles = new List<string> { "Item", "Description", "Quantity", "Unit Price", "Amount" };
                    foreach (Microsoft.Office.Interop.Word.Row row in table.Rows)
                    {
                        colno = 0;
                        foreach (Microsoft.Office.Interop.Word.Cell cell in row.Cells)
                        {
                            if (cell.RowIndex == 1)
                            {
                                cell.Range.Text = headerTitles[colno];
                                cell.Range.Font.Bold =1;
                                cell.Range.Font.Name = "Times New Roman";
                                cell.Range.Font.Size = 12;
                                cell.Shading.BackgroundPatternColor = Microsoft.Office.Interop.Word.WdColor.wdColorGray25;
                                cell.VerticalAlignment = Microsoft.Office.Interop.Word.WdCellVerticalAlignment.wdCellAlignVerticalCenter;
                            }
                            else if (rowno >= Quotations.Count)
                            {
                                cell.Range.Font.Bold = 1;
                                if (colno == 3)
                                {
                                    cell.Shading.BackgroundPatternColor = Microsoft.Office.Interop.Word.WdColor.wdColorGray25;
                                    cell.Range.Text = "Total";
                                }
                                else if (colno == 4)
                                {
                                    cell.Shading.BackgroundPatternColor = Microsoft.Office.Interop.Word.WdColor.wdColorGray25;
                                    cell.Range.Text = Total.CurrencyFormat();
                                }
                                else
                                {
                                    cell.Range.Borders[Microsoft.Office.Interop.Word.WdBorderType.wdBorderBottom].LineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleNone;
                                    cell.Range.Borders[Microsoft.Office.Interop.Word.WdBorderType.wdBorderLeft].LineStyle = Microsoft.Office.Interop.Word.WdLineStyle.wdLineStyleNone;
                                }
                            }
                            else
                            {
                                if (colno == 0)
                                {
                                    Total += Quotations[rowno].Total;
                                    cell.Range.Text = Quotations[rowno].item;
                                }
                                else if (colno == 1) cell.Range.Text = Quotations[rowno].description;
                                else if (colno == 2) cell.Range.Text = Quotations[rowno].quantity.ToString();
                                else if (colno == 3) cell.Range.Text = Quotations[rowno].price;
                                else cell.Range.Text = Quotations[rowno].total;
                            }
                            // Every row, header included, is aligned the same way: columns 3 and 4
                            // right, column 2 centred, columns 0 and 1 left.
                            if (colno > 2) cell.Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphRight;
                            else if(colno ==2) cell.Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphCenter;
                            else cell.Range.ParagraphFormat.Alignment = Microsoft.Office.Interop.Word.WdParagraphAlignment.wdAlignParagraphLeft;
                            colno++;
                        }
                        rowno++;
                    }
                   var paragraph3 = aDoc.Content.Paragraphs.Add(ref missing);
                    paragraph3.Range.Font.Name = "Times New Roman";
                    paragraph3.Range.Font.Bold = 1;
                    paragraph3.Range.Text = $"{Environment.NewLine}{Environment.NewLine}{Environment.NewLine}Stamp, Sign & Date{Environment.NewLine}";
                    paragraph3.Range.InsertParagraphAfter();
                    // This is the vertical position of the signature paragraph on its page, in
                    // points. A line from x 70 to x 200 is drawn 47 points above it, over the
                    // "Stamp, Sign & Date" text.
                    float position = paragraph3.Range.Information[Microsoft.Office.Interop.Word.WdInformation.wdVerticalPositionRelativeToPage];
                  aDoc.Shapes.AddLine(70, position - 47, 200, position - 47, ref missing);
                }
            }
            catch
            {
            }
            ButtonEnable = true;
        }
        /// <summary>
        /// Needs a product picked through salectedItem. A product already in the list is ignored
        /// and its quantity is not merged. Price and Total are stored as formatted strings for
        /// display, and Total is also kept as a number for the export sum.
        /// </summary>
        void addQuotation(object obj)
        {
            if (string.IsNullOrEmpty(productId)) return;
            int index = Quotations == null ? -1 : Quotations.FindIndex(x => x.id == productId);
            if (index == -1)
            {
                var list = new List<Quotation>();
                if (Quotations != null) list = Quotations;
                list.Add(new Quotation
                {
                    quantity = Quantity,
                    price = Price.CurrencyFormat(),
                    item = Name,
                    total = Total.CurrencyFormat(),
                    description = Description,
                    id = productId,
                    Total = Total,
                    removeItem = new BaseCommand(removeItem)
                });
                // Assigning null first means the next assignment differs from the stored reference
                // even when list is the same instance. A setter that skips equal values therefore
                // still raises a change.
                Quotations = null;
                Quotations = list;
            }
        }
        /// <summary>
        /// obj is the product id passed by a row's remove command, and only the first matching row
        /// is removed.
        /// </summary>
        private void removeItem(object obj)
        {
            if (!string.IsNullOrEmpty(obj.ToString()))
            {
                int index = Quotations.FindIndex(x => x.id == obj.ToString());
                if (index > -1)
                {
                    var list = Quotations;
                    list.RemoveAt(index);
                    Quotations = null;
                    Quotations = list;
                }
            }
        }
        private async void LoadCategories()
        {
            try
            {
                Categories = await query.GetCategoriesAsync();
            }
            catch { }
        }

        private List<Category> categories;
        public List<Category> Categories
        {
            get { return categories; }
            set { SetProperty(ref categories, value); }
        }
        private Category selectedCategory;
        public Category SelectedCategory
        {
            get { return selectedCategory; }
            set { SetProperty(ref selectedCategory, value, OnSelectedCategory); }
        }

        /// <summary>
        /// The loaded products are prepared for display: stock is set to bought minus sold, width
        /// to 90, and each gets a select command. If loading fails, the previous ItemsCategory
        /// stays.
        /// </summary>
        private async void OnSelectedCategory()
        {
            if (SelectedCategory != null)
            {
                try
                {
                    var result = await query.GetProductsAsync(SelectedCategory.categoryId.ToString());
                    foreach(var s in result)
                    {
                        s.ButtonWidth = 90;
                        s.stock = s.bought - s.sold;
                        s.SalectedItem = new BaseCommand(salectedItem);
                    }
                    ItemsCategory = result;
                }
                catch
                {

                }
            }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { SetProperty(ref name, value); }
        }
        private string description;
        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }
        /// <summary>
        /// Set only by salectedItem and checked by addQuotation. It is not cleared after adding, so
        /// the same product cannot be added twice.
        /// </summary>
        private string productId;
        /// <summary>
        /// Looks the product up by id. Quantity 1 and the unit sale price give Total; for example,
        /// price 20 gives Total 20. An unknown id changes nothing.
        /// </summary>
        private void salectedItem (object obj)
        {
            int index = ItemsCategory.FindIndex(x => x.productId == obj.ToString());
            if (index > -1)
            {
                Name = ItemsCategory[index].product;
                Quantity = 1;
                Price = ItemsCategory[index].unitSalePrice;
                Total = Price * Quantity;
                productId = ItemsCategory[index].productId;
            }
        }
        private List<ItemsOnSale> itemsCategory;
        public List<ItemsOnSale> ItemsCategory
        {
            get { return itemsCategory; }
            // The change is raised only when a different list reference is assigned.
            set
            {
                if (itemsCategory != value)
                {
                    itemsCategory = value;
                    OnPropertyChanged("ItemsCategory");
                }
            }
        }
    }
}
