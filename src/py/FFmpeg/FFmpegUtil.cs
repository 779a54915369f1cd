/*
 * Runs one ffmpeg command per audio tool. Each public method builds its own arguments, Write puts
 * the output path last and checks that the file exists, and Run starts the process with -y and
 * -nostdin, waits for it, and turns any failure into null.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace py.FFmpeg
{
    /// <summary>
    /// 本地音频工具：每个方法同步运行一次 ffmpeg（覆盖输出文件），不碰界面、不抛异常，
    /// ffmpeg 退出码为 0 且输出文件存在时返回 true
    /// </summary>
    public static class FFmpegUtil
    {
        /// <summary>
        /// 裁剪：保留 startSec 到 endSec 秒
        /// </summary>
        public static bool CutAudio(string input, string output, string startSec, string endSec)
        {
            // -ss and -to sit after -i, so they act on the output; "5" and "12" keep 7 seconds.
            return Write(output, "-i", input, "-ss", startSec, "-to", endSec);
        }

        /// <summary>
        /// 拼接：第一个音频，停顿 delaySec 秒，再接第二个音频
        /// </summary>
        public static bool Splicing(string first, string second, string output, string delaySec)
        {
            // apad appends delaySec seconds of silence to the first audio, and concat joins that
            // to the second audio as one audio-only stream.
            return Write(output, "-i", first, "-i", second, "-filter_complex", "[0:a]apad=pad_dur=" + delaySec + "[a];[a][1:a]concat=n=2:v=0:a=1");
        }

        /// <summary>
        /// 添加背景音乐：原声按倍数调音量、延迟 delaySec 秒后叠在（循环的）背景音乐上，总长 musicSec 秒
        /// </summary>
        public static bool AddBgm(string voice, string bgm, string output, string voiceVolume, string bgmVolume, int delaySec, int musicSec)
        {
            // adelay takes milliseconds, so 3 s gives 3000. amix lists the music first, so
            // duration=first follows the endlessly looped music, and normalize=0 keeps the set
            // volumes.
            string filter = "[0:a]volume=" + voiceVolume + ",adelay=" + delaySec * 1000 + ":all=1[v];[1:a]volume=" + bgmVolume + "[m];[m][v]amix=inputs=2:duration=first:normalize=0";
            // -stream_loop -1 loops the music input without end; -t musicSec is what ends the
            // output.
            return Write(output, "-i", voice, "-stream_loop", "-1", "-i", bgm, "-filter_complex", filter, "-t", musicSec.ToString());
        }

        /// <summary>
        /// 音频修改：采样率（Hz）、比特率（kbit/s），声道 "0" 不变、"1" 单声道、"2" 立体声
        /// </summary>
        public static bool Extract(string input, string output, string sampleRate, string bitRateK, string channels)
        {
            // With "0" no -ac is passed, so the source channel layout is kept.
            if (channels == "0")
            {
                return Write(output, "-i", input, "-ar", sampleRate, "-b:a", bitRateK + "k");
            }
            return Write(output, "-i", input, "-ar", sampleRate, "-b:a", bitRateK + "k", "-ac", channels);
        }

        /// <summary>
        /// 提取视频里的音频为 MP3
        /// </summary>
        public static bool ExtractAudio(string inputMp4, string output)
        {
            return Write(output, "-i", inputMp4, "-vn", "-f", "mp3");
        }

        /// <summary>
        /// 格式转换：按输出文件的扩展名（aac、mov、wav、flac、m4a）
        /// </summary>
        public static bool Format(string input, string output)
        {
            // No codec is named, so ffmpeg chooses the container and its default codec from the
            // output extension.
            return Write(output, "-i", input, "-vn");
        }

        /// <summary>
        /// 修改视频 MD5：不重新编码地复制音视频，写入一条新的注释元数据
        /// </summary>
        public static bool Md5(string inputMp4, string output)
        {
            // -c copy leaves the streams as they are; the random comment still changes the file
            // bytes, so each run gives a new hash.
            return Write(output, "-i", inputMp4, "-c", "copy", "-metadata", "comment=" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// 缩短停顿：低于 -30dB、长于 pauseMs 的停顿都只留下 pauseMs
        /// </summary>
        public static bool Shorten(string input, string output, int pauseMs)
        {
            string pause = pauseMs + "ms";
            // stop_periods=-1 applies this to every silence in the file, not only the trailing
            // one.
            return Write(output, "-i", input, "-af", "silenceremove=stop_periods=-1:stop_duration=" + pause + ":stop_threshold=-30dB:stop_silence=" + pause);
        }

        /// <summary>
        /// 音量放大 factor 倍
        /// </summary>
        public static bool Volume(string input, string output, string factor)
        {
            return Write(output, "-i", input, "-af", "volume=" + factor);
        }

        /// <summary>
        /// 运行 ffmpeg 写出 output（作为最后一个参数），成功且输出文件存在时返回 true
        /// </summary>
        private static bool Write(string output, params string[] args)
        {
            // Run returns null on a nonzero exit or a failed start; the exists check also fails a
            // run that exits 0 without writing output.
            return Run(args.Append(output).ToArray()) != null && File.Exists(output);
        }

        /// <summary>
        /// 运行 ffmpeg（Windows 上优先用程序旁的 ffmpeg.exe，否则用 PATH 里的 ffmpeg），
        /// 退出码为 0 时返回它的输出日志，失败或无法启动时返回 null
        /// </summary>
        private static string Run(params string[] args)
        {
            try
            {
                string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ffmpeg.exe");
                // On other systems, or without the bundled exe, Process.Start looks up the bare
                // name "ffmpeg" on PATH.
                ProcessStartInfo info = new ProcessStartInfo(OperatingSystem.IsWindows() && File.Exists(exe) ? exe : "ffmpeg");
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardError = true;
                // -y overwrites without asking and -nostdin stops ffmpeg from reading the console,
                // so it never waits on a prompt.
                info.ArgumentList.Add("-y");
                info.ArgumentList.Add("-nostdin");
                foreach (string arg in args)
                {
                    info.ArgumentList.Add(arg);
                }
                using (Process process = Process.Start(info))
                {
                    // ffmpeg logs to stderr; reading it to the end before WaitForExit keeps a full
                    // pipe from blocking the process.
                    string log = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    return process.ExitCode == 0 ? log : null;
                }
            }
            catch (Exception)
            {
                // If ffmpeg is missing, Process.Start throws; that becomes null here and so false
                // in Write.
                return null;
            }
        }
    }
}
