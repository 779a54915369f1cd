/*
 * Mixes a chosen recording over a chosen background track for signed-in premium members. Each
 * track gets its own whole-number volume multiplier, the recording can start after a delay, and
 * the music can run on for extra seconds after the recording ends. Picking files and moving
 * sliders only update the fields. The preview and export handlers read those fields and run
 * FFmpegUtil.AddBgm on a worker thread, then either play the result through the shared AudioPlayer
 * or report the outcome. The preview button's caption and AudioPlayer.Instance._isPlaying are kept
 * in step whenever playback starts or stops.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NAudio.Wave;
using py.CkPlayer;
using py.FFmpeg;
using py.Utils;

namespace py.UserComponent.ToolsComponent
{
    /// <summary>
    /// AddBgm.xaml 的交互逻辑
    /// </summary>
    public partial class AddBgm : UserControl
    {
        /// <summary>
        /// The first open MainWindow, used for the loading overlay and the sign-in and membership
        /// popups; it is null if no MainWindow is open when this control is built.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public AddBgm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Full paths of the recording and of the background music. Both stay empty until a file is
        /// picked, and the preview and export handlers refuse to start while either is empty.
        /// </summary>
        private string SelectAudioUrl = "";
        private string SelectBgmUrl = "";
        private string AudioUrl = "";
        /// <summary>
        /// Volume multipliers are kept as text because FFmpegUtil.AddBgm takes strings. Each is the
        /// slider's whole value from 0 to 10, so slider position 3 gives "3".
        /// </summary>
        private string AudioVolume="1";
        private string BgmVolume = "1";

        /// <summary>
        /// Seconds of music before the recording starts, seconds of music after it ends, and the
        /// recording's length truncated to whole seconds, which is set when the recording is
        /// picked.
        /// </summary>
        private int Delay = 0;
        private int Continuation = 0;
        private int TotalTime = 0;

        private async void ClickAution(object sender, RoutedEventArgs e)
        {
            // A press while the preview plays only stops it, through PlayAudio's stop branch.
            if (AudioPlayer.Instance._isPlaying)
            {
                PlayAudio(null);
                return;
            }
            if (SelectAudioUrl == "")
            {
                MessageBox.Show("请先选择音频...");
                return;
            }
            if (SelectBgmUrl == "")
            {
                MessageBox.Show("请选择背景音乐...");
                return;
            }
            _mainWindow.ShowLoading("");


            // The mix lasts as long as the music plays. For a 60-second recording with a 5-second
            // delay and 3 seconds of continuation, 5 + 3 + 60 gives 68 seconds.
            int musicSeconds = Delay+ Continuation+ TotalTime;
            string previewPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");

            bool result = false;
            // FFmpeg runs on a worker thread so the UI thread stays free to show the loading
            // overlay. result is written inside the lambda and read only after the await returns
            // to the UI thread.
            await Task.Run(() =>
            {
                result = FFmpegUtil.AddBgm(SelectAudioUrl, SelectBgmUrl, previewPath, AudioVolume, BgmVolume, Delay, musicSeconds);
            });

            _mainWindow.CloseLoading();
            if (result)
            {
                PlayAudio(previewPath);
            }
            else
            {
                MessageBox.Show("生成失败！");
            }
        }

        private async void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                MessageBox.Show("请先选择音频...");
                return;
            }
            if (SelectBgmUrl == "")
            {
                MessageBox.Show("请选择背景音乐...");
                return;
            }
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }

            string fileNameNoExt = System.IO.Path.GetFileNameWithoutExtension(SelectAudioUrl);
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = fileNameNoExt + "_添加背景音乐.mp3";
            saveFileDialog.DefaultExt = ".mp3";
            saveFileDialog.Filter = "所有文件|*.*";
            // ShowDialog returns false when the dialog is cancelled, and then nothing is
            // generated.
            if (saveFileDialog.ShowDialog().Value)
            {
                string SavePath = saveFileDialog.FileName;

                _mainWindow.ShowLoading("");

                int musicSeconds = Delay + Continuation + TotalTime;
                bool result = false;
                await Task.Run(() =>
                {
                    result = FFmpegUtil.AddBgm(SelectAudioUrl, SelectBgmUrl, SavePath, AudioVolume, BgmVolume, Delay, musicSeconds);
                });
                _mainWindow.CloseLoading();
                if (result)
                {
                    MessageBox.Show("导出完成！");
                }
                else
                {
                    MessageBox.Show("生成失败！");
                }
            }
        }

        /// <summary>
        /// Toggles playback. A running preview is stopped and the caption reset; otherwise Url is
        /// played and the caption shows the stop label until PlaybackStopped fires.
        /// </summary>
        private void PlayAudio(string Url)
        {
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            else
            {
                AudioPlayer.Instance.Play(Url, false);
                // 设置播放结束回调
                AudioPlayer.Instance.player.PlaybackStopped += OnPlaybackStopped;
                playbtn.Content = "停止播放";
                AudioPlayer.Instance._isPlaying = true;
            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            playbtn.Content = "试听效果";
            AudioPlayer.Instance._isPlaying = false;
        }

        private async void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // A missing or empty userid opens the sign-in popup, and an isinsvip value other than
            // exactly "1" opens the membership popup. In either case no file is picked.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            //vip检查
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = "培音选择音频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp3文件|*.mp3";
            if (openFileDialog.ShowDialog().Value)
            {
                SelectAudioUrl = openFileDialog.FileName;
                OneAudio.Text = Path.GetFileName(openFileDialog.FileName);

                // The recording is opened with NAudio only to read its length, and the reader is
                // disposed right afterwards.
                using (AudioFileReader audioFile = new AudioFileReader(SelectAudioUrl))
                {
                    TotalTime = (int)Math.Ceiling(audioFile.TotalTime.TotalSeconds);
                }
            }
        }

        private async void ClickSelect2(object sender, MouseButtonEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            //vip检查
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = "培音选择音频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp3文件|*.mp3";
            if (openFileDialog.ShowDialog().Value)
            {
                SelectBgmUrl = openFileDialog.FileName;
                TwoAudio.Text = Path.GetFileName(openFileDialog.FileName);
            }
        }

        private void PauseOriVoiumChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            AudioVolume = ((int)audioSlider.Value).ToString();
            oriText.Text = AudioVolume + "倍";
        }

        private void PauseBgmVoiumChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            BgmVolume = ((int)bgmSlider.Value).ToString();
            bgmText.Text = BgmVolume + "倍";
        }

        private void DelayChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Delay = (int)delaySlider.Value;
            delayText.Text = Delay.ToString() + "秒";
            delayDesc.Text = "原声播放延迟（背景音乐播放" + Delay.ToString() + "秒后开始播放原声）";
        }
        private void ContinuationChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            Continuation = (int)continuationSlider.Value;
            continuationText.Text = Continuation.ToString() + "秒";
            continuationSliderDesc.Text = "背景音乐续播（原声播放结束" + Continuation.ToString() + "秒后背景音乐停止）";
        }

    }
}
