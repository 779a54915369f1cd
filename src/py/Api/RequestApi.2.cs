/*
 * Maps each backend operation to a URL and command name and passes them to one of the Request
 * transport variants. Each URL carries a command code in "c=", a version, APP.TimeStamp and
 * usually APP.MachineId. The transport takes the code from "c=" and puts it into the cipher key,
 * so changing a code changes the key as well as the endpoint. Endpoints under BaseUrl_mainData use
 * requestSynth, those under BaseUrl_data use request, share endpoints use requestWorks, and the
 * advertisement and timestamp calls have their own variants.
 */
using Newtonsoft.Json.Linq;
using py.Common;
using py.Utils;
using System.Threading.Tasks;

namespace py.Api
{

    /// <summary>
    /// Stateless static wrappers; every method awaits the transport and returns its JObject, which
    /// can be null where requestSynth meets an error code or for the advertisement call.
    /// </summary>
    public class RequestApi
    {

        /// <summary>
        /// 合成
        /// </summary>
        public static async Task<JObject> Synth(JObject param)
        {
            // Synthesis call with code 1014 and a fixed v=2.2; requestSynth shows a dialog and
            // returns null when the reply code is not "200".
            return await Request.requestSynth(APP.BaseUrl_mainData + "/api/c=1014&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d="+ APP.MachineId,
                "synthV2", param);
        }

        public static async Task<JObject> SynthUrlApi(JObject param)
        {
            // Code 1002 with command "addMusic", also through requestSynth, so the AES key
            // includes "1002".
            return await Request.requestSynth(APP.BaseUrl_mainData + "/api/c=1002&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "addMusic", param);
        }

        /// <summary>
        /// 智能断句
        /// </summary>
        public static async Task<JObject> SplitText(JObject param)
        {
            // Text splitting call, code 1012, using the same requestSynth path and fixed version
            // as Synth.
            return await Request.requestSynth(APP.BaseUrl_mainData + "/api/c=1012&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "splitText", param);
        }

        /// <summary>
        /// 语音字幕生成
        /// </summary>
        public static async Task<JObject> GetLrc(JObject param)
        {
            // Subtitle generation, code 1013, sent through requestSynth.
            return await Request.requestSynth(APP.BaseUrl_mainData + "/api/c=1013&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "createLrc", param);
        }

        /// <summary>
        /// 媒体拼接
        /// </summary>
        public static async Task<JObject> ConnectAudio(JObject param)
        {
            // Media joining, code 1017; its reply is handled like the other requestSynth calls.
            return await Request.requestSynth(APP.BaseUrl_mainData + "/api/c=1017&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "connectAudio", param);
        }




        public static async Task<JObject> GenerateMp4(JObject param)
        {
            // Code 1004 with command "generateMp4", same requestSynth path.
            return await Request.requestSynth(APP.BaseUrl_mainData + "/api/c=1004&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "generateMp4", param);
        }

        public static async Task<JObject> getAnchorType(JObject param)
        {
            // First of the request-based calls; any of them can be the first request call in the
            // process, and that one triggers the server time sync.
            return await Request.request(APP.BaseUrl_data+ "/api.php?c=1102&v=" + APP.Version  + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetAnchorTypeV2", param);
        }
        public static async Task<JObject> getAnchorDatas(JObject param)
        {
            // Code 1101, same request path; the DES key starts with "1101".
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1101&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetAnchorDetailV2", param);
        }

        public static async Task<JObject> queryOnlineMusicList(JObject param)
        {
            // Code 1018 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1018&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "QueryOnlineMusicList", param);
        }
        public static async Task<JObject> getTemplateDatas(JObject param)
        {
            // Code 1025 through request; GetTemplateTypes below uses code 1026.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1025&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetTextSamples", param);
        }

        public static async Task<JObject> uploadFileToOss(JObject param)
        {
            // Goes through requestSynth like the other BaseUrl_mainData calls but sends
            // APP.Version instead of the fixed 2.2.
            return await Request.requestSynth(APP.BaseUrl_mainData + "/api/c=1003&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "uploadFileToOss", param);
        }

        public static async Task<JObject> getUserWorks_new(JObject param)
        {
            // Share endpoints use a "/c=" path without "api.php" and a fixed v=3.2; requestWorks
            // turns code 1001 into the key "my1001wi".
            return await Request.requestWorks(APP.Share_mainData + "/c=1001&v=3.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "queryShareByUser", param);
        }

        public static async Task<JObject> managerUserWorks(JObject param)
        {
            // Unlike queryShareByUser, this URL has no "&d=" machine id; the requestWorks key is
            // "my2001wi".
            return await Request.requestWorks(APP.Share_mainData + "/c=2001&v=3.2&t=" + APP.TimeStamp + "&a=winpeiyin",
                "saveWork", param);
        }

        public static async Task<JObject> deleteWorks(JObject param)
        {
            // Also omits "&d="; the key becomes "my2003wi".
            return await Request.requestWorks(APP.Share_mainData + "/c=2003&v=3.2&t=" + APP.TimeStamp + "&a=winpeiyin",
                "delWork", param);
        }

        public static async Task<JObject> getBills(JObject param)
        {
            // Code 1030 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1030&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetBills", param);
        }

        public static async Task<JObject> SendInvoice(JObject param)
        {
            // Code 1138 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1138&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "SendInvoice", param);
        }


        public static async Task<JObject> sendAuthCode(JObject param)
        {
            // Code 1057 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1057&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "SendAuthCode", param);
        }

        public static async Task<JObject> WxLoginQrcode(JObject param)
        {
            // Code 1158 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1158&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "WxLoginQrcode", param);
        }

        public static async Task<JObject> GetWxLoginInfo(JObject param)
        {
            // Code 1160 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1160&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetWxLoginInfo", param);
        }

        public static async Task<JObject> thirdPartyLogin2(JObject param)
        {
            // Same URL, code 1096 and command as thirdPartyLogin below, so both produce identical
            // requests.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1096&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "ThirdPartyLogin", param);
        }

        public static async Task<JObject> thirdPartyLogin(JObject param)
        {
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1096&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "ThirdPartyLogin", param);
        }


        /// <summary>
        /// Code 1042 through request.
        /// </summary>
        public static async Task<JObject> getPaymentInfo(JObject param)
        {
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1042&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetPaymentInfo", param);
        }

        public static async Task<JObject> getWXPayBarcode(JObject param)
        {
            // Code 1157 with command "WXPayWin" through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1157&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "WXPayWin", param);
        }

        public static async Task<JObject> aliPayQRcode(JObject param)
        {
            // Code 1164 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1164&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "AliPayQRcode", param);
        }

        public static async Task<JObject> queryProductInfo(JObject param)
        {
            // Code 1041 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1041&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "QueryProductInfo", param);
        }

        public static async Task<JObject> queryTextPackage(JObject param)
        {
            // Code 1124 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1124&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "QueryTextPackage", param);
        }

        public static async Task<JObject> getCouponInfo(JObject param)
        {
            // Code 1080 with command "CouponInfo" through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1080&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "CouponInfo", param);
        }

        public static async Task<JObject> VideoParse(JObject param)
        {
            // Uses code 1108 under "/api.php"; videoParse below sends the same command under
            // "/api/api.php".
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1108&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "VideoParse", param);
        }

        public static async Task<JObject> GetTemplateTypes(JObject param)
        {
            // Code 1026 through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1026&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetTextSampleType", param);
        }

        public static async Task<JObject> GrayControl(JObject param)
        {
            // Code 1076 with command "GrayControlV2" through request.
            return await Request.request(APP.BaseUrl_data + "/api.php?c=1076&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GrayControlV2", param);
        }

        public static async Task<JObject> Advertisement(JObject param)
        {
            // The URL is APP.BaseUrl_advertisement as is, and requestAdvertisement always returns
            // null, so callers get no data from this call.
            return await Request.requestAdvertisement(APP.BaseUrl_advertisement,
                "Advertisement", param);
        }

        public static async Task<JObject> GetTimestamp(JObject param)
        {
            // Must use requestTimeStamp: routing it through request would call GetTimestamp again
            // while requestCount is still 0.
            return await Request.requestTimeStamp(APP.BaseUrl_data + "/api.php?c=1114&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetTimestamp", param);
        }

        public static async Task<JObject> SmallTools(JObject param)
        {
            // Path "/wintts/tts/api" with code 1005 through requestSynth.
            return await Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1005&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "smallTools", param);
        }
        public static async Task<JObject> Md5modify(JObject param)
        {
            // Same path as SmallTools with code 1010.
            return await Request.requestSynth(APP.BaseUrl_mainData + "/wintts/tts/api/c=1010&v=2.2&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "md5modify", param);
        }

        public static async Task<JObject> videoParse(JObject param)
        {
            // Same command and code 1108 as VideoParse, but under "/api/api.php", so the DES key
            // is the same and only the path differs.
            return await Request.request(APP.BaseUrl_data + "/api/api.php?c=1108&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "VideoParse", param);
        }
        public static async Task<JObject> GetRealAnchorDetail(JObject param)
        {
            // Code 1084 under "/api/api.php" through request.
            return await Request.request(APP.BaseUrl_data + "/api/api.php?c=1084&v="+ APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "GetRealAnchorDetail", param);
        }
        public static async Task<JObject> WXRealVoiceOrder(JObject param)
        {
            // Code 1087 under "/api/api.php" through request.
            return await Request.request(APP.BaseUrl_data + "/api/api.php?c=1087&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "WXRealVoiceOrder", param);
        }

        public static async Task<JObject> SendAdvice(JObject param)
        {
            // Code 1088 under "/api/api.php" through request.
            return await Request.request(APP.BaseUrl_data + "/api/api.php?c=1088&v=" + APP.Version + "&t=" + APP.TimeStamp + "&a=winpeiyin&d=" + APP.MachineId,
                "SendAdvice", param);
        }
    }
}
