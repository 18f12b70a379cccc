using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Prinotix.Public;

namespace Prinotix.Services
{
    /// <summary>
    /// Requests to the back-office server. Its address is the shop's domain once the key check
    /// has given one; before that, the vendor's address, from PRINOTIX_SERVER when that is set.
    /// </summary>
    static class ServerRequest
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// This terminal's identifier, part of every sale's group identifier.
        /// </summary>
        public static string SerialNumber { get; set; }

        public static void serialNumber()
        {
            SerialNumber = Environment.MachineName;
        }

        private static string BaseAddress
        {
            get
            {
                string address = Helper.OurContact?.domain;
                if (string.IsNullOrEmpty(address))
                    address = Helper.SystemSettings?.domain;
                if (string.IsNullOrEmpty(address))
                    address = VendorAddress;
                return address.EndsWith("/") ? address : address + "/";
            }
        }

        /// <summary>
        /// The vendor's address, from PRINOTIX_SERVER when that is set.
        /// </summary>
        public static string VendorAddress
        {
            get
            {
                string address = Environment.GetEnvironmentVariable("PRINOTIX_SERVER");
                if (string.IsNullOrEmpty(address))
                    address = "https://account.vendor.example/pos/";
                return address.EndsWith("/") ? address : address + "/";
            }
        }

        /// <summary>
        /// Sends the request and reads the JSON reply as T; null when the server cannot be reached
        /// or its reply cannot be read.
        /// </summary>
        public static async Task<T> SendRequest<T>(string path, HttpMethod method, HttpContent content)
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(method, new Uri(new Uri(BaseAddress), path)) { Content = content };
                using (HttpResponseMessage response = await client.SendAsync(request))
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            catch
            {
                return default(T);
            }
        }
    }
}
