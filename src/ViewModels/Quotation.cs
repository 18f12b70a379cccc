/*
 * Plain data holder for one quotation line: item text, quantity, string price and total, a
 * separate numeric Total, and a command that removes the line.
 */
using System.Runtime.ConstrainedExecution;
using System.Windows.Input;

namespace Prinotix.ViewModels
{
    class Quotation
    {
        public string id { get; set; }
        public string item { get; set; }
        public string description { get; set; }
        public int quantity { get; set; }
        public string price { get; set; }
        public string total { get; set; }
        public double Total { get; set; }
        public ICommand removeItem { get; set; }
    }
}
