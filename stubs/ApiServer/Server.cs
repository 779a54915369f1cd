// Stand-in for the vendor's API server that the client reaches through APP.BaseUrl_data, BaseUrl_mainData,
// Share_mainData, BaseUrl_Tuiwen and BaseUrl_advertisement (issue 6). It listens on 127.0.0.1 only and reads
// each request the way src/py/Api/Request.cs writes it; this file holds the transports, the file and scan routes,
// Handlers.cs the commands and Speech.cs the work done with espeak-ng and ffmpeg.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ApiServer
{
    public sealed class Server : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Handlers handlers;
        readonly string dir;

        public string BaseUrl { get; }
        // The values for APP.BaseUrl_data, BaseUrl_mainData, Share_mainData, BaseUrl_Tuiwen and BaseUrl_advertisement.
        public string DataUrl => BaseUrl + "/data";
        public string MainUrl => BaseUrl + "/main";
        public string ShareUrl => BaseUrl + "/share";
        public string TuiwenUrl => BaseUrl + "/tuiwen";
        public string AdUrl => BaseUrl + "/ad";
        // A WeChat login ticket's scan link is this and the ticket.
        public string ScanUrl => BaseUrl + "/scan/";

        Server(int port)
        {
            BaseUrl = "http://127.0.0.1:" + port;
            dir = Directory.CreateTempSubdirectory("apiserver-").FullName;
            handlers = new Handlers(new Speech(dir, BaseUrl + "/files/"), ScanUrl);
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            Task.Run(Loop);
        }

        /// <summary>Starts the server on 127.0.0.1:port; port 0 takes a free one.</summary>
        public static Server Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new Server(port);
        }

        public static void Main(string[] args)
        {
            using Server server = Start(int.Parse(args[0]));
            Console.WriteLine("API server stand-in on " + server.BaseUrl + ": BaseUrl_data " + server.DataUrl + ", BaseUrl_mainData " + server.MainUrl
                + ", Share_mainData " + server.ShareUrl + ", BaseUrl_Tuiwen " + server.TuiwenUrl + ", BaseUrl_advertisement " + server.AdUrl + " (Ctrl+C or SIGTERM stops it)");
            using ManualResetEventSlim stop = new ManualResetEventSlim();
            using PosixSignalRegistration interrupt = PosixSignalRegistration.Create(PosixSignal.SIGINT, signal => { signal.Cancel = true; stop.Set(); });
            using PosixSignalRegistration terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, signal => { signal.Cancel = true; stop.Set(); });
            stop.Wait();
        }

        public void Dispose()
        {
            if (!listener.IsListening) return;
            listener.Stop();
            listener.Close();
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            HttpListenerResponse response = ctx.Response;
            try
            {
                string raw = ctx.Request.RawUrl;
                string area = raw.Split('/', '?')[1];
                if (ctx.Request.HttpMethod == "GET" && area == "scan")
                {
                    response.StatusCode = handlers.Scan(Path.GetFileName(raw)) ? 200 : 404;
                    return;
                }
                if (ctx.Request.HttpMethod == "GET")
                {
                    string path = area == "files" ? handlers.Speech.File(Path.GetFileName(Uri.UnescapeDataString(raw))) : null;
                    if (path == null) { response.StatusCode = 404; return; }
                    response.ContentType = Path.GetExtension(path) switch { ".mp3" => "audio/mpeg", ".mp4" => "video/mp4", ".png" => "image/png", _ => "text/plain; charset=utf-8" };
                    using FileStream file = File.OpenRead(path);
                    response.ContentLength64 = file.Length;
                    file.CopyTo(response.OutputStream);
                    return;
                }
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                // The key parts come from the URL as Request.cs builds it: the number after c= and the machine id after d=.
                string c = Regex.Match(raw, @"c=(\d+)").Groups[1].Value;
                string d = Regex.Match(raw, @"[?&]d=([^&]*)").Groups[1].Value;
                Func<SymmetricAlgorithm> key = area switch
                {
                    "data" => () => Des(c + d[3] + d[7] + d[11] + d[15]),
                    "main" => () => Aes("winp" + c + string.Concat(d.Where((ch, i) => i % 4 == 0))),
                    "share" => () => Des("my" + c + "wi"),
                    "tuiwen" => () => Des("sqx" + c + "w"),
                    "ad" => null,
                    _ => throw new FileNotFoundException(area)
                };
                JObject request = JObject.Parse(key == null ? body : Decrypt(key(), body));
                JObject reply = handlers.Handle(request, out bool ok);
                string json = reply.ToString(Formatting.None);
                string text = area switch
                {
                    "data" => Encrypt(key(), json),
                    "main" when ok => new JObject { ["code"] = "200", ["message"] = "", ["data"] = Encrypt(key(), json) }.ToString(Formatting.None),
                    "main" => new JObject { ["code"] = reply["code"], ["message"] = reply["message"] }.ToString(Formatting.None),
                    "share" => new JObject { ["data"] = Encrypt(key(), json) }.ToString(Formatting.None),
                    _ => json
                };
                response.ContentType = "application/json; charset=utf-8";
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (FileNotFoundException)
            {
                response.StatusCode = 404;
            }
            catch (Exception e)
            {
                response.StatusCode = 500;
                byte[] bytes = Encoding.UTF8.GetBytes(e.Message);
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                response.Close();
            }
        }

        // DES as DesUtil does it: ECB, PKCS7, the UTF-8 bytes of the key, base64 text.
        static SymmetricAlgorithm Des(string key)
        {
            DES des = DES.Create();
            des.Key = Encoding.UTF8.GetBytes(key);
            return des;
        }

        // AES as AesUtil does it: ECB, PKCS7, the key padded with spaces and cut to 16 bytes.
        static SymmetricAlgorithm Aes(string key)
        {
            byte[] bytes = new byte[16];
            Array.Copy(Encoding.UTF8.GetBytes(key.PadRight(16)), bytes, 16);
            System.Security.Cryptography.Aes aes = System.Security.Cryptography.Aes.Create();
            aes.Key = bytes;
            return aes;
        }

        static string Encrypt(SymmetricAlgorithm alg, string text)
        {
            using (alg) return Convert.ToBase64String(alg.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7));
        }

        static string Decrypt(SymmetricAlgorithm alg, string text)
        {
            using (alg) return Encoding.UTF8.GetString(alg.DecryptEcb(Convert.FromBase64String(text), PaddingMode.PKCS7));
        }
    }
}
