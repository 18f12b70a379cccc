using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Prinotix.Models
{
    /// <summary>
    /// OptOut serializes every public property, with or without the attributes.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    class UpdatedTable
    {
        [JsonProperty]
        public String tableName { get; set; }
        [JsonProperty]
        public String tableIdname { get; set; }
        [JsonProperty]
        public String tableId { get; set; }
        [JsonProperty]
        public String updatedColumn { get; set; }
        [JsonProperty]
        public String newValue { get; set; }
        [JsonProperty]
        public int id { get; set; }
    }

    /// <summary>
    /// Server response carrying the list of table changes to apply.
    /// </summary>
    class UpdatetableData : ServerModel
    {
        [JsonProperty]
        public List<UpdatedTable> data { get; set; }
    }
}
