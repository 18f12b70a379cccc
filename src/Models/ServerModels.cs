/*
 * Authentication and UserData reuse the success and message reply fields and add a data payload.
 * Users is a SQLite row keyed by userId as supplied, not generated.
 */
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace Prinotix.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    class Authentication : ServerModel
    {
        /// <summary>
        /// Typed as object, so Json.NET keeps whatever shape the server sends.
        /// </summary>
        [JsonProperty]
        public object data { get; set; }
    }

    class Users
    {
        [PrimaryKey]
        [JsonProperty]
        public int userId { get; set; }

        [JsonProperty]
        public string name { get; set; }

        /// <summary>
        /// The Unique index rejects a second row with the same phone.
        /// </summary>
        [Unique]
        [JsonProperty]
        public string phone { get; set; }

        [JsonProperty]
        public string password { get; set; }
    }

    class UserData : ServerModel
    {
        [JsonProperty]
        public List<Users> data { get; set; }

    }
}
