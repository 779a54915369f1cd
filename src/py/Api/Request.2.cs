/*
 * Sends the app's API calls to its backend services over HTTP POST, with four transport variants
 * that differ in cipher, key and response shape. Each variant builds a body with
 * Param.requestParam, serializes it, takes the command code from the "c=" parameter of the URL and
 * mixes it into the cipher key. requestSynth and request also use the stored machineId for the
 * key. request keeps a process-wide counter: its first call fetches server time through
 * requestTimeStamp and saves the clock difference in settings, and later calls reuse that
 * difference. The methods return the decrypted reply as a JObject, or null where noted below.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Common;
using py.Utils;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows;

namespace py.Api
{
    public class Request
    {
        /// <summary>
        /// Static and shared by the whole process; only request increments it, and while it is 0
        /// the next request call fetches server time before sending.
        /// </summary>
        public static int requestCount = 0;

        private ICallback _callback;



        /// <summary>
        /// Encrypts the body with AesUtil and expects a JSON envelope with "code", "message" and an
        /// encrypted "data" field. A non-200 code shows a dialog and returns null. The timestamp
        /// passed to Param.requestParam is always "0".
        /// </summary>
        public static async Task<JObject> requestSynth(string requestUrl, string cmd, JObject param)
        {
            //组装请求主体
            JObject jsonData = Param.requestParam(cmd, param, "0");
            //HttpClient请求前配置
            HttpClientHandler httpClientHandler = new HttpClientHandler
            {
                Proxy = null
            };
            //POST请求
            HttpClient client = new HttpClient(httpClientHandler);
            string jsonstr = JsonConvert.SerializeObject(jsonData);
            string postBody = jsonstr;
            // Takes the command code from the URL, e.g. ".../api/c=1014&v=2.2&t=..." becomes
            // "1014"; this relies on the first "c=" in the URL being the command parameter.
            string methodname = requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0];
            string machineId = "";
            // The first call without a stored machineId creates a 32-character GUID in "N" format
            // and saves it, so later calls and request find the same value.
            if (UserInfo.GetSettingString("machineId").Length > 0)
            {
                machineId = UserInfo.GetSettingString("machineId");
            }
            else
            {
                machineId = System.Guid.NewGuid().ToString("N");
                UserInfo.UpdateSettingString("machineId", machineId);
            }

            string aeskey = "";
            // Takes every fourth character starting at index 0; for a 32-character id that is
            // indices 0, 4, …, 28, giving 8 characters.
            for(int i = 0; i < machineId.Length; i = i + 4)
            {
                aeskey = aeskey + machineId[i].ToString();
            }

            // The same key string, "winp" + command code + the 8 sampled characters (e.g.
            // "winp1014" + 8 chars), is used to encrypt here and to decrypt the reply below.
            StringContent content = new StringContent(
            AesUtil.Encrypt(postBody, "winp" + methodname + aeskey, ""),
            Encoding.UTF8, "application/json");
            HttpResponseMessage httpResponseMessage = await client.PostAsync(requestUrl, content);

            string resultREalData = httpResponseMessage.Content.ReadAsStringAsync().Result;
            JObject responseObj = JObject.Parse(resultREalData);
            // A reply with no "code" key skips this branch and goes straight to decrypting "data".
            if (responseObj.ContainsKey("code") && "200" != responseObj["code"].ToString())
            {
                var result = MessageBox.Show(responseObj["message"].ToString(), "提示", MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    // The purchase popup opens only when the user pressed OK, the message contains
                    // both marker words and either stored VIP flag equals "1".
                    if (responseObj["message"].ToString().Contains("字符") && responseObj["message"].ToString().Contains("购买"))
                    {
                        if ("1"== UserInfo.GetSettingString("vipStatus") || "1" == UserInfo.GetSettingString("isinsvip"))
                        {
                            var mainVideo = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
                            mainVideo.ShowVipPopup_CharacterPack();
                        }
                    }
                }
                // Every error reply ends here with null, whichever dialog button was pressed, so
                // callers must check for null.
                return null;
            }
            JObject result1 = JObject.Parse(AesUtil.Decrypt(responseObj["data"].ToString(), "winp" + methodname + aeskey, ""));
            return result1;

        }

        /// <summary>
        /// Encrypts with DesUtil and sends a server-aligned timestamp; unlike requestSynth, the
        /// whole response body is ciphertext and no code check is done.
        /// </summary>
        public static async Task<JObject> request(string requestUrl, string cmd, JObject param)
        {
            string timestamp = "0";

            // Only the first call in the process syncs with the server; its timestamp is server
            // time as is.
            if (requestCount == 0)
            {
                // GetTimestamp goes through requestTimeStamp, not this method, so the sync does
                // not re-enter request while requestCount is still 0.
                JObject timestampObj = await RequestApi.GetTimestamp(null);
                int serverTimestamp = Convert.ToInt32(timestampObj["timestamp"].ToString());
                int localTimestamp = (int)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                // Example: server 1000, local 900 gives a stored difference of 100.
                var serverLocalDifferent = serverTimestamp- localTimestamp;
                timestamp = serverTimestamp.ToString();

                UserInfo.UpdateSettingString("time_diff", serverLocalDifferent.ToString());
            } else
            {
                int localTimestamp = (int)(DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;

                // Later calls add the stored difference to local time: local 950 with difference
                // 100 sends 1050.
                int timeDif = Convert.ToInt32(UserInfo.GetSettingString("time_diff"));

                timestamp = (localTimestamp + timeDif).ToString();
            }
            
            
            //组装请求主体
            JObject jsonData = Param.requestParam(cmd, param, timestamp);
            // Incremented only after the timestamp is chosen, so the sync happens before the first
            // body is built.
            requestCount++;
            //HttpClient请求前配置
            HttpClientHandler httpClientHandler = new HttpClientHandler
            {
                Proxy = null
            };
            //POST请求
            HttpClient client = new HttpClient(httpClientHandler);
            string jsonstr = JsonConvert.SerializeObject(jsonData);
            string machineId = UserInfo.GetSettingString("machineId");
            string aeskey = "";
            // Samples indices 3, 7, 11 and 15, so the stored machineId needs at least 16
            // characters; this method reads it but never creates it.
            aeskey = machineId[3].ToString() + machineId[7].ToString()+ machineId[11].ToString() + machineId[15].ToString();

            // Key is command code + 4 sampled characters, e.g. "1102" + 4 chars, and the body is
            // sent as "text/html".
            StringContent content = new StringContent(DesUtil.Encrypt(jsonstr, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0]+ aeskey), Encoding.UTF8, "text/html");
            HttpResponseMessage httpResponseMessage = await client.PostAsync(requestUrl, content);
            string resultREalData = httpResponseMessage.Content.ReadAsStringAsync().Result;
            // The raw reply is decrypted with the same key and cast to JObject, so a reply that is
            // not an encrypted JSON object fails here.
            JObject responseObj = (JObject)JsonConvert.DeserializeObject(DesUtil.Decrypt(resultREalData, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0]+ aeskey));
             
            return responseObj;

        }

        

        /// <summary>
        /// Uses a key built only from the URL, so it does not depend on machineId; it builds its
        /// client without the handler that the other encrypted variants use.
        /// </summary>
        public static async Task<JObject> requestWorks(string requestUrl, string cmd, JObject param)
        {
            //组装请求主体
            JObject jsonData = Param.requestParam(cmd, param, "0");
            //POST请求
            HttpClient client = new HttpClient();
            string jsonstr = JsonConvert.SerializeObject(jsonData);
            
            // For "/c=1001&v=3.2..." the key is "my1001wi".
            string aeskey = "my" + requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0]+ "wi";

            StringContent content = new StringContent(DesUtil.Encrypt(jsonstr, aeskey), Encoding.UTF8, "application/json");
            HttpResponseMessage httpResponseMessage = await client.PostAsync(requestUrl, content);
            string resultREalData = httpResponseMessage.Content.ReadAsStringAsync().Result;
            JObject responseObj = JObject.Parse(resultREalData);

            // The reply is a JSON envelope, and only its "data" field is decrypted and returned.
            JObject responseObj2 = (JObject)JsonConvert.DeserializeObject(DesUtil.Decrypt(responseObj["data"].ToString(), aeskey));
            
            return responseObj2;
        }

        /// <summary>
        /// Sends the body unencrypted and reads the "message" field of the reply, but the caller
        /// always receives null.
        /// </summary>
        public static async Task<JObject> requestAdvertisement(string requestUrl, string cmd, JObject param)
        {
            //组装请求主体
            JObject jsonData = Param.requestParam(cmd, param, "0");
            //POST请求
            HttpClient client = new HttpClient();
            string jsonstr = JsonConvert.SerializeObject(jsonData);
            StringContent content = new StringContent(jsonstr, Encoding.UTF8, "application/json");
            HttpResponseMessage httpResponseMessage = await client.PostAsync(requestUrl, content);
            string resultREalData = httpResponseMessage.Content.ReadAsStringAsync().Result;
            JObject responseObj = JObject.Parse(resultREalData);
            string resultMsg = responseObj["message"].ToString();
            return null;
        }

        /// <summary>
        /// Same cipher, key and response handling as request, but sends timestamp "0" and leaves
        /// requestCount unchanged, so it can run before any server time is known.
        /// </summary>
        public static async Task<JObject> requestTimeStamp(string requestUrl, string cmd, JObject param)
        {
            //组装请求主体
            JObject jsonData = Param.requestParam(cmd, param, "0");
            //HttpClient请求前配置
            HttpClientHandler httpClientHandler = new HttpClientHandler
            {
                Proxy = null
            };
            //POST请求
            HttpClient client = new HttpClient(httpClientHandler);
            string jsonstr = JsonConvert.SerializeObject(jsonData);


            string machineId = UserInfo.GetSettingString("machineId");
            string aeskey = "";
            aeskey = machineId[3].ToString() + machineId[7].ToString() + machineId[11].ToString() + machineId[15].ToString();

            StringContent content = new StringContent(DesUtil.Encrypt(jsonstr, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey), Encoding.UTF8, "text/html");
            HttpResponseMessage httpResponseMessage = await client.PostAsync(requestUrl, content);
            string resultREalData = httpResponseMessage.Content.ReadAsStringAsync().Result;
            JObject responseObj = (JObject)JsonConvert.DeserializeObject(DesUtil.Decrypt(resultREalData, requestUrl.Replace("c=", "|").Split('|')[1].Split('&')[0] + aeskey));

            return responseObj;

        }
    }
}
