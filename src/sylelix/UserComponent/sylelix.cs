/*
 * Provides a login window and several audio and video tool panels built on one pattern. A select
 * handler checks the stored user id and membership flag, lets the user pick a file through
 * UpdateFile.UpdateSingleType, and keeps the returned file URL and name in fields. A preview or
 * export handler then sends those fields, together with slider or button settings, to a remote
 * endpoint through RequestApi. The shared MainWindow loading overlay is shown while the request is
 * awaited, and a non-null reply's URL is either played through NAudioPlayerUtil or saved through
 * PyeTools.DownloadSave. The login window instead loads a QR login page in an embedded browser and
 * passes the returned code to Login.GetOpenid.
 */
namespace sylelix.UserComponent {
    public partial class WxLogin : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Found once, when the window is constructed, as the first open window of type MainWindow;
        /// if no MainWindow is open at that moment the field stays null.
        /// </summary>
        private MainWindow _mainWindow = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<System.Windows.Window>(System.Windows.Application.Current.Windows), window => window is MainWindow) as MainWindow;

        public WxLogin() {
            InitializeComponent();
            // After the user scans and confirms, the page redirects back with a code query
            // parameter, and the LoadCompleted handler below watches for that redirect.
            string loginUrl = "https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_WECHAT_APP_ID&redirect_uri=http%3a%2f%2fwww.dubbing.example&response_type=code&scope=snsapi_login&state=123456#wechat_redirect";
            webBrowser.Navigate(new System.Uri(loginUrl));
            // Script-error suppression is applied again after every navigation, not only the
            // first, so each page the browser lands on gets it.
            webBrowser.Navigated += (s, e) => {
                sylelix.Utils.Login.SuppressScriptErrors(webBrowser, true);
            };
            webBrowser.LoadCompleted += (sender, args) => {
                // Every completed page load is checked, including the QR page itself, which
                // carries no code yet.
                string currentUrl = webBrowser.Source.ToString();
                string code = sylelix.Utils.PyeTools.GetQueryString("code", currentUrl);
                // Any result other than the empty string counts as a returned code; otherwise the
                // window stays open and waits for the next page load.
                if (code != string.Empty) {
                    // The window is closed first, so the code exchange in GetOpenid runs after the
                    // login window is gone.
                    Close();
                    sylelix.Utils.Login.GetOpenid(code);
                }
            };
        }
    }
}
namespace sylelix.UserComponent.ToolsComponent {
    public partial class AddBgm : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Seconds the background music plays before the original audio starts, as worded in
        /// delayDesc; set only by DelayChanged and sent as beforeTextTime in milliseconds.
        /// </summary>
        private int Delay;
        /// <summary>
        /// Seconds the background music keeps playing after the original audio ends, set by
        /// ContinuationChanged.
        /// </summary>
        private int Continuation;
        private int TotalTime;
        private MainWindow _mainWindow = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<System.Windows.Window>(System.Windows.Application.Current.Windows), window => window is MainWindow) as MainWindow;
        /// <summary>
        /// File URLs returned by UpdateFile; the empty string means nothing has been chosen, and
        /// both preview and export refuse to run until both are set.
        /// </summary>
        private string SelectAudioUrl = "";
        private string SelectBgmUrl = "";
        private string AudioUrl = "";
        /// <summary>
        /// Volumes are kept as strings because they go straight into the request JSON; each starts
        /// at "1" and is replaced by the whole-number slider value.
        /// </summary>
        private string AudioVolume = "1";
        private string BgmVolume = "1";

        public AddBgm() {
            InitializeComponent();
        }

        /// <summary>
        /// Preview path: validates both selections, then asks StartWork to play the result instead
        /// of saving it.
        /// </summary>
        private void ClickAution(object sender, System.Windows.RoutedEventArgs e) {
            if (SelectAudioUrl == "") {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            if (SelectBgmUrl == "") {
                System.Windows.MessageBox.Show("请选择背景音乐...");
                return;
            }
            StartWork(1);
        }

        /// <summary>
        /// Export path: the same checks as preview, but StartWork saves the result to disk.
        /// </summary>
        private void ClickExport(object sender, System.Windows.RoutedEventArgs e) {
            if (SelectAudioUrl == "") {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            if (SelectBgmUrl == "") {
                System.Windows.MessageBox.Show("请选择背景音乐...");
                return;
            }
            StartWork(2);
        }

        /// <summary>
        /// Type 1 plays the processed audio; any other value downloads it. Both paths send workType
        /// 6 with the two file URLs and the timing settings.
        /// </summary>
        private async void StartWork(int Type) {
            _mainWindow.ShowLoading();
            // Summed in seconds and sent in milliseconds: with Delay 3, Continuation 2 and
            // TotalTime 0, musicSeconds becomes 5000 and beforeTextTime 3000.
            int totalSeconds = Delay + Continuation + TotalTime;
            Newtonsoft.Json.Linq.JObject result = await sylelix.Api.RequestApi.SmallTools(new Newtonsoft.Json.Linq.JObject {
                { "bgmurl", SelectBgmUrl },
                { "volume", AudioVolume },
                { "bgmVolume", BgmVolume },
                { "musicSeconds", totalSeconds * 1000 },
                { "beforeTextTime", Delay * 1000 },
                { "mp3url", SelectAudioUrl },
                { "workType", 6 }
            });
            // The overlay is hidden before the reply is inspected, so it also closes when the
            // result is null.
            _mainWindow.CloseLoading();
            // A null reply does nothing further; the user keeps the current selections and can try
            // again.
            if (result != null) {
                AudioUrl = result["mp3Url"].ToString();
                if (Type == 1) {
                    PlayAudio(AudioUrl);
                } else {
                    // The saved name is the selected audio's display name plus a "_3" suffix.
                    sylelix.Utils.PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_3");
                }
            }
        }
        
        private void PlayAudio(string Url) {
            sylelix.Utils.NAudioPlayerUtil.Instance.Play(Url, false);
        }

        /// <summary>
        /// Selection is gated: no stored user id opens the login popup, and an isinsvip value other
        /// than "1" opens the SVIP popup. The value "FileNameIsNo" from the picker means nothing
        /// was chosen, and the previous selection is kept.
        /// </summary>
        private void ClickSelect(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (string.IsNullOrEmpty(sylelix.Utils.UserInfo.GetSettingString("userid"))) {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (sylelix.Utils.UserInfo.GetSettingString("isinsvip") != "1") {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            System.Collections.Generic.Dictionary<string, string> file = sylelix.Utils.UpdateFile.UpdateSingleType("mp3");
            if (file["FileName"] != "FileNameIsNo") {
                SelectAudioUrl = file["FileUrl"];
                OneAudio.Text = file["FileName"];
            }
        }

        /// <summary>
        /// Same gate and picker as ClickSelect, but it fills the background-music URL and the
        /// TwoAudio label.
        /// </summary>
        private void ClickSelect2(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (string.IsNullOrEmpty(sylelix.Utils.UserInfo.GetSettingString("userid"))) {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (sylelix.Utils.UserInfo.GetSettingString("isinsvip") != "1") {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            System.Collections.Generic.Dictionary<string, string> file = sylelix.Utils.UpdateFile.UpdateSingleType("mp3");
            if (file["FileName"] != "FileNameIsNo") {
                SelectBgmUrl = file["FileUrl"];
                TwoAudio.Text = file["FileName"];
            }
        }

        private void PauseOriVoiumChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            // The slider value is truncated to a whole number, so 1.9 is stored and displayed as
            // "1".
            AudioVolume = ((int)audioSlider.Value).ToString();
            oriText.Text = AudioVolume + "倍";
        }

        private void PauseBgmVoiumChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            BgmVolume = ((int)bgmSlider.Value).ToString();
            bgmText.Text = BgmVolume + "倍";
        }

        private void DelayChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            // Updates the stored delay, its short label and the longer description together, so
            // the text always matches what will be sent.
            Delay = (int)delaySlider.Value;
            delayText.Text = Delay.ToString() + "秒";
            delayDesc.Text = "原声播放延迟（背景音乐播放" + Delay.ToString() + "秒后开始播放原声）";
        }

        private void ContinuationChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            // Keeps Continuation and both of its labels in step with the slider.
            Continuation = (int)continuationSlider.Value;
            continuationText.Text = Continuation.ToString() + "秒";
            continuationSliderDesc.Text = "背景音乐续播（原声播放结束" + Continuation.ToString() + "秒后背景音乐停止）";
        }
    }
    public partial class Extract : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Channel choice sent to the server: 0, 1 or 2 from the three type buttons, and 0 until
        /// one is clicked.
        /// </summary>
        private int channels;
        private MainWindow _mainWindow = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<System.Windows.Window>(System.Windows.Application.Current.Windows), window => window is MainWindow) as MainWindow;
        private string SelectAudioUrl = "";
        private string AudioUrl = "";
        /// <summary>
        /// Defaults of 8000 Hz and 32 kbit/s apply until the sliders are moved; the labels show
        /// them as "hz" and "k".
        /// </summary>
        private int sampleRate = 8000;
        private int bitRate = 32;

        public Extract() {
            InitializeComponent();
        }

        private void ClickAution(object sender, System.Windows.RoutedEventArgs e) {
            if (SelectAudioUrl == "") {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            StartWork(1);
        }

        private void ClickExport(object sender, System.Windows.RoutedEventArgs e) {
            if (SelectAudioUrl == "") {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            StartWork(2);
        }

        /// <summary>
        /// Sends workType 2 with the channel, sampling-rate and bit-rate settings; Type 1 plays the
        /// reply's mp3Url, and any other value saves it.
        /// </summary>
        private async void StartWork(int Type) {
            _mainWindow.ShowLoading();
            Newtonsoft.Json.Linq.JObject result = await sylelix.Api.RequestApi.SmallTools(new Newtonsoft.Json.Linq.JObject {
                { "channels", channels },
                { "samplingRate", sampleRate },
                { "bitRate", bitRate },
                { "mp3url", SelectAudioUrl },
                { "workType", 2 }
            });
            _mainWindow.CloseLoading();
            if (result != null) {
                AudioUrl = result["mp3Url"].ToString();
                if (Type == 1) {
                    PlayAudio(AudioUrl);
                } else {
                    // The saved name is the selected file's display name with a "_修改" suffix.
                    sylelix.Utils.PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_修改");
                }
            }
        }
        
        private void PlayAudio(string Url) {
            sylelix.Utils.NAudioPlayerUtil.Instance.Play(Url, false);
        }

        private void ClickSelect(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (string.IsNullOrEmpty(sylelix.Utils.UserInfo.GetSettingString("userid"))) {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (sylelix.Utils.UserInfo.GetSettingString("isinsvip") != "1") {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            System.Collections.Generic.Dictionary<string, string> file = sylelix.Utils.UpdateFile.UpdateSingleType("mp3");
            if (file["FileName"] != "FileNameIsNo") {
                SelectAudioUrl = file["FileUrl"];
                OneAudio.Text = file["FileName"];
            }
        }

        /// <summary>
        /// The three type handlers map their buttons to channels 0, 1 and 2 in order.
        /// </summary>
        private void ClickType1(object sender, System.Windows.RoutedEventArgs e) {
            channels = 0;
        }

        private void ClickType2(object sender, System.Windows.RoutedEventArgs e) {
            channels = 1;
        }

        private void ClickType3(object sender, System.Windows.RoutedEventArgs e) {
            channels = 2;
        }

        private void cyChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            // The slider value is truncated to an int before it is stored and shown.
            sampleRate = (int)cySlider.Value;
            cyText.Text = sampleRate.ToString() + "hz";
        }

        private void btChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e) {
            bitRate = (int)btSlider.Value;
            btText.Text = bitRate.ToString() + "k";
        }
    }
    public partial class ExtractAudio : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Length of the selected file, read locally when it is chosen and sent as endTime so that
        /// the whole track is extracted.
        /// </summary>
        private int TotalMilliseconds;
        private MainWindow _mainWindow = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<System.Windows.Window>(System.Windows.Application.Current.Windows), window => window is MainWindow) as MainWindow;
        private string SelectAudioUrl = "";

        public ExtractAudio() {
            InitializeComponent();
        }

        private void ClickSelect(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (string.IsNullOrEmpty(sylelix.Utils.UserInfo.GetSettingString("userid"))) {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (sylelix.Utils.UserInfo.GetSettingString("isinsvip") != "1") {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            // Uses the same login and SVIP gate as the other panels, but asks the picker for mp4
            // files.
            System.Collections.Generic.Dictionary<string, string> file = sylelix.Utils.UpdateFile.UpdateSingleType("mp4");
            if (file["FileName"] != "FileNameIsNo") {
                SelectAudioUrl = file["FileUrl"];
                OneAudio.Text = file["FileName"];
                // The reader is opened only to read the file's duration and is disposed right away
                // by the using block; a 90.5-second file gives 90500.
                using (NAudio.Wave.AudioFileReader reader = new NAudio.Wave.AudioFileReader(SelectAudioUrl)) {
                    TotalMilliseconds = (int)reader.TotalTime.TotalMilliseconds;
                }
            }
        }

        /// <summary>
        /// This panel has no preview: it requests workType 5 over the range from 0 to
        /// TotalMilliseconds and saves the reply as mp3 with a "_音频提取" suffix.
        /// </summary>
        private async void ClickExport(object sender, System.Windows.RoutedEventArgs e) {
            if ("" == SelectAudioUrl) {
                System.Windows.MessageBox.Show("请先选择视频...");
                return;
            }
            _mainWindow.ShowLoading();
            Newtonsoft.Json.Linq.JObject result = await sylelix.Api.RequestApi.SmallTools(new Newtonsoft.Json.Linq.JObject {
                { "mp3url", SelectAudioUrl },
                { "startTime", 0 },
                { "endTime", TotalMilliseconds },
                { "workType", 5 }
            });
            _mainWindow.CloseLoading();
            if (result != null) {
                sylelix.Utils.PyeTools.DownloadSave(result["mp3Url"].ToString(), "mp3", OneAudio.Text + "_音频提取");
            }
        }
    }
    public partial class Format : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private MainWindow _mainWindow = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<System.Windows.Window>(System.Windows.Application.Current.Windows), window => window is MainWindow) as MainWindow;
        private string SelectAudioUrl = "";
        /// <summary>
        /// Target format, sent as audioType and also used as the saved file's extension, so the
        /// download is named with the requested type.
        /// </summary>
        private string FormatType = "aac";
        private string AudioUrl = "";

        public Format() {
            InitializeComponent();
            FormatType = "aac";
        }

        private void ClickSelect(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (string.IsNullOrEmpty(sylelix.Utils.UserInfo.GetSettingString("userid"))) {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (sylelix.Utils.UserInfo.GetSettingString("isinsvip") != "1") {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            System.Collections.Generic.Dictionary<string, string> file = sylelix.Utils.UpdateFile.UpdateSingleType("mp3");
            if (file["FileName"] != "FileNameIsNo") {
                SelectAudioUrl = file["FileUrl"];
                OneAudio.Text = file["FileName"];
            }
        }

        /// <summary>
        /// Sends workType 3 with the chosen format; a non-null reply is saved under the display
        /// name with "2" appended.
        /// </summary>
        private async void ClickExport(object sender, System.Windows.RoutedEventArgs e) {
            if ("" == SelectAudioUrl) {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            _mainWindow.ShowLoading();
            Newtonsoft.Json.Linq.JObject result = await sylelix.Api.RequestApi.SmallTools(new Newtonsoft.Json.Linq.JObject {
                { "audioType", FormatType },
                { "mp3url", SelectAudioUrl },
                { "workType", 3 }
            });
            _mainWindow.CloseLoading();
            if (result != null) {
                AudioUrl = result["mp3Url"].ToString();
                sylelix.Utils.PyeTools.DownloadSave(AudioUrl, FormatType, OneAudio.Text + "2");
            }
        }

        /// <summary>
        /// The five type handlers set the target format to aac, mov, wav, flac and m4a in order.
        /// </summary>
        private void ClickType1(object sender, System.Windows.RoutedEventArgs e) {
            FormatType = "aac";
        }

        private void ClickType2(object sender, System.Windows.RoutedEventArgs e) {
            FormatType = "mov";
        }

        private void ClickType3(object sender, System.Windows.RoutedEventArgs e) {
            FormatType = "wav";
        }

        private void ClickType4(object sender, System.Windows.RoutedEventArgs e) {
            FormatType = "flac";
        }

        private void ClickType5(object sender, System.Windows.RoutedEventArgs e) {
            FormatType = "m4a";
        }
    }
    public partial class Loading : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        /// <summary>
        /// Contains no logic beyond loading its markup.
        /// </summary>
        public Loading() {
            InitializeComponent();
        }
    }
    public partial class Md5 : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector {
        private string SelectVideoUrl = "";
        private MainWindow _mainWindow = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Cast<System.Windows.Window>(System.Windows.Application.Current.Windows), window => window is MainWindow) as MainWindow;

        public Md5() {
            InitializeComponent();
        }

        private void ClickSelect(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (string.IsNullOrEmpty(sylelix.Utils.UserInfo.GetSettingString("userid"))) {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            // This gate differs from the other panels: either vipStatus or isinsvip equal to "1"
            // is enough, and a failed check opens ShowVipPopup rather than the SVIP popup.
            if (sylelix.Utils.UserInfo.GetSettingString("vipStatus") != "1" && sylelix.Utils.UserInfo.GetSettingString("isinsvip") != "1") {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            System.Collections.Generic.Dictionary<string, string> file = sylelix.Utils.UpdateFile.UpdateSingleType("mp4");
            if (file["FileName"] != "FileNameIsNo") {
                SelectVideoUrl = file["FileUrl"];
                OneAudio.Text = file["FileName"];
            }
        }

        private async void ClickExport(object sender, System.Windows.RoutedEventArgs e) {
            if (SelectVideoUrl == "") {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            _mainWindow.ShowLoading();
            // Uses the Md5modify endpoint instead of SmallTools; the request field is reqUrl, and
            // the reply's URL is read from resUrl rather than mp3Url.
            Newtonsoft.Json.Linq.JObject result = await sylelix.Api.RequestApi.Md5modify(new Newtonsoft.Json.Linq.JObject {
                { "reqUrl", SelectVideoUrl }
            });
            _mainWindow.CloseLoading();
            if (result != null) {
                // The reply is saved as mp4 under the display name with a "_md5修改" suffix.
                sylelix.Utils.PyeTools.DownloadSave(result["resUrl"].ToString(), "mp4", OneAudio.Text + "_md5修改");
            }
        }
    }
}
