/*
 * Supplies is a dispatch entry stored in SQLite with an auto-incremented Id; SupplyData adds a
 * Delete command for each displayed row.
 */
using Newtonsoft.Json;
using SQLite;
using System.Windows.Input;

namespace Prinotix.Models
{
    class Supplies
    {
        /// <summary>
        /// Without OptIn on this class, Json.NET still serializes unmarked public properties such
        /// as Id and saleId.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int Id { set; get; }

        [JsonProperty]
        public string dispatchedDate { get; set; }

        [JsonProperty]
        public int dispatchedQuantity { get; set; }

        [JsonProperty]
        public string route { get; set; }

        [JsonProperty]
        public string destination { get; set; }

        [JsonProperty]
        public string dispatcher { get; set; }

        [JsonProperty]
        public string dispatcherPhone { get; set; }

        /// <summary>
        /// Links the dispatch to the sale it fulfils.
        /// </summary>
        public int saleId { get; set; }
    }

    class SupplyData : Supplies
    {
        public ICommand Delete { set; get; }
    }
}
