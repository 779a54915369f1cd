/*
 * Builds the JSON envelope sent with each API call. A "base" object holds fixed client fields and
 * values read from user settings, and the caller's command name and parameter object sit beside
 * it. The timestamp and the vip tier are the only fields computed per call.
 */
using Newtonsoft.Json.Linq;
using py.Common;
using py.Utils;
using System;

namespace py.Api
{
    public class Param
    {
        public static JObject requestParam(string cmd, JObject param, string time = "0")
        {
            JObject baseInfo = new JObject();
            baseInfo.Add("ap", "wifi");
            baseInfo.Add("appid", "YOUR_APP_ID");
            // The same stored machineId is sent under both "d" and "deviceid".
            baseInfo.Add("d", UserInfo.GetSettingString("machineId"));
            baseInfo.Add("deviceid", UserInfo.GetSettingString("machineId"));
            baseInfo.Add("lg", "zh_hans");
            baseInfo.Add("df", APP.Market);
            baseInfo.Add("osid", "win");
            baseInfo.Add("sid", "YOUR_SID");
            baseInfo.Add("apiVersion", "4");
            baseInfo.Add("ua", "HUAWEI|PAR-AL00|PAR-AL00|8.1.0|1080*2218");
            baseInfo.Add("userid", UserInfo.GetSettingString("userId"));
            baseInfo.Add("sha1", "YOUR_SHA1");
            baseInfo.Add("sign", "YOUR_SIGN");
            baseInfo.Add("version", 1);
            // The default "0" means "now", written as Unix epoch milliseconds in decimal. Any
            // other string goes out unchanged, so a caller can pass "1234" and the field is
            // "1234".
            baseInfo.Add("timestamp", time == "0" ? Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString() : time);
            string viptype = string.Empty;
            // Precedence: isinsvip "1" gives "1" even if vipStatus is also "1". Otherwise
            // vipStatus "1" gives "0". Any other values, including missing settings, give "-1".
            if ("1" == UserInfo.GetSettingString("isinsvip"))
            {
                viptype = "1";
            }
            else if ("1" == UserInfo.GetSettingString("vipStatus"))
            {
                viptype = "0";
            }
            else
            {
                viptype = "-1";
            }
            baseInfo.Add("viptype", viptype);

            // Each call builds a new object. The caller's param object is attached as given, and
            // the app id appears both here and inside base.
            JObject data = new JObject();
            data.Add("cmd", cmd);
            data.Add("base", baseInfo);
            data.Add("param", param);
            data.Add("appid", "YOUR_APP_ID");

            return data;
        }
    }
}
