/*
 * Each test builds its input media with ffmpeg's lavfi sources inside a temporary folder, calls
 * one FFmpegUtil method, and checks both the boolean it returns and a property of the output. That
 * property is read back through ffmpeg or ffprobe as a duration, stream fields, mean volume or
 * file hash. Tool is the only route to the external programs, and Out, Tone and Video name or
 * produce files inside dir. xUnit creates a new instance for every test, so each test gets its own
 * folder, and Dispose deletes that folder with everything in it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using py.FFmpeg;
using Xunit;

namespace py.Tests
{
    /// <summary>The local audio tools (jobs 11–19) through FFmpegUtil, on media ffmpeg makes in a temp folder.</summary>
    public class FFmpegUtilTests : IDisposable
    {
        readonly string dir = Directory.CreateTempSubdirectory("ffmpeg-tests").FullName;

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CutKeepsStartToEnd()
        {
            // Cutting a 5 s tone from 1 to 3 should leave 2 s, within 0.1 s.
            Assert.True(FFmpegUtil.CutAudio(Tone("a.mp3", 5), Out("cut.mp3"), "1", "3"));
            Assert.Equal(2.0, Duration(Out("cut.mp3")), 0.1);
        }

        [Fact]
        public void SplicingPutsTheGapBetweenBoth()
        {
            // The output is 1 s of a, then a 1 s gap, then 2 s of b, which gives 4 s.
            Assert.True(FFmpegUtil.Splicing(Tone("a.mp3", 1), Tone("b.mp3", 2), Out("s.mp3"), "1"));
            Assert.Equal(4.0, Duration(Out("s.mp3")), 0.1);
        }

        [Fact]
        public void ExtractSetsSampleRateAndChannels()
        {
            Assert.True(FFmpegUtil.Extract(Tone("a.mp3", 1), Out("e.mp3"), "16000", "64", "1"));
            // ffprobe prints the requested stream fields as "sample_rate,channels", so 16000 Hz
            // mono reads "16000,1".
            Assert.Equal("16000,1", Tool("ffprobe", "-v", "error", "-show_entries", "stream=sample_rate,channels", "-of", "csv=p=0", Out("e.mp3")).Trim());
        }

        [Fact]
        public void VolumeRaisesTheLevel()
        {
            string input = Tone("a.mp3", 1);
            Assert.True(FFmpegUtil.Volume(input, Out("v.mp3"), "4"));
            // Both levels are ffmpeg's volumedetect mean in dB, and the output must be more than
            // 10 dB louder than the input.
            Assert.True(MeanVolume(Out("v.mp3")) > MeanVolume(input) + 10);
        }

        [Fact]
        public void FormatWritesTheContainerOfTheExtension()
        {
            Assert.True(FFmpegUtil.Format(Tone("a.mp3", 1), Out("f.flac")));
            Assert.Equal("flac", Tool("ffprobe", "-v", "error", "-show_entries", "format=format_name", "-of", "csv=p=0", Out("f.flac")).Trim());
        }

        [Fact]
        public void AddBgmRunsMusicSecondsLongWithShortMusicLooped()
        {
            // The last argument is 1 + 2 + 2 = 5, and the result must last those 5 s. The music is
            // only 3 s long, so it has to repeat to fill the mix.
            Assert.True(FFmpegUtil.AddBgm(Tone("voice.mp3", 2), Tone("bgm.mp3", 3), Out("mix.mp3"), "1", "1", 1, 1 + 2 + 2));
            Assert.Equal(5.0, Duration(Out("mix.mp3")), 0.1);
        }

        [Fact]
        public void ExtractAudioGivesAnMp3FromAnMp4()
        {
            Assert.True(FFmpegUtil.ExtractAudio(Video(), Out("x.mp3")));
            // ffprobe prints the stream's codec type and the format name on separate lines. The
            // newlines become commas and the trailing one is trimmed, which gives "audio,mp3".
            Assert.Equal("audio,mp3", Tool("ffprobe", "-v", "error", "-show_entries", "format=format_name:stream=codec_type", "-of", "csv=p=0", Out("x.mp3")).Replace("\n", ",").Trim(','));
        }

        [Fact]
        public void ShortenCutsEveryLongPauseDownToThePause()
        {
            // 110 times 0.5 s tone then 1 s silence, then a last tone: each pause becomes 0.5 s
            // (less silenceremove's 20 ms detection window)
            string input = Out("pause.mp3");
            // The period is 1.5 s with the tone in its first 0.5 s, so 165.5 s is 110 full periods
            // plus a final 0.5 s tone.
            Tool("ffmpeg", "-v", "error", "-f", "lavfi", "-i", "aevalsrc='if(lt(mod(t,1.5),0.5),0.5*sin(2*PI*440*t),0)':d=165.5", input);
            Assert.True(FFmpegUtil.Shorten(input, Out("short.mp3"), 500));
            // Each of the 110 pauses loses about 0.48 s, so the output should be about 165.5 −
            // 52.8 = 112.7 s, within 1 s.
            Assert.Equal(Duration(input) - 110 * 0.48, Duration(Out("short.mp3")), 1.0);
        }

        [Fact]
        public void Md5ChangesTheHashButNotTheDuration()
        {
            string input = Video();
            Assert.True(FFmpegUtil.Md5(input, Out("m.mp4")));
            Assert.NotEqual(Hash(input), Hash(Out("m.mp4")));
            // The bytes must differ while the duration stays within 0.01 s.
            Assert.Equal(Duration(input), Duration(Out("m.mp4")), 0.01);
        }

        [Fact]
        public void AMissingInputGivesFalse()
        {
            Assert.False(FFmpegUtil.Volume(Out("missing.mp3"), Out("v.mp3"), "2"));
            // A failed run must leave no output file behind.
            Assert.False(File.Exists(Out("v.mp3")));
        }

        string Out(string name)
        {
            return Path.Combine(dir, name);
        }

        string Tone(string name, int seconds)
        {
            Tool("ffmpeg", "-v", "error", "-f", "lavfi", "-i", "sine=d=" + seconds, Out(name));
            return Out(name);
        }

        string Video()
        {
            Tool("ffmpeg", "-v", "error", "-f", "lavfi", "-i", "color=s=64x64:d=2", "-f", "lavfi", "-i", "sine=d=2", "-c:v", "mpeg4", "-c:a", "aac", Out("v.mp4"));
            return Out("v.mp4");
        }

        static double Duration(string file)
        {
            // InvariantCulture parses ffprobe's dot decimal the same way under every locale.
            return double.Parse(Tool("ffprobe", "-v", "error", "-show_entries", "format=duration", "-of", "csv=p=0", file), CultureInfo.InvariantCulture);
        }

        static double MeanVolume(string file)
        {
            string log = Tool("ffmpeg", "-i", file, "-af", "volumedetect", "-f", "null", "-");
            // volumedetect writes its report to standard error, which Tool appends to the output.
            // The regex takes the number before " dB".
            return double.Parse(Regex.Match(log, @"mean_volume: (\S+) dB").Groups[1].Value, CultureInfo.InvariantCulture);
        }

        static string Hash(string file)
        {
            return Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file)));
        }

        /// <summary>Runs ffmpeg or ffprobe and gives back what it printed (standard output, then standard error).</summary>
        static string Tool(string exe, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(exe) { RedirectStandardOutput = true, RedirectStandardError = true };
            if (exe == "ffmpeg")
            {
                // -nostdin stops ffmpeg from reading the standard input it inherits from the test
                // process.
                info.ArgumentList.Add("-nostdin");
            }
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            using (Process process = Process.Start(info))
            {
                // Standard error is drained asynchronously while standard output is read, so a
                // full pipe on either stream cannot stall the process before WaitForExit.
                var err = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output + err.Result;
            }
        }
    }
}
