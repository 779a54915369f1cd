// Stand-in for the vendor's API server: the speech and media commands, done for real with Debian's espeak-ng
// and ffmpeg, the voice and music catalogues made from them, and the files they write, served back under /files/.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using static System.FormattableString;

namespace ApiServer
{
    sealed class Speech
    {
        static readonly (string Lang, string Name, string Type)[] Languages = { ("cmn", "普通话", "1"), ("yue", "粤语", "2") };
        // Moods of the type "9" voices: pitch step and speed factor at degree 1.
        static readonly (string Style, string Name, int Pitch, double Rate)[] Moods = { ("cheerful", "欢快", 15, 1.15), ("sad", "伤感", -15, 0.85), ("angry", "愤怒", 8, 1.25), ("gentle", "温柔", -6, 0.9) };
        static readonly string[] MusicTypes = { "欢快", "舒缓", "激昂", "温馨", "悬疑", "浪漫", "科技", "古风", "儿童", "商务", "伤感", "节日" };
        static readonly HttpClient http = new HttpClient();

        readonly string dir, files;
        readonly object making = new object();
        readonly ConcurrentDictionary<string, ConcurrentDictionary<int, string>> tasks = new ConcurrentDictionary<string, ConcurrentDictionary<int, string>>();
        readonly Lazy<JArray> anchors;

        public Speech(string dir, string files)
        {
            this.dir = dir;
            this.files = files;
            anchors = new Lazy<JArray>(MakeAnchors);
        }

        public JArray Anchors => anchors.Value;
        public JArray AnchorTypes => new JArray(Languages.Select(l => Type(l.Type, l.Name)).Append(Type("9", "情感")));
        public string CatalogueVersion => Convert.ToInt64(Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(Anchors.ToString())))[..7], 16).ToString();
        public JArray Music => new JArray(MusicTypes.Select((name, c) => new JObject
        {
            ["id"] = (c + 1).ToString(), ["name"] = name,
            ["item"] = new JArray(Enumerable.Range(1, 3).Select(n => new JObject { ["id"] = Invariant($"{c + 1}{n:00}"), ["name"] = name + n, ["url"] = Url(Invariant($"bgm_{c}_{n}.mp3")) }))
        }));

        /// <summary>Answers the speech and media commands; null for any other command.</summary>
        public JObject Run(string cmd, JObject p)
        {
            switch (cmd)
            {
                case "splitText":
                    return SplitText((string)p["text"] ?? "");
                case "synthV2":
                    return Synth(p);
                case "connectAudio":
                    // Joins the task's frames 0 to currentFrame, in order.
                    tasks.TryGetValue((string)p["taskId"] ?? "", out var frames);
                    string[] parts = Enumerable.Range(0, (int)Number(p["currentFrame"]) + 1)
                        .Select(i => frames != null && frames.TryGetValue(i, out string f) ? f : throw new ArgumentException("第" + (i + 1) + "段还没有合成")).ToArray();
                    string joined = New(".mp3");
                    Ffmpeg(parts.SelectMany(f => new[] { "-i", f }).Concat(new[] { "-filter_complex", string.Concat(parts.Select((f, i) => $"[{i}:a]")) + $"concat=n={parts.Length}:v=0:a=1" }).Concat(Mp3(joined)).ToArray());
                    return new JObject { ["intactOssUrl"] = Url(Path.GetFileName(joined)) };
                case "addMusic":
                    return new JObject { ["mixUrl"] = Url(Path.GetFileName(AddMusic((JObject)p["advance"] ?? new JObject(), Local((string)p["textUrl"]), Local((string)p["musicUrl"])))) };
                case "createLrc":
                    return Lyrics(p);
                case "uploadFileToOss":
                    return new JObject { ["ossUrl"] = new JArray(((JArray)p["files"] ?? new JArray()).Select(t => Url(Path.GetFileName(Store((string)t))))) };
                case "generateMp4":
                    string image = ((string)p["imageUrl"] ?? "").Trim(), mp4 = New(".mp4");
                    string[] picture = image == "" ? new[] { "-f", "lavfi", "-i", "color=c=black:s=640x360:r=5" } : new[] { "-loop", "1", "-framerate", "5", "-i", Local(image) };
                    Ffmpeg(picture.Concat(new[] { "-i", Local((string)p["musicUrl"]), "-shortest", "-c:v", "libx264", "-pix_fmt", "yuv420p", "-c:a", "aac", mp4 }).ToArray());
                    return new JObject { ["mp4Url"] = Url(Path.GetFileName(mp4)) };
                case "VideoParse":
                case "videoTrans":
                    // No outside host can be reached: the link stands for a short clip made here, the same for the same link.
                    Match link = Regex.Match((string)p["url"] ?? "", @"https?://[^\s，。]+");
                    if (!link.Success) throw new ArgumentException("没有找到分享链接");
                    string clip = "link_" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(link.Value)))[..8].ToLowerInvariant() + ".mp4";
                    File(clip);
                    return new JObject { ["code"] = 200, ["data"] = new JObject { ["url"] = Url(clip), ["time"] = DateTime.Now.ToString("yyyyMMddHHmmss") } };
                default:
                    return null;
            }
        }

        public string Url(string name) => files + name;

        public string Put(string name, string text)
        {
            System.IO.File.WriteAllText(Path.Combine(dir, name), text);
            return Url(name);
        }

        /// <summary>The path of a served file; a voice sample, icon, music track or link clip is made the first time it is asked for.</summary>
        public string File(string name)
        {
            string path = Path.Combine(dir, name);
            lock (making)
            {
                if (!System.IO.File.Exists(path))
                {
                    Match m;
                    if ((m = Regex.Match(name, @"^sample_([^_]+)_?(\w*)\.mp3$")).Success)
                        Render("你好，我是" + Anchor(m.Groups[1].Value)["name"] + "，很高兴为你配音。", m.Groups[1].Value, 1, m.Groups[2].Value, 1, 100, path);
                    else if ((m = Regex.Match(name, @"^icon_(.+)\.png$")).Success)
                        Ffmpeg("-f", "lavfi", "-i", "color=c=" + ((string)Anchor(m.Groups[1].Value)["gender"] == "0" ? "0xE57399" : "0x4A7BD0") + ":s=96x96", "-frames:v", "1", path);
                    else if ((m = Regex.Match(name, @"^bgm_(\d+)_(\d+)\.mp3$")).Success)
                    {
                        // A chord on a root that moves with the track, major or minor by category, with a slow swell.
                        int c = int.Parse(m.Groups[1].Value), n = int.Parse(m.Groups[2].Value);
                        double root = 130.81 * Math.Pow(2, (c * 5 + n * 2) % 12 / 12.0), third = c % 2 == 0 ? 1.26 : 1.19;
                        Ffmpeg(new[] { "-f", "lavfi", "-i", Invariant($"aevalsrc=(0.25*sin(2*PI*{root}*t)+0.2*sin(2*PI*{root * third}*t)+0.15*sin(2*PI*{root * 1.5}*t))*(0.7+0.3*sin(2*PI*{0.25 * n}*t)):s=22050:d=20") }.Concat(Mp3(path)).ToArray());
                    }
                    else if ((m = Regex.Match(name, @"^link_([0-9a-f]{8})\.mp4$")).Success)
                        Ffmpeg("-f", "lavfi", "-i", "testsrc2=s=320x240:r=10:d=3", "-f", "lavfi", "-i", "sine=f=" + (200 + Convert.ToUInt32(m.Groups[1].Value, 16) % 600) + ":d=3",
                            "-shortest", "-c:v", "libx264", "-pix_fmt", "yuv420p", "-c:a", "aac", path);
                    else return null;
                }
            }
            return path;
        }

        // Frames of at most 300 characters, cut after sentence marks where possible, under one new task id.
        JObject SplitText(string text)
        {
            var frames = new System.Collections.Generic.List<string>();
            string current = "";
            foreach (Match m in Regex.Matches(text, @"[^。！？；!?;\n]*[。！？；!?;\n]*"))
            {
                string s = m.Value;
                if (current.Length + s.Length > 300 && current.Length > 0) { frames.Add(current); current = ""; }
                for (; s.Length > 300; s = s[300..]) frames.Add(s[..300]);
                current += s;
            }
            if (current.Length > 0) frames.Add(current);
            string taskId = Guid.NewGuid().ToString("N");
            tasks[taskId] = new ConcurrentDictionary<int, string>();
            return new JObject { ["totalFrames"] = frames.Count, ["serverUri"] = new JArray(frames), ["taskId"] = taskId };
        }

        // One frame of a task rendered to MP3; a frame sent without a task id starts a task of its own.
        JObject Synth(JObject p)
        {
            string text = (string)p["text"] ?? "";
            if (Marks(text, s => "").Trim().Length == 0) throw new ArgumentException("没有要合成的文字");
            string taskId = (string)p["taskId"];
            if (string.IsNullOrEmpty(taskId)) taskId = Guid.NewGuid().ToString("N");
            // WorkSpace, the only caller that sends isSrt, sends speed steps -2 to 6; the dialogue panel sends 0 to 100 with 50 as normal.
            double speed = Number(p["speed"]), rate = p["isSrt"] != null ? 1 + speed / 10 : speed / 50;
            string mp3 = New(".mp3");
            Render(text, (string)p["anchor"] ?? "", rate, Number(p["isEmotion"]) == 1 ? (string)p["style"] : "", Number(p["degree"], 1), (int)Number(p["anchorVolume"], 100), mp3);
            tasks.GetOrAdd(taskId, id => new ConcurrentDictionary<int, string>())[(int)Number(p["currentFrame"])] = mp3;
            return new JObject { ["ossMp3Url"] = Url(Path.GetFileName(mp3)) };
        }

        // The voice (beforeTextTime seconds in, textVolumeRatio %) said loopTime times textInterval seconds apart, over the
        // music looped from musicStartTime (musicVolumeRatio %, lowered under the voice when bgMusicLow is "1"), afterTextTime to spare.
        string AddMusic(JObject a, string voice, string music)
        {
            int loops = Math.Max(1, (int)Number(a["loopTime"]));
            double before = Number(a["beforeTextTime"]), end = Number(a["musicEndTime"]);
            string filter = Invariant($"[0:a]volume={Number(a["textVolumeRatio"], 100) / 100},apad=pad_dur={Number(a["textInterval"])},aloop=loop={loops - 1}:size=2000000000,adelay={before * 1000}:all=1,apad=pad_dur={Number(a["afterTextTime"])}[v];")
                + Invariant($"[1:a]atrim=start={Number(a["musicStartTime"])}{(end > 0 ? Invariant($":end={end}") : "")},volume={Number(a["musicVolumeRatio"], 100) / 100}[m];")
                + ((string)a["bgMusicLow"] == "1" ? "[v]asplit[v][k];[m][k]sidechaincompress=threshold=0.03:ratio=8[m];" : "")
                + "[v][m]amix=inputs=2:duration=first:normalize=0";
            string mix = New(".mp3");
            Ffmpeg(new[] { "-i", voice, "-stream_loop", "-1", "-i", music, "-filter_complex", filter }.Concat(Mp3(mix)).ToArray());
            return mix;
        }

        // LRC (and SRT when isSrt is "1") of the text's clauses, timed by their length over the audio's voiced span.
        JObject Lyrics(JObject p)
        {
            string audio = Local((string)p["audioUrl"]);
            double duration = double.Parse(Run("ffprobe", "-v", "error", "-show_entries", "format=duration", "-of", "csv=p=0", audio).Trim(), CultureInfo.InvariantCulture);
            int loops = Math.Max(1, (int)Number(p["loopTime"]));
            double before = Number(p["beforeTextTime"]), interval = Number(p["textInterval"]);
            double span = (duration - before - Number(p["afterTextTime"]) - (loops - 1) * interval) / loops;
            if (span <= 0) { span = duration / loops; before = 0; interval = 0; }
            string[] lines = Regex.Split(Marks((string)p["text"] ?? "", s => ""), @"(?<=[。！？；，!?;,\n])").Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
            int total = Math.Max(1, lines.Sum(l => l.Length)), n = 0;
            StringBuilder lrc = new StringBuilder(), srt = new StringBuilder();
            for (int loop = 0; loop < loops; loop++)
            {
                double t = before + loop * (span + interval);
                foreach (string line in lines)
                {
                    double next = t + span * line.Length / total;
                    lrc.Append(Invariant($"[{(int)(t / 60):00}:{t % 60:00.00}]{line}\n"));
                    srt.Append(Invariant($"{++n}\n{TimeSpan.FromSeconds(t):hh\\:mm\\:ss\\,fff} --> {TimeSpan.FromSeconds(next):hh\\:mm\\:ss\\,fff}\n{line}\n\n"));
                    t = next;
                }
            }
            string id = Guid.NewGuid().ToString("N");
            JObject reply = new JObject { ["lrcUrl"] = Put(id + ".lrc", lrc.ToString()) };
            if ((string)p["isSrt"] == "1") reply["srtUrl"] = Put(id + ".srt", srt.ToString());
            return reply;
        }

        // Renders text with its script marks to MP3 in the anchor's voice; rate is a speed factor, style a mood.
        void Render(string text, string anchorId, double rate, string style, double degree, int volume, string mp3)
        {
            var mood = Moods.FirstOrDefault(m => m.Style == style);
            if (mood.Style != null) rate *= 1 + (mood.Rate - 1) * degree;
            int pitch = Math.Clamp(50 + (int)(mood.Pitch * degree), 0, 99);
            string wav = mp3 + ".wav";
            string ssml = "<speak>" + Marks(SecurityElement.Escape(text), s => Invariant($"<break time=\"{(int)(s * 1000)}ms\"/>")) + "</speak>";
            Run("espeak-ng", "-m", "-v", (string)Anchor(anchorId)["id"], "-s", Math.Clamp((int)(175 * rate), 80, 450).ToString(), "-p", pitch.ToString(), "-a", Math.Clamp(volume, 0, 200).ToString(), "-w", wav, ssml);
            Ffmpeg(new[] { "-i", wav }.Concat(Mp3(mp3)).ToArray());
            System.IO.File.Delete(wav);
        }

        // The script marks the editors leave in the text: [字=pinyin] keeps the character, [儿] is said, a pause ([N秒] from WorkSpace,
        // [N] from DialogueDubbing) becomes what pause gives.
        static string Marks(string text, Func<double, string> pause) => Regex.Replace(text, @"\[([^\[\]=]+)=[^\[\]]*\]|\[(\d+(?:\.\d+)?)秒?\]|\[儿\]",
            m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? pause(double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture)) : "儿");

        // The catalogue: every male/female variant of espeak-ng in each language; the second ones in Mandarin also carry the moods (type "9").
        JArray MakeAnchors()
        {
            JArray list = new JArray();
            MatchCollection variants = Regex.Matches(Run("espeak-ng", "--voices=variant"), @"/([MF])\s+(?:fe)?male(\d+)\s+!v/(\S+)");
            foreach (var (lang, language, type) in Languages)
            {
                foreach (Match v in variants)
                {
                    string id = lang + "+" + v.Groups[3].Value, kind = v.Groups[1].Value == "F" ? "女声" : "男声", name = language + kind + v.Groups[2].Value;
                    bool moods = lang == "cmn" && v.Groups[2].Value == "2";
                    list.Add(new JObject
                    {
                        ["anchor"] = new JObject
                        {
                            ["id"] = id, ["name"] = name, ["vaild"] = "1", ["url"] = Url("sample_" + id + ".mp3"), ["desc"] = "espeak-ng " + id, ["country"] = "中国", ["price"] = "0",
                            ["gender"] = kind == "女声" ? "0" : "1", ["type"] = moods ? type + ",9" : type, ["lg"] = lang, ["character"] = kind, ["icon"] = Url("icon_" + id + ".png"),
                            ["tag"] = "", ["issvip"] = "0", ["issrt"] = "1"
                        },
                        ["sample"] = new JArray(Moods.Where(m => moods).Select(m => new JObject { ["degree"] = "1", ["desc"] = m.Name + "的" + name, ["name"] = m.Name, ["style"] = m.Style, ["url"] = Url("sample_" + id + "_" + m.Style + ".mp3") }))
                    });
                }
            }
            return list;
        }

        // A catalogue voice by id; an id from elsewhere (the bundled catalogue) is given a catalogue voice picked by its hash.
        JToken Anchor(string id)
        {
            JToken found = Anchors.Select(a => a["anchor"]).FirstOrDefault(a => (string)a["id"] == id);
            return found ?? Anchors[(int)(BitConverter.ToUInt32(SHA1.HashData(Encoding.UTF8.GetBytes(id)), 0) % (uint)Anchors.Count)]["anchor"];
        }

        static JObject Type(string type, string name) => new JObject { ["id"] = type, ["name"] = name, ["type"] = type, ["tag"] = "" };

        // A file of the stand-in's own by its URL; any other URL or path is read as it is (ffmpeg reads both).
        string Local(string url) => url != null && url.StartsWith(files) ? File(Path.GetFileName(url)) ?? throw new ArgumentException("文件已过期：" + url) : url ?? "";

        // Keeps a copy of a file named by URL or path under a new name.
        string Store(string url)
        {
            string source = Local(url), copy = New(Path.GetExtension(source.Split('?')[0]));
            if (source.StartsWith("http")) System.IO.File.WriteAllBytes(copy, http.GetByteArrayAsync(source).Result);
            else System.IO.File.Copy(source, copy);
            return copy;
        }

        string New(string extension) => Path.Combine(dir, Guid.NewGuid().ToString("N") + extension);

        static string[] Mp3(string path) => new[] { "-c:a", "libmp3lame", "-q:a", "4", path };

        static double Number(JToken token, double empty = 0) =>
            token is JValue v && v.Value != null && v.Value.ToString() != "" ? Convert.ToDouble(v.Value, CultureInfo.InvariantCulture) : empty;

        static void Ffmpeg(params string[] args) => Run("ffmpeg", new[] { "-y", "-loglevel", "error" }.Concat(args).ToArray());

        static string Run(string program, params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo(program) { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
            foreach (string arg in args) start.ArgumentList.Add(arg);
            using Process process = Process.Start(start);
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            if (process.ExitCode != 0) throw new InvalidOperationException(program + ": " + error.Trim());
            return output.Result;
        }
    }
}
