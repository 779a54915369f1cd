/*
 * Lets a logged-in SVIP user pick an MP3, preview it with a seekable slider, mark start and end
 * seconds from the slider position, and cut that span with FFmpegUtil, either to a preview file
 * for listening or to a saved export. Two players are involved. _device and _reader play the raw
 * file, and a DispatcherTimer copies _reader's position to the slider. The shared
 * AudioPlayer.Instance plays the cut result, and its _isPlaying flag and the playbtn text are
 * switched together. Handlers stop both players before picking, cutting or exporting. _sliderLock
 * marks a drag, so the timer stops writing the slider and mouse-up seeks to it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Win32;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using py.CkPlayer;
using py.FFmpeg;
using py.Utils;

namespace py.UserComponent
{
    /// <summary>
    /// CutAudio.xaml 的交互逻辑
    /// </summary>
    public partial class CutAudio : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Full path of the chosen MP3. It stays empty until a file is picked, and CheckReady
        /// refuses to cut while it is empty.
        /// </summary>
        private string SelectAudioUrl = "";
        private string SelectAudioName = "";
        private string AudioUrl = "";
        /// <summary>
        /// Raw-preview output. PrePlay creates it together with _reader, and PrePlay or
        /// Device_OnPlaybackStopped_ disposes both together.
        /// </summary>
        public IWavePlayer _device;
        /// <summary>
        /// Reader for the raw preview. Its CurrentTime is read for the slider and label and written
        /// when a drag ends.
        /// </summary>
        public MediaFoundationReader _reader;
        public CancellationTokenSource _cts;
        /// <summary>
        /// Polls the preview position every half second. PrePlay stops it and builds a new one on
        /// each start.
        /// </summary>
        private DispatcherTimer dt;
        public bool _sliderLock = false;
        
        /// <summary>
        /// Found once at construction by scanning the application's open windows. It is null if no
        /// MainWindow is open, and all login, VIP and loading calls go through it.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        
        public CutAudio()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// 选择音频文件点击
        /// </summary>
        private async void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // Login check comes before the SVIP check. A null or empty userid opens the login
            // popup, any isinsvip value other than "1" opens the SVIP popup, and either way no
            // file dialog is shown.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null,null);
                return;
            }
            
            if (UserInfo.GetSettingString("isinsvip") != "1" )
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            
            // Both players are stopped before the dialog, so the earlier file or cut is not heard
            // while a new one is chosen.
            ChangePlayStatus("-1");
            Playing(null,null);
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "培音选择音频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp3文件" + "|*.mp3";
            if (openFileDialog.ShowDialog() == true)
            {
                // Cancelling the dialog keeps the earlier choice and its name.
                SelectAudioUrl = openFileDialog.FileName;
                audioMusic.Text = Path.GetFileName( openFileDialog.FileName);
                audioContent.Visibility = Visibility.Visible;
                ChangePlayStatus("-1");
            } 
        }
        
        /// <summary>
        /// 播放预览开始
        /// </summary>
        private  void PrePlay(object sender, RoutedEventArgs e)
        {
            // With no active output device the method returns before touching any state.
            if(CheckAudioDevice()!=true) return;
            ChangePlayStatus("-1");
            Playing(null,null);
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            // Shows the spinner while the old player is torn down and the new one is opened.
            ChangePlayStatus("0");
            // The previous timer, device and reader go first, so a second press does not leave an
            // older output running or its file open.
            dt?.Stop();
            _device?.Dispose();
            _reader?.Dispose();
            try
            {
                _reader = new MediaFoundationReader(SelectAudioUrl);
                _device = new WaveOutEvent();
                _device.Init(_reader);
                
                TimeSpan totalTime = _reader.TotalTime;
                // The slider works in whole milliseconds. For example, a 3 min 5.5 s file gives
                // Maximum 185500 and the label "03:05".
                sliderProgress.Maximum = (int)totalTime.TotalMilliseconds;
                lblDuration.Text = totalTime.ToString("mm\\:ss");
                
                _cts = new CancellationTokenSource();
                dt = new DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(0.5);
                dt.Tick += (a, c) => { UpdateProgress(); };
                dt.Start();
                
                // Fires when the file ends or when Playing stops the device. The handler then
                // disposes the pair.
                _device.PlaybackStopped += Device_OnPlaybackStopped_;
            }
            catch (Exception exc)
            {
                // On any open or init failure the icons return to the play state and the full
                // exception text is shown.
                Playing(null,null);
                MessageBox.Show(exc.ToString());
                return;
            }

            _device?.Play();
            ChangePlayStatus("1");
        }
        
        /// <summary>
        /// 停止播放
        /// </summary>
        public void Playing(object sender, RoutedEventArgs e)
        {
            // Stops the raw preview only. NAudio then raises PlaybackStopped, and
            // Device_OnPlaybackStopped_ does the disposal.
            _device?.Stop();
            ChangePlayStatus("-1");
        }
        
        /// <summary>
        /// Maps a status string to the one visible control: "-1" shows the play button, "0" the
        /// spinner and "1" the stop control. Any other string changes nothing.
        /// </summary>
        private void ChangePlayStatus(string status)
        {
            if (status == "-1")//默认
            {
                prePlay_.Visibility = Visibility.Visible;
                playLoading_.Visibility = Visibility.Collapsed;
                playing_.Visibility = Visibility.Collapsed;
            }
            if (status == "0")//转圈
            {
                prePlay_.Visibility = Visibility.Collapsed;
                playLoading_.Visibility = Visibility.Visible;
                playing_.Visibility = Visibility.Collapsed;
            }
            if (status == "1")//停止选项
            {
                prePlay_.Visibility = Visibility.Collapsed;
                playLoading_.Visibility = Visibility.Collapsed;
                playing_.Visibility = Visibility.Visible;
            }
        }
        
        private void UpdateProgress()
        {
            try
            {
                // Before the first preview there is no reader, so the position reads as zero.
                TimeSpan ts = _reader?.CurrentTime ?? TimeSpan.Zero;
                Console.WriteLine(ts);
                // During a drag the tick leaves the slider alone so it does not jump under the
                // cursor. sliderProgress_ValueChanged drives the label instead.
                if (!_sliderLock)
                {
                    sliderProgress.Value = (int)ts.TotalMilliseconds;
                    lblPosition.Text = ts.ToString("mm\\:ss");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        
        private async void Device_OnPlaybackStopped_(object sender, StoppedEventArgs e)
        {
            // A device replaced by a newer PrePlay can still report its stop later. Ignoring it
            // keeps that event from disposing the current pair or resetting the icons.
            if (sender != _device) return;
            ChangePlayStatus("-1");
            dt?.Stop();
            _device?.Dispose();
            _reader?.Dispose();
        }
        
        private async void ClickAution(object sender,RoutedEventArgs e)
        {
            // Always stops the raw preview first. The press then either stops the cut preview or
            // builds and plays a new one.
            Playing(null,null);
            // A press while the preview plays only stops it, through PlayAudio's stop branch.
            if (AudioPlayer.Instance._isPlaying)
            {
                PlayAudio(null);
                return;
            }
            if (!CheckReady()) return;
            _mainWindow.ShowLoading("");
            // The times are read on the UI thread before Task.Run, because the worker cannot touch
            // the text boxes.
            string time1 = startTime.Text;
            string time2 = endTime.Text;
            // A fixed file in the application directory, overwritten by every preview.
            string previewPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
            bool result = false;
            // The cut runs off the UI thread. result is written inside the lambda and read only
            // after the await.
            await Task.Run((() =>
            {
                result = FFmpegUtil.CutAudio(SelectAudioUrl, previewPath, time1,time2);
            }));
            _mainWindow.CloseLoading();
            if (result)
            {
                // _isPlaying is false here, so PlayAudio takes its play branch.
                PlayAudio(previewPath);
            }
            else
            {
                MessageBox.Show("生成失败！");
            }
        }

        private async void ClickExport(object sender,RoutedEventArgs e)
        {
            ChangePlayStatus("-1");
            Playing(null,null);
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            // Uses the same checks as the preview before asking where to save.
            if (!CheckReady()) return;
            string fileNameNoExt = Path.GetFileNameWithoutExtension(SelectAudioUrl);
            var saveFileDialog = new SaveFileDialog();
            // For example, "song.mp3" suggests "song_音频裁剪.mp3". DefaultExt adds ".mp3" when the
            // typed name has no extension.
            saveFileDialog.FileName = fileNameNoExt + "_音频裁剪.mp3";
            saveFileDialog.DefaultExt = ".mp3";
            saveFileDialog.Filter = "所有文件|*.*";
            if (saveFileDialog.ShowDialog() == true)
            {
                string SavePath = saveFileDialog.FileName;
                string time1 = startTime.Text;
                string time2 = endTime.Text;
                _mainWindow.ShowLoading("");
                bool result = false;
                await Task.Run((() =>
                {
                    result = FFmpegUtil.CutAudio(SelectAudioUrl, SavePath, time1,time2);
                }));
                _mainWindow.CloseLoading();
                if (result )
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
        /// Checks in order: file, start time, end time. The first failure shows its message and
        /// returns false. Only emptiness is checked, and the texts reach FFmpegUtil as typed.
        /// </summary>
        private  bool CheckReady()
        {
            if (SelectAudioUrl == "")
            {
                MessageBox.Show("请先选择音频...");
                return false;
            }
            else if (startTime.Text.Length == 0)
            {
                MessageBox.Show("请选择开始时间");
                return false;
            } else if (endTime.Text.Length == 0)
            {
                MessageBox.Show("请选择结束时间");
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Toggles the shared player. When it is playing, it stops and resets the button. Otherwise
        /// it plays Url, subscribes OnPlaybackStopped and marks it playing.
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
                AudioPlayer.Instance.player.PlaybackStopped += OnPlaybackStopped;
                playbtn.Content = "停止播放";
                AudioPlayer.Instance._isPlaying = true;
            }
        }
        
        /// <summary>
        /// Runs when the shared player stops, for example at the end of the preview, so the button
        /// and flag match again.
        /// </summary>
        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            playbtn.Content = "试听效果";
            AudioPlayer.Instance._isPlaying = false;
        }
        
        /// <summary>
        /// 检查系统音频设备是否可用
        /// </summary>
        public  bool CheckAudioDevice()
        {
            // Counts active render endpoints. Zero means nothing can play, so the user is told and
            // false is returned.
            MMDeviceEnumerator enumerator = new MMDeviceEnumerator();
            MMDeviceCollection devices = enumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active);
            if (devices.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
                return false;
            }
        }
        
        private void sliderProgress_ValueChanged(object sender, EventArgs e)
        {
            // Outside a drag the timer sets both slider and label, so only a drag updates the
            // label here.
            if (_sliderLock)
            {
                lblPosition.Text = TimeSpan.FromMilliseconds(sliderProgress.Value).ToString("mm\\:ss");
            }
        }
        
        private void sliderProgress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _sliderLock = true;
        }
        
        private void sliderProgress_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // With no reader yet, the release only clears the lock.
            if (_reader == null) { _sliderLock = false; return; }
            // Seeks, then refreshes at once so slider and label show the new spot before the next
            // tick. The lock is cleared last, so no tick overwrites the value mid-seek.
            _reader.CurrentTime = TimeSpan.FromMilliseconds(sliderProgress.Value);
            UpdateProgress();
            _sliderLock = false;
        }
        
        private void ClickStart(object sender,MouseButtonEventArgs e)
        {
            // Turns the "mm:ss" position label into total seconds. For example, "02:15" gives 2 *
            // 60 + 15 = 135.
            startTime.Text = (Convert.ToInt32(lblPosition.Text.Split(':')[0]) * 60 + Convert.ToInt32(lblPosition.Text.Split(':')[1])).ToString();
        }
        
        private void ClickEnd(object sender,MouseButtonEventArgs e)
        {
            // Same conversion as ClickStart, stored as the end time.
            endTime.Text = (Convert.ToInt32(lblPosition.Text.Split(':')[0]) * 60 + Convert.ToInt32(lblPosition.Text.Split(':')[1])).ToString();
        }
    }
}
