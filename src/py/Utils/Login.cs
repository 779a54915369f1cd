/*
 * Handles WeChat web login and the account merge that follows it. GetOpenid exchanges the OAuth
 * code for a JSON response, and getUserName uses the openid and access_token to fetch the profile
 * as raw JSON. ThirdLogin then parses that profile, stores the name and avatar in settings, and
 * registers the user through RequestApi.thirdPartyLogin. GetUserInfo delegates to
 * RequestApi.getPaymentInfo, and SuppressScriptErrors silences script error popups in an embedded
 * WebBrowser.
 */
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace py.Utils
{
    internal class Login
    {
        // 替换成你自己的APPID, APPSECRET
        private const string appid = "YOUR_WECHAT_APPID";
        private const string secret = "YOUR_WECHAT_APPSECRET";

        /// <summary>
        /// Resolved once, when the class is first used, by searching the open windows; it is null
        /// if no MainWindow is open at that moment.
        /// </summary>
        private static MainWindow mainWindow =
            System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        /// <summary>
        /// 获取第三方用户openId
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static async Task<JObject> GetOpenid(string code)
        {
            //初始化HttpClient实例
            HttpClient httpClient = new HttpClient();
            string url = "https://api.weixin.qq.com/sns/oauth2/access_token?" + "appid=" + appid + "&secret=" + secret + "&code=" +
                               code + "&grant_type=authorization_code";
            //发送http的get请求
            HttpResponseMessage result = await httpClient.GetAsync(url);
            // The body is parsed without checking the HTTP status, so callers must check the
            // returned fields themselves.
            return JObject.Parse(result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// 微信登录时获取用户信息
        /// </summary>
        /// <param name="openid">微信用户的openid</param>
        /// <param name="access_token">微信登录时获取的access_token</param>
        /// <returns></returns>
        public static async Task<string> getUserName(string openid, string access_token)
        {
            HttpClient httpClient = new HttpClient();
            string url = "https://api.weixin.qq.com/sns/userinfo?access_token=" + access_token + "&openid=" + openid;
            //发送http的get请求
            HttpResponseMessage result = await httpClient.GetAsync(url);
            // Returns the raw profile JSON, which ThirdLogin expects as its input.
            return result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// 全部账号系统合并 - 第三方登录
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static async Task<JObject> ThirdLogin(string result)
        {
            // Every field read below must exist in the profile JSON; a missing one throws on
            // ToString, possibly after the settings writes but before anything is sent.
            JObject res = JObject.Parse(result);
            UserInfo.UpdateSettingString("userName", res["nickname"].ToString());
            UserInfo.UpdateSettingString("userImage", res["headimgurl"].ToString());             //微信：头像
            UserInfo.UpdateSettingString("localUserImage", res["headimgurl"].ToString());             //微信：头像本地路径

            // The backend receives the WeChat fields under its own names: unionid serves as both
            // authunionid and authpassword, and nickname as both name and authname.
            return await RequestApi.thirdPartyLogin(new JObject
            {
                ["name"] = res["nickname"].ToString(),             //微信：昵称
                ["photo"] = res["headimgurl"].ToString(),          //微信：头像
                ["sex"] = res["sex"].ToString(),                //微信：性别
                ["authtype"] = "weixin",
                ["city"] = res["city"].ToString(),                 //微信：市区
                ["province"] = res["province"].ToString(),             //微信：省份
                ["authunionid"] = res["unionid"].ToString(),            //微信：第三方关联id
                ["area"] = res["country"].ToString(),                 //微信：国家
                ["authpassword"] = res["unionid"].ToString(),           //微信：密码
                ["authname"] = res["nickname"].ToString()              //微信：唯一缺少值
            });
        }
        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <returns></returns>
        public static async Task<JObject> GetUserInfo()
        {
            // Passes null as the only argument and returns the parsed result as is.
            return await RequestApi.getPaymentInfo(null);
        }

        public static void SuppressScriptErrors(WebBrowser wb, bool Hide)
        {
            // Reaches the WPF WebBrowser's private ActiveX field by reflection; if the field is
            // not found or the control has no underlying browser yet, the method returns without
            // effect.
            FieldInfo fi = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fi == null) return;

            object browser = fi.GetValue(wb);
            if (browser == null) return;

            // Sets Silent on the COM browser, which suppresses its script error dialogs while Hide
            // is true.
            browser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, browser, new object[] { Hide });
        }
    }
}
