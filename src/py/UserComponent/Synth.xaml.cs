/*
 * Drives a WPF panel that previews and saves a synthesized voice work, optionally mixed with
 * background music. Two static delegate hooks feed it. One supplies the chosen music and switches
 * the music and text-loop controls; the other supplies the synthesized text audio and derives a
 * default work name. Preview builds a mix URL (the bare text audio, or a server mix from AddBgm),
 * plays it through NAudio and moves a slider from a half-second timer, with _sliderLock keeping
 * timer updates off a drag. Save runs the same mix step, then requests subtitles, uploads the
 * files and posts the work record behind the main window's loading overlay.
 */
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using py.Utils;
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace py.UserComponent
{
    /// <summary>
    /// Synth.xaml 的交互逻辑
    /// </summary>
    public partial class Synth : UserControl
    {
        /// <summary>
        /// Holds the audio URL that preview plays and Save uploads. It is either
        /// transferData.intactUrl or the server's mixUrl, and Save then replaces it with the
        /// uploaded URL.
        /// </summary>
        String mixUrl;
        String lrcUrl;
        String srtUrl;
        /// <summary>
        /// Set only by the Delegate_TransferData handler; PrePlay_, AddBgm, Save and GetLrc read it
        /// without a null check, so that handler must have run before any of them.
        /// </summary>
        Models.TransferData transferData;

        /// <summary>
        /// The preview's output device and reader form one pair. PrePlay_ disposes the previous
        /// pair before opening a new one, and Device_OnPlaybackStopped_ disposes the current pair
        /// when its playback stops.
        /// </summary>
        public IWavePlayer _device;
        public MediaFoundationReader _reader;
        public CancellationTokenSource _cts;
        private System.Windows.Threading.DispatcherTimer dt;
        /// <summary>
        /// True from mouse down to mouse up on the progress slider, so UpdateProgress leaves the
        /// slider alone during a drag.
        /// </summary>
        public bool _sliderLock;

        /// <summary>
        /// The placeholder name doubles as the "no music chosen" marker: PrePlay_, Save and the
        /// delegate handler compare names or selectBgm.Text against it.
        /// </summary>
        Models.BackgroundMusicModel backgroundMusicModel = new Models.BackgroundMusicModel("", "添加背景音乐", "");
        /// <summary>
        /// Looked up once, when the control is constructed, among the application's open windows;
        /// it is null if no MainWindow is open at that moment.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public Synth()
        {
            InitializeComponent();

            DataContext = new Common.CommonViewModel();

            Delegate_BackgroundMusic.Get += delegate (Models.BackgroundMusicModel backgroundMusicModel_)
            {
                if ("添加背景音乐" == backgroundMusicModel_.name)
                {
                    BackgroundMusic_Clear(null, null);
                }
                else
                {
                    BackgroundMusic_Choose();
                }
                selectBgm.Text = backgroundMusicModel_.name;
                backgroundMusicModel = backgroundMusicModel_;
            };

            Delegate_TransferData.Get += delegate (Models.TransferData transferData_)
            {
                transferData = transferData_;

                try
                {
                    // Line breaks and tabs are stripped and the result is cut to 8 characters,
                    // e.g. "Hello\r\nworld today" becomes "Helloworld today" (16 characters) and
                    // then "Hellowor".
                    if (transferData_.text.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\t", "").Length > 8)
                    {
                        worksName_.Text = transferData_.text.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\t", "").Substring(0, 8);
                    }
                    else
                    {
                        // Text of 8 characters or fewer is used whole; a null text throws and
                        // falls to the default name in the catch.
                        worksName_.Text = transferData_.text.Replace("\r\n", "").Replace("\n", "").Replace("\r", "").Replace("\t", "").Replace("\t", "");
                    }
                }
                catch (System.Exception)
                {
                    //名字截取失败赋个默认名
                    worksName_.Text = "培音-名称截取失败";
                }
            };
        }
        #region 双击背景音乐方法-加载背景音乐操作按钮
        /// <summary>
        /// Changes the layout only while the text-loop toggle is unchecked; when it is checked (or
        /// null), only the name is refreshed. CloseTextCycle resets the loop controls before the
        /// music controls are shown.
        /// </summary>
        private void BackgroundMusic_Choose()
        {
            selectBgm.Text = backgroundMusicModel.name;
            if (textCycleControl.IsChecked == false)
            {
                preSelectBgm.Visibility = Visibility.Hidden;
                changeBgm.Visibility = Visibility.Visible;
                removeBgm.Visibility = Visibility.Visible;
                bgmSetLine.Visibility = Visibility.Visible;

                CloseTextCycle(null, null);

                textCycle.Visibility = Visibility.Visible;
                showTextCycle.Visibility = Visibility.Hidden;
                showCycleTimes.Visibility = Visibility.Hidden;
                showAfterText.Visibility = Visibility.Hidden;
                showBeforeText.Visibility = Visibility.Hidden;
                showAnchorVoiceLow.Visibility = Visibility.Hidden;

                showAnchorVoice.Visibility = Visibility.Visible;
                showBgmVoice.Visibility = Visibility.Visible;
                voiceLine.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region 清除所选背景音乐
        /// <summary>
        /// Also wired as a button handler. It hides every music and loop control, resets the model
        /// to the placeholder, broadcasts the reset through Delegate_BackgroundMusic_.Send and
        /// stops music playback.
        /// </summary>
        private void BackgroundMusic_Clear(object sender, RoutedEventArgs e)
        {
            preSelectBgm.Visibility = Visibility.Visible;
            removeBgm.Visibility = Visibility.Hidden;
            changeBgm.Visibility = Visibility.Hidden;

            bgmSetLine.Visibility = Visibility.Hidden;

            CloseTextCycle(null, null);
            textCycle.Visibility = Visibility.Hidden;
            showTextCycle.Visibility = Visibility.Hidden;
            showCycleTimes.Visibility = Visibility.Hidden;
            showCycleInterval.Visibility = Visibility.Hidden;
            showAfterText.Visibility = Visibility.Hidden;
            showBeforeText.Visibility = Visibility.Hidden;
            showAnchorVoiceLow.Visibility = Visibility.Hidden;

            showAnchorVoice.Visibility = Visibility.Hidden;
            showBgmVoice.Visibility = Visibility.Hidden;
            voiceLine.Visibility = Visibility.Hidden;
            selectBgm.Text = "添加背景音乐";

            //设置重置背景音乐
            backgroundMusicModel = new Models.BackgroundMusicModel("", "添加背景音乐", "");
            Delegate_BackgroundMusic_.Send = backgroundMusicModel;

            //停背景音乐
            BackgroundMusic_StopPlayMusic();
        }
        private void BackgroundMusic_Stop(object sender, RoutedEventArgs e)
        {
            BackgroundMusic_StopPlayMusic();
        }
        #endregion

        #region 停止背景音乐播放
        /// <summary>
        /// Only the shared NAudioPlayerUtil player is disposed here; the preview held in _device
        /// and _reader is left untouched.
        /// </summary>
        private void BackgroundMusic_StopPlayMusic()
        {
            NAudioPlayerUtil.Instance.Dispose();
        }
        #endregion

        #region 选择背景音乐弹出框
        /// <summary>
        /// Pauses any preview and resets the play button before the music dialog opens.
        /// </summary>
        private void ShowBackroundMusicDialog(object sender, RoutedEventArgs e)
        {
            _device?.Pause();
            ChangePlayStatus("-1");

            DialogUtil.ShowBackgroundMusicDialog();
        }
        #endregion

        #region 打开文本循环
        /// <summary>
        /// Turns looping on in loop-to-end mode: the interval and before-text fields are shown,
        /// while the loop count and after-text fields stay hidden.
        /// </summary>
        private void OpenTextCycle(object sender, RoutedEventArgs e)
        {
            textCycleContent.Text = "文本循环已开启";
            textCycleControl.IsChecked = true;
            showCycleTimes.Visibility = Visibility.Hidden;
            showCycleInterval.Visibility = Visibility.Visible;
            showAfterText.Visibility = Visibility.Hidden;
            showBeforeText.Visibility = Visibility.Visible;
            showTextCycle.Visibility = Visibility.Visible;
            showAnchorVoiceLow.Visibility = Visibility.Visible;
            textCycleToEnd.IsChecked = true;
        }
        #endregion

        #region 关闭文本循环
        /// <summary>
        /// Turns looping off and hides every loop field; both BackgroundMusic_Choose and
        /// BackgroundMusic_Clear call it.
        /// </summary>
        private void CloseTextCycle(object sender, RoutedEventArgs e)
        {
            textCycleContent.Text = "文本循环已关闭";

            textCycleControl.IsChecked = false;
            showCycleTimes.Visibility = Visibility.Hidden;
            showCycleInterval.Visibility = Visibility.Hidden;
            showAfterText.Visibility = Visibility.Hidden;
            showBeforeText.Visibility = Visibility.Hidden;
            showTextCycle.Visibility = Visibility.Hidden;
            showAnchorVoiceLow.Visibility = Visibility.Hidden;
            textCycleToEnd.IsChecked = false;
        }
        #endregion

        #region 开启循环直到文本结束
        /// <summary>
        /// Loop-to-end mode: cycleTimes is set to "0", which AddBgm and Save send as loopTime "-1",
        /// and the interval defaults to "1".
        /// </summary>
        private void TextCycleChecked(object sender, RoutedEventArgs e)
        {
            textCycleToEnd.IsChecked = true;
            showCycleInterval.Visibility = Visibility.Visible;

            showCycleTimes.Visibility = Visibility.Hidden;
            showAfterText.Visibility = Visibility.Hidden;

            cycleTimes.Text = "0";
            afterText.Text = "0";
            cycleInterval.Text = "1";
        }

        /// <summary>
        /// Fixed-count mode: one loop by default. cycleInterval is set to "0", which AddBgm and
        /// Save send as textInterval "1".
        /// </summary>
        private void TextCycleUnchecked(object sender, RoutedEventArgs e)
        {
            textCycleToEnd.IsChecked = false;
            showCycleInterval.Visibility = Visibility.Hidden;

            showCycleTimes.Visibility = Visibility.Visible;
            showAfterText.Visibility = Visibility.Visible;

            cycleTimes.Text = "1";
            afterText.Text = "0";
            cycleInterval.Text = "0";
        }
        #endregion

        #region 只能输入三位整数
        // Regex constant for integer number from 1 to 3 digits, can't start with 0
        const string regex = @"^[1-9]$|^[1-9][0-9]$|^[1-9][0-9][0-9]$";

        /// <summary>
        /// Keeps a box limited to 1–999 with no leading zero. Any other non-blank text loses its
        /// non-digits and is cut to 3 digits, e.g. "12a45" becomes "1245" and then "124". A lone
        /// "0" stays as it is, since stripping removes nothing.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var box = (sender as TextBox);
            var inputText = box.Text;

            if (!string.IsNullOrWhiteSpace(inputText) && !Regex.IsMatch(inputText, regex))
            {
                string text = Regex.Replace(inputText, "[^0-9]", "");
                box.Text = text.Substring(0, Math.Min(text.Length, 3));
            }
        }

        /// <summary>
        /// A box left blank becomes "0", so AddBgm and Save never read an empty value.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var box = (sender as TextBox);

            if (string.IsNullOrWhiteSpace(box.Text))
            {
                box.Text = "0";
            }
        }
        #endregion

        #region 试听
        /// <summary>
        /// The order is login/VIP check, audio device check, loading state, then building mixUrl.
        /// After that the shared player is stopped, the previous preview is torn down, the new one
        /// is opened with its timer, and it starts playing. Because the pair is always reopened,
        /// pressing play after a pause starts the mix from the beginning.
        /// </summary>
        private async void PrePlay_(object sender, RoutedEventArgs e)
        {
            if (!CheckLoginAndVip())
            {
                return;
            }
            if (!CheckAudioDevice())
            {
                return;
            }

            ChangePlayStatus("0");

            if ("添加背景音乐" == selectBgm.Text)
            {
                mixUrl = transferData.intactUrl;
            }
            else
            {
                // A failed mix has already shown its message; Playing_ only returns the button to
                // idle.
                if (!await AddBgm())
                {
                    Playing_(null, null);
                    return;
                }
            }

            NAudioPlayerUtil.Instance.Dispose();

            // The paused or finished preview is released before the new one opens.
            dt?.Stop();
            _device?.Dispose();
            _reader?.Dispose();
            try
            {
                // The slider range is the track length in milliseconds, e.g. 3:25 gives a maximum
                // of 205000 and the label "03:25".
                _reader = new MediaFoundationReader(mixUrl);
                _device = new WaveOutEvent();
                _device.Init(_reader);
                var totalTime = _reader.TotalTime;
                sliderProgress.Maximum = (int)totalTime.TotalMilliseconds;
                lblDuration.Text = totalTime.ToString(@"mm\:ss");
                _cts = new CancellationTokenSource();
                dt = new System.Windows.Threading.DispatcherTimer();
                dt.Interval = TimeSpan.FromSeconds(0.5);
                // Each tick copies the reader position to the slider and label every half second.
                dt.Tick += new EventHandler((s, args) =>
                {
                    UpdateProgress();
                });
                dt.Start();
                // Subscribed after Init succeeds, so only a fully opened device reports stops to
                // this control.
                _device.PlaybackStopped += Device_OnPlaybackStopped_;
            }
            catch (Exception ex)
            {
                //纠正状态
                Playing_(null, null);
                // After the button state is corrected, the full exception text is shown.
                MessageBox.Show(ex.ToString());
                return;
            }

            _device?.Play();
            ChangePlayStatus("1");
        }

        /// <summary>
        /// Pause button handler, also used to halt the preview from other paths. It keeps _device
        /// and _reader open and stops the timer, so the slider freezes where playback stopped.
        /// </summary>
        private void Playing_(object sender, RoutedEventArgs e)
        {
            _device?.Pause();
            dt?.Stop();
            ChangePlayStatus("-1");
        }

        // 播放结束重置状态
        private async void Device_OnPlaybackStopped_(object sender, StoppedEventArgs e)
        {
            // A device that PrePlay_ released for a new preview reports its stop late; it is ignored.
            if (sender != _device) return;
            // After a stop, the button returns to idle and the pair and timer are released.
            ChangePlayStatus("-1");

            dt?.Stop();
            _device?.Dispose();
            _reader?.Dispose();
        }
        #endregion

        #region 预保存作品
        private void PreSave(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region 保存作品

        /// <summary>
        /// 返回true表示合成成功，返回false表示合成失败
        /// </summary>
        /// <returns></returns>
        private async Task<bool> AddBgm()
        {
            // Builds the server's mix options from the current controls. A loop count of "0"
            // (loop-to-end) is sent as "-1", an interval of "0" is sent as "1", and the ducking
            // checkbox becomes "1" or "0".
            JObject jObject = new JObject();
            jObject.Add("afterTextTime", afterText.Text);
            jObject.Add("beforeTextTime", beforeText.Text);

            //未勾选“循环直到文本结束”才执行，即循环次数
            if ("0" == cycleTimes.Text.ToString())
            {
                jObject.Add("loopTime", "-1");
            }
            else
            {
                jObject.Add("loopTime", cycleTimes.Text);
            }

            jObject.Add("musicEndTime", -1);
            jObject.Add("musicStartTime", 0);
            jObject.Add("musicVolumeRatio", bgmVoice.Value.ToString());
            jObject.Add("textInterval", cycleInterval.Text.ToString() == "0" ? "1" : cycleInterval.Text.ToString());
            jObject.Add("textVolumeRatio", anchorVoice.Value.ToString());

            jObject.Add("bgMusicLow", (true == bgMusicLow.IsChecked ? "1" : "0"));

            // The request carries the options, the chosen music URL and the synthesized text audio
            // URL; the returned mixUrl becomes the preview and upload source.
            JObject result = await RequestApi.SynthUrlApi(new JObject() { { "advance", jObject }, { "musicUrl", backgroundMusicModel.url }, { "textUrl", transferData.intactUrl } });
            if (result == null)
            {
                MessageBox.Show("添加背景音乐失败，请重试！");
                return false;
            }

            // A response with no "code" key counts as success and goes straight to reading mixUrl.
            if (result.ContainsKey("code") && "200" != result["code"].ToString())
            {
                MessageBox.Show(result["message"].ToString());
                return false;
            }
            mixUrl = result["mixUrl"].ToString();
            return true;
        }

        /// <summary>
        /// An empty or all-space name stops before anything else runs. Otherwise preview is paused
        /// and the synth panel is replaced by the loading overlay, which every later exit closes.
        /// </summary>
        private async void Save(object sender, RoutedEventArgs e) {
            if ("" == worksName_.Text.Trim())
            {
                MessageBox.Show("请输入作品名");
                return;
            }

            Playing_(null, null);
            _mainWindow.CloseSynth();
            _mainWindow.ShowLoadingSave();

            if ("添加背景音乐" == selectBgm.Text)
            {
                mixUrl = transferData.intactUrl;
            }
            else
            {
                if (!await AddBgm())
                {
                    Playing_(null, null);
                    _mainWindow.CloseLoadingSave();
                    return;
                }
            }


            // Subtitles are generated from the final mix URL; the list holds the LRC URL, followed
            // by an SRT URL when the server returns one.
            ArrayList subtitleUrls = await GetLrc(mixUrl);
            if (subtitleUrls == null)
            {
                _mainWindow.CloseLoadingSave();
                MessageBox.Show("生成字幕失败，请重试！");
                return;
            }

            JObject jObject = new JObject();

            JArray jArray = new JArray();
            jArray.Add(mixUrl);
            // File order is mix, LRC, then the optional SRT; the upload result's ossUrl array is
            // read back by the same indexes.
            jArray.Add(subtitleUrls[0]);

            if (2 == subtitleUrls.Count)
            {
                jArray.Add(subtitleUrls[1]);
            }

            jObject.Add("files", jArray);
            JObject uploadResult = await RequestApi.uploadFileToOss(jObject);
            if (uploadResult != null)
            {
                mixUrl = uploadResult["ossUrl"][0].ToString();
                lrcUrl = uploadResult["ossUrl"][1].ToString();
                // When only two files were uploaded, reading index 2 throws and srtUrl falls back
                // to "".
                try
                {
                    srtUrl = uploadResult["ossUrl"][2].ToString();
                }
                catch
                {
                    srtUrl = "";
                }
            }
            else
            {
                _mainWindow.CloseLoadingSave();
                MessageBox.Show("上传作品失败，请重试！");
                return;
            }

            //上传作品
            JObject jObject_ = new JObject();

            // The record combines the uploaded URLs, fields from transferData and the loop
            // settings, using the same "0"-to-"-1" and "0"-to-"1" mappings as AddBgm. Volumes here
            // are the slider values themselves, not strings.
            jObject_.Add("title", worksName_.Text);
            jObject_.Add("audiourl", mixUrl);
            jObject_.Add("lrcurl", lrcUrl);
            jObject_.Add("srturl", "" == srtUrl ? "" : srtUrl);
            jObject_.Add("degree", 1);
            jObject_.Add("anchorstyle", "anchorst");
            jObject_.Add("anchordegree", 1);
            jObject_.Add("speed", transferData.speed);
            jObject_.Add("musicname", selectBgm.Text.ToString() == "添加背景音乐" ? "" : selectBgm.Text.ToString());
            jObject_.Add("musicurl", backgroundMusicModel.url);
            jObject_.Add("text", transferData.text);
            jObject_.Add("textlength", transferData.text.Length);
            jObject_.Add("anchorid", transferData.anchorId);
            jObject_.Add("anchor", transferData.anchorName);
            jObject_.Add("anchorVolume", 100);
            jObject_.Add("totaltime", 100);
            jObject_.Add("afterTextTime", afterText.Text);
            jObject_.Add("beforeTextTime", beforeText.Text);
            if ("0" == cycleTimes.Text.ToString())
            {
                jObject_.Add("loopTime", "-1");
            }
            else
            {
                jObject_.Add("loopTime", cycleTimes.Text);
            }
            jObject_.Add("musicEndTime", "-1");
            jObject_.Add("musicStartTime", 0);
            jObject_.Add("musicVolumeRatio", bgmVoice.Value);
            jObject_.Add("textInterval", cycleInterval.Text.ToString() == "0" ? "1" : cycleInterval.Text.ToString());
            jObject_.Add("textVolumeRatio", anchorVoice.Value);
            jObject_.Add("iconurl", "");
            jObject_.Add("description", "培音专业配音软件");

            jObject_.Add("type", "0");
            jObject_.Add("fee", "10");

            //保存
            JObject result = await RequestApi.managerUserWorks(jObject_);

            // The overlay is closed before the result is checked; only code "200" moves the main
            // window on through checkedMenu_17.
            _mainWindow.CloseLoadingSave();

            if ("200" == result["code"].ToString())
            {
                _mainWindow.checkedMenu_17();

            }

        }
        /// <summary>
        /// Loop count, before/after times and interval are fixed at 1, 2, 2 and 3 here instead of
        /// read from the controls. A null API result yields null, which Save reports as a subtitle
        /// failure.
        /// </summary>
        private async Task<ArrayList> GetLrc(String url)
        {
            JObject result = await RequestApi.GetLrc(new JObject() { { "text", transferData.text }, { "loopTime", 1 }, { "beforeTextTime", 2 }, { "afterTextTime", 2 }, { "audioUrl", url }, { "textInterval", 3 }, { "isSrt", transferData.isSrt } });
            if (result == null) return null;
            ArrayList list = new ArrayList();
            list.Add(result["lrcUrl"].ToString());
            if (result.ContainsKey("srtUrl"))
            {
                list.Add(result["srtUrl"].ToString());
            }
            return list;
        }

        #endregion

        #region 拖动slider进度条
        /// <summary>
        /// A null reader gives position zero. While the slider is locked, the position is read but
        /// not shown, so a drag is not pulled back by the timer. Exceptions are reported in a
        /// message box rather than stopping the timer.
        /// </summary>
        private void UpdateProgress()
        {
            try
            {
                var position = _reader?.CurrentTime ?? TimeSpan.Zero;
                Console.WriteLine(position);
                if (!_sliderLock)
                {
                    sliderProgress.Value = (int)position.TotalMilliseconds;
                    lblPosition.Text = position.ToString(@"mm\:ss");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// During a drag the label follows the thumb, e.g. a value of 65000 shows "01:05".
        /// </summary>
        private void sliderProgress_ValueChanged(object sender, EventArgs e)
        {
            if (_sliderLock)
            {
                lblPosition.Text = TimeSpan.FromMilliseconds(sliderProgress.Value).ToString(@"mm\:ss");
            }
        }

        private void sliderProgress_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _sliderLock = true;
        }

        /// <summary>
        /// Seeks the reader to the released thumb position and refreshes the display before
        /// unlocking, so the next tick starts from the new place.
        /// </summary>
        private void sliderProgress_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Nothing is playing yet, so there is nothing to seek; the drag is over all the same.
            if (_reader == null) { _sliderLock = false; return; }
            _reader.CurrentTime = TimeSpan.FromMilliseconds(sliderProgress.Value);
            UpdateProgress();
            _sliderLock = false;
        }
        #endregion

        #region 判断播放按钮状态
        /// <summary>
        /// "-1" shows the idle play button, "0" the loading indicator and "1" the playing button;
        /// any other string changes nothing.
        /// </summary>
        private void ChangePlayStatus(String status)
        {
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
        #endregion

        #region 检查是否登录和VIP状态
        /// <summary>
        /// A missing or empty userid opens the login popup. Otherwise either vipStatus or isinsvip
        /// equal to "1" passes; if neither is, the VIP popup opens and the action stops.
        /// </summary>
        private bool CheckLoginAndVip()
        {
            if (null == UserInfo.GetSettingString("userid") || "" == UserInfo.GetSettingString("userid"))
            {
                //未登录打开登录界面
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            else
            {
                //VIP状态检查
                if ("1" != UserInfo.GetSettingString("vipStatus") && "1" != UserInfo.GetSettingString("isinsvip"))
                {
                    //打开VIP弹出
                    _mainWindow.ShowVipPopup(null, null);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查当前系统是否有可用设备
        /// </summary>
        public bool CheckAudioDevice()
        {
            // Counts active playback endpoints; with none, a message box explains the failure and
            // false is returned.
            var deviceEnum = new MMDeviceEnumerator();
            if (deviceEnum.EnumerateAudioEndPoints(DataFlow.Render, DeviceState.Active).Count > 0)
            {
                return true;
            }
            MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
            return false;
        }
        #endregion

        #region 退出合成
        /// <summary>
        /// Pauses any preview before closing the panel, so audio does not keep playing after the
        /// panel closes.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            Playing_(null, null);
            _mainWindow.CloseSynth();
        }
        #endregion
    }
}
