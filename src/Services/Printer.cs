using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Prinotix.Models;
using Prinotix.Public;
using QRCoder;

namespace Prinotix.Services
{
    /// <summary>
    /// Prints a sale's receipt: the shop's header, the customer, the lines, the totals, the shop's
    /// conditions and a QR code of the invoice number.
    /// </summary>
    static class Printer
    {
        /// <summary>
        /// paid excludes the discount. Format "a4" prints on an A4 page, anything else on a
        /// receipt roll.
        /// </summary>
        public static void Print(string name, string phone, string address, List<ItemsOnSale> items, string invoiceNumber, double paid, string format, double discount)
        {
            Settings shop = Helper.SystemSettings;
            bool a4 = format == "a4";
            FlowDocument doc = new FlowDocument
            {
                PageWidth = a4 ? 793.7 : 280,
                PagePadding = new Thickness(a4 ? 48 : 8),
                ColumnWidth = double.PositiveInfinity,
                FontFamily = new FontFamily("Arial"),
                FontSize = a4 ? 12 : 9
            };
            if (a4)
                doc.PageHeight = 1122.5;

            if (shop.ImgSrc != null)
                doc.Blocks.Add(new BlockUIContainer(new Image { Source = shop.ImgSrc, Height = 60 }));
            doc.Blocks.Add(Text(shop.name, TextAlignment.Center, FontWeights.Bold, a4 ? 18 : 12));
            doc.Blocks.Add(Text(string.Join("\n", new[] { shop.address, shop.phone, shop.email, shop.motto, string.IsNullOrEmpty(shop.RC) ? null : "RC: " + shop.RC }.Where(x => !string.IsNullOrEmpty(x))), TextAlignment.Center));

            string date = items.Count > 0 && !string.IsNullOrEmpty(items[0].date) ? items[0].date : DateTime.Now.ToString("yyyy-MM-dd");
            doc.Blocks.Add(Text(string.Format("Invoice: {0}\nDate: {1}", invoiceNumber, date), TextAlignment.Left, FontWeights.Bold));
            if (!string.IsNullOrEmpty(name))
                doc.Blocks.Add(Text(string.Join("\n", new[] { name, phone, address }.Where(x => !string.IsNullOrEmpty(x))), TextAlignment.Left));

            Table table = new Table { CellSpacing = 0 };
            table.Columns.Add(new TableColumn { Width = new GridLength(3, GridUnitType.Star) });
            for (int i = 0; i < 3; i++)
                table.Columns.Add(new TableColumn { Width = new GridLength(2, GridUnitType.Star) });
            TableRowGroup rows = new TableRowGroup();
            rows.Rows.Add(Row(FontWeights.Bold, "Item", "Qty", "Price", "Total"));
            double total = 0;
            foreach (ItemsOnSale item in items)
            {
                total += item.Total;
                rows.Rows.Add(Row(FontWeights.Normal, item.product, item.Quantity.ToString(), item.unitSalePrice.CurrencyFormat(), item.Total.CurrencyFormat()));
            }
            rows.Rows.Add(Row(FontWeights.Bold, "Total", "", "", total.CurrencyFormat()));
            rows.Rows.Add(Row(FontWeights.Normal, "Discount", "", "", discount.CurrencyFormat()));
            rows.Rows.Add(Row(FontWeights.Normal, "Paid", "", "", paid.CurrencyFormat()));
            rows.Rows.Add(Row(FontWeights.Bold, "Balance", "", "", (total - paid - discount).CurrencyFormat()));
            table.RowGroups.Add(rows);
            doc.Blocks.Add(table);

            if (!string.IsNullOrEmpty(shop.Condition))
                doc.Blocks.Add(Text(shop.Condition, TextAlignment.Left));
            if (!string.IsNullOrEmpty(shop.disclaimer))
                doc.Blocks.Add(Text(shop.disclaimer, TextAlignment.Center));

            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(invoiceNumber ?? "", QRCodeGenerator.ECCLevel.Q))
            {
                byte[] png = new PngByteQRCode(data).GetGraphic(5);
                doc.Blocks.Add(new BlockUIContainer(new Image { Source = Helper.load_image(png), Width = 90, Height = 90 }));
            }

            PrintDialog dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
                dialog.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, "Invoice " + invoiceNumber);
        }

        private static Paragraph Text(string text, TextAlignment alignment, FontWeight? weight = null, double size = 0)
        {
            Paragraph paragraph = new Paragraph(new Run(text ?? "")) { TextAlignment = alignment, FontWeight = weight ?? FontWeights.Normal, Margin = new Thickness(0, 0, 0, 6) };
            if (size > 0)
                paragraph.FontSize = size;
            return paragraph;
        }

        private static TableRow Row(FontWeight weight, params string[] cells)
        {
            TableRow row = new TableRow { FontWeight = weight };
            for (int i = 0; i < cells.Length; i++)
                row.Cells.Add(new TableCell(new Paragraph(new Run(cells[i])) { TextAlignment = i == 0 ? TextAlignment.Left : TextAlignment.Right }));
            return row;
        }
    }
}
