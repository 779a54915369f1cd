/*
 * Builds the JSON body sent with a service command. It holds a "base" envelope of app, device,
 * client and user fields with a timestamp and a membership tier, wrapped together with cmd, the
 * caller's param object and appid. Device and user ids are read from settings on every call, so a
 * changed value shows in the next request.
 */
using Newtonsoft.Json.Linq;
using sylelix.Common;
using sylelix.Utils;
using System;

namespace sylelix.Api
{
    public class Param
    {
        public static JObject requestParam(string cmd, JObject param, string time = "0")
        {
            JObject base_ = new JObject();
            base_.Add("ap", "wifi");
            base_.Add("appid", "YOUR_APP_ID");
            base_.Add("d", UserInfo.GetSettingString("machineId"));
            base_.Add("deviceid", UserInfo.GetSettingString("machineId"));
            base_.Add("lg", "zh_hans");
            base_.Add("df", APP.Market);
            base_.Add("osid", "win");
            base_.Add("sid", "YOUR_SID");
            base_.Add("apiVersion", "8");
            base_.Add("ua", "HUAWEI|PAR-AL00|PAR-AL00|8.1.0|1080*2218");
            base_.Add("userid", UserInfo.GetSettingString("userId"));
            base_.Add("sha1", "YOUR_SHA1_KEY");
            base_.Add("sign", "YOUR_SIGN");
            base_.Add("version", "1.2.6");
            // The default "0" means now, as Unix milliseconds from UtcNow; one second past
            // 1970-01-01 UTC gives "1000". Any other string is sent as given.
            base_.Add("timestamp", time == "0" ? Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString() : time);
            string isinsvip = String.Empty;
            // isinsvip is checked first and wins even when vipStatus is also "1". Otherwise
            // vipStatus "1" gives "0", and anything else, missing settings included, gives "-1".
            // Calling Equals on the literal keeps a null setting from throwing.
            if ("1".Equals(UserInfo.GetSettingString("isinsvip")))
            {
                isinsvip = "1";
            }
            else if ("1".Equals(UserInfo.GetSettingString("vipStatus")))
            {
                isinsvip = "0";
            }
            else
            {
                isinsvip = "-1";
            }
            base_.Add("viptype", isinsvip);
            JObject requestBody = new JObject();
            requestBody.Add("cmd", cmd);
            requestBody.Add("base", base_);
            requestBody.Add("param", param);
            requestBody.Add("appid", "YOUR_APP_ID");
            return requestBody;
        }
    }
}
