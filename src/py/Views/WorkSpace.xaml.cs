/*
 * Runs the dubbing workspace. A TextBox holds the script, and a TextBlock underneath copies its
 * text through a binding so both share the same character indexes; that TextBlock colours bracket
 * markers (pauses, polyphone readings) and, during playback, the segment being read. Preview,
 * selection audition and full synthesis each fill the shared static splitData, then call Synth
 * once per frame; Synth posts the voice, speed and frame text and stores the returned audio URL in
 * that frame's slot. In preview, each player-stop event plays the next frame and synthesises the
 * one after it, so synthesis stays one frame ahead of playback. Voice, music and script choices
 * arrive through static delegate events, and ChangePlayStatus switches between the three play
 * buttons.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using py.Models;
using py.Utils;
using QRCoder;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace py.Views
{
    /// <summary>
    /// WorkSpace.xaml 的交互逻辑
    /// </summary>
    public partial class WorkSpace : UserControl
    {
        /// <summary>
        /// Selected text saved on each selection change. The rhotic, polyphone and audition
        /// handlers read this saved value, not the live selection.
        /// </summary>
        private string selectedText = "";

        /// <summary>
        /// Caret offset of the last selection. AuditionSentence starts its highlight search here,
        /// so a repeated phrase is matched at the selected copy and not at an earlier one.
        /// </summary>
        int selectionStart = 0;

        //音色是否是情绪配音
        private bool isEmotionAnchor = false;

        // 传入非情绪配音音色model
        private DubbingAnchorModel dubbingAnchorModel = new DubbingAnchorModel("tx_101018", "智靖", "1", "https://cdn.dubbingapp.example/audio/voicepersion/tx_101018_i.mp3", "大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。", null, null, "1", "1,10,12", "zh", "低音炮,有磁性", "https://cdn.dubbingapp.example/app/anchor_icon1/man_153.png", null, "0", "1", null, false, "0", "0", "0", "", "");

        //传入情绪配音音色Model
        private DubbingAnchorSampleModel dubbingAnchorSampleModel;

        // 传入音乐Model
        public BackgroundMusicModel backgroundMusicModel;

        // 传入切分配音内容Model
        private static SplitDataModel splitData;

        // 获取主窗口
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        /// <summary>
        /// Search cursor shared by two methods. Text_TextChanged resets it to 0 and moves it past
        /// each marker it colours. Text_HighLighting moves it past each segment it reads, so the
        /// next IndexOf finds the next copy of a repeated sentence. Any edit made during playback
        /// therefore resets the read-along position.
        /// </summary>
        private int start = 0;

        public WorkSpace()
        {
            InitializeComponent();

            // Gives the XAML bindings a view model. The code below never reads it.
            this.DataContext = new CommonViewModel();

            // Runs each time the player reports a stop. The value "1" only resets the buttons and
            // releases the background music player. Any other value goes through PlayStopped,
            // which can move on to the next frame.
            Delegate_PlayStopped.Get += (string current) =>
            {
                if ("1" == current)
                {
                    ChangePlayStatus("-1");

                    NAudioBgmPlayerUtil.Instance.Dispose();

                }
                else
                {
                    PlayStopped();
                }
            };

            // The delegate subscriptions are made in the first Loaded, once the control is in the
            // visual tree; Loaded fires again at each navigation back, so the handler takes itself off.
            this.Loaded += WorkSpace_Loaded;
        }

        private async void WorkSpace_Loaded(object sender, RoutedEventArgs e)
        {
            this.Loaded -= WorkSpace_Loaded;
            //选择音色回传数据
            Delegate_DubbingAnchor.Get += (DubbingAnchorModel dubbingAnchorModel_) =>
            {
                dubbingAnchorModel = dubbingAnchorModel_;
                isEmotionAnchor = false;

                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorModel_.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchorModel_.name;
                anchorName.ToolTip = dubbingAnchorModel_.name;
            };
            // An emotion voice sample was chosen. From now on Synth sends this sample's id,
            // degree, style and issrt with isEmotion set to 1, and the label shows "anchor-sample"
            // names.
            Delegate_DubbingAnchorSample.Get += (DubbingAnchorSampleModel dubbingAnchorSampleModel_) =>
            {
                dubbingAnchorSampleModel = dubbingAnchorSampleModel_;
                isEmotionAnchor = true;

                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorSampleModel_.icon, UriKind.Absolute));
                anchorName.Text = $"{dubbingAnchorSampleModel_.anchorName}-{dubbingAnchorSampleModel_.name}";
                anchorName.ToolTip = $"{dubbingAnchorSampleModel_.anchorName}-{dubbingAnchorSampleModel_.name}";
            };

            //选择背景音乐回传数据
            Delegate_BackgroundMusic.Get += (BackgroundMusicModel backgroundMusicModel_) =>
            {
                backgroundMusicModel = backgroundMusicModel_;
                backgroundMusicName.Text = backgroundMusicModel_.name;
            };
            // A second music-selection event with the same effect. Both store the model that
            // SplitText reads for the background-music URL.
            Delegate_BackgroundMusic_.Get += (BackgroundMusicModel backgroundMusicModel_) =>
            {
                backgroundMusicModel = backgroundMusicModel_;
                backgroundMusicName.Text = backgroundMusicModel_.name;
            };

            // 文案回传文本
            Delegate_Text.Get += (string text) =>
            {
                // Assigning Text already raises TextChanged, which recounts characters and
                // recolours markers. checkedMenu_1 is then called on the main window.
                this.text.Text = text;
                _mainWindow.checkedMenu_1();
                Text_TextChanged(null, null);
            };
            Delegate_Anchor.Get += (Edit_Anchor editAnchor) =>
            {
                // A voice is given by id plus name. It is looked up in the voice list cached as
                // JSON under the AnchorDataList setting, and a blank id or name makes this handler
                // do nothing.
                string anchorId = editAnchor.anchorId;
                string anchorName_ = editAnchor.anchorName;
                if (anchorId == null || "" == anchorId || anchorName_ == null || "" == anchorName_)
                {
                    return;
                }
                ObservableCollection<DubbingAnchorModel> anchors = new ObservableCollection<DubbingAnchorModel>();
                try
                {
                    string anchorJson = UserInfo.GetSettingString("AnchorDataList");
                    JArray anchorArray = (JArray)JsonConvert.DeserializeObject(anchorJson);
                    anchors = anchorArray.ToObject<ObservableCollection<DubbingAnchorModel>>();
                }
                catch (Exception ex)
                {
                    // If the cached list is missing or not a JSON array, the message is shown and
                    // the lookup below runs on the empty collection.
                    MessageBox.Show(ex.Message);
                }
                // A voice counts as a match only if both id and name are equal; the first match
                // wins.
                DubbingAnchorModel dubbingAnchor = anchors.FirstOrDefault(anchor => anchor.id == anchorId && anchor.name == anchorName_);
                if (dubbingAnchor == null)
                {
                    return;
                }
                dubbingAnchorModel = dubbingAnchor;
                isEmotionAnchor = false;
                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchor.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchor.name;
                anchorName.ToolTip = dubbingAnchor.name;

            };



        }

        private void Text_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            selectedText = textBox.SelectedText;
            // Read from this.text rather than the sender, although both are the same TextBox.
            selectionStart = this.text.SelectionStart;
        }

        // 停顿插入
        private void InsertPause(object sender, RoutedEventArgs e)
        {
            InsertPausePopup.IsOpen = true;
        }
        // 选中停顿配音插入
        private void SelectedPauseTime(object sender, RoutedEventArgs e)
        {
            var radioButton = sender as FrameworkElement;
            // Each radio button's DataContext is its item string, for example a duration label. It
            // is wrapped in brackets so Text_TextChanged can find it; text containing "秒" is
            // coloured as a pause.
            string dataTime = radioButton.DataContext as string;

            // The marker goes in at the current caret and nothing is replaced. Selecting "1秒"
            // turns "ab|c" into "ab[1秒]c".
            this.text.Text = this.text.Text.Insert(this.text.SelectionStart, $"[{dataTime}]");

            this.InsertPausePopup.IsOpen = false;
            Text_TextChanged(null, null);
        }

        // 儿化音转换
        private void RhoticAccent(object sender, RoutedEventArgs e)
        {
            // Works only on a one-character selection. That character is followed by the "[儿]"
            // marker, so "花" becomes "花[儿]". Longer or empty selections show a hint instead.
            if (selectedText.Length == 1)
            {
                this.text.SelectedText = $"{selectedText}[儿]";
            }
            else
            {
                MessageBox.Show("请先指定内容，使用单字进行转化");
            }

        }

        // 插入多音字
        private void PolyphonicWord(object sender, RoutedEventArgs e)
        {
            if (selectedText.Length == 1)
            {
                // Gets every reading of the selected character. With null or a single reading
                // nothing happens, because there is nothing to choose.
                ArrayList pinyins = PinyinUtil.GetPinYinArray(selectedText);
                if (pinyins == null)
                {
                    return;
                }
                if (pinyins.Count > 1)
                {
                    this.PYItems.ItemsSource = pinyins;
                    // The popup grows 35 pixels for each reading button (button height 30 plus
                    // margin 5). Two readings give a popup of 105+70=175 and a border of
                    // 95+70=165.
                    this.PinYinPopup.Height = 105 + pinyins.Count * 35;
                    this.PinYinBorder.Height = 95 + pinyins.Count * 35;
                    this.PinYinText.Text = "‘" + selectedText + "’";
                    this.PinYinPopup.IsOpen = true;
                }
            }
            else
            {
                MessageBox.Show("请先指定内容，使用单字进行识别");
            }

        }
        //选中拼音
        private void SelectedPinyin(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                string pinyin = button.Content.ToString();
                this.PinYinPopup.IsOpen = false;
                // Replaces the selection with "[char=reading]". The "=" makes Text_TextChanged
                // colour it as a polyphone marker.
                this.text.SelectedText = $"[{selectedText}={pinyin}]";
            }
        }

        // 试听所选句子
        private async void AuditionSentence(object sender, RoutedEventArgs e)
        {
            // Audition needs a selection of 1 to 300 characters, a signed-in user with rights for
            // the current voice, and an active output device. The checks run in that order, so the
            // login prompt comes before the length check.
            if (selectedText.Length < 1)
            {
                MessageBox.Show("请先指定内容，进行试听", "");
                return;
            }
            if (!CheckLoginAndSVip())
                return;

            if (!CheckAudioDevice())
            {
                return;
            }
            if (selectedText.Length > 300)
            {
                MessageBox.Show("试听文本不可超过300字");
                return;
            }
            // Shows the loading button. Every failure path after this calls Playing, which
            // restores the preview button.
            ChangePlayStatus("0");

            // Builds a one-frame job from the filtered selection, with no task id and no
            // background music. Synth fills urlArray[0].
            splitData = new SplitDataModel(1, 1, 1, new string[] { FilterTextUtil.filterText(selectedText) }, new string[1], "", "", "");

            bool isSynthSuccess = await Synth();
            if (!isSynthSuccess)
            {
                Playing(null, null);
                return;
            }
            string readAloudSwitch_ = UserInfo.GetSettingString("ReadAloudSwitch");

            // 设置样式高亮当前朗读文本
            this.tbk.TextEffects.Clear();
            // A local variable that shadows the shared start field, so a selection audition leaves
            // the preview read-along cursor unchanged.
            int start = selectionStart;
            string text_All = this.tbk.Text;
            int currentTextIndex_ = text_All.IndexOf(selectedText, start);
            if (currentTextIndex_ != -1 && readAloudSwitch_ != "False")
            {
                var tex = new TextEffect();
                string readAloudColor = UserInfo.GetSettingString("ReadAloudColor");
                if (readAloudColor != null && readAloudColor != "")
                {
                    // The setting holds a colour string in a form BrushConverter accepts, such as
                    // a colour name or a hex value; an empty setting falls back to blue.
                    tex.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(readAloudColor);
                }
                else
                {
                    tex.Foreground = Brushes.Blue;
                }
                // The highlight covers exactly the selected run, beginning at its first copy at or
                // after the saved caret.
                tex.PositionCount = selectedText.Length;
                tex.PositionStart = currentTextIndex_;
                this.tbk.TextEffects.Add(tex);
            }
            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);
            ChangePlayStatus("1");
        }

        // 显示文案弹出层
        private void ShowCopywritingPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.ShowCopywriting();
        }
        // 显示模板弹出层
        private void ShowTemplatePopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.ShowSampleTemplate();
        }

        // 文本内容发生变化
        public void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Updates the length counter, then rebuilds all marker colours. It is also called
            // directly with null arguments after programmatic edits and on resize.
            if ("" == this.text.Text)
            {

                this.textCount.Text = "0";
            }
            else
            {
                this.textCount.Text = this.text.Text.Length.ToString();
            }
            string PauseSwitch_ = UserInfo.GetSettingString("PauseSwitch");
            string PolyphoneSwitch_ = UserInfo.GetSettingString("PolyphoneSwitch");
            // If both pause and polyphone colouring are switched off, only the old effects are
            // cleared.
            if (PauseSwitch_ == "False" && PolyphoneSwitch_ == "False")
            {
                this.tbk.TextEffects.Clear();
            }
            else
            {
                this.tbk.TextEffects.Clear();
                // Reads from tbk, not the TextBox. TextEffect positions are character offsets into
                // tbk's own text.
                string TextAll = this.tbk.Text;
                start = 0;
                while (start < TextAll.Length)
                {
                    int startIndex = TextAll.IndexOf('[', start);
                    // Finds the next '[' and the first ']' after it. Without a full pair the
                    // method returns, which ends the scan.
                    int endIndex = startIndex == -1 ? -1 : TextAll.IndexOf(']', startIndex);
                    if (startIndex != -1 && endIndex != -1)
                    {
                        var tex = new TextEffect();
                        string highLightingText = TextAll.Substring(startIndex + 1, endIndex - startIndex - 1);
                        // Handles a stray '[' before a real marker. In "a[b[1秒]" the first pair
                        // holds "b[1秒", so the scan restarts at index 2 and then colours "[1秒]" at
                        // positions 3 to 6.
                        if (highLightingText.Contains("["))
                        {
                            start = startIndex + 1;
                        }
                        else
                        {
                            // The polyphone colour is applied first and the pause colour second. A
                            // marker with both "=" and "秒" therefore ends up in the pause colour.
                            if (PolyphoneSwitch_ != "False")
                            {
                                if (highLightingText.Contains("="))
                                {
                                    string PolyphoneColor_ = UserInfo.GetSettingString("PolyphoneColor");
                                    if (PolyphoneColor_ != null && PolyphoneColor_ != "")
                                    {
                                        tex.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(PolyphoneColor_);
                                    }
                                    else
                                    {
                                        tex.Foreground = Brushes.Purple;
                                    }
                                }
                            }
                            if (PauseSwitch_ != "False")
                            {
                                if (highLightingText.Contains("秒"))
                                {
                                    string PauseColor_ = UserInfo.GetSettingString("PauseColor");
                                    if (PauseColor_ != null && PauseColor_ != "")
                                    {
                                        tex.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(PauseColor_);
                                    }
                                    else
                                    {
                                        tex.Foreground = Brushes.Red;
                                    }
                                }
                            }
                            // Markers that match neither rule, such as "[儿]", still get an effect
                            // with no foreground, so they keep the default colour.
                            tex.PositionCount = endIndex - startIndex + 1;
                            tex.PositionStart = startIndex;
                            this.tbk.TextEffects.Add(tex);
                            // Continues right after this marker's ']', so every complete marker is
                            // visited once, from left to right.
                            start = endIndex + 1;
                        }
                    }
                    else
                    {
                        return;
                    }
                }

            }
        }

        //朗读高亮文本显示
        private void Text_HighLighting(int index, string highLightingText)
        {
            string readAloudSwitch_ = UserInfo.GetSettingString("ReadAloudSwitch");
            if (readAloudSwitch_ == "False")
                return;
            this.tbk.TextEffects.Clear();
            if (index == 0)
            {
                start = 0;
            }
            //获取所有文本
            string text_All = this.tbk.Text;
            // Searching from start, not from 0, makes a repeated sentence match the copy after the
            // previous segment.
            int currentTextIndex_ = text_All.IndexOf(highLightingText, start);
            int charCount = 0;
            try
            {
                for (int i = 0; i < this.text.LineCount; i++)
                {
                    int numberOfCharactersInLine = this.text.GetLineText(i).Length; // 包含换行符和空格的宽度
                    charCount = numberOfCharactersInLine + charCount;
                    if (charCount > start)
                    {
                        if (i >= 0 && i < this.text.LineCount)
                        {
                            // 30 matches the TextBlock LineHeight set in the XAML, so line i sits
                            // at 30·i pixels.
                            double lineHeight = 30;
                            double scrollPos = lineHeight * i;
                            scrollViewer.ScrollToVerticalOffset(scrollPos);
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }


            if (currentTextIndex_ != -1)
            {
                var tex = new TextEffect();
                string readAloudColor = UserInfo.GetSettingString("ReadAloudColor");
                if (readAloudColor != null && readAloudColor != "")
                {
                    tex.Foreground = (SolidColorBrush)new BrushConverter().ConvertFrom(readAloudColor);
                }
                else
                {
                    tex.Foreground = Brushes.Blue;
                }
                tex.PositionCount = highLightingText.Length;
                tex.PositionStart = currentTextIndex_;
                this.tbk.TextEffects.Add(tex);
                // Moves the cursor past this segment so the next call searches after it.
                start = currentTextIndex_ + highLightingText.Length;
            }
        }

        // 修改文本段落高亮列表高度
        private void text_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Wrapping changes with the width, so marker effects are rebuilt after a resize.
            Text_TextChanged(sender, null);
        }

        // 隐藏提示文本
        private void CloseNotify(object sender, MouseButtonEventArgs e)
        {
            this.notify.Visibility = Visibility.Hidden;
        }
        // 清除输入文本内容
        private void ClearText(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("是否清空文本", "培音", MessageBoxButton.YesNo);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    // Clearing raises TextChanged anyway; the counter is also set here directly.
                    this.text.Text = "";
                    this.textCount.Text = "0";
                    break;

                case MessageBoxResult.No:
                    break;
            }
        }

        /// <summary>
        /// 文字认输入改变
        /// </summary>
        /// <param name="status"></param>
        public void ChangeTextMaxLength(string status)
        {
            // "1" allows 10000 characters; any other value, null included, sets 5000. The
            // counter's limit label changes too.
            if ("1" == status)
            {
                this.text.MaxLength = 10000;
                this.textMaxLength.Text = "10000";
            }
            else
            {
                this.text.MaxLength = 5000;
                this.textMaxLength.Text = "5000";

            }
        }

        /// <summary>
        /// 显示背景音乐
        /// </summary>
        private void ShowBackground(object sender, RoutedEventArgs e)
        {
            // Closes the SVIP popups, reopens the music picker on the main window, and releases
            // the voice player.
            this.showSvipAnchorPopup.IsOpen = false;
            this.showSvipSavePopup.IsOpen = false;

            _mainWindow.CloseBackgroundMusic();
            _mainWindow.ShowBackgroundMusic();
            NAudioPlayerUtil.Instance.Dispose();
        }

        public void BackgroundMusic_Change(BackgroundMusicModel backgroundMusicModel_)
        {
            this.backgroundMusicName.Text = backgroundMusicModel_.name;
            this.backgroundMusicModel = backgroundMusicModel_;
        }

        //合成配音
        private async void ShowSynth(object sender, RoutedEventArgs e)
        {
            // The script is saved to settings before any check, so it is kept even when synthesis
            // stops early.
            UserInfo.UpdateSettingString("text", this.text.Text);
            //判断是否输出文本
            if ("" == this.text.Text)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }
            //1.判断是否登录
            //2.判断是否会员
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            // Emotion voices, and standard voices marked issvip "1", need isinsvip "1". Otherwise
            // the save-time SVIP popup opens and nothing is sent.
            if ((isEmotionAnchor || dubbingAnchorModel.issvip == "1") && UserInfo.GetSettingString("isinsvip") != "1")
            {
                this.showSvipSavePopup.IsOpen = true;
                return;
            }
            if (!CheckAudioDevice())
                return;
            // Stops any preview first, so the shared splitData can be replaced safely.
            Playing(null, null);
            _mainWindow.ShowLoadingSynth();
            // Splits the script, then synthesises each frame in turn; currentSynthFrame goes up
            // after each success. Any failure closes the loading overlay and returns without
            // sending anything.
            splitData = await SplitText();
            for (int i = 0; i < splitData.totalFrames; i++)
            {
                bool isSynthSuccess = await Synth();
                if (!isSynthSuccess)
                {
                    Playing(null, null);
                    _mainWindow.CloseLoadingSynth();
                    return;
                }
                splitData.currentSynthFrame++;
            }

            // A one-frame job already has its final audio. Longer jobs are joined on the server by
            // getIntactUrl using the task id.
            if (1 == splitData.totalFrames)
            {
                splitData.intactUrl = splitData.urlArray[0];
            }
            else
            {
                bool getIntactUrlSuccess = await getIntactUrl();
                if (!getIntactUrlSuccess)
                {
                    Playing(null, null);
                    _mainWindow.CloseLoadingSynth();
                    return;
                }
            }
            _mainWindow.CloseLoadingSynth();
            String anchorId_ = isEmotionAnchor ? dubbingAnchorSampleModel.id : dubbingAnchorModel.id;
            String anchorName_ = isEmotionAnchor ? dubbingAnchorSampleModel.anchorName : dubbingAnchorModel.name;
            // Convert.ToInt32 rounds the slider value to even, so 2.5 becomes 2 and 3.5 becomes 4.
            // The same rounding is used in Synth, so the speed sent here matches the synthesised
            // audio.
            Delegate_TransferData.Send = new TransferData(anchorId_, anchorName_, Convert.ToInt32(this.speechSpeed.Value).ToString(), this.text.Text, splitData.intactUrl, isEmotionAnchor ? dubbingAnchorSampleModel.issrt : dubbingAnchorModel.issrt);
            _mainWindow.ShowSynth();
        }
        private async Task<bool> getIntactUrl()
        {
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");
            JObject param = new JObject();
            param.Add("advance", advance);
            // currentFrame is the zero-based index of the last frame. For 4 frames the request
            // sends 3 with totalFrame 4.
            param.Add("currentFrame", splitData.totalFrames - 1);
            param.Add("totalFrame", splitData.totalFrames);
            param.Add("taskId", splitData.taskId);
            JObject audioResult = await RequestApi.ConnectAudio(param);
            if (audioResult == null)
            {
                MessageBox.Show("获取完整音频失败，请重试！");
                return false;
            }
            // A non-null reply must contain intactOssUrl; that value becomes the job's full-audio
            // URL.
            string intactUrl = audioResult["intactOssUrl"].ToString();
            splitData.intactUrl = intactUrl;
            return true;
        }
        // 音频设备检查
        public bool CheckAudioDevice()
        {
            // Counts active output endpoints. With none, the user sees a hint and false is
            // returned before any request or loading state.
            using var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();
            var devices = enumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active);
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
        private async Task<SplitDataModel> SplitText()
        {
            string dubbingText = this.text.Text;
            // Scripts of up to 300 characters stay as one local frame. Longer scripts are split by
            // the server, which returns the frame count, the frame texts in serverUri, and a
            // taskId that ties the frames together.
            if (dubbingText.Length <= 300)
            {
                return new SplitDataModel(1, 1, 1, new string[] { dubbingText }, new string[1], "", backgroundMusicModel == null ? "" : backgroundMusicModel.url, "");
            }
            else
            {
                // 文本切分总数
                JObject param = new JObject();
                param.Add("text", dubbingText);
                JObject splitText = await RequestApi.SplitText(param);
                int totalFrames = (int)splitText["totalFrames"];

                // 文本切分数组
                string[] textArray = splitText["serverUri"].Select(j => (string)j).OfType<string>().ToArray();
                // 文本配音文件数
                string[] urlArray = new string[totalFrames];

                string taskId = splitText["taskId"].ToString();
                return new SplitDataModel(1, 1, totalFrames, textArray, urlArray, taskId, backgroundMusicModel == null ? "" : backgroundMusicModel.url, "");
            }
        }

        // 会话播放
        private async void PrePlay(object sender, RoutedEventArgs e)
        {
            UserInfo.UpdateSettingString("text", this.text.Text);
            // Trims trailing line breaks, which changes the TextBox text and raises TextChanged. A
            // script made only of line breaks then counts as empty.
            this.text.Text = this.text.Text.TrimEnd("\r\n".ToCharArray());
            // 判断是否输出文本
            if ("" == this.text.Text)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }
            if (!CheckLoginAndSVip())
                return;
            if (!CheckAudioDevice())
            {
                return;
            }
            ChangePlayStatus("0");


            splitData = await SplitText();
            bool isSynthSuccess = await Synth();
            if (!isSynthSuccess)
            {
                Playing(null, null);
                return;
            }
            // Plays frame one, highlights its text from the top, and starts background music if a
            // URL was set.
            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);
            Text_HighLighting(0, splitData.textArray[0]);
            if (splitData.bgmUrl != null && "" != splitData.bgmUrl)
            {
                NAudioBgmPlayerUtil.Instance.Play(splitData.bgmUrl);
            }
            ChangePlayStatus("1");

            // 1.已切分所有段落，不用再合成；2.合成完成后再进行高亮播放
            if (splitData.totalFrames == 1)
            {
                return;
            }
            // Synthesises frame two while frame one plays. From here PlayStopped keeps synthesis
            // one frame ahead: with 3 frames, the end of frame 1 plays frame 2 and synthesises
            // frame 3, the end of frame 2 plays frame 3, and the end of frame 3 stops the music.
            splitData.currentSynthFrame = 2;
            bool isSynthSuccess_ = await Synth();
            if (!isSynthSuccess_)
            {
                Playing(null, null);
                return;
            }

        }

        /// <summary>
        /// 暂停会话播放
        /// </summary>
        private void Playing(object sender, RoutedEventArgs e)
        {
            // Releases both players and shows the preview button again. Every failure path uses
            // this as its reset.
            NAudioPlayerUtil.Instance.Dispose();
            NAudioBgmPlayerUtil.Instance.Dispose();
            ChangePlayStatus("-1");
        }

        // 音频播放完毕事件
        private async void PlayStopped()
        {
            ChangePlayStatus("-1");
            // A one-frame job is over when its only frame ends, so only the music has to be
            // stopped.
            if (splitData.totalFrames == 1)
            {
                NAudioBgmPlayerUtil.Instance.Dispose();
                return;
            }
            // 播放
            if (splitData.currentPlayFrame < splitData.totalFrames)
            {
                ChangePlayStatus("0");
                splitData.currentPlayFrame += 1;
                // currentPlayFrame is 1-based. After the increment, frame n plays urlArray[n-1],
                // which the look-ahead synthesis has already filled.
                NAudioPlayerUtil.Instance.Play(splitData.urlArray[splitData.currentPlayFrame - 1], true);
                // index 1 keeps the search cursor, so highlighting continues after the previous
                // segment.
                Text_HighLighting(1, splitData.textArray[splitData.currentPlayFrame - 1]);
                ChangePlayStatus("1");
            }
            else
            {
                NAudioBgmPlayerUtil.Instance.Dispose();
            }

            // 合成
            if (splitData.currentPlayFrame < splitData.totalFrames)
            {
                splitData.currentSynthFrame += 1;
                bool isSynthSuccess = await Synth();
                if (!isSynthSuccess)
                {
                    Playing(null, null);
                    return;
                }
            }

        }
        // 合成音频
        private async Task<bool> Synth()
        {


            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");
            JObject param = new JObject();
            param.Add("advance", advance);
            // Uses the emotion sample's id for emotion voices; otherwise the standard voice's id,
            // or the default id if that model is null.
            param.Add("anchor", isEmotionAnchor ? dubbingAnchorSampleModel.id : dubbingAnchorModel == null ? "tx_101018" : dubbingAnchorModel.id);
            param.Add("anchorVolume", 100);
            param.Add("speed", Convert.ToInt32(this.speechSpeed.Value));
            param.Add("bgMusic", "");
            param.Add("gender", "");
            param.Add("isEmotion", isEmotionAnchor ? 1 : 0);
            param.Add("degree", isEmotionAnchor ? dubbingAnchorSampleModel.degree : "");
            param.Add("style", isEmotionAnchor ? dubbingAnchorSampleModel.style : "");
            param.Add("isSrt", isEmotionAnchor ? dubbingAnchorSampleModel.issrt : dubbingAnchorModel == null ? "1" : dubbingAnchorModel.issrt);
            // The API takes zero-based frame indexes, while currentSynthFrame is 1-based.
            param.Add("currentFrame", splitData.currentSynthFrame - 1);
            param.Add("totalFrame", splitData.totalFrames);
            // Markup is removed from the frame text before sending, with the same filter used for
            // audition text.
            param.Add("text", FilterTextUtil.filterText(splitData.textArray[splitData.currentSynthFrame - 1]));
            param.Add("taskId", splitData.taskId);
            JObject synthResult = await RequestApi.Synth(param);
            if (synthResult == null)
            {
                return false;
            }
            // A reply with no code field counts as success. A code other than "200" shows the
            // server message and fails the frame.
            if (synthResult.ContainsKey("code") && "200" != synthResult["code"].ToString())
            {
                MessageBox.Show(synthResult["message"].ToString());
                return false;
            }
            string ossMp3Url = synthResult["ossMp3Url"].ToString();
            // Stores the audio for this frame so playback can find it by the same index.
            splitData.urlArray[splitData.currentSynthFrame - 1] = ossMp3Url;
            return true;
        }


        private void ChangePlayStatus(string status)
        {
            // "-1" means idle (preview button), "0" means loading, and "1" means playing (stop
            // button). Any other value changes nothing.
            if (status == "-1")
            {
                prePlay.Visibility = Visibility.Visible;
                playLoading.Visibility = Visibility.Hidden;
                playing.Visibility = Visibility.Hidden;
            }
            if (status == "0")
            {
                prePlay.Visibility = Visibility.Hidden;
                playLoading.Visibility = Visibility.Visible;
                playing.Visibility = Visibility.Hidden;
            }
            if (status == "1")
            {
                prePlay.Visibility = Visibility.Hidden;
                playLoading.Visibility = Visibility.Hidden;
                playing.Visibility = Visibility.Visible;
            }
        }
        private bool CheckLoginAndVip()
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            else if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false after showing the login popup or the SVIP voice popup. Callers abandon the
        /// action when false is returned.
        /// </summary>
        private bool CheckLoginAndSVip()
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            else if (isEmotionAnchor && UserInfo.GetSettingString("isinsvip") != "1")
            {
                this.showSvipAnchorPopup.IsOpen = true;
                return false;
            }
            else if (dubbingAnchorModel.issvip == "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                this.showSvipAnchorPopup.IsOpen = true;
                return false;
            }

            return true;
        }



        /// <summary>
        /// Opened from the SVIP voice popup. It plays a sample of at most 50 filtered characters
        /// from the script as a one-frame job, so the user can hear the voice before subscribing.
        /// </summary>
        private async void AuditionButton(object sender, RoutedEventArgs e)
        {
            this.showSvipAnchorPopup.IsOpen = false;

            if (!CheckAudioDevice())
                return;

            string text_ = "";
            string Filter_text = FilterTextUtil.filterText(this.text.Text);
            if (Filter_text.Length > 50)
            {
                text_ = Filter_text.Substring(0, 50);
            }
            else
            {
                text_ = Filter_text;
            }
            ChangePlayStatus("0");

            splitData = new SplitDataModel(1, 1, 1, new string[] { text_ }, new string[1], "", "", "");
            bool isSynthSuccess = await Synth();
            if (!isSynthSuccess)
            {
                Playing(null, null);
                return;
            }
            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);

            if (splitData.bgmUrl != null && "" != splitData.bgmUrl)
            {
                NAudioBgmPlayerUtil.Instance.Play(splitData.bgmUrl);
            }
            ChangePlayStatus("1");
        }

        /// <summary>
        /// Closes both SVIP popups before opening the main window's SVIP purchase view.
        /// </summary>
        private void ShowSvipPopup(object sender, RoutedEventArgs e)
        {
            this.showSvipAnchorPopup.IsOpen = false;
            this.showSvipSavePopup.IsOpen = false;
            _mainWindow.ShowVipPopup_Svip();
        }

        /// <summary>
        /// Called from the toolbar and both SVIP popups. It closes the popups, opens the voice
        /// picker and releases the voice player.
        /// </summary>
        private void ShowAnchor(object sender, RoutedEventArgs e)
        {
            this.showSvipAnchorPopup.IsOpen = false;
            this.showSvipSavePopup.IsOpen = false;

            _mainWindow.ShowDubbingAnchor();
            NAudioPlayerUtil.Instance.Dispose();
        }
    }



}
