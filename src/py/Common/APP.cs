/*
 * Holds application-wide constants and static settings: app identity strings, service base URLs,
 * and user and session values. The user fields are read from stored settings through
 * UserInfo.GetSettingString once, when the type's static fields are initialized. Later changes to
 * those settings are not seen here unless the fields are assigned again. Only _device and _reader
 * belong to an instance; every other member is a constant or shared static.
 */
using System;
using NAudio.Wave;
using py.Utils;

namespace py.Common
{
    public class APP
    {
        public const string AppName = "培音";
        public const string WebSite = "https://www.voice-app.example/";
        public const string CurrentVersion = "1.2.2";
        public const string AppId = "winpeiyin";
        public const string WinKeyPreFix = "winp";

        /// <summary>
        /// The NAudio output device and the file reader are per-instance fields, unlike the static
        /// members, so each APP object has its own pair.
        /// </summary>
        public IWavePlayer _device;
        public MediaFoundationReader _reader;

        #region 属性

        // 推广应用市场渠道号
        public static string AdvertiseCode = "";

        //腾讯文件流
        public static string TxRecordKey = "";
        public static string TxRecordID = "";

        /// <summary>
        /// Each of these settings values is captured once, during type initialization, not on every
        /// access.
        /// </summary>
        public static string MachineId = UserInfo.GetSettingString("machineId");
        public static string Df = "win";
        public static string Market = "win";
        public static string UserId = UserInfo.GetSettingString("userid");
        public static string UserName = UserInfo.GetSettingString("userName");
        public static string UserImage = UserInfo.GetSettingString("userImage");
        public static string SId = UserInfo.GetSettingString("sid");
        public static string Telephone = UserInfo.GetSettingString("telephone");
        public static string VipStatus = UserInfo.GetSettingString("vipStatus");
        public static string SvipStatus = UserInfo.GetSettingString("isinsvip");
        public static string VipEndTime = UserInfo.GetSettingString("vipendtime");
        public static string SvipEndTime = UserInfo.GetSettingString("svipendtime");
        public static string Version = "4.0";
        /// <summary>
        /// Milliseconds elapsed since the Unix epoch in UTC, as a decimal string; one second after
        /// the epoch would give "1000". It is computed once, when the type initializes, so it does
        /// not advance per request.
        /// </summary>
        public static string TimeStamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalMilliseconds).ToString();
        #endregion

        #region 域名

        // 用户模块
        public static string BaseUrl_data = "https://biz.voice-app.example/win";

        // 主干道数据接口
        public static string BaseUrl_mainData = "https://ser.voice-app.example/wintts/tts";

        public static string Share_mainData = "https://ser.voice-app.example/share/share";

        //广告
        public static string BaseUrl_advertisement = "https://ser.voice-app.example/bizad/ad/winpyeEvent";

        // 无水印、视频转录
        public static string BaseUrl_Tuiwen = "https://ser.voice-app.example/tuiwen";

        #endregion
    }
}
