/*
 * Singleton background-music player that loops one track. Play tears down the previous
 * WaveOutEvent and MediaFoundationReader, opens the URL or path, and starts a fresh player. When
 * the current player stops while the playing flag is set, OnPlaybackStopped calls Play again with
 * the same URL. Dispose stops playback and clears the flag.
 */
using NAudio.Wave;

namespace py.Utils
{
    public class NAudioBgmPlayerUtil
    {
        private bool _isPlaying = false;                                                   //是否正在播放音频
        private IWavePlayer? player = null;           //播放器

        private MediaFoundationReader? reader = null;
        private static readonly NAudioBgmPlayerUtil instance = new();
        private string _url;

        private NAudioBgmPlayerUtil()
        {
            player = new WaveOutEvent();
        }

        public void Play(string url)

        {
            //重新播放改变url
            _url = url;
            // On the first call this finds the player created by the constructor, so player is not
            // null here.
            if (player.PlaybackState != PlaybackState.Stopped)
            {
                player?.Stop();
            }
            player?.Dispose();
            reader?.Dispose();
            //如果想播放网络文件MediaFoundationReader就行还支持AAC
            reader = new MediaFoundationReader(url);
            player = new WaveOutEvent();

            //监听音频播放停止
            player.Init(reader);
            // Each new player gets its own handler; the sender check in OnPlaybackStopped ignores
            // events from players that a later Play has replaced.
            player.PlaybackStopped += OnPlaybackStopped;
            player?.Play();
            _isPlaying = true;
        }

        /// <summary>
        /// 释放执行播放
        /// </summary>
        public void Dispose()
        {
            if (player != null)
            {
                player?.Stop();
                player?.Dispose();
                _isPlaying = false;
            }
        }

        /// <summary>
        /// 音频播放完成循环播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Restarts only while the flag is set, which Dispose clears, and only for the current
            // player.
            if (_isPlaying && sender == player)
            {
                Play(_url);
            }
        }

        public static NAudioBgmPlayerUtil Instance
        {
            get { return instance; }
        }
    }

}
