using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Prinotix.Models
{
    class Contact
    {
        /// <summary>
        /// Local SQLite key, separate from any server id.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        [JsonProperty]
        [Ignore]
        public string productkey { get; set; }
        [JsonProperty]
        public int allowreturn { get; set; }
        [JsonProperty]
        public int allowswap { get; set; }
        [JsonProperty]
        public int posId { get; set; }
        [JsonProperty]
        public string domain { get; set; }
        [JsonProperty]
        public string link { get; set; }
        /// <summary>
        /// Logo and Banner carry no JsonProperty but are still stored in SQLite.
        /// </summary>
        public byte[] Logo { get; set; }
        [JsonProperty]
        public string picture { get; set; }
        [JsonProperty]
        public string name { get; set; }
        [JsonProperty]
        public string token { get; set; }
        [JsonProperty]
        public string question { get; set; }
        [JsonProperty]
        public string motto { get; set; }
        [JsonProperty]
        public string website { get; set; }
        [JsonProperty]
        public string address { get; set; }
        [JsonProperty]
        public string phone { get; set; }
        [JsonProperty]
        public string email { get; set; }
         [JsonProperty]
        public int allowPartPayment { get; set; }
        [JsonProperty]
        public int allowPriceInput { get; set; }
        [JsonProperty]
        public int useMiscellaneous { get; set; }
        public byte[] Banner { get; set; }
        [JsonProperty]
        public string RC { get; set; }
        [JsonProperty]
        public string Condition { get; set; }
        [JsonProperty]
        public string disclaimer { get; set; }
        /// <summary>
        /// The fields from here on carry no JsonProperty attribute.
        /// </summary>
        public string status { get; set; }
        public String expiredate { get; set; }
        public String lastuploaddate { get; set; }
        public String nextuploaddate { get; set; }
    }

    class SecurityQuestions
    {
        [JsonProperty]
        public string token { get; set; }
    }

    /// <summary>
    /// OptOut serializes all public members regardless of attributes.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    class SecurityQuestionData : ServerModel
    {
        [JsonProperty]
        public List<SecurityQuestions> data { get; set; }
    }
}
