/*
 * Holds built-in voice-anchor data as two static JSON strings written as verbatim literals, where
 * each doubled quote stands for one quote character in the JSON. The two strings are linked by
 * value: each anchor's comma-separated "type" field lists "type" values from the type list. For
 * example, anchor tx_101018 has "1,10", so it belongs to the types whose "type" is 1 and 10.
 * Adding or removing a type in one string may therefore need a matching edit in the other.
 */
namespace py.Common
{
    public partial class CommonDate
    {
        /// <summary>
        /// Does nothing; both data strings are static, so they are read through the class name
        /// without creating an instance.
        /// </summary>
        public CommonDate()
        {

        }

        /// <summary>
        /// 内置主播数据(服务器音色版本为 "236" 或没有版本时使用)，与 GetAnchorDetailV2 同形
        /// </summary>
        public static string AnchorDatas = @"{""anchors"":[
{""anchor"":{""id"":""tx_101018"",""name"":""智靖"",""vaild"":""1"",""url"":""https://txcdn.voice-app.example/audio/voicepersion/tx_101018_i.mp3"",""desc"":""大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。"",""country"":""中国"",""price"":""0"",""gender"":""1"",""type"":""1,10"",""lg"":""zh"",""character"":""低音炮,有磁性"",""icon"":""https://txcdn.voice-app.example/app/anchor_icon1/man_153.png"",""tag"":"""",""issvip"":""0"",""issrt"":""1""},""sample"":[]},
{""anchor"":{""id"":""tx_101016"",""name"":""智甜"",""vaild"":""1"",""url"":""https://txcdn.voice-app.example/audio/voicepersion/tx_101016_i.mp3"",""desc"":""大家好，我是你们的录音主播智甜。"",""country"":""中国"",""price"":""0"",""gender"":""0"",""type"":""1,11,9"",""lg"":""zh"",""character"":""甜美"",""icon"":""https://txcdn.voice-app.example/app/anchor_icon1/woman_101.png"",""tag"":"""",""issvip"":""0"",""issrt"":""1""},""sample"":[{""degree"":""1"",""desc"":""开心"",""name"":""智甜"",""style"":""happy"",""url"":""https://txcdn.voice-app.example/audio/voicepersion/tx_101016_happy.mp3""},{""degree"":""1"",""desc"":""悲伤"",""name"":""智甜"",""style"":""sad"",""url"":""https://txcdn.voice-app.example/audio/voicepersion/tx_101016_sad.mp3""}]}
]}";

        /// <summary>
        /// 内置主播类型(与 AnchorDatas 同时使用)，与 GetAnchorTypeV2 同形；每个类型至少有一个主播
        /// </summary>
        public static string AnchorTpyesDatas = @"{""items"":[
{""id"":""1"",""name"":""热门"",""type"":""1"",""tag"":""""},
{""id"":""2"",""name"":""男声"",""type"":""10"",""tag"":""""},
{""id"":""3"",""name"":""女声"",""type"":""11"",""tag"":""""},
{""id"":""4"",""name"":""情感"",""type"":""9"",""tag"":""""}
]}";
    }
}
