/*
 * Builds a spoken dialogue out of synthesized voice lines. The user types text and picks a voice,
 * a side and a speed, and each added line is synthesized through the remote API right away. Each
 * line is kept with its audio URL in an observable list that the view is bound to. Voice and
 * background-music picks arrive through the Delegate_* hooks subscribed in the constructor; these
 * replace the current voice or music and refresh the labels. Preview and final synthesis both take
 * a fresh task id, resynthesize every line in order as frames of that task, then ask for the
 * joined audio. Preview plays that audio, while final synthesis passes it to the main window.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using py.Models;
using py.Utils;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace py.Views
{
    /// <summary>
    /// DialogueDubbing.xaml 的交互逻辑
    /// </summary>
    public partial class DialogueDubbing : UserControl
    {
        /// <summary>
        /// The text box's current selection, kept up to date by Text_SelectionChanged.
        /// PolyphonicWord only acts when it is exactly one character long.
        /// </summary>
        String selectedText = "";//选择的文本
        /// <summary>
        /// The last background music picked. It stays null until a pick arrives, and SplitText and
        /// PrePlay then treat it as no music.
        /// </summary>
        public BackgroundMusicModel backgroundMusicModel;
        /// <summary>
        /// The current voice, shown on load when nothing has been picked yet. Picks replace it with
        /// a new instance rather than editing it, so each added line keeps the voice it was added
        /// with.
        /// </summary>
        private AnchorModel anchorModel = new AnchorModel("tx_101018", "智靖", "https://cdn.dubbing.example/app/anchor_icon1/man_153.png","0","0", "", "", "");
        /// <summary>
        /// Looked up once at construction; it stays null if no MainWindow is open yet. Used to open
        /// the voice picker, music picker, login, VIP and loading views.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        /// <summary>
        /// The dialogue lines in display order. This order is also the frame order that PrePlay and
        /// ShowSynth send to the server.
        /// </summary>
        private ObservableCollection<DialogueAnchor> dialogueAnchors = new ObservableCollection<DialogueAnchor>();
        public DialogueDubbing()
        {
            InitializeComponent();
            // Keeps the text box at 80% of the control's width whenever the control is resized.
            this.SizeChanged += DialogueDubbing_SizeChanged;
            dialogueAnchorList.ItemsSource = dialogueAnchors;
            this.Loaded += DialogueDubbing_Loaded;
            this.DataContext = new DialogueDubbingViewModel();

            // A voice picked from the normal list becomes a non-emotion voice. Its issvip flag is
            // copied from the pick, and AddDialogueAnchor checks that flag.
            Delegate_DubbingAnchor.Get += (DubbingAnchorModel dubbingAnchorModel_) =>
            {
                anchorModel = new AnchorModel(dubbingAnchorModel_.id, dubbingAnchorModel_.name, dubbingAnchorModel_.icon, dubbingAnchorModel_.issvip, "0", "", "","");
                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorModel_.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchorModel_.name;
                anchorName.ToolTip = dubbingAnchorModel_.name;
            };
            // An emotion sample carries a degree and a style, which Synth sends only when
            // isEmotion is not "0". The label joins both names: anchor "A" with sample "calm"
            // shows "A-calm".
            Delegate_DubbingAnchorSample.Get += (DubbingAnchorSampleModel dubbingAnchorSampleModel_) =>
            {
                anchorModel = new AnchorModel(dubbingAnchorSampleModel_.id, dubbingAnchorSampleModel_.name, dubbingAnchorSampleModel_.icon, "1", "1", dubbingAnchorSampleModel_.name, dubbingAnchorSampleModel_.degree, dubbingAnchorSampleModel_.style);
                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorSampleModel_.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchorSampleModel_.anchorName + "-" + dubbingAnchorSampleModel_.name;
                anchorName.ToolTip = dubbingAnchorSampleModel_.anchorName + "-" + dubbingAnchorSampleModel_.name;
            };

            // Both music hooks behave the same way: they store the pick and show its name.
            Delegate_BackgroundMusic.Get += (BackgroundMusicModel backgroundMusicModel_) =>
            {
                backgroundMusicModel = backgroundMusicModel_;
                backgroundMusicName.Text = backgroundMusicModel_.name;
            };

            Delegate_BackgroundMusic_.Get += (BackgroundMusicModel backgroundMusicModel_) =>
            {
                backgroundMusicModel = backgroundMusicModel_;
                backgroundMusicName.Text = backgroundMusicModel_.name;
            };
            // When the dialogue player reports that it has stopped, all players are disposed and
            // the play button returns to idle.
            Delegate_DialoguePlayStopped.Get += (string text) => {
                Playing(null,null);
            };
        }

        /// <summary>
        /// Resets the play button to idle. The default voice is only filled in when the label is
        /// still empty, so a voice picked before load (or a later reload) is not overwritten.
        /// </summary>
        private void DialogueDubbing_Loaded(object sender, RoutedEventArgs e)
        {
            ChangePlayStatus("-1");
            if (anchorName.Text == "") {
                anchorIcon.ImageSource = new BitmapImage(new Uri(anchorModel.icon, UriKind.Absolute));
                anchorName.Text = anchorModel.name;
                anchorName.ToolTip = anchorModel.name;
            }

        }

        private void DialogueDubbing_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Double width = this.ActualWidth;
            text.Width = width * 0.8;
        }

        /// <summary>
        /// Closes the SVIP prompt and opens the voice picker. Any preview audio from the general
        /// player is stopped before the picker opens.
        /// </summary>
        private void ShowAnchor(object sender, RoutedEventArgs e)
        {
            showSvipSavePopup.IsOpen = false;
            _mainWindow.ShowDubbingAnchor();
            NAudioPlayerUtil.Instance.Dispose();
        }

        private void ShowBackground(object sender, RoutedEventArgs e)
        {
            _mainWindow.ShowBackgroundMusic();
            NAudioPlayerUtil.Instance.Dispose();
        }

        /// <summary>
        /// Auditions one line using the URL that Synth stored on it. The status goes to loading and
        /// then straight to playing once Play returns.
        /// </summary>
        private void DialogueAudition(object sender, RoutedEventArgs e)
        {
            if (!CheckAudioDevice())
            {
                return;
            }
            ChangePlayStatus("0");
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;
            NAudioDialoguePlayerUtil.Instance.Play(dialogueAnchor.url);
            ChangePlayStatus("1");
        }
        /// <summary>
        /// The first line (index 0) cannot move up. Removing an item and reinserting it one slot
        /// earlier swaps it with the line above. For example, moving C in [A,B,C] gives [A,B] and
        /// then [A,C,B].
        /// </summary>
        private void DialogueUpMove(object sender, RoutedEventArgs e)
        {
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;
            Int32 index = dialogueAnchors.IndexOf(dialogueAnchor);
            if (index > 0 && index <= dialogueAnchors.Count - 1)
            {
                dialogueAnchors.RemoveAt(index);
                dialogueAnchors.Insert(index - 1, dialogueAnchor);
            }
        }
        /// <summary>
        /// The last line cannot move down, and a line that is not found (index -1) is ignored. For
        /// example, moving A in [A,B,C] gives [B,C] and then [B,A,C].
        /// </summary>
        private void DialogueDownMove(object sender, RoutedEventArgs e)
        {
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;
            Int32 index = dialogueAnchors.IndexOf(dialogueAnchor);
            if (index >= 0 && index < dialogueAnchors.Count - 1)
            {
                dialogueAnchors.RemoveAt(index);
                dialogueAnchors.Insert(index + 1, dialogueAnchor);
            }
        }
        /// <summary>
        /// Copies the line's stored text, which was already filtered when the line was added.
        /// </summary>
        private void DialogueCopy(object sender, RoutedEventArgs e)
        {
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;
            Clipboard.SetDataObject(dialogueAnchor.text);
        }
        /// <summary>
        /// The bounds check makes a line that is no longer in the list (index -1) a no-op.
        /// </summary>
        private void DialogueDelete(object sender, RoutedEventArgs e)
        {
            DialogueAnchor dialogueAnchor = (sender as FrameworkElement).DataContext as DialogueAnchor;
            Int32 index = dialogueAnchors.IndexOf(dialogueAnchor);
            if (index >= 0 && index <= dialogueAnchors.Count - 1)
            {
                dialogueAnchors.RemoveAt(index);
            }
        }
        /// <summary>
        /// Asks for confirmation before removing every line.
        /// </summary>
        private void ClearDialogueAnchors(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = System.Windows.MessageBox.Show("是否确定清空文本？", "培音", MessageBoxButton.YesNo);
            if (result != MessageBoxResult.Yes)
            {
                return;
            }
            dialogueAnchors.Clear();
            dialogueAnchorList.ItemsSource = dialogueAnchors;
            dialogueAnchorList.UpdateLayout();
        }
        /// <summary>
        /// Filtered text of up to 300 characters becomes a single local frame. Longer text, for
        /// example 301 characters, goes to the split endpoint, which returns the frame count,
        /// per-frame URIs and a task id. The MP3 URL array is sized to the frame count and left
        /// empty. The music URL is "" when no music is picked.
        /// </summary>
        private async Task<SplitDataModel> SplitText()
        {
            string text_filter =
                    Utils.FilterTextUtil.filterText(this.text.Text);
            SplitDataModel splitDataModel;
            if (text_filter.Length <= 300)
            {
                splitDataModel = new SplitDataModel(1, 1, 1, new string[] { text_filter }, new string[1], "", backgroundMusicModel == null ? "" : backgroundMusicModel.url, "");
            }
            else
            {
                JObject jObject = new JObject
                {
                    { "text", text_filter }
                };
                JObject splitResult = await RequestApi.SplitText(jObject);
                int totalFrames = (int)splitResult["totalFrames"];
                var serverUris = splitResult["serverUri"].Select(j => (string)j).OfType<string>().ToArray();
                var ossMp3Urls = new string[totalFrames];
                var taskId = splitResult["taskId"].ToString();
                splitDataModel = new SplitDataModel(1, 1, totalFrames, serverUris, ossMp3Urls, taskId, backgroundMusicModel == null ? "" : backgroundMusicModel.url,"");
            }
            return splitDataModel;

        }
        /// <summary>
        /// Sends the split request with empty text and returns only its taskId. PrePlay and
        /// ShowSynth take a new one on each run to group that run's frames.
        /// </summary>
        private async Task<string> GetTaskId()
        {
            JObject jObject = new JObject
            {
                { "text", "" }
            };
            JObject splitResult = await RequestApi.SplitText(jObject);
            string taskId = splitResult["taskId"].ToString();
            return taskId;
        }
        /// <summary>
        /// Checks run in this order: login, non-empty text, an SVIP voice needing SVIP membership,
        /// then length limits. On success the line is added, synthesized, and the side toggles for
        /// the next line.
        /// </summary>
        private async void AddDialogueAnchor(object sender, RoutedEventArgs e)
        {
            if (Utils.UserInfo.GetSettingString("userid") == null || Utils.UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if ("" == this.text.Text)
            {
                System.Windows.MessageBox.Show("请输入配音内容");
                return;
            }
            if (anchorModel.issvip == "1" && Utils.UserInfo.GetSettingString("isinsvip") != "1")
            {
                showSvipSavePopup.IsOpen = true;
                return;
            }
            // Length adds the stored (filtered) texts of the existing lines to the raw length of
            // the new text. For example, a non-SVIP user with 4,800 stored and 300 typed reaches
            // 5,100 and is refused. An SVIP user with 9,900 plus 200 reaches 10,100 and hits the
            // second limit.
            var length = 0;
            for (var i = 0; i < dialogueAnchors.Count; i++)
            {
                length = length + dialogueAnchors[i].text.Length;
            }
            if (Utils.UserInfo.GetSettingString("isinsvip") != "1" && length + this.text.Text.Length > 5000)
            {
                System.Windows.MessageBox.Show("非超级会员限制5000字");
                return;
            }
            if (length + this.text.Text.Length > 10000)
            {
                System.Windows.MessageBox.Show("超级会员限制10000字");
                return;
            }
            _mainWindow.ShowLoadingSynth();
            // The line is added before synthesis because Synth reads dialogueAnchors.Last(). Way
            // is "0" for the left side and "1" for the right. Speed is the slider value rounded by
            // Convert.ToInt32, which rounds halves to even, so 2.5 becomes 2.
            dialogueAnchors.Add(new DialogueAnchor()
            {
                way = leftWay.IsChecked == true ? "0" : "1",
                text = Utils.FilterTextUtil.filterText(this.text.Text),
                speed = Convert.ToInt32(speechSpeed.Value).ToString(),
                anchorModel = anchorModel
            });
            Boolean isSuccess = await Synth();
            _mainWindow.CloseLoadingSynth();
            // A line whose synthesis failed has no audio, so it is taken out again and the typed
            // text is kept.
            if (!isSuccess)
            {
                dialogueAnchors.RemoveAt(dialogueAnchors.Count - 1);
                return;
            }
            dialogueAnchorList.ItemsSource = dialogueAnchors;
            dialogueAnchorList.UpdateLayout();
            // Alternating sides lets consecutive lines default to opposite speakers.
            if (leftWay.IsChecked == true)
            {
                leftWay.IsChecked = false;
                rightWay.IsChecked = true;
            }
            else
            {
                leftWay.IsChecked = true;
                rightWay.IsChecked = false;
            }
            // The input is cleared only after synthesis succeeds.
            this.text.Text = "";
        }
        /// <summary>
        /// Needs at least one line, a login and an active audio output. Each line is resynthesized
        /// in sequence under one task id. Any failure puts the button back to idle; otherwise the
        /// joined audio plays.
        /// </summary>
        private async void PrePlay(object sender, RoutedEventArgs e)
        {
            if (dialogueAnchors.Count == 0)
            {
                System.Windows.MessageBox.Show("请输入配音内容");
                return;
            }
            if (Utils.UserInfo.GetSettingString("userid") == null || Utils.UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (!CheckAudioDevice())
            {
                return;
            }
            ChangePlayStatus("0");
            string taskId = await GetTaskId();
            for (int i = 0; i < dialogueAnchors.Count; i++)
            {
                // Frames are sent as 0-based strings with the total count. Three lines become
                // frames "0", "1" and "2" of "3".
                Boolean isSuccess = await Synth_out(i.ToString(), dialogueAnchors.Count.ToString(), taskId, dialogueAnchors[i]);
                if (!isSuccess)
                {
                    ChangePlayStatus("-1");
                    return;
                }
                // The join is requested only on the last iteration, so it follows the acceptance
                // of every frame.
                if (i == dialogueAnchors.Count - 1)
                {
                    string ossMp3Url = await getIntactUrl(dialogueAnchors.Count, taskId);
                    // An empty URL means getIntactUrl has already shown its error.
                    if (ossMp3Url == "")
                    {
                        ChangePlayStatus("-1");
                        return;
                    }
                    NAudioDialoguePlayerUtil.Instance.Play(ossMp3Url);
                    // Background music plays on its own player alongside the dialogue.
                    if (backgroundMusicModel != null && backgroundMusicModel.url != "")
                    {
                        NAudioBgmPlayerUtil.Instance.Play(backgroundMusicModel.url);
                    }
                    ChangePlayStatus("1");
                }
            }
        }
        /// <summary>
        /// Stop handler, also called with nulls from ShowSynth and from the player-stopped hook. It
        /// disposes the general, music and dialogue players and sets the button to idle.
        /// </summary>
        private void Playing(object sender, RoutedEventArgs e)
        {
            NAudioPlayerUtil.Instance.Dispose();
            NAudioBgmPlayerUtil.Instance.Dispose();
            NAudioDialoguePlayerUtil.Instance.Dispose();
            ChangePlayStatus("-1");
        }
        private async void PlayStopped()
        {
        }
        /// <summary>
        /// Asks the server to join the task's frames. currentFrame is sent as the last index,
        /// totalFrames-1; for three frames that is 2 of 3. A null response shows a message and
        /// returns "", which both callers treat as failure.
        /// </summary>
        private async Task<string> getIntactUrl(int totalFrames, string taskId)
        {
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1"); //int 无限
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1"); //背景音乐音量比
            advance.Add("textInterval", "1"); //文本间隔
            advance.Add("textVolumeRatio", "1"); //文本音量比
            JObject jObject = new JObject
            {
                { "advance", advance },
                { "currentFrame", totalFrames-1 },
                { "totalFrame", totalFrames },
                { "taskId", taskId },
            };
            JObject audioResult = await RequestApi.ConnectAudio(jObject);
            if (audioResult == null)
            {
                System.Windows.MessageBox.Show("获取完整音频失败，请重试！");
                return "";
            }
            string url = audioResult["intactOssUrl"].ToString();
            return url;
        }
        /// <summary>
        /// Synthesizes only the newest line as frame 0 of 1, using the current voice and the
        /// slider's speed. The task id is the current time as fractional seconds since the Unix
        /// epoch, formatted as a string. On success the returned MP3 URL is stored on that line.
        /// </summary>
        private async Task<Boolean> Synth()
        {
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1"); //int 无限
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1"); //背景音乐音量比
            advance.Add("textInterval", "1"); //文本间隔
            advance.Add("textVolumeRatio", "1"); //文本音量比
            JObject jObject = new JObject
            {
                { "advance", advance },
                { "anchor", anchorModel.id },
                { "anchorVolume", 100 },
                { "speed", Convert.ToInt32(speechSpeed.Value) },
                { "bgMusic", "" },
                { "gender", "" },
                { "isEmotion", anchorModel.isEmotion=="0"?0:1 },
                { "degree", anchorModel.isEmotion=="0"?"":anchorModel.degree },
                { "style", anchorModel.isEmotion=="0"?"":anchorModel.style },
                { "currentFrame", 0 },
                { "totalFrame", 1 },
                { "text", dialogueAnchors.Last().text },
                { "taskId",  (DateTimeOffset.Now - new DateTimeOffset(1970, 1, 1, 0, 0, 0, TimeSpan.Zero)).TotalSeconds.ToString() },
            };
            JObject synthResult = await RequestApi.Synth(jObject);
            // A null response fails without a message. A response that has a code other than "200"
            // shows the server's message and fails. A response with no code at all counts as
            // success.
            if (synthResult == null)
            {
                return false;
            }
            if(synthResult.ContainsKey("code") && "200" != synthResult["code"].ToString())
            {
                System.Windows.MessageBox.Show(synthResult["message"].ToString());
                return false;
            }
            string ossMp3Url = synthResult["ossMp3Url"].ToString();
            dialogueAnchors.Last().url = ossMp3Url;
            return true;
        }
        /// <summary>
        /// Builds the same request as Synth, but from the line's own stored voice and speed, with
        /// the frame number and task id supplied by the caller. Only success is reported back; the
        /// line's stored URL is left as it was.
        /// </summary>
        private async Task<Boolean> Synth_out(string currentFrame, string totalFrame, string taskId, DialogueAnchor dialogueAnchor)
        {
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1"); //int 无限
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1"); //背景音乐音量比
            advance.Add("textInterval", "1"); //文本间隔
            advance.Add("textVolumeRatio", "1"); //文本音量比
            JObject jObject = new JObject
            {
                { "advance", advance },
                { "anchor", dialogueAnchor.anchorModel.id },
                { "anchorVolume", 100 },
                { "speed", dialogueAnchor.speed },
                { "bgMusic", "" },
                { "gender", "" },
                { "isEmotion", dialogueAnchor.anchorModel.isEmotion=="0"?0:1 },
                { "degree", dialogueAnchor.anchorModel.isEmotion=="0"?"":dialogueAnchor.anchorModel.degree },
                { "style", dialogueAnchor.anchorModel.isEmotion=="0"?"":dialogueAnchor.anchorModel.style },
                { "currentFrame", currentFrame },
                { "totalFrame", totalFrame },
                { "text", dialogueAnchor.text },
                { "taskId", taskId },
            };
            JObject synthResult = await RequestApi.Synth(jObject);
            if (synthResult == null)
            {
                return false;
            }
            if (synthResult.ContainsKey("code") && "200" != synthResult["code"].ToString())
            {
                System.Windows.MessageBox.Show(synthResult["message"].ToString());
                return false;
            }
            string ossMp3Url = synthResult["ossMp3Url"].ToString();
            return true;
        }
        /// <summary>
        /// Counts active render endpoints through NAudio, and the enumerator is disposed when the
        /// method ends. It returns true when at least one exists; otherwise it shows a message and
        /// returns false.
        /// </summary>
        public Boolean CheckAudioDevice()
        {
            using var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();
            var list = enumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render,
                NAudio.CoreAudioApi.DeviceState.Active);
            if (list.Count > 0)
            {
                return true;
            }
            else
            {
                System.Windows.MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
            }
            return false;
        }

        /// <summary>
        /// "-1" shows the idle play button, "0" the loading indicator and "1" the playing state.
        /// Any other string leaves the visibility unchanged.
        /// </summary>
        private void ChangePlayStatus(string status)
        {
            if (status == "-1")
            {
                prePlay.Visibility = System.Windows.Visibility.Visible;
                playLoading.Visibility = System.Windows.Visibility.Collapsed;
                playing.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (status == "0")
            {
                prePlay.Visibility = System.Windows.Visibility.Collapsed;
                playLoading.Visibility = System.Windows.Visibility.Visible;
                playing.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (status == "1")
            {
                prePlay.Visibility = System.Windows.Visibility.Collapsed;
                playLoading.Visibility = System.Windows.Visibility.Collapsed;
                playing.Visibility = System.Windows.Visibility.Visible;
            }
        }
        /// <summary>
        /// Without a user id, the login popup opens. Otherwise access needs vipStatus "1" or
        /// isinsvip "1"; failing both opens the VIP popup.
        /// </summary>
        private Boolean CheckLoginAndVip()
        {
            if (Utils.UserInfo.GetSettingString("userid") == null || Utils.UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            else if (Utils.UserInfo.GetSettingString("vipStatus") != "1" && Utils.UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// Without a user id, the login popup opens. SVIP membership is required only when the
        /// current voice's isEmotion is "0".
        /// </summary>
        private Boolean CheckLoginAndSVip()
        {
            if (Utils.UserInfo.GetSettingString("userid") == null || Utils.UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            else if(this.anchorModel.isEmotion == "0" && Utils.UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup_Svip();
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Closes the SVIP prompt that AddDialogueAnchor opens and shows the SVIP purchase popup.
        /// </summary>
        private void ShowSvipPopup(object sender,RoutedEventArgs e)
        {
            showSvipSavePopup.IsOpen = false;
            _mainWindow.ShowVipPopup_Svip();
        }

        /// <summary>
        /// Stops any playback, then runs the same per-frame synthesis and join as PrePlay under a
        /// loading overlay. The overlay is closed on each failure return and on success.
        /// </summary>
        private async void ShowSynth(object sender, RoutedEventArgs e)
        {
            if (dialogueAnchors.Count == 0)
            {
                System.Windows.MessageBox.Show("请输入配音内容");
                return;
            }
            if (Utils.UserInfo.GetSettingString("userid") == null || Utils.UserInfo.GetSettingString("userid") == "")
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            Playing(null, null);
            _mainWindow.ShowLoadingSynth();
            string taskId = await GetTaskId();
            string totalText = "";
            for (int i = 0; i < dialogueAnchors.Count; i++)
            {
                // Each text is followed by a comma, so lines "Hi" and "Bye" give "Hi,Bye,".
                totalText = totalText + dialogueAnchors[i].text + ",";
                Boolean isSuccess = await Synth_out(i.ToString(), dialogueAnchors.Count.ToString(), taskId, dialogueAnchors[i]);
                if (!isSuccess)
                {
                    _mainWindow.CloseLoadingSynth();
                    return;
                }
                if (i == dialogueAnchors.Count - 1)
                {
                    string ossMp3Url = await getIntactUrl(dialogueAnchors.Count, taskId);
                    if (ossMp3Url == "")
                    {
                        _mainWindow.CloseLoadingSynth();
                        return;
                    }
                    _mainWindow.CloseLoadingSynth();
                    // The first line's voice id, name and speed go out with the combined text and
                    // the joined URL before the synthesis view opens.
                    Delegate_TransferData.Send = new TransferData(dialogueAnchors[0].anchorModel.id, dialogueAnchors[0].anchorModel.name, dialogueAnchors[0].speed, totalText, ossMp3Url, "0");
                    _mainWindow.ShowSynth();
                }
            }
        }
        private void CloseNotify(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            notify.Visibility = System.Windows.Visibility.Collapsed;
        }
        

        private void InsertPause(object sender, RoutedEventArgs e)
        {
            InsertPausePopup.IsOpen = true;
        }
        /// <summary>
        /// Works on a single selected character only, and opens the popup only when it has more
        /// than one reading. Each reading adds 35 to both heights, so three readings make the popup
        /// 210 and the border 200.
        /// </summary>
        private void PolyphonicWord(object sender, RoutedEventArgs e)
        {
            if (selectedText.Length == 1)
            {
                ArrayList pinyins = PinyinUtil.GetPinYinArray(selectedText);
                if (pinyins == null)
                {
                    return;
                }
                if (pinyins.Count > 1)
                {
                    PYItems.ItemsSource = pinyins;
                    PinYinPopup.Height = 105 + pinyins.Count * 35;
                    PinYinBorder.Height = 95 + pinyins.Count * 35;
                    PinYinText.Text = "‘" + selectedText + "’";
                    PinYinPopup.IsOpen = true;
                }
            }
            else
            {
                System.Windows.MessageBox.Show("请先指定内容，使用单字进行识别");
            }
        }
        private void SelectedPauseTime(object sender, RoutedEventArgs e)
        {
            // The chosen pause comes from the clicked item's DataContext. It is wrapped in
            // brackets and inserted at the caret, so a value v becomes "[v]".
            string content = (sender as FrameworkElement).DataContext as string;
            text.Text = text.Text.Insert(text.SelectionStart, "[" + content + "]");
            InsertPausePopup.IsOpen = false;
        }
        /// <summary>
        /// Replaces the current selection with the character and the chosen reading, so character
        /// "a" with reading "b" becomes "[a=b]".
        /// </summary>
        private void SelectedPinyin(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                var content = button.Content.ToString();
                PinYinPopup.IsOpen = false;
                text.SelectedText = "[" + selectedText + "=" + content + "]";
            }
        }

        private void Text_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Keeps selectedText in step so that PolyphonicWord and SelectedPinyin see the latest
            // selection.
            TextBox textBox = sender as TextBox;
            selectedText = textBox.SelectedText;
        }
    }

}
