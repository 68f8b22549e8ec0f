using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace BrilaVan.Utils
{
    public static class RestWebService
    {
        /// <summary>
        /// GETs uri and deserializes the JSON body. Throws on a failed request or a non-success
        /// status; an empty body gives default(T).
        /// </summary>
        public static async Task<T> GetDataAsync<T>(Uri uri)
        {
            // A new client per call, so it picks up the current HttpClient.DefaultProxy.
            using (var client = new HttpClient())
            using (HttpResponseMessage response = await client.GetAsync(uri))
            {
                response.EnsureSuccessStatusCode();
                string body = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<T>(body);
            }
        }
    }
}
