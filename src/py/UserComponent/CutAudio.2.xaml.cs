/*
 * A user control that lets a logged-in SVIP user pick an mp3, preview it locally through NAudio
 * with a seekable progress slider, mark start and end seconds from the current position, and send
 * those bounds to the SmallTools API with work type 4 to cut the audio. Local preview state lives
 * in _reader, _device and the timer dt; PrePlay rebuilds all three each time and
 * Device_OnPlaybackStopped_ tears them down. The timer refreshes the slider and position label
 * unless _sliderLock is set while the user drags. The cut result URL is played through the shared
 * NAudioPlayerUtil instance or downloaded, depending on which button started the work.
 */
using Newtonsoft.Json.Linq;
using py.Api;
using py.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using NAudio.Wave;
using NAudio.CoreAudioApi;
using System.Threading;
using NAudio.Wave.SampleProviders;
using System.Runtime.CompilerServices;
using py.Gadget;
using System.Security.AccessControl;
using HandyControl.Tools;
using Window = System.Windows.Window;
using HandyControl.Controls;

namespace py.UserComponent
{
    /// <summary>
    /// CutAudio.xaml 的交互逻辑
    /// </summary>
    public partial class CutAudio : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// _device and _reader are replaced together on every PrePlay, and the old pair is disposed
        /// before the new one is created.
        /// </summary>
        public IWavePlayer _device;
        public MediaFoundationReader _reader;
        public CancellationTokenSource _cts;
        //这是程序开启的定时器
        private DispatcherTimer dt;
        /// <summary>
        /// True between mouse-down and mouse-up on the slider, so timer ticks do not overwrite the
        /// value the user is dragging.
        /// </summary>
        public bool _sliderLock;

        /// <summary>
        /// Stays empty until a file is chosen; ClickAution and ClickExport refuse to start work
        /// while it is empty.
        /// </summary>
        private string SelectAudioUrl = "";
        private string SelectAudioName = "";
        /// <summary>
        /// Holds the URL of the last cut result returned by the API.
        /// </summary>
        private string AudioUrl = "";

        /// <summary>
        /// Looked up once, when the control is constructed, among the application's open windows;
        /// it is null if no MainWindow is open at that moment.
        /// </summary>
        MainWindow _mainWindow =
        Application.Current.Windows
            .Cast<Window>()
            .FirstOrDefault(window => window is MainWindow) as MainWindow;

        public CutAudio()
        {
            InitializeComponent();
        }

        //选择音频
        private void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // Selection needs a non-empty stored user id and isinsvip equal to "1"; otherwise the
            // login or SVIP popup is shown and nothing is chosen.
            if (py.Utils.UserInfo.GetSettingString("userid") == null || "" == py.Utils.UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (py.Utils.UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            Dictionary<string, string> UserFile = py.Utils.UpdateFile.UpdateSingleType("mp3");
            // When FileName equals FileNameIsNo, the earlier selection and its UI are left
            // untouched.
            if (UserFile["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = UserFile["FileUrl"];
                SelectAudioName = UserFile["FileName"];
                audioMusic.Text = SelectAudioName;
                audioContent.Visibility = Visibility.Visible;
                // Resets the buttons to idle, then starts a preview of the newly chosen file right
                // away.
                ChangePlayStatus("-1");
                PrePlay(null, null);
            }
        }

        //预览
        private void PrePlay(object sender, RoutedEventArgs e)
        {
            // With no active playback endpoint, PrePlay returns before touching any state, so the
            // current preview keeps going.
            if(!CheckAudioDevice())
            {
                return;
            }
            // The loading state shows while the file opens; the old timer, device and reader are
            // stopped and disposed first.
            ChangePlayStatus("0");
            dt?.Stop();
            _device?.Dispose();
            _reader?.Dispose();
            try
            {
                _reader = new MediaFoundationReader(SelectAudioUrl);
                _device = new WaveOutEvent();
                _device.Init(_reader);
                TimeSpan totalTime = _reader.TotalTime;
                // The slider works in whole milliseconds: a 3 min 25 s file gives a Maximum of
                // 205000 and the duration label 03:25.
                sliderProgress.Maximum = (int)totalTime.TotalMilliseconds;
                lblDuration.Text = totalTime.ToString(@"mm\:ss");
                _cts = new System.Threading.CancellationTokenSource();
                dt = new DispatcherTimer();
                // DispatcherTimer ticks on the UI thread, so UpdateProgress can set controls
                // directly every half second.
                dt.Interval = TimeSpan.FromSeconds(0.5d);
                dt.Tick += (a, b) => UpdateProgress();
                dt.Start();

                _device.PlaybackStopped += Device_OnPlaybackStopped_;
            }
            catch (Exception ex)
            {
                // On any open or init failure, Playing stops whatever device exists and resets the
                // buttons to idle before the exception text is shown.
                Playing(null,null);
                System.Windows.MessageBox.Show(ex.ToString());
                return;
            }
            _device?.Play();
            ChangePlayStatus("1");
        }

        //关闭
        public void Playing(object sender, RoutedEventArgs e)
        {
            // Only stops the device; disposing it and the reader is left to the PlaybackStopped
            // handler.
            _device?.Stop();
            ChangePlayStatus("-1");
        }

        //改变预览状态
        private void ChangePlayStatus(string status)
        {
            // "-1" is idle and shows the preview button, "0" shows the loading indicator, "1"
            // shows the playing indicator; any other string changes nothing.
            if (status == "-1")
            {
                prePlay_.Visibility = Visibility.Visible;
                playLoading_.Visibility = Visibility.Hidden;
                playing_.Visibility = Visibility.Hidden;
            }
            if (status == "0")
            {
                prePlay_.Visibility = Visibility.Hidden;
                playLoading_.Visibility = Visibility.Visible;
                playing_.Visibility = Visibility.Hidden;
            }
            if (status == "1")
            {
                prePlay_.Visibility = Visibility.Hidden;
                playLoading_.Visibility = Visibility.Hidden;
                playing_.Visibility = Visibility.Visible;
            }
        }

        //播放进度
        private void UpdateProgress()
        {
            try
            {
                // A null reader reads as position zero.
                TimeSpan position = _reader?.CurrentTime ?? TimeSpan.Zero;
                Console.WriteLine(position);
                if (!_sliderLock)
                {
                    // A position of 00:01:07.400 sets Value to 67400 and the label to 01:07.
                    sliderProgress.Value = (int)position.TotalMilliseconds;
                    lblPosition.Text = position.ToString(@"mm\:ss");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }

        //播放结束
        private async void Device_OnPlaybackStopped_(object sender, StoppedEventArgs e)
        {
            // Ignores events from a device that a later PrePlay has already replaced, so stopping
            // an old preview cannot dispose the current one.
            if (sender != _device) return;
            // Runs on natural end or after Playing: the buttons go idle, the timer stops, and the
            // device and reader are disposed.
            ChangePlayStatus("-1");
            dt?.Stop();
            _device?.Dispose();
            _reader?.Dispose();
        }

        //截取并预览
        private void ClickAution(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            // StartWork type 1 plays the cut result; ClickExport passes 2 to download it instead.
            StartWork(1);
        }

        //截取并导出
        private void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            StartWork(2);
        }

        //开始生成
        private async void StartWork(int Type)
        {
            // Returns the preview buttons to idle and disposes the shared player before showing
            // the main window's loading overlay.
            ChangePlayStatus("-1");
            py.Utils.NAudioPlayerUtil.Instance.Dispose();
            _mainWindow.ShowLoading();
            int Start, End;
            try
            {
                // The boxes hold whole seconds and are sent as milliseconds: start 12 and end 45
                // become 12000 and 45000; non-numeric text closes the overlay and aborts.
                Start = Convert.ToInt32(startTime.Text) * 1000;
                End = Convert.ToInt32(endTime.Text) * 1000;
            }
            catch (Exception)
            {
                _mainWindow.CloseLoading();
                System.Windows.MessageBox.Show("请输入正确的开始和结束时间");
                return;
            }
            JObject result = await RequestApi.SmallTools(new JObject {{ "startTime",Start },{ "endTime", End },{ "mp3url",  SelectAudioUrl },{ "workType", 4 }});
            _mainWindow.CloseLoading();
            // A null result counts as failure; otherwise mp3Url in the response is the cut file.
            if (result != null)
            {
                AudioUrl = result["mp3Url"].ToString();
                if(Type == 1)
                {
                    py.Utils.NAudioPlayerUtil.Instance.Play(AudioUrl, false);
                }
                else
                {
                    // Saved under the selected file name with "1" appended.
                    py.Utils.PyeTools.DownloadSave(AudioUrl, "mp3", SelectAudioName+"1");
                }
            }
            else
            {
                System.Windows.MessageBox.Show("合成失败，请稍后重试或联系客服.");
            }
        }

        //声卡设备检测
        public bool CheckAudioDevice()
        {
            // Counts only active render (playback) endpoints; capture devices do not count.
            MMDeviceEnumerator deviceEnumerator = new MMDeviceEnumerator();
            if (deviceEnumerator.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).Count <= 0)
            {
                System.Windows.MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
                return false;
            }
            return true;
        }

        private void sliderProgress_ValueChanged(object sender, EventArgs e)
        {
            if (_sliderLock)
            {
                // While dragging, the label follows the slider without seeking: a value of 95000
                // shows 01:35.
                lblPosition.Text = TimeSpan.FromMilliseconds(sliderProgress.Value).ToString(@"mm\:ss");
            }
        }

        private void sliderProgress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _sliderLock = true;
        }

        /// <summary>
        /// Seeking happens only on release: the reader jumps to the slider value, the display
        /// refreshes at once, and then the lock is cleared so timer ticks resume.
        /// </summary>
        private void sliderProgress_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_reader == null)
            {
                _sliderLock = false;
                return;
            }
            _reader.CurrentTime = TimeSpan.FromMilliseconds(sliderProgress.Value);
            UpdateProgress();
            _sliderLock = false;
        }

        private void ClickStart(object sender, MouseButtonEventArgs e)
        {
            // Turns the mm:ss position label into total seconds for the start box: 02:15 gives
            // 135.
            startTime.Text = (Convert.ToInt32(lblPosition.Text.Split(':')[0])*60 + Convert.ToInt32(lblPosition.Text.Split(':')[1])).ToString();
        }
        private void ClickEnd(object sender, MouseButtonEventArgs e)
        {
            // Same conversion for the end box; only the minutes and seconds fields are read.
            endTime.Text = (Convert.ToInt32(lblPosition.Text.Split(':')[0]) * 60 + Convert.ToInt32(lblPosition.Text.Split(':')[1])).ToString();
        }

    }
}
