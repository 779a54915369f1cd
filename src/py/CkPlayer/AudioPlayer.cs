/*
 * A single shared NAudio preview player: each Play first stops and disposes whatever is playing,
 * then starts the given file, so only one preview sounds at a time.
 */
using NAudio.Wave;
using System.IO;

namespace py.CkPlayer
{
    /// <summary>
    /// 工具页试听播放器（裁剪、拼接、背景音乐、修改、缩短停顿、音量共用）
    /// </summary>
    public class AudioPlayer
    {
        public bool _isPlaying = false;                                                    //是否正在播放音频

        public IWavePlayer player = new WaveOutEvent();                                   //播放器

        private static readonly AudioPlayer instance = new AudioPlayer();

        private AudioPlayer()
        {
        }

        public void Play(string url, bool isSynth = false)
        {
            Dispose();
            // The file is read whole into memory, so it is not held open while it plays.
            StreamMediaFoundationReader reader = new StreamMediaFoundationReader(new MemoryStream(File.ReadAllBytes(url)));
            player = new WaveOutEvent();
            player.Init(reader);
            // The reader is released when playback ends or when the next Play or Dispose stops it.
            player.PlaybackStopped += (sender, e) => reader.Dispose();
            player.Play();
        }

        /// <summary>
        /// 释放执行播放
        /// </summary>
        public void Dispose()
        {
            player.Stop();
            player.Dispose();
            _isPlaying = false;
        }

        public static AudioPlayer Instance
        {
            get { return instance; }
        }
    }
}
