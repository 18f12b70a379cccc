namespace Prinotix.Models
{
    /// <summary>
    /// Holds a list of ids in a single string.
    /// </summary>
    class Ids
    {
        public string iIdList { get; set; }
    }

    /// <summary>
    /// A dashboard summary value with its caption.
    /// </summary>
    class DasboardSummary
    {
        public string value { get; set; }
        public string info { get; set; }
    }
}
