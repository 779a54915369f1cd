/*
 * Singleton player that reports through Delegate_PlayStopped.Send. It sends "1" when playback is
 * cut short by a new Play or by Dispose, and "0" when a synthesized clip finishes on its own. Play
 * replaces the player and reader and records whether the clip is synthesized. OnPlaybackStopped
 * skips non-synthesized clips, replaced players, and stops after Dispose before sending "0".
 */
using NAudio.Wave;
using py.Common;

namespace py.Utils
{
    public class NAudioPlayerUtil
    {
        private bool _isPlaying = false;                                                   //是否正在播放音频
        /// <summary>
        /// Set on each Play call; only clips played with isSynth true can produce the "0" signal.
        /// </summary>
        private bool _isSynth = false;

        private IWavePlayer? player = null;           //播放器

        private MediaFoundationReader? reader = null;
        /// <summary>
        /// True before the first Play and again after Dispose; while it is true, stop events are
        /// ignored.
        /// </summary>
        private bool _isSwitchPlayer = true;
        private static readonly NAudioPlayerUtil instance = new();

        private NAudioPlayerUtil()
        {
            player = new WaveOutEvent();
        }

        public void Play(string url, bool isSynth = false)

        {
            _isSwitchPlayer = false;
            _isSynth = isSynth;
            if (player.PlaybackState != PlaybackState.Stopped)
            {
                player?.Stop();
                // Sent before the old player is disposed, so listeners learn that the previous
                // clip was interrupted.
                Delegate_PlayStopped.Send = "1";
            }
            player?.Dispose();
            reader?.Dispose();
            //如果想播放网络文件MediaFoundationReader就行还支持AAC
            reader = new MediaFoundationReader(url);

            player = new WaveOutEvent();

            //监听音频播放停止
            player.Init(reader);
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
                _isSwitchPlayer = true;
                // Dispose reports "1" itself and sets _isSwitchPlayer, so later stop events from
                // this player are ignored.
                Delegate_PlayStopped.Send = "1";
            }
        }
        /// <summary>
        /// 音频播放完成
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            if (!_isSynth) return;
            if (_isSwitchPlayer || sender != player)
            {
                return;
            }
            if (_isPlaying)
            {
                Delegate_PlayStopped.Send = "0";
            }
        }

        public static NAudioPlayerUtil Instance
        {
            get { return instance; }
        }
    }
}
