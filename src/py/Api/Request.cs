/*
 * Sends the app's API calls as HTTP POST requests, each method wrapping the plaintext parameter
 * object from Param.requestParam in its own transport scheme. requestSynth encrypts with AES under
 * a key built from APP.WinKeyPreFix, the URL's c= value and characters of a stored machine id, and
 * turns a non-200 response code into a message box and a null result. request and requestTimeStamp
 * use DES keyed by the c= value plus four machine-id characters, and requestWorks and requestSWyc
 * use DES keys built from fixed text. request keeps a static counter so that only its first call
 * fetches the server time and stores a clock offset, which later calls reuse.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Common;
using py.DB;
using py.Models;
using py.Utils;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace py.Api
{
    public class Request
    {
        ICallback _callback;
        /// <summary>
        /// Only request increments this counter. While it is zero, the next request call calibrates
        /// against the server clock; once it is nonzero, calls reuse the stored offset.
        /// </summary>
        public static int requestCount = 0;//设置时间的计数器
        /**
         * requestSynth 合成的时候用的(因为要超长时间限制)
         */
        public static async Task<JObject> requestSynth(string requestUrl, string cmd, JObject param)
        {
            // The timestamp argument is fixed at "0" here, unlike request, which sends a
            // server-aligned time.
            JObject requestParamPlaintext = Param.requestParam(cmd, param, "0");
            Console.WriteLine("requestUrl---------------" + requestUrl);
            Console.WriteLine("requestParamPlaintext---------------" + requestParamPlaintext);
            var handler = new HttpClientHandler();
            handler.Proxy = null;
            var client = new HttpClient(handler);
            // The key segment below is the text between the first "c=" and the next "&". For
            // ".../api/c=1014&v=2.2&..." it is "1014", so each endpoint code yields a different
            // key.
            string requestParamJsonString = JsonConvert.SerializeObject(requestParamPlaintext);

            //获取秘钥 要求截取C=后的值
            string key = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];
            //获取机器码 截取 部分作为加密用的
            string machineId = "";
            string aeskey = "";

            // Reuses the persisted machine id. If none is stored, it generates a GUID in "N"
            // format (32 hex digits, no hyphens) and saves it, so request and requestTimeStamp,
            // which read the setting without creating it, find it afterwards.
            if (UserInfo.GetSettingString("machineId").Length > 0)
            {
                machineId = UserInfo.GetSettingString("machineId");
            }
            else
            {
                machineId = System.Guid.NewGuid().ToString("N");
                UserInfo.UpdateSettingString("machineId", machineId);
            }
            //取出机器码一些字符  生成加密字符
            int i = 0;
            // Takes every fourth character starting at index 0. For a 32-character id that is
            // indices 0, 4, …, 28, giving 8 characters.
            for (; i < machineId.Length; i = i + 4)
            {
                aeskey = aeskey + machineId[i];
            }
            // The AES key is APP.WinKeyPreFix + endpoint code + those characters, with an empty
            // third argument. The response data is decrypted with the same key further down, so
            // both directions depend on deriving it identically.
            string requestParamCiphertext = AesUtil.Encrypt(requestParamJsonString, APP.WinKeyPreFix + key + aeskey, "");
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "application/json");

            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);

            string result = response.Content.ReadAsStringAsync().Result;
            JObject responseObj = JObject.Parse(result);
            // A response whose code is anything other than "200" counts as a refusal: the user
            // sees its message and the caller gets null. A response with no code key skips this
            // check and goes straight to decrypting data.
            if (responseObj.ContainsKey("code") && "200" != responseObj["code"].ToString())
            {
                ShowRefusal(responseObj);
                return null;
            }

            // Only the data field is encrypted; the outer envelope is plain JSON.
            string responseCiphertext = responseObj["data"].ToString();
            string responseData = AesUtil.Decrypt(responseCiphertext, APP.WinKeyPreFix + key + aeskey, "");
            Console.WriteLine("responseData---------------" + responseData);
            return JObject.Parse(responseData);
        }

        /// <summary>
        /// 合成接口拒绝时提示用户；字符不足且已是会员时打开字符包购买页。单独成方法，合成请求本身不加载界面程序集
        /// </summary>
        private static void ShowRefusal(JObject aaa)
        {
            System.Windows.MessageBoxResult boxResult = System.Windows.MessageBox.Show(aaa["message"].ToString(), "提示", System.Windows.MessageBoxButton.OKCancel);

            // The character-pack page opens only when the user pressed OK, the message contains
            // both 字符 and 购买, and either the vipStatus or the isinsvip setting is "1".
            if (boxResult == System.Windows.MessageBoxResult.OK && aaa["message"].ToString().Contains("字符") && aaa["message"].ToString().Contains("购买") && ("1" == UserInfo.GetSettingString("vipStatus") || "1" == UserInfo.GetSettingString("isinsvip")))
            {
                // Finds the open MainWindow by searching the application's window list instead of
                // keeping a reference.
                MainWindow _mainWindow = System.Windows.Application.Current.Windows
              .Cast<System.Windows.Window>()
              .FirstOrDefault(window => window is MainWindow) as MainWindow;

                _mainWindow.ShowVipPopup_CharacterPack();
            }
        }

        /**
         *  requestApi 用户登录、登出、个人信息、合成声音、音色数据、
         */
        public static async Task<JObject> request(string requestUrl, string cmd, JObject param)
        {
            //做校准时间操作
            string time = "0";
            // On the first call it asks the server for its timestamp through
            // RequestApi.GetTimestamp. That call goes through requestTimeStamp rather than this
            // method, so calibration does not recurse.
            if (requestCount == 0)
            {
                //调用校准时间的接口
                JObject timestampObj = await RequestApi.GetTimestamp(null);
                int time_line = Convert.ToInt32(timestampObj["timestamp"].ToString());
                //获取电脑时间 
                int time_now = (int)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                //获取差值
                int time_diff = time_line - time_now;

                // Example: server 5000, local 4990, so the stored offset is 10, and this first
                // call sends the server value itself. Because the local reading comes from
                // DateTime.Now, the offset also absorbs the time-zone difference, and the later
                // branch adds it back the same way.
                time = time_line.ToString();
                // Later calls read this offset back. With a stored 10 and a local reading of 5020,
                // they send 5030.
                UserInfo.UpdateSettingString("time_diff", time_diff.ToString());//数据库里面存储这个 差值
            }
            else
            {
                //获取电脑时间 
                int time_now = (int)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                //取出数据库的差值                 
                int time_diff = Convert.ToInt32(UserInfo.GetSettingString("time_diff"));
                //加上差值 对齐时间
                time = (time_now + time_diff).ToString();
            }
            JObject requestParamPlaintext = Param.requestParam(cmd, param, time);
            // The counter is incremented after the time has been chosen, so only the very first
            // call pays for the extra round trip.
            requestCount++;

            var handler = new HttpClientHandler();
            handler.Proxy = null;
            var client = new HttpClient(handler);
            string requestParamJsonString = JsonConvert.SerializeObject(requestParamPlaintext);
            //获取机器码 截取 部分作为加密用的
            string machineId = UserInfo.GetSettingString("machineId");
            string aeskey = "";

            // Uses the characters at indices 3, 7, 11 and 15, so the stored machineId must already
            // exist and hold at least 16 characters. requestSynth is what creates it.
            aeskey = machineId[3].ToString() + machineId[7].ToString() + machineId[11].ToString() + machineId[15].ToString();
            // The DES key is the URL's c= value followed by those four characters. The same key
            // decrypts the whole response body below, which, unlike requestSynth's response, has
            // no JSON envelope.
            string requestParamCiphertext = DesUtil.Encrypt(requestParamJsonString, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey);
            // The ciphertext is sent with a text/html content type, not application/json.
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "text/html");
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);
            string result = response.Content.ReadAsStringAsync().Result;
            string responseData = DesUtil.Decrypt(result, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey);
            JObject data = (JObject)JsonConvert.DeserializeObject(responseData);
            return data;
        }

        /**
         *  requestWorks 用户本人的作品数据表
         */
        public static async Task<JObject> requestWorks(string requestUrl, string cmd, JObject param)
        {
            JObject requestParamPlaintext = Param.requestParam(cmd, param, "0");
            var client = new HttpClient();
            string requestParamJsonString = JsonConvert.SerializeObject(requestParamPlaintext);
            string key = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];
            // For ".../c=1001&v=3.2..." the DES key becomes "my1001wi".
            string desKey = "my" + key + "wi";
            string requestParamCiphertext = DesUtil.Encrypt(requestParamJsonString, desKey);
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);
            string result = response.Content.ReadAsStringAsync().Result;

            // The response is a JSON envelope whose data field holds the ciphertext.
            string responseCiphertext = JObject.Parse(result)["data"].ToString();
            string responseData = DesUtil.Decrypt(responseCiphertext, desKey);
            JObject data = (JObject)JsonConvert.DeserializeObject(responseData);
            return data;
        }


        /**
         *  requestAdvertisement 广告数据
         */
        public static async Task<JObject> requestAdvertisement(string requestUrl, string cmd, JObject param)
        {
            JObject requestParamPlaintext = Param.requestParam(cmd, param, "0");
            var client = new HttpClient();
            string requestParamJsonString = JsonConvert.SerializeObject(requestParamPlaintext);
            // Parameters go out as plain JSON, with no encryption.
            var requestParam = new StringContent(requestParamJsonString, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);
            string result = response.Content.ReadAsStringAsync().Result;

            string responseCiphertext = JObject.Parse(result)["message"].ToString();
            return null;
        }

        /**
         *  requestTimeStamp 获取时间戳
         */
        public static async Task<JObject> requestTimeStamp(string requestUrl, string cmd, JObject param)
        {
            // Mirrors request's encryption but always sends time "0" and never reads or changes
            // requestCount, which is what lets request call it during calibration.
            JObject requestParamPlaintext = Param.requestParam(cmd, param, "0");
            var handler = new HttpClientHandler();
            handler.Proxy = null;
            var client = new HttpClient(handler);
            string requestParamJsonString = JsonConvert.SerializeObject(requestParamPlaintext);
            //获取机器码 截取 部分作为加密用的
            string machineId = UserInfo.GetSettingString("machineId");
            string aeskey = "";

            aeskey = machineId[3].ToString() + machineId[7].ToString() + machineId[11].ToString() + machineId[15].ToString();
            string requestParamCiphertext = DesUtil.Encrypt(requestParamJsonString, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey);
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "text/html");
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);
            string result = response.Content.ReadAsStringAsync().Result;
            string responseData = DesUtil.Decrypt(result, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey);
            JObject data = (JObject)JsonConvert.DeserializeObject(responseData);
            return data;
        }

        /**
         *  requestSWyc 无水印相关  视频转录
         */
        public static async Task<JObject> requestSWyc(string requestUrl, string cmd, JObject param, string key)
        {
            JObject requestParamPlaintext = Param.requestParam(cmd, param, "0");
            var client = new HttpClient();
            string requestParamJsonString = JsonConvert.SerializeObject(requestParamPlaintext);
            // The key comes from the caller rather than from the URL: "sqx" + key + the first
            // character of the literal. RequestApi passes the same number as the URL's c= value.
            string requestParamCiphertext = DesUtil.Encrypt(requestParamJsonString, "sqx" + key + ("winpeiyin".Substring(0, 1)));
            var requestParam = new StringContent(requestParamCiphertext, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.PostAsync(requestUrl, requestParam);
            string result = response.Content.ReadAsStringAsync().Result;
            JObject data = null;

            // The response is plain JSON and is not decrypted. A body of exactly "error" shows a
            // notification and yields null.
            if (result != "error")
            {
                data = (JObject)JsonConvert.DeserializeObject(result);
            }
            else
            {
                HandyControl.Controls.Growl.Info("服务器请求失败", "");
            }
            return data;
        }

    }
}
