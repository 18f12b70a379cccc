/*
 * Returns is a row for both the SQLite table and JSON exchange, with the key assigned by the
 * database; CustomerSpend holds a single amount.
 */
using Newtonsoft.Json;
using SQLite;

namespace Prinotix.Models
{
    class Returns
    {
        [JsonProperty]
        [PrimaryKey]
        [AutoIncrement]
        public int returnId { set; get; }

        [JsonProperty]
        public string returnedDate { get; set; }

        [JsonProperty]
        public int returnedquantity { get; set; }

         [JsonProperty]
        public string reasons { set; get; }

        /// <summary>
        /// The Unique index lets each sale have at most one return row in the table.
        /// </summary>
        [JsonProperty]
        [Unique]
        public int salesId { get; set; }

        /// <summary>
        /// A second Unique index also limits each server id to one row.
        /// </summary>
        [JsonProperty]
        [Unique]
        public int serverId { set; get; }
    }


    class CustomerSpend
    {
        public double amount { set; get; }
    }
}
