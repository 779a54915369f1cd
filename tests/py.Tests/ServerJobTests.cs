/*
 * Runs the program's server-backed jobs end to end through RequestApi, against an ApiServer.Server
 * that ServerFixture starts once for the class and disposes afterwards. The fixture stores a new
 * machine id and points the five APP base URLs at that server, so every request in these tests
 * reaches it. State passes between calls through UserInfo settings such as sid, userId and the
 * membership flags. The class therefore sits in the xUnit "settings" collection, which keeps it
 * from running in parallel with other tests that write those settings. The helpers LogIn,
 * Synthesise and Work build requests the way the program does, and Seconds measures the audio that
 * comes back with ffprobe.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using py.Utils;
using Xunit;

namespace py.Tests
{
    /// <summary>The API server stand-in started once for ServerJobTests, with the program's settings and APP pointed at it.</summary>
    public sealed class ServerFixture : IDisposable
    {
        /// <summary>
        /// The server starts in the field initialiser, so it is running before the constructor
        /// reads its URLs.
        /// </summary>
        public readonly ApiServer.Server Server = ApiServer.Server.Start(0);

        public ServerFixture()
        {
            // The new id goes both into the settings and into APP.MachineId, so the two agree for
            // this run.
            string machineId = Guid.NewGuid().ToString("N");
            UserInfo.UpdateSettingString("machineId", machineId);
            APP.MachineId = machineId;
            // Each of these five APP URLs is redirected. Any one left unset would send its
            // requests to whatever host APP already holds.
            APP.BaseUrl_data = Server.DataUrl;
            APP.BaseUrl_mainData = Server.MainUrl;
            APP.Share_mainData = Server.ShareUrl;
            APP.BaseUrl_Tuiwen = Server.TuiwenUrl;
            APP.BaseUrl_advertisement = Server.AdUrl;
        }

        public void Dispose()
        {
            // Stops the server once every test in the class has finished.
            Server.Dispose();
        }
    }

    /// <summary>The server-backed jobs through RequestApi, each request built as the program's caller builds it.</summary>
    [Collection("settings")]
    public class ServerJobTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// The sentence is 17 characters long. It stays one frame in Synthesise, while Script (20
        /// copies, 340 characters) is over the 300-character limit and gets split by the server.
        /// </summary>
        const string Sentence = "今天天气很好，我们一起去公园散步。";
        static readonly string Script = string.Concat(Enumerable.Repeat(Sentence, 20));
        /// <summary>
        /// A single HttpClient serves all downloads and the simulated QR scan.
        /// </summary>
        static readonly HttpClient http = new HttpClient();
        readonly string scanUrl;

        public ServerJobTests(ServerFixture fixture)
        {
            // Kept for the WeChat test, which requests this URL plus a ticket to act as the phone
            // that scans the code.
            scanUrl = fixture.Server.ScanUrl;
        }

        // The advance block WorkSpace and DialogueDubbing send with Synth and ConnectAudio.
        static JObject Advance => new JObject { { "afterTextTime", "" }, { "beforeTextTime", "" }, { "loopTime", "-1" }, { "musicEndTime", -1 }, { "musicStartTime", 0 }, { "musicVolumeRatio", "1" }, { "textInterval", "1" }, { "textVolumeRatio", "1" } };

        [Fact]
        public async Task StartTakesTheServerTimeAndFindsNoForcedUpdate()
        {
            // time_diff is seeded far outside -5..5, so the range check below passes only if
            // GrayControl wrote a fresh value.
            UserInfo.UpdateSettingString("time_diff", "100000");
            Request.requestCount = 0;
            JObject gray = await RequestApi.GrayControl();
            Assert.InRange(int.Parse(UserInfo.GetSettingString("time_diff")), -5, 5);
            Assert.Equal("0", gray["status"].ToString());
            // Joining the two fields means the check passes when at least one of TxRecordKey or
            // TxRecordID is non-empty.
            Assert.NotEqual("", gray["TxRecordKey"].ToString() + gray["TxRecordID"]);
            // newversioncode must have exactly two parts around '|'. The first part, with its dots
            // removed, must read as a number no higher than 126; for example "1.2.6" becomes 126
            // and passes, while "1.2.7" would fail.
            string[] release = gray["newversioncode"].ToString().Split('|');
            Assert.Equal(2, release.Length);
            Assert.True(int.Parse(release[0].Replace(".", "")) <= 126);
        }

        [Fact]
        public async Task PreviewSplitsALongScriptAndEachFrameServesAudio()
        {
            // Script is 340 characters, so Synthesise sends it through SplitText and it must come
            // back as more than one frame.
            var (_, urls) = await Synthesise(Script);
            Assert.True(urls.Length > 1);
            foreach (string url in urls)
            {
                // Seconds gives 0 when a file has no audio stream, so a positive value shows each
                // frame URL holds audio.
                Assert.True(await Seconds(url) > 0);
            }
        }

        [Fact]
        public async Task VoiceCatalogueHasTheFieldsAnchorViewModelReadsAndAVoiceForEveryType()
        {
            // The detail version must be neither empty nor the value 236.
            Assert.DoesNotContain((await RequestApi.GrayControl(null))["AnchorDetailVersion"].ToString(), new[] { "", "236" });
            JArray anchors = (JArray)(await RequestApi.getAnchorDatas(null))["anchors"];
            foreach (JToken anchor in anchors.Select(a => a["anchor"]))
            {
                // These are the fields each anchor entry must carry, spelled as the server sends
                // them.
                Assert.All(new[] { "id", "name", "vaild", "url", "desc", "country", "price", "gender", "type", "lg", "character", "icon", "tag", "issvip", "issrt" }, f => Assert.NotNull(anchor[f]));
            }
            // type is a comma-separated list of codes. Only anchors whose list includes 9 must
            // have samples, and each sample needs these five fields.
            Assert.All(anchors.Where(a => a["anchor"]["type"].ToString().Split(',').Contains("9")).SelectMany(a => a["sample"]),
                s => Assert.All(new[] { "degree", "desc", "name", "style", "url" }, f => Assert.NotNull(s[f])));
            // Collects every type code from every anchor, so the loop below requires each
            // catalogue type to be voiced by at least one anchor.
            string[] voiced = anchors.SelectMany(a => a["anchor"]["type"].ToString().Split(',')).ToArray();
            foreach (JToken type in (JArray)(await RequestApi.getAnchorType(null))["items"])
            {
                Assert.All(new[] { "id", "name", "tag" }, f => Assert.NotNull(type[f]));
                Assert.Contains(type["type"].ToString(), voiced);
            }
            // The first anchor's preview URL must hold playable audio.
            Assert.True(await Seconds(anchors[0]["anchor"]["url"].ToString()) > 0);
        }

        [Fact]
        public async Task MusicListFillsTwelveCategoriesWithTracksThatPlay()
        {
            JArray items = (JArray)(await RequestApi.queryOnlineMusicList(null))["items"];
            // At least 12 categories are required and only the first 12 are checked. IsType fails
            // a category whose "item" is not an array.
            Assert.True(items.Count >= 12);
            Assert.All(items.Take(12), c => Assert.All(Assert.IsType<JArray>(c["item"]), t => Assert.All(new[] { "id", "name", "url" }, f => Assert.NotNull(t[f]))));
            Assert.True(await Seconds(items[0]["item"][0]["url"].ToString()) > 0);
        }

        [Fact]
        public async Task TemplatesFillAllThirteenTypes()
        {
            JArray items = (JArray)(await RequestApi.getTemplateDatas())["items"];
            // Each typeid from 1 to 13 must occur at least once. Both sides are compared as
            // strings, so a numeric typeid matches as well.
            Assert.All(Enumerable.Range(1, 13), n => Assert.Contains(items, i => i["typeid"].ToString() == n.ToString()));
            // Concatenating title and text means an item passes when at least one of them is
            // non-empty.
            Assert.All(items, i => Assert.NotEqual("", i["title"].ToString() + i["text"]));
        }

        [Fact]
        public async Task LinkImportParsesASharedLinkToAVideoUrl()
        {
            // The link sits inside surrounding share text, so the parser has to pick the URL out
            // of it.
            JObject result = await RequestApi.VideoParse(new JObject { ["url"] = "看看这个视频 https://v.example.com/s/abc123 复制此链接" });
            // The property is checked first so that a missing code fails here rather than with a
            // null reference on the next line.
            Assert.NotNull(result.Property("code"));
            Assert.Equal("200", result["code"].ToString());
            Assert.StartsWith("http", result["data"]["url"].ToString());
        }

        [Fact]
        public async Task SynthesisJoinsTheFramesMixesTheMusicAndSavesTheWork()
        {
            // Each test that signs in uses a different phone number, so works and bills from one
            // test don't show up in another.
            await LogIn("13800000002");
            var (taskId, urls) = await Synthesise(Script);
            // currentFrame is the last index and totalFrame the count. For example, three frames
            // are sent as 2 and 3, asking the server to join all of the task's frames.
            JObject intact = await RequestApi.ConnectAudio(new JObject { { "advance", Advance }, { "currentFrame", urls.Length - 1 }, { "totalFrame", urls.Length }, { "taskId", taskId } });
            string intactUrl = intact["intactOssUrl"].ToString();
            // Takes the first track of the first music category.
            JToken music = (await RequestApi.queryOnlineMusicList(null))["items"][0]["item"][0];
            // Synth.AddBgm with the panel's defaults: no loop, interval 0 sent as 1, voice 100, music 50.
            JObject advance = new JObject { { "afterTextTime", "0" }, { "beforeTextTime", "0" }, { "loopTime", "-1" }, { "musicEndTime", -1 }, { "musicStartTime", 0 }, { "musicVolumeRatio", "50" }, { "textInterval", "1" }, { "textVolumeRatio", "100" }, { "bgMusicLow", "0" } };
            // The joined voice is sent as textUrl and the track as musicUrl; mixUrl is the result
            // with the music mixed in.
            string mix = (await RequestApi.SynthUrlApi(new JObject { { "advance", advance }, { "musicUrl", music["url"] }, { "textUrl", intactUrl } }))["mixUrl"].ToString();
            // Mixing must not shorten the voice, so the mix is at least as long as the joined
            // voice.
            Assert.True(await Seconds(mix) >= await Seconds(intactUrl));
            // isSrt "1" asks for an SRT file as well as the LRC file, which is why srtUrl is read
            // next.
            JObject lrc = await RequestApi.GetLrc(new JObject { { "text", Script }, { "loopTime", 1 }, { "beforeTextTime", 2 }, { "afterTextTime", 2 }, { "audioUrl", mix }, { "textInterval", 3 }, { "isSrt", "1" } });
            // The upload returns three OSS URLs. Work uses them by position as audio, lyrics and
            // subtitles, so their order must match the input.
            JArray oss = (JArray)(await RequestApi.uploadFileToOss(new JObject { { "files", new JArray(mix, lrc["lrcUrl"], lrc["srtUrl"]) } }))["ossUrl"];
            Assert.Equal(3, oss.Count);
            JObject saved = await RequestApi.managerUserWorks(Work("公园", Script, music, oss[0].ToString(), oss[1].ToString(), oss[2].ToString()));
            Assert.Equal("200", saved["code"].ToString());
        }

        [Fact]
        public async Task DialogueJoinsLinesInDifferentVoices()
        {
            JArray anchors = (JArray)(await RequestApi.getAnchorDatas(null))["anchors"];
            string[] lines = { "你好，今天我们去哪里？", "我们去公园散步吧，天气很好。" };
            // SplitText is called with empty text only to get a task id that groups the two lines.
            string taskId = (await RequestApi.SplitText(new JObject { { "text", "" } }))["taskId"].ToString();
            // The first two anchors must differ, so the two lines are voiced by different anchors.
            Assert.NotEqual(anchors[0]["anchor"]["id"].ToString(), anchors[1]["anchor"]["id"].ToString());
            string first = null;
            for (int i = 0; i < lines.Length; i++)
            {
                // DialogueDubbing.Synth_out: the line's voice, its speed from the slider (50), no mood.
                JObject reply = await RequestApi.Synth(new JObject { { "advance", Advance }, { "anchor", anchors[i]["anchor"]["id"] }, { "anchorVolume", 100 }, { "speed", "50" }, { "bgMusic", "" }, { "gender", "" },
                    { "isEmotion", 0 }, { "degree", "" }, { "style", "" }, { "currentFrame", i.ToString() }, { "totalFrame", lines.Length.ToString() }, { "text", FilterTextUtil.filterText(lines[i]) }, { "taskId", taskId } });
                // ??= keeps the URL from the first line only; later replies don't overwrite it.
                first ??= reply["ossMp3Url"].ToString();
            }
            JObject joined = await RequestApi.ConnectAudio(new JObject { { "advance", Advance }, { "currentFrame", lines.Length - 1 }, { "totalFrame", lines.Length }, { "taskId", taskId } });
            // The joined audio must last over half a second longer than the first line alone,
            // which shows the second line was appended.
            Assert.True(await Seconds(joined["intactOssUrl"].ToString()) > await Seconds(first) + 0.5);
        }

        [Fact]
        public async Task MyWorksListsTheSavedWorkUntilItIsDeleted()
        {
            await LogIn("13800000003");
            var (_, urls) = await Synthesise(Sentence);
            // The 17-character sentence is a single frame, so urls[0] is the whole audio. No music
            // is passed, and the lyrics and subtitle URLs stay empty.
            string id = (await RequestApi.managerUserWorks(Work("我的作品", Sentence, null, urls[0])))["id"].ToString();
            JObject listed = await RequestApi.getUserWorks_new(null);
            Assert.Equal("200", listed["code"].ToString());
            // The predicate form of Single fails unless exactly one listed work has the new id.
            JToken work = Assert.Single(listed["data"], w => w["id"].ToString() == id);
            // time is parsed with the current culture and must fall within the last 30 days.
            Assert.True((DateTime.Now - Convert.ToDateTime(work["time"].ToString())).TotalDays <= 30);
            Assert.All(new[] { "audiourl", "title", "anchor", "time", "musicname", "lrcurl" }, f => Assert.NotNull(work[f]));
            Assert.Equal("200", (await RequestApi.deleteWorks(new JObject { { "id", id } }))["code"].ToString());
            // The same listing must no longer contain the id after the delete.
            Assert.DoesNotContain((await RequestApi.getUserWorks_new(null))["data"], w => w["id"].ToString() == id);
            // "Edit again" hands text and voice on even before the script page has subscribed.
            Delegate_Text.Send = work["title"].ToString();
            Delegate_Anchor.Send = new py.Models.Edit_Anchor(work["anchor"].ToString(), "");
            Assert.Equal(work["anchor"].ToString(), Delegate_Anchor.Send.anchorId);
        }

        [Fact]
        public async Task WatermarkLinkGivesAVideoToDownload()
        {
            // Calls videoParse, a separate method from the VideoParse used in the link-import
            // test. Its code is compared as an integer.
            JObject ret = await RequestApi.videoParse(new JObject { { "url", "https://v.example.com/s/xyz789" } });
            Assert.Equal(200, (int)ret["code"]);
            // A non-empty time shows the parser returned the video's details along with its URL.
            Assert.NotEqual("", ret["data"]["time"].ToString());
            Assert.True(await Seconds(ret["data"]["url"].ToString()) > 0);
        }

        [Fact]
        public async Task SmsLoginStoresTheUserWithoutMembership()
        {
            JObject login = await LogIn("13800000001");
            // LogIn saved userid from the membership read, so this checks that the login reply and
            // the membership read agree on the user.
            Assert.Equal(login["userid"].ToString(), UserInfo.GetSettingString("userid"));
            // A newly signed-in number has neither membership flag set.
            Assert.Equal("0", UserInfo.GetSettingString("vipStatus"));
            Assert.Equal("0", UserInfo.GetSettingString("isinsvip"));
        }

        [Fact]
        public async Task WeChatLoginSignsInWithTheScannedTicket()
        {
            // The QR request returns the ticket and senceid that the scan and the login-info call
            // use.
            JObject qrcode = await RequestApi.WxLoginQrcode(new JObject { { "wxappid", "YOUR_WX_APP_ID_QRCODE" } });
            (await http.GetAsync(scanUrl + qrcode["ticket"])).EnsureSuccessStatusCode();
            // Only after the scan URL has been hit for this ticket can the login info return
            // openid and unionid.
            JObject info = await RequestApi.GetWxLoginInfo(new JObject { { "ticket", qrcode["ticket"] }, { "senceid", qrcode["senceid"] }, { "wxappid", "YOUR_WX_APP_ID_LOGIN" } });
            Assert.NotEqual("", info["openid"].ToString());
            Assert.NotEqual("", info["unionid"].ToString());
            // The WeChat identity is sent as authpassword (openid) and authunionid (unionid).
            JObject login = await RequestApi.thirdPartyLogin2(new JObject { { "authtype", "weixin" }, { "authname", "微信用户" }, { "authpassword", info["openid"] }, { "authunionid", info["unionid"] } });
            UserInfo.UpdateSettingString("sid", login["sid"].ToString());
            UserInfo.UpdateSettingString("userId", login["userid"].ToString());
            // A status of "0" from an authenticated read shows the stored session is accepted.
            Assert.Equal("0", (await RequestApi.getPaymentInfo(null))["status"].ToString());
        }

        [Fact]
        public async Task LogoutEndsTheSession()
        {
            await LogIn("13800000008");
            // The settings still hold this sid, so the check below shows the server rejects the
            // ended session.
            await RequestApi.UserLogout();
            Assert.NotEqual("0", (await RequestApi.getPaymentInfo(null))["status"].ToString());
        }

        [Fact]
        public async Task BillsListTheOrderAndAnUnpaidBillGetsNoInvoice()
        {
            await LogIn("13800000005");
            // VipViewModel lists the packs from the end: the last one is shown first and selected.
            JToken pack = ((JArray)(await RequestApi.queryTextPackage())["product"]).Last();
            // The promotion price is charged, and originPrice carries the list price after a text
            // prefix.
            JObject order = await RequestApi.getWXPayBarcode(new JObject { { "fee", pack["promotionPrice"] }, { "originPrice", "原价" + pack["price"] }, { "neednotifyadd", 1 },
                { "type", pack["productType"] }, { "productName", pack["productId"] }, { "quantity", pack["quantity"] } });
            Assert.Equal("0", order["status"].ToString());
            Assert.NotEqual("", order["code_url"].ToString());
            // A new user has no other orders, so Single expects exactly this bill.
            JToken bill = Assert.Single((JArray)(await RequestApi.getBills(null))["history"]);
            Assert.All(new[] { "description", "time", "userid", "fee", "tradeno", "type" }, f => Assert.NotNull(bill[f]));
            JObject invoice = await RequestApi.SendInvoice(new JObject { { "title", "张三" }, { "code", "110101199001011234" }, { "email", "a@example.com" }, { "phone", "13800000005" },
                { "type", "2" }, { "appname", "winp" }, { "bills", bill["tradeno"] }, { "fee", bill["fee"] } });
            // The bill was never paid, so the invoice request must not succeed.
            Assert.NotEqual("success", invoice["info"].ToString());
        }

        [Fact]
        public async Task PurchaseGivesAPayCodeAndTheMembershipStaysUnpaid()
        {
            await LogIn("13800000006");
            // Takes the last product of type "2".
            JToken vip = ((JArray)(await RequestApi.queryProductInfo())["product"]).Last(p => p["productType"].ToString() == "2");
            // Only the integer part is compared. For example, "99.00" gives 99, which is over 90,
            // so the fee is sent as "99"; "19.90" gives 19, so the fee stays "19.90".
            int price = int.Parse(vip["promotionPrice"].ToString().Split('.')[0]);
            // VipView.ClickPay with no coupon (CouponPrice "0"), paid by Alipay.
            JObject param = new JObject { { "fee", price > 90 ? price.ToString() : vip["promotionPrice"].ToString() }, { "originPrice", "原价" + vip["price"] }, { "neednotifyadd", 1 },
                { "type", vip["productType"] }, { "productName", vip["productId"] }, { "quantity", vip["quantity"] }, { "descinfo", "支付宝支付" }, { "subject", "支付宝支付" } };
            JObject pay = await RequestApi.aliPayQRcode(param);
            // The pay-code request must return code "10000" and a non-empty qr_code.
            Assert.Equal("10000", pay["code"].ToString());
            Assert.NotEqual("", pay["qr_code"].ToString());
            // Asking for a pay code does not pay for anything, so both membership flags must still
            // be "0".
            JObject user = await RequestApi.getPaymentInfo();
            Assert.Equal("0", user["status"].ToString());
            Assert.Equal("0", user["vipStatus"].ToString());
            Assert.Equal("0", user["isinsvip"].ToString());
        }

        [Fact]
        public async Task FeedbackIsAccepted()
        {
            JObject data = new JObject { { "title", "意见反馈" }, { "type", "" }, { "advice", "希望增加更多主播" }, { "contact", "13800000009" }, { "url", "" } };
            Assert.Equal("success", (await RequestApi.SendAdvice(data))["info"].ToString());
        }

        // SMS sign-in as LoginView does it: a code to the phone, ThirdPartyLogin, then the membership read and kept in settings.
        static async Task<JObject> LogIn(string phone)
        {
            // The server must return a four-character code.
            Assert.Equal(4, (await RequestApi.sendAuthCode(new JObject { { "telephone", phone }, { "signName", "示例科技" } }))["authcode"].ToString().Length);
            // authname and authpassword are the phone number followed by a fixed suffix;
            // authunionid is the bare number.
            JObject login = await RequestApi.thirdPartyLogin(new JObject { { "name", phone }, { "authname", phone + "winpeiyin" }, { "sex", 0 }, { "authtype", "SMS" },
                { "telephone", phone }, { "authpassword", phone + "winpeiyin" }, { "authunionid", phone } });
            Assert.Equal("0", login["status"].ToString());
            // The session is saved to settings before the membership read that follows.
            UserInfo.UpdateSettingString("sid", login["sid"].ToString());
            UserInfo.UpdateSettingString("userId", login["userid"].ToString());
            // Login.GetUserInfo is getPaymentInfo(null); its class reaches for the WPF application when first touched.
            JObject user = await RequestApi.getPaymentInfo(null);
            Assert.Equal("0", user["status"].ToString());
            // Copies the membership fields into settings under the same keys the server uses.
            foreach (string key in new[] { "userid", "vipendtime", "vipStatus", "svipendtime", "isinsvip" })
            {
                UserInfo.UpdateSettingString(key, user[key].ToString());
            }
            return login;
        }

        // WorkSpace's split and synthesis: a script over 300 characters is split by the server, a shorter one is one frame;
        // each frame goes with the default voice at speed 0. Gives the task id and each frame's audio URL.
        static async Task<(string, string[])> Synthesise(string script)
        {
            // A script that is not split keeps an empty task id.
            string taskId = "";
            string[] frames = { script };
            // The split happens only above 300 characters, so a 300-character script is still a
            // single frame.
            if (script.Length > 300)
            {
                JObject split = await RequestApi.SplitText(new JObject { { "text", script } });
                taskId = split["taskId"].ToString();
                // serverUri holds the text of each frame in order, and its length must match
                // totalFrames.
                frames = split["serverUri"].Select(j => (string)j).ToArray();
                Assert.Equal((int)split["totalFrames"], frames.Length);
            }
            string[] urls = new string[frames.Length];
            for (int i = 0; i < frames.Length; i++)
            {
                // Every frame uses the default anchor at speed 0, with its index, the total frame
                // count and the shared task id. Its text first goes through
                // FilterTextUtil.filterText.
                JObject reply = await RequestApi.Synth(new JObject { { "advance", Advance }, { "anchor", "tx_101018" }, { "anchorVolume", 100 }, { "speed", 0 }, { "bgMusic", "" }, { "gender", "" }, { "isEmotion", 0 },
                    { "degree", "" }, { "style", "" }, { "isSrt", "1" }, { "currentFrame", i }, { "totalFrame", frames.Length }, { "text", FilterTextUtil.filterText(frames[i]) }, { "taskId", taskId } });
                urls[i] = reply["ossMp3Url"].ToString();
            }
            return (taskId, urls);
        }

        // The work as Synth.Save sends it, with the panel's defaults and the default voice; no music when music is null.
        static JObject Work(string title, string text, JToken music, string audio, string lrc = "", string srt = "") => new JObject
        {
            { "title", title }, { "audiourl", audio }, { "lrcurl", lrc }, { "srturl", srt }, { "degree", 1 }, { "anchorstyle", "anchorst" }, { "anchordegree", 1 }, { "speed", "0" },
            { "musicname", music?["name"] ?? "" }, { "musicurl", music?["url"] ?? "" }, { "text", text }, { "textlength", text.Length }, { "anchorid", "tx_101018" }, { "anchor", "智靖" }, { "anchorVolume", 100 },
            { "totaltime", 100 }, { "afterTextTime", "0" }, { "beforeTextTime", "0" }, { "loopTime", "-1" }, { "musicEndTime", "-1" }, { "musicStartTime", 0 }, { "musicVolumeRatio", 50.0 },
            { "textInterval", "1" }, { "textVolumeRatio", 100.0 }, { "iconurl", "" }, { "description", "培音专业配音软件" }, { "type", "0" }, { "fee", "10" }
        };

        // Fetches the file and gives the duration ffprobe finds for it; 0 when it holds no audio stream.
        static async Task<double> Seconds(string url)
        {
            // The download goes to a temp file that the finally block deletes, even if the fetch
            // or the probe throws.
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllBytes(file, await http.GetByteArrayAsync(url));
                // ffprobe has to be on the PATH. The command prints one codec_type line per audio
                // stream and then the container duration, without keys.
                ProcessStartInfo start = new ProcessStartInfo("ffprobe", "-v error -select_streams a -show_entries stream=codec_type:format=duration -of csv=p=0 " + file) { RedirectStandardOutput = true };
                using Process probe = Process.Start(start);
                string[] output = probe.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
                // Output is read to the end before waiting, so a full pipe cannot leave the
                // process blocked.
                probe.WaitForExit();
                // For example, the output ["audio", "3.480000"] gives 3.48. Without an "audio"
                // line the result is 0. The invariant culture keeps '.' as the decimal point.
                return output.Contains("audio") ? double.Parse(output.Last(), CultureInfo.InvariantCulture) : 0;
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
