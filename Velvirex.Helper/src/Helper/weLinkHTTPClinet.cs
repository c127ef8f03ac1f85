using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace Velvirex.Helper.Helper
{
    /// <summary>
    /// Client of the phone-list service: the list of phone models the PC manager shows, and its
    /// copy on disk.
    /// </summary>
    public static class weLinkHTTPClinet
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>Posts the fields as a form; the reply's text, or "" when the request fails.</summary>
        public static string PhoneListGet(string url, Dictionary<string, string> fields)
        {
            try
            {
                HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(fields)).Result;
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception e)
            {
                Log.E("PhoneListGet {0} failed: {1}", url, e.Message);
                return "";
            }
        }

        /// <summary>The JSON as T, or default when it does not parse.</summary>
        public static T ToObject<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException e)
            {
                Log.E("ToObject failed: {0}", e.Message);
                return default(T);
            }
        }

        public static string GetJsonFile(string path)
        {
            return File.ReadAllText(path, Encoding.UTF8);
        }

        public static void WriteJsonFile(string path, string json)
        {
            File.WriteAllText(path, json, Encoding.UTF8);
        }
    }
}
