// Stand-in for the vendor's API server: the commands (cmd) of every RequestApi method that the program calls,
// answered with the fields its callers read. Sign-in and billing are plain stand-ins: billing always answers
// unpaid and no membership ever changes. State lives in memory for the life of the server.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace ApiServer
{
    sealed class Handlers
    {
        // The newest release the stand-in offers: not newer than the program's ("1.2.6" in MainWindow, "1.2.2" in SetView), not mandatory.
        const string Release = "1.2.2|0";
        static readonly string[] TemplateTypes = { "广告促销", "节日祝福", "开业庆典", "招聘启事", "产品介绍", "美食推荐", "旅游景点", "教育培训", "房产中介", "汽车服务", "健康养生", "情感语录", "新闻播报" };
        // title, productId, price, promotionPrice, quantity, textsize, productType (2 VIP, 3 SVIP, 4 upgrade, 5 character pack).
        static readonly string[][] Products =
        {
            new[] { "VIP月卡", "vip_month", "30.00", "25.00", "1", "0", "2" }, new[] { "VIP年卡", "vip_year", "298.00", "198.00", "1", "0", "2" },
            new[] { "SVIP月卡", "svip_month", "60.00", "49.00", "1", "0", "3" }, new[] { "SVIP年卡", "svip_year", "598.00", "398.00", "1", "0", "3" },
            new[] { "升级svip", "svip_upgrade", "30.00", "24.00", "1", "0", "4" },
            new[] { "10万字符包", "text_100k", "20.00", "15.00", "1", "100000", "5" }, new[] { "50万字符包", "text_500k", "90.00", "68.00", "1", "500000", "5" }
        };

        readonly object gate = new object();
        readonly Dictionary<string, string> authCodes = new Dictionary<string, string>();     // telephone → last code sent
        readonly Dictionary<string, string> tickets = new Dictionary<string, string>();       // ticket → senceid + device
        readonly HashSet<string> scanned = new HashSet<string>();                             // tickets whose scan link was opened
        readonly Dictionary<string, JObject> users = new Dictionary<string, JObject>();       // authtype:authunionid → user
        readonly HashSet<string> signedIn = new HashSet<string>();
        readonly List<JObject> orders = new List<JObject>(), works = new List<JObject>(), advice = new List<JObject>();
        readonly Random random = new Random();
        int lastWork;
        public readonly Speech Speech;
        readonly string scanUrl;

        public Handlers(Speech speech, string scanUrl)
        {
            Speech = speech;
            this.scanUrl = scanUrl;
        }

        /// <summary>Marks a ticket scanned, as a phone would; false for a ticket never given.</summary>
        public bool Scan(string ticket)
        {
            lock (gate)
            {
                if (!tickets.ContainsKey(ticket)) return false;
                scanned.Add(ticket);
                return true;
            }
        }

        /// <summary>Answers one request envelope {cmd, base, param}; a refusal (ok false) carries code, status, message, descinfo and info.</summary>
        public JObject Handle(JObject request, out bool ok)
        {
            string cmd = (string)request["cmd"];
            JObject p = request["param"] as JObject ?? new JObject();
            JObject b = request["base"] as JObject ?? new JObject();
            try
            {
                JObject reply = Speech.Run(cmd, p);
                if (reply == null)
                {
                    lock (gate) reply = Run(cmd, p, (string)b["userid"] ?? "", (string)b["d"] ?? "");
                }
                ok = true;
                return reply;
            }
            catch (Exception e)
            {
                ok = false;
                string code = e is ArgumentException ? "400" : "500";
                return new JObject { ["code"] = code, ["status"] = "1", ["message"] = e.Message, ["descinfo"] = e.Message, ["info"] = e.Message };
            }
        }

        JObject Run(string cmd, JObject p, string user, string device)
        {
            switch (cmd)
            {
                case "GetTimestamp":
                    return new JObject { ["timestamp"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                case "GrayControlV2":
                    return new JObject { ["status"] = "0", ["TxRecordID"] = Hash("id" + device)[..8], ["TxRecordKey"] = Hash("key" + device), ["AnchorDetailVersion"] = Speech.CatalogueVersion, ["newversioncode"] = Release };
                case "GetAnchorDetailV2":
                    return new JObject { ["anchors"] = Speech.Anchors.DeepClone() };
                case "GetAnchorTypeV2":
                    return new JObject { ["items"] = Speech.AnchorTypes };
                case "QueryOnlineMusicList":
                    return new JObject { ["items"] = Speech.Music };
                case "GetTextSamples":
                    return new JObject { ["items"] = new JArray(TemplateTypes.Select((name, i) => new JObject { ["typeid"] = (i + 1).ToString(), ["title"] = name + "范文", ["text"] = "欢迎收听" + name + "。这是一段" + name + "的范文，可以在此基础上改成自己的文案。" })) };
                case "SendAuthCode":
                    string code = random.Next(1000, 10000).ToString();
                    authCodes[(string)p["telephone"] ?? ""] = code;
                    // The SMS the user would get.
                    Console.WriteLine("短信验证码 " + p["telephone"] + "：" + code);
                    return new JObject { ["status"] = "0", ["authcode"] = code };
                case "WxLoginQrcode":
                    string ticket = Guid.NewGuid().ToString("N"), senceid = random.Next(100000, 1000000).ToString();
                    tickets[ticket] = senceid + "|" + device;
                    // The phone's scan: opening this link stands for it.
                    Console.WriteLine("微信扫码登录：打开 " + scanUrl + ticket);
                    return new JObject { ["status"] = "0", ["ticket"] = ticket, ["senceid"] = senceid };
                case "GetWxLoginInfo":
                    // Until its scan link is opened a ticket stays empty; then it resolves to the identity of the device that asked for it.
                    bool known = tickets.TryGetValue((string)p["ticket"] ?? "", out string entry) && entry.StartsWith(p["senceid"] + "|") && scanned.Contains((string)p["ticket"]);
                    string owner = known ? entry[(entry.IndexOf('|') + 1)..] : null;
                    return new JObject { ["status"] = "0", ["openid"] = known ? "o" + Hash("openid" + owner)[..16] : "", ["unionid"] = known ? "u" + Hash("unionid" + owner)[..16] : "" };
                case "ThirdPartyLogin":
                    return Login(p);
                case "UserLogout":
                    signedIn.Remove(user);
                    return new JObject { ["status"] = "0" };
                case "GetPaymentInfo":
                    if (!signedIn.Contains(user)) return new JObject { ["status"] = "1", ["descinfo"] = "未登录" };
                    return new JObject
                    {
                        ["status"] = "0", ["userid"] = user, ["vipStatus"] = "0", ["vipendtime"] = "", ["isinsvip"] = "0", ["svipendtime"] = "", ["upsvipmonths"] = "0",
                        ["viptextnum"] = "0", ["freetextnum"] = "0", ["viptextsize"] = "0", ["freetextsize"] = "0"
                    };
                case "QueryProductInfo":
                case "QueryTextPackage":
                    bool pack = cmd == "QueryTextPackage";
                    return new JObject { ["status"] = "0", ["product"] = new JArray(Products.Where(r => (r[6] == "5") == pack).Select(r => new JObject
                    {
                        ["title"] = r[0], ["productId"] = r[1], ["price"] = r[2], ["promotionPrice"] = r[3], ["quantity"] = r[4], ["textsize"] = r[5], ["productType"] = r[6]
                    })) };
                case "CouponInfo":
                    return new JObject { ["status"] = "1", ["coupo"] = new JArray() };
                case "WXPayWin":
                    return new JObject { ["status"] = "0", ["code_url"] = Order(p, user, "微信") };
                case "AliPayQRcode":
                    return new JObject { ["code"] = "10000", ["qr_code"] = Order(p, user, "支付宝") };
                case "GetBills":
                    return new JObject { ["status"] = "0", ["history"] = new JArray(orders.Where(o => (string)o["userid"] == user)) };
                case "SendInvoice":
                    JObject bill = orders.FirstOrDefault(o => (string)o["userid"] == user && (string)o["tradeno"] == (string)p["bills"]);
                    return new JObject { ["status"] = "1", ["info"] = bill == null ? "没有这笔账单" : "账单未支付，不能开票" };
                case "SendAdvice":
                    if (string.IsNullOrWhiteSpace((string)p["advice"])) throw new ArgumentException("反馈内容为空");
                    advice.Add(new JObject(p) { ["userid"] = user });
                    return new JObject { ["status"] = "0", ["info"] = "success" };
                case "Advertisement":
                    return new JObject { ["code"] = "200", ["message"] = "已记录事件 " + p["eventType"] };
                case "saveWork":
                    JObject work = new JObject(p) { ["id"] = (++lastWork).ToString(), ["userid"] = user, ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) };
                    works.Add(work);
                    return new JObject { ["code"] = "200", ["id"] = work["id"] };
                case "queryShareByUser":
                    return new JObject { ["code"] = "200", ["data"] = new JArray(works.Where(w => (string)w["userid"] == user)) };
                case "delWork":
                    if (works.RemoveAll(w => (string)w["userid"] == user && w["id"].ToString() == p["id"]?.ToString()) == 0) throw new ArgumentException("没有这个作品");
                    return new JObject { ["code"] = "200" };
                default:
                    throw new ArgumentException("未知的命令 " + cmd);
            }
        }

        // One user per identity (authtype and authunionid), made at its first sign-in; an SMS sign-in needs a code sent to that phone first.
        JObject Login(JObject p)
        {
            string type = (string)p["authtype"] ?? "", phone = (string)p["telephone"] ?? "";
            if (type == "SMS" && !authCodes.ContainsKey(phone)) throw new ArgumentException("请先获取验证码");
            string identity = type + ":" + p["authunionid"];
            bool first = !users.TryGetValue(identity, out JObject u);
            if (first)
            {
                u = new JObject { ["userid"] = (10001 + users.Count).ToString(), ["sid"] = Guid.NewGuid().ToString("N"), ["telephone"] = phone };
                users[identity] = u;
            }
            signedIn.Add((string)u["userid"]);
            return new JObject { ["status"] = "0", ["descinfo"] = "", ["userid"] = u["userid"], ["sid"] = u["sid"], ["telephone"] = u["telephone"], ["isFirstLogin"] = first };
        }

        // An order that stays unpaid; the code to show as a QR is the order's own address on the stand-in.
        string Order(JObject p, string user, string way)
        {
            if (!signedIn.Contains(user)) throw new ArgumentException("未登录");
            string[] product = Products.FirstOrDefault(r => r[1] == (string)p["productName"]) ?? throw new ArgumentException("没有这个商品");
            string tradeno = DateTime.Now.ToString("yyyyMMddHHmmss") + random.Next(1000, 10000);
            orders.Add(new JObject
            {
                ["description"] = product[0] + "（" + way + "，未支付）", ["time"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), ["userid"] = user,
                ["fee"] = p["fee"]?.ToString() ?? product[3], ["tradeno"] = tradeno, ["type"] = product[6]
            });
            return Speech.Put("order_" + tradeno + ".txt", product[0] + " " + tradeno + "：未支付");
        }

        static string Hash(string text) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }
}
