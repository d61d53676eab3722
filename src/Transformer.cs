/*
 * Pulls values out of Vault JSON responses with Newtonsoft.Json. Any parse or shape error is
 * logged and turned into an empty result, so callers never see an exception.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace CertDaemon
{
    public class Transformer
    {
        public static string ConvertResponseToValue(string response, string key)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(response);
                // This returns null if the key is missing under data.data. A missing data object,
                // or a value that cannot be cast to a string, throws and is caught below.
                return (String)json["data"]["data"][key];
            }
            catch (Exception ex)
            {
                LogUtil.WriteToFile(DateTime.Now.ToString() + " : " + ex.Message);
                // Program treats this empty string and a null the same way, through IsNullOrEmpty.
                return "";
            }

        }

        /// <summary>
        /// Reads data.keys from a list response, as in {"data":{"keys":["x","y"]}}.
        /// </summary>
        public static List<string> ConvertResponseToList(string response)
        {
            try
            {
                JObject json = JsonConvert.DeserializeObject<JObject>(response);
                // A missing "data" or "keys" throws and ends in the catch block.
                return json["data"]["keys"].ToObject<List<string>>();
            }
            catch (Exception ex)
            {
                LogUtil.WriteToFile(DateTime.Now.ToString() + " : " + ex.Message);
                // An empty list makes the caller's pass fetch nothing.
                return new List<string>();
            }
        }

    }
}
