/*
 * Builds an endpoint URL for each server feature and hands it, with a command name and the
 * caller's parameters, to the matching Request method. The choice of Request method decides
 * encryption and response handling. BaseUrl_mainData endpoints go through requestSynth, and
 * BaseUrl_data endpoints through request, except the timestamp endpoint, which uses
 * requestTimeStamp. Share_mainData endpoints go through requestWorks, BaseUrl_Tuiwen endpoints
 * through requestSWyc, and the advertisement URL through requestAdvertisement. Request derives key
 * material from each URL's c= code (requestSWyc from a matching argument), so changing a code
 * changes the key as well as the endpoint.
 */
using Newtonsoft.Json.Linq;
using System.Threading.Tasks;

namespace py.Api
{
    /// <summary>
    /// Holds no state. Every method is static, composes a URL and returns Request's task directly,
    /// without awaiting or inspecting the result.
    /// </summary>
    public class RequestApi
    {
        #region 语音合成(主数据的)
        /**
         * 语音合成
         * param text 文本
         * param style 音色唯一标示
         * param resultType  结果json类型
         * param fileType  文件类型
         */
        public static Task<JObject> Synth(JObject param)
        {
            // mainData URLs use the path form "/api/c=…" with a fixed v=2.2 instead of
            // APP.Version. Request extracts "1014" from this one as part of the AES key.
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1014&v=2.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            // Going through requestSynth means a refused synthesis shows the server's message and
            // resolves to null, so callers must handle a null result.
            return Request.requestSynth(requestUrl, "synthV2", param);
        }

        /**
         * 根据 url 合成音频
         */
        public static Task<JObject> SynthUrlApi(JObject param)
        {
            // Same scheme as Synth, but code 1002 and command addMusic select the URL-based
            // synthesis on the server.
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1002&v=2.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "addMusic", param);
        }

        /**
         * 原文本切划工具
         */
        public static Task<JObject> SplitText(JObject param)
        {
            // Code 1012 with command splitText. Like every requestSynth call, the AES key includes
            // "1012".
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1012&v=2.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "splitText", param);
        }

        /**
         *  获取字幕信息 
         */
        public static Task<JObject> GetLrc(JObject param)
        {
            // Code 1013 with command createLrc, on the same mainData scheme and null-on-refusal
            // handling.
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1013&v=2.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "createLrc", param);
        }


        /**
         *  合成视频首先把作品表中的信息保存记录
         */
        public static Task<JObject> ConnectAudio(JObject param)
        {
            // Code 1017 with command connectAudio. Its comment says the works record is saved
            // before video generation, but this method does not call GenerateMp4 or enforce any
            // order.
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1017&v=2.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "connectAudio", param);
        }

        /**
         *  合成视频
         */
        public static Task<JObject> GenerateMp4(JObject param)
        {
            // Code 1004 with command generateMp4. Any ordering relative to ConnectAudio is left to
            // the caller.
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1004&v=2.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "generateMp4", param);
        }


        #endregion


        #region 获取主播数据(数据数据的)

        /**
         * 1102获取音色类型
         */
        public static Task<JObject> getAnchorType(JObject param)
        {
            // Data-server URLs use "/api.php?c=…" and APP.Version. They go through request, so
            // whichever data call comes first in the process also triggers the server-time
            // calibration.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1102&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetAnchorTypeV2", param);
        }

        /**
         * 1101获取音色数据
         */
        public static Task<JObject> getAnchorDatas(JObject param)
        {
            // Code 1101, command GetAnchorDetailV2, DES-keyed with "1101" plus the machine-id
            // characters.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1101&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetAnchorDetailV2", param);
        }
        #endregion


        #region 在线音乐
        /**
         * 1018 查询在线音乐列表
         */
        public static Task<JObject> queryOnlineMusicList(JObject param)
        {
            // Code 1018 with command QueryOnlineMusicList on the data server.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1018&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "QueryOnlineMusicList", param);
        }
        #endregion


        #region 文案模板

        /**
         * 1025 获取文案模板数据
         */
        public static Task<JObject> getTemplateDatas(JObject param = null)
        {
            // param defaults to null and is passed through unchanged to Param.requestParam inside
            // Request.request.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1025&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetTextSamples", param);
        }

        /**
         * 1003 上传本地图片音频
         */
        public static Task<JObject> uploadFileToOss(JObject param)
        {
            // Uploads use the mainData path and requestSynth like synthesis, but send APP.Version
            // instead of v=2.2.
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1003&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "uploadFileToOss", param);
        }


        /**
         * 1001查询用户自己的作品
         */
        public static Task<JObject> getUserWorks_new(JObject param)
        {
            // Works endpoints append the code directly to Share_mainData, with no "/api" segment,
            // and pin v=3.2. They go through requestWorks, whose DES key for this URL is
            // "my1001wi".
            string requestUrl = Common.APP.Share_mainData + "/c=1001&v=3.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestWorks(requestUrl, "queryShareByUser", param);
        }

        /**
         * 2001保存用户自己的作品
         */
        public static Task<JObject> managerUserWorks(JObject param)
        {
            // Unlike the query URL, the save and delete URLs end after a=winpeiyin and carry no d=
            // machine id.
            string requestUrl = Common.APP.Share_mainData + "/c=2001&v=3.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin";
            return Request.requestWorks(requestUrl, "saveWork", param);
        }


        /**
         * 2003删除用户自己的作品
         */
        public static Task<JObject> deleteWorks(JObject param)
        {
            // Code 2003 gives the key "my2003wi" in requestWorks, so save and delete are each
            // keyed by their own code.
            string requestUrl = Common.APP.Share_mainData + "/c=2003&v=3.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin";
            return Request.requestWorks(requestUrl, "delWork", param);
        }

        /**
         * 1030获取账单
         */
        public static Task<JObject> getBills(JObject param)
        {
            // Code 1030 with command GetBills through request.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1030&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetBills", param);
        }

        /**
         * 1138提交发票信息
         */
        public static Task<JObject> SendInvoice(JObject param)
        {
            // Code 1138 with command SendInvoice, carrying the caller's invoice fields unchanged.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1138&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "SendInvoice", param);
        }

        /**
        * 1057 发送验证码
        */
        public static Task<JObject> sendAuthCode(JObject param)
        {
            // Code 1057 with command SendAuthCode through request.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1057&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "SendAuthCode", param);
        }

        /**
         *  1158 请求微信登录二维码
         */
        public static Task<JObject> WxLoginQrcode(JObject param)
        {
            // Requests the WeChat login QR code. Fetching the login result is a separate call,
            // GetWxLoginInfo, which this class does not sequence.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1158&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "WxLoginQrcode", param);
        }

        /**
         *  1160 获取微信登录信息
         */
        public static Task<JObject> GetWxLoginInfo(JObject param)
        {
            // Code 1160 with command GetWxLoginInfo; each call is an independent request.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1160&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetWxLoginInfo", param);
        }

        /**
         *  1096 授权登录
         */
        public static Task<JObject> thirdPartyLogin2(JObject param)
        {
            // thirdPartyLogin2 and thirdPartyLogin build the same URL and send the same command,
            // so either produces an identical request.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1096&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "ThirdPartyLogin", param);
        }

        /**
         * 1096 授权登录
         */
        public static Task<JObject> thirdPartyLogin(JObject param)
        {
            // Same code 1096 and command ThirdPartyLogin as thirdPartyLogin2.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1096&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "ThirdPartyLogin", param);
        }
        /**
         *  1042 获取支付相关信息
         */
        public static Task<JObject> getPaymentInfo(JObject param = null)
        {
            // param is optional; a null is passed through to Param.requestParam.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1042&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetPaymentInfo", param);
        }
        /**
         * 微信支付条形码支付
         */
        public static Task<JObject> getWXPayBarcode(JObject param)
        {
            // WeChat payment uses code 1157 with command WXPayWin, while the Alipay QR code below
            // uses code 1164.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1157&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "WXPayWin", param);
        }
        /**
         * 支付宝的二维码
         */
        public static Task<JObject> aliPayQRcode(JObject param)
        {
            // Code 1164 with command AliPayQRcode through request.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1164&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "AliPayQRcode", param);
        }

        /**
        * 1041 获取商品信息
        */
        public static Task<JObject> queryProductInfo(JObject param = null)
        {
            // Product query with optional parameters, code 1041.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1041&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "QueryProductInfo", param);
        }

        /**
         * 1124 查询文案包详情
         */
        public static Task<JObject> queryTextPackage(JObject param = null)
        {
            // Text-package query with optional parameters, code 1124.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1124&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "QueryTextPackage", param);
        }

        /**
         *  1080 获取用户的优惠券
         */
        public static Task<JObject> getCouponInfo(JObject param = null)
        {
            // Coupon query with optional parameters, code 1080, command CouponInfo.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1080&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "CouponInfo", param);
        }

        /**
         * 1026 获取模板类型
         */
        public static Task<JObject> GetTemplateTypes(JObject param)
        {
            // Code 1026 with command GetTextSampleType, the category list next to
            // getTemplateDatas' code 1025.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1026&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetTextSampleType", param);
        }

        /**
         * 1076 灰度控制
         */
        public static Task<JObject> GrayControl(JObject param = null)
        {
            // Code 1076 with command GrayControlV2; parameters are optional.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1076&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GrayControlV2", param);
        }


        /**
        * Advertisement 广告
        */
        public static Task<JObject> Advertisement(JObject param)
        {
            // The advertisement URL is used as is, with no c= code, version, timestamp or machine
            // id appended. requestAdvertisement sends plain JSON, so no key is derived from it.
            string requestUrl = Common.APP.BaseUrl_advertisement;
            return Request.requestAdvertisement(requestUrl, "Advertisement", param);
        }


        #endregion

        #region 时间戳

        /**
         * 1114 获取时间戳
         */
        public static Task<JObject> GetTimestamp(JObject param)
        {
            // Routed through requestTimeStamp, not request, because request itself calls this
            // method to calibrate. Routing it through request would call back into GetTimestamp on
            // the first call without end.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1114&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestTimeStamp(requestUrl, "GetTimestamp", param);
        }

        #endregion




        #region 小工具

        /**
         * smallTools 比价下架视频
         */
        public static Task<JObject> SmallTools(JObject param)
        {
            // Code 1005 with command smallTools on the mainData scheme, so a refusal shows a
            // message box and yields null.
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1005&v=2.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "smallTools", param);
        }



        /**
         * Md5modify 视频MD5修改工具
         */
        public static Task<JObject> Md5modify(JObject param)
        {
            // Code 1010 with command md5modify, same mainData scheme and null-on-refusal handling.
            string requestUrl = Common.APP.BaseUrl_mainData + "/api/c=1010&v=2.2&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.requestSynth(requestUrl, "md5modify", param);
        }


        /**
        * videoParse 视频解析
        */
        public static Task<JObject> videoParse(JObject param)
        {
            // Lowercase videoParse calls the data server's code 1108 through request. VideoParse
            // further down is a different endpoint on BaseUrl_Tuiwen.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1108&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "VideoParse", param);
        }
        #endregion
        /**
         *  GetRealAnchorDetail 获取专属音色详情
         */
        public static Task<JObject> GetRealAnchorDetail(JObject param)
        {
            // Both exclusive-voice endpoints use the path "/api/api.php?c=…" rather than
            // "/api.php?c=…"; key extraction still finds "1084" after "c=".
            string requestUrl = Common.APP.BaseUrl_data + "/api/api.php?c=1084&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "GetRealAnchorDetail", param);
        }

        /**
         *  WXRealVoiceOrder 专属音色微信支付
         */
        public static Task<JObject> WXRealVoiceOrder(JObject param)
        {
            // Code 1087 with command WXRealVoiceOrder, keyed with "1087" in request.
            string requestUrl = Common.APP.BaseUrl_data + "/api/api.php?c=1087&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "WXRealVoiceOrder", param);
        }

        #region 个人中心
        /**
         * SendAdvice 提交意见建议
         */
        public static Task<JObject> SendAdvice(JObject param)
        {
            // Code 1088 with command SendAdvice through request.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1088&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "SendAdvice", param);
        }

        /**
         *  退出登录账号
         */
        public static Task<JObject> UserLogout(JObject param = null)
        {
            // Logout needs no parameters by default; a null param is passed through.
            string requestUrl = Common.APP.BaseUrl_data + "/api.php?c=1165&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin&d=" + Common.APP.MachineId;
            return Request.request(requestUrl, "UserLogout", param);
        }
        #endregion


        #region 无水印
        /**
         * RemoveWatermark 去水印
         */
        public static Task<JObject> RemoveWatermark(JObject param)
        {
            // Tuiwen endpoints pass the code a second time as requestSWyc's key argument, because
            // requestSWyc builds its DES key from that argument rather than parsing the URL. These
            // URLs also carry no d= machine id.
            string requestUrl = Common.APP.BaseUrl_Tuiwen + "/api/c=1032&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin";
            return Request.requestSWyc(requestUrl, "removeWatermark", param, "1032");
        }

        /**
        * VideoParse 视频解析
        */
        public static Task<JObject> VideoParse(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_Tuiwen + "/api/c=1054&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin";
            // Code 1054 with command videoTrans, keyed with "1054" in requestSWyc.
            return Request.requestSWyc(requestUrl, "videoTrans", param, "1054");
        }

        /**
         * 无水印探针
         */
        public static Task<JObject> GetTransResult(JObject param)
        {
            string requestUrl = Common.APP.BaseUrl_Tuiwen + "/api/c=1053&v=" + Common.APP.Version + "&t=" + Common.APP.TimeStamp + "&a=winpeiyin";
            // Code 1053 with command getTransResult. Its result is plain JSON, or null if the body
            // is "error".
            return Request.requestSWyc(requestUrl, "getTransResult", param, "1053");
        }
        #endregion

        
    }
}
