/*
 * Builds ad-tracking events and sends them through RequestApi.Advertisement, and loads the code
 * that tags them. Each reporter builds a JObject with an event type, APP.AdvertiseCode and the
 * ExternalIp setting. It sends the event only when the Market setting parses to 6. GetAdCode must
 * run first, or the code field carries whatever APP.AdvertiseCode already held. Every method
 * swallows its own exceptions, so a failed report leaves no trace.
 */
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using System;
using System.IO;

namespace py.Utils
{
    public class Advertisement
    {
        public async static void AdFirstLogin(string isFirstLogin)
        {
            try
            {
                // Market comes from the encrypted settings; a missing setting comes back as "",
                // which Convert.ToInt32 rejects, so the catch below skips the report.
                int market = Convert.ToInt32(UserInfo.GetSettingString("Market"));
                // This is an exact, case-sensitive string match: "true" sends nothing.
                if (isFirstLogin == "True")
                {
                    JObject adEvent = new()
                    {
                        ["click_id"] = "",
                        ["eventType"] = "25",
                        ["code"] = APP.AdvertiseCode,
                        ["ip"] = UserInfo.GetSettingString("ExternalIp").ToString()
                    };
                    if (market == 6)
                    {
                        await RequestApi.Advertisement(adEvent);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public async static void AdVipPay(string vipendtime_old, string svipendtime_old, string fee)
        {
            try
            {
                string vipendtime = UserInfo.GetSettingString("vipendtime");
                string svipendtime = UserInfo.GetSettingString("svipendtime");
                // A change in either stored expiry time against the snapshot passed in counts as a
                // completed payment; with both unchanged, nothing is sent.
                if (vipendtime_old != vipendtime || svipendtime_old != svipendtime)
                {
                    JObject adEvent = new()
                    {
                        ["click_id"] = "",
                        ["eventType"] = "10",
                        ["fee"] = fee,
                        ["ip"] = UserInfo.GetSettingString("ExternalIp").ToString(),
                        ["code"] = APP.AdvertiseCode
                    };
                    int market = Convert.ToInt32(UserInfo.GetSettingString("Market"));
                    if (market == 6)
                    {
                        await RequestApi.Advertisement(adEvent);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public async static void AdClickVip()
        {
            try
            {
                JObject adEvent = new()
                {
                    ["click_id"] = "",
                    ["eventType"] = "7",
                    ["ip"] = UserInfo.GetSettingString("ExternalIp").ToString(),
                    ["code"] = APP.AdvertiseCode
                };
                int market = Convert.ToInt32(UserInfo.GetSettingString("Market"));
                if (market == 6)
                {
                    await RequestApi.Advertisement(adEvent);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void GetAdCode()
        {
            try
            {
                // The path is relative, so it resolves against the process's current directory; if
                // the file is missing, the exception is swallowed and APP.AdvertiseCode keeps its
                // previous value.
                StreamReader sr = new StreamReader(@".\code.txt");
                py.Common.APP.AdvertiseCode = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception)
            {
            }
        }

    }
}
