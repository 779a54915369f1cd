/*
 * Drives the text dubbing workspace. The user edits text, marks pauses, rhotic endings and
 * polyphone readings as bracketed spans, and those spans are recolored in the second text element,
 * tbk. The text is then auditioned, played or fully synthesized through RequestApi. Anchor,
 * background music and text changes arrive through the static Get events of the Delegate_ classes,
 * subscribed at construction and on first load, and isEmotionAnchor decides which of the two
 * anchor objects every request reads. Long text is split into frames held in the static splitData:
 * Synth fills one frame's audio URL per call, PrePlay starts frame one, and PlayStopped plays each
 * next frame while synthesizing the one after it. ShowSynth instead synthesizes every frame, joins
 * them into one URL and hands the result to the main window.
 */
using Newtonsoft.Json.Linq;
using sylelix.Api;
using sylelix.Common;
using sylelix.Models;
using sylelix.Utils;
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Media;
using System.Data;

namespace sylelix.Views
{
    /// <summary>
    /// WorkSpace.xaml 的交互逻辑
    /// </summary>
    public partial class WorkSpace : UserControl
    {
        /// <summary>
        /// 已选文本
        /// </summary>
        private string selectedText = "";
        /// <summary>
        /// 已选文本起始索引
        /// </summary>
        private int selectionStart;
        /// <summary>
        /// 是否是情感主播
        /// </summary>
        private bool isEmotionAnchor;
        /// <summary>
        /// 配音主播对象
        /// </summary>
        private DubbingAnchorModel dubbingAnchorModel = new DubbingAnchorModel("tx_101018", "智靖", "1", "https://cdn.example/audio/voicepersion/tx_101018_i.mp3", "大家好，我是你们的录音主播智靖。大家都说我的低音很好听，很有磁性。喜欢我声音的朋友，快来试一试吧。", null, null, "1", "1,10,12", "zh", "低音炮,有磁性", "https://cdn.example/app/anchor_icon1/man_153.png", null, "0", "1", null, false, "0", "0", "0", "", "");

        /// <summary>
        /// 情感配音主播对象
        /// </summary>
        private DubbingAnchorSampleModel dubbingAnchorSampleModel;
        /// <summary>
        /// 背景音乐对象
        /// </summary>
        public BackgroundMusicModel backgroundMusicModel;
        /// <summary>
        /// Static, so every WorkSpace instance shares one run. It holds the frame texts, one audio
        /// URL slot per frame, the task id and the counters that Synth and PlayStopped use, minus
        /// one, as array indexes. Each audition, playback or synthesis replaces it with a new
        /// model.
        /// </summary>
        private static SplitDataModel splitData;
        /// <summary>
        /// 高亮显示文本起始索引
        /// </summary>
        private int start;
        /// <summary>
        /// Found once, when the control is constructed, as the first open window of type
        /// MainWindow; it stays null if none is open at that moment. All navigation and popup calls
        /// below go through it.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;


        /// <summary>
        /// Subscribes to the playback-finished event here, once per instance, and leaves the other
        /// subscriptions to the first Loaded event.
        /// </summary>
        public WorkSpace()
        {
            InitializeComponent();
            this.DataContext = new CommonViewModel();

            Delegate_PlayStopped.Get += (string current) =>
            {
                // A value of "1" ends the run: the buttons return to idle and background music is
                // released without moving on to another frame. Any other value lets PlayStopped
                // decide whether a next frame follows.
                if ("1" == current)
                {
                    ChangePlayStatus("-1");
                    NAudioBgmPlayerUtil.Instance.DisPose();
                    return;
                }
                PlayStopped();
            };

            Loaded += WorkSpace_Loaded;
        }

        /// <summary>
        /// The event subscriptions live here rather than in the constructor. Loaded fires again
        /// whenever the control is re-attached to the visual tree, so the handler takes itself off
        /// at the first firing and the handlers below are added once.
        /// </summary>
        private async void WorkSpace_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= WorkSpace_Loaded;
            Delegate_DubbingAnchor.Get += (DubbingAnchorModel dubbingAnchorModel_) =>
            {
                // Choosing a plain anchor clears the emotion flag, so Synth, ShowSynth and
                // CheckLoginAndSVip read dubbingAnchorModel; the previous sample object is kept
                // but ignored.
                dubbingAnchorModel = dubbingAnchorModel_;
                isEmotionAnchor = false;

                // UriKind.Absolute makes the Uri constructor throw for a relative icon path.
                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorModel_.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchorModel_.name;

                anchorName.ToolTip = dubbingAnchorModel_.name;
            };

            Delegate_DubbingAnchorSample.Get += (DubbingAnchorSampleModel dubbingAnchorSampleModel_) =>
            {
                // The plain anchor object is left as it was. CheckLoginAndSVip still reads its
                // issvip flag, but the emotion check that runs before it already requires a super
                // membership.
                dubbingAnchorSampleModel = dubbingAnchorSampleModel_;
                isEmotionAnchor = true;

                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorSampleModel_.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchorSampleModel_.anchorName + "-" + dubbingAnchorSampleModel_.name;

                anchorName.ToolTip = dubbingAnchorSampleModel_.anchorName + "-" + dubbingAnchorSampleModel_.name;
            };
            Delegate_BackgroundMusic.Get += (BackgroundMusicModel backgroundMusicModel_) =>
            {
                // Both background music events do the same as BackgroundMusic_Change. The music
                // URL is read only by SplitText, so a change applies from the next playback or
                // synthesis and not to one already playing.
                backgroundMusicModel = backgroundMusicModel_;
                backgroundMusicName.Text = backgroundMusicModel_.name;
            };
            Delegate_BackgroundMusic_.Get += (BackgroundMusicModel backgroundMusicModel_) =>
            {
                backgroundMusicModel = backgroundMusicModel_;
                backgroundMusicName.Text = backgroundMusicModel_.name;
            };
            //开启复制内容事件
            Delegate_Text.Get += (string text) =>
            {
                this.text.Text = text;
                // Calls checkedMenu_1 on the main window, then calls Text_TextChanged directly so
                // the count and bracket colors follow the new text.
                _mainWindow.checkedMenu_1();
                Text_TextChanged(null,null);
            };

            // 复制主播信息
            Delegate_Anchor.Get += (Edit_Anchor Edit_Anchor) =>
            {
                string anchorId = Edit_Anchor.anchorId;
                string anchorName_ = Edit_Anchor.anchorName;

                // A null or empty id or name ends the handler without changing the anchor.
                if (anchorId == null || "" == anchorId || anchorName_ == null || "" == anchorName_)
                {
                    return;
                }
                ObservableCollection<DubbingAnchorModel> dubbingVoices = new ObservableCollection<DubbingAnchorModel>();
                // The stored anchor list is a JSON array under the AnchorDataList setting. A parse
                // failure shows its message and leaves the collection empty, so the lookup below
                // finds nothing and the handler returns.
                try
                {
                    // 反序列化JSON字符串为JArray
                    dubbingVoices = (JArray.Parse(UserInfo.GetSettingString("AnchorDataList"))).ToObject<ObservableCollection<DubbingAnchorModel>>();
                }
                catch (Exception r)
                {
                    MessageBox.Show(r.Message);
                }
                // Both id and name must match; an entry with the same id under another name is not
                // taken.
                var dubbingAnchorModel_ = dubbingVoices.FirstOrDefault(anchor => anchor.id == anchorId && anchor.name == anchorName_);
                if (dubbingAnchorModel_ == null)
                {
                    return;
                }

                dubbingAnchorModel = dubbingAnchorModel_;
                isEmotionAnchor = false;

                anchorIcon.ImageSource = new BitmapImage(new Uri(dubbingAnchorModel_.icon, UriKind.Absolute));
                anchorName.Text = dubbingAnchorModel_.name;
                anchorName.ToolTip = dubbingAnchorModel_.name;

            };
        }

        /// <summary>
        /// 选中文本时记录选中文本内容与起始位置 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Text_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // The selection is recorded on every change, so RhoticAccent, PolyphonicWord and
            // AuditionSentence act on the latest one. selectionStart is the index from which
            // AuditionSentence searches.
            TextBox textBox = sender as TextBox;

            // 获取选中的文本
            selectedText = textBox.SelectedText;
            selectionStart = text.SelectionStart;

        }
        /// <summary>
        /// 插入停顿
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsertPause(object sender, RoutedEventArgs e)
        {
            InsertPausePopup.IsOpen = true;
        }

        /// <summary>
        /// 选中停顿时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedPauseTime(object sender, RoutedEventArgs e)
        {
            // 获取选中的 RadioButton，并访问 DataContext 属性
            RadioButton selectedRadioButton = sender as RadioButton;

            // 将 DataContext 转换为字符串
            string content = selectedRadioButton.DataContext as string;

            // The mark is inserted at the caret, without removing any selected text, as the radio
            // button's DataContext string wrapped in brackets, so "x" becomes "[x]".
            text.Text = text.Text.Insert(text.SelectionStart, "[" + content + "]");

            InsertPausePopup.IsOpen = false;
            // Recomputes the character count and the bracket colors right after the insert.
            Text_TextChanged(null,null);
        }

        /// <summary>
        /// 儿化音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RhoticAccent(object sender, RoutedEventArgs e)
        {
            // Only a selection of exactly one character is converted. It is replaced by itself
            // followed by "[儿]", so "a" becomes "a[儿]". An empty or longer selection shows a
            // prompt instead.
            if (selectedText.Length == 1)
            {
                text.SelectedText = selectedText + "[儿]";
            }
            else
            {
                MessageBox.Show("请先指定内容，使用单字进行转化");
            }
        }

        /// <summary>
        /// 多音字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PolyphonicWord(object sender, RoutedEventArgs e)
        {
            if (selectedText.Length == 1)
            {
                // A null result ends silently. A character with only one reading opens nothing,
                // because there is no choice to make.
                ArrayList PinYinArray = PinyinUtil.GetPinYinArray(selectedText);
                if (PinYinArray == null)
                {
                    return;
                }
                if (PinYinArray.Count > 1)
                {
                    PYItems.ItemsSource = PinYinArray;
                    // The popup grows by 35 units per reading. Three readings give a popup of 105
                    // + 105 = 210 and a border of 95 + 105 = 200.
                    PinYinPopup.Height = 105 + PinYinArray.Count * 35;
                    PinYinBorder.Height = 95 + PinYinArray.Count * 35;

                    PinYinText.Text = "‘" + selectedText + "’";
                    PinYinPopup.IsOpen = true;
                }
            }
            else
            {
                MessageBox.Show("请先指定内容，使用单字进行识别");
            }
        }
        /// <summary>
        /// 多音字类型
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectedPinyin(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            // 检查触发事件的是否是Button
            if (button != null)
            {
                // The button's content is the chosen reading. The selection becomes
                // "[char=reading]", and the "=" is what Text_TextChanged later colors as a
                // polyphone mark.
                string tagValue = button.Content.ToString();
                PinYinPopup.IsOpen = false;
                text.SelectedText = "[" + selectedText + "=" + tagValue + "]";
            }
        }

        /// <summary>
        /// 句子试听
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AuditionSentence(object sender, RoutedEventArgs e)
        {
            // The guards run in order: a selection, then login and membership for the current
            // anchor, then an active output device, then at most 300 characters. That limit
            // matches the length up to which SplitText keeps text as a single frame.
            if (selectedText.Length < 1)
            {
                MessageBox.Show("请先指定内容，进行试听","");
                return;
            }
            if (!CheckLoginAndSVip())
            {
                return;
            }
            if (!CheckAudioDevice())
            {
                return;
            }
            if (selectedText.Length > 300)
            {
                MessageBox.Show("试听文本不可超过300字");
                return;
            }

            ChangePlayStatus("0");
            // The filtered selection goes in a one-element text array with one empty URL slot, so
            // Synth sends it as frame 0 and fills urlArray[0].
            splitData = new SplitDataModel(1, 1, 1, new string[] { FilterTextUtil.filterText(selectedText) }, new string[1], "", "", "");
            if (!await Synth())
            {
                Playing(null, null);
                return;
            }
            // 清除之前的高亮显示
            tbk.TextEffects.Clear();

            // Starting at the recorded selection start means that, when the same text also occurs
            // earlier, the selected occurrence is the one marked.
            int searchStartIndex = selectionStart;
            // 从选中位置开始查找选中文本
            int indexWord = tbk.Text.IndexOf(selectedText, searchStartIndex);

            // 如果找到了选中文本; with read-along turned off the clip plays without the highlight
            if (indexWord != -1 && UserInfo.GetSettingString("ReadAloudSwitch") != "False")
            {
                // 创建高亮显示
                var highlightRange1 = new TextEffect();
                string color = UserInfo.GetSettingString("ReadAloudColor");
                if (color != null && color != "")
                {
                    highlightRange1.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom(color));
                }
                else
                {
                    highlightRange1.Foreground = Brushes.Blue;
                }
                highlightRange1.PositionCount = selectedText.Length; // 字符数量
                highlightRange1.PositionStart = indexWord; // 索引位置

                // 将高亮显示添加到 TextBlock
                tbk.TextEffects.Add(highlightRange1);
            }

            // Plays the single synthesized URL; no background music is started for an audition.
            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);

            ChangePlayStatus("1");
        }

        /// <summary>
        /// 推荐文案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowCopywritingPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.ShowCopywriting();

        }

        /// <summary>
        /// 配音模版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowTemplatePopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.ShowSampleTemplate();
        }

        /// <summary>
        /// 文本框内容发生变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Text_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty text shows 0. Otherwise the count is the raw length, bracket marks
            // included.
            if ("" == this.text.Text)
            {
                textCount.Text = "0";
            }
            else
            {
                textCount.Text = this.text.Text.Length.ToString();
            }

            string selPause = UserInfo.GetSettingString("PauseSwitch");
            string polyphone = UserInfo.GetSettingString("PolyphoneSwitch");
            // With both pause and polyphone coloring switched off, all effects are cleared and no
            // scan runs. Only the exact string "False" counts as off, so a missing setting leaves
            // coloring on.
            if (selPause == "False" && polyphone == "False")
            {
                tbk.TextEffects.Clear();
                return;
            }
            // 清除之前的高亮显示
            tbk.TextEffects.Clear();
            string highlightedText = tbk.Text;

            // start is shared with Text_HighLighting, which uses it as the search position for the
            // next read-along match. This scan resets it to 0 and leaves it past the last span.
            start = 0;

            // 找出需要高亮显示的内容
            while (start < highlightedText.Length)
            {
                // Each pass takes the next "[" from start and the first "]" after it. The loop
                // ends when either is missing, so an unclosed bracket ends the scan.
                int boldTextStart = highlightedText.IndexOf("[", start);
                int boldTextEnd = boldTextStart == -1 ? -1 : highlightedText.IndexOf("]", boldTextStart);


                // 跳出循环
                if (boldTextStart == -1 || boldTextEnd == -1)
                {
                    break;
                }
                //创建高亮设置
                TextEffect textEffect = new TextEffect();
                string boldText = highlightedText.Substring(boldTextStart + 1, boldTextEnd - boldTextStart - 1);

                // 如果匹配到模式中的复杂情况
                if (boldText.Contains("["))
                {
                    // A "[" inside the span means the outer bracket has no partner of its own, so
                    // the scan restarts one past it and the inner bracket is tried next. For
                    // "[a[b=c]" the first pass skips index 0 and the second marks "[b=c]" from
                    // index 2, five characters long.
                    start = boldTextStart + 1;
                }
                else
                {
                    // Each switch is applied separately. A span containing both "=" and "秒" ends
                    // up with the pause color, because that assignment runs second. A span with
                    // neither still gets an effect, with no foreground set.
                    if (polyphone != "False" && boldText.Contains("="))
                    {
                        string polyphoneColor = UserInfo.GetSettingString("PolyphoneColor");
                        if (polyphoneColor != null && polyphoneColor != "")
                        {
                            textEffect.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom(polyphoneColor));
                        }
                        else
                        {
                            textEffect.Foreground = Brushes.Purple;
                        }
                    }
                    if (selPause != "False" && boldText.Contains("秒"))
                    {
                        string pauseColor = UserInfo.GetSettingString("PauseColor");
                        if (pauseColor != null && pauseColor != "")
                        {
                            textEffect.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom(pauseColor));
                        }
                        else
                        {
                            textEffect.Foreground = Brushes.Red;
                        }
                    }
                    // The effect covers both brackets. In "ab[x=y]" the span runs from index 2 to
                    // 6, giving PositionStart 2 and PositionCount 6 - 2 + 1 = 5.
                    textEffect.PositionCount = boldTextEnd - boldTextStart + 1;// 字符数量
                    textEffect.PositionStart = boldTextStart; // 索引位置

                    tbk.TextEffects.Add(textEffect);

                    // 更新起始位置为匹配内容之后
                    start = boldTextEnd + 1;
                }
            }
        }

        /// <summary>
        /// 高亮显示
        /// </summary>
        private void Text_HighLighting(int index, string highLightingText)
        {
            // With read-along switched off, nothing is cleared or highlighted and start is not
            // moved.
            if (UserInfo.GetSettingString("ReadAloudSwitch") == "False")
            {
                return;
            }
            // 清除之前的高亮显示
            tbk.TextEffects.Clear();
            // Index 0 marks the first frame of a run and restarts the search at the top. Later
            // frames continue after the previous match, so repeated text is matched in order.
            if (index == 0)
            {
                start = 0;
            }
            // 使用 IndexOf 函数查找子字符串的位置
            int matchIndex = tbk.Text.IndexOf(highLightingText, start);


            //主动滚动
            int startIndex = 0;
            try
            {

                // Scrolls to the line that holds start, the search position before this match.
                // Line lengths are summed until the total passes start, and the offset is then 30
                // units per line. With lines of 20 and 25 characters and start at 30, the total
                // first passes 30 at the second line, so the offset is 30.
                for (int i = 0; i < text.LineCount; i++)
                {
                    int lineLength = text.GetLineText(i).Length;
                    startIndex = lineLength + startIndex;
                    if (startIndex > start)
                    { 
                        if (i >= 0 && i < text.LineCount)
                        {
                            double targetVerticalOffset = 30 * i;
                            scrollViewer.ScrollToVerticalOffset(targetVerticalOffset);
                        }
                        break;
                    }
                }
            }catch (Exception ex)
            {
                // Any failure while measuring lines is shown in full, and the highlight below
                // still runs.
                MessageBox.Show(ex.ToString());
            }
            // 如果找到了子字符串的位置
            if (matchIndex != -1)
            {
                // 创建高亮显示
                var highlightRange1 = new TextEffect();
                string color = UserInfo.GetSettingString("ReadAloudColor");
                if (color != null && color != "")
                {
                    highlightRange1.Foreground = (SolidColorBrush)(new BrushConverter().ConvertFrom(color));
                }
                else
                {
                    highlightRange1.Foreground = Brushes.Blue;
                }
                // Highlights the frame text's length at the match. start then moves past it, so
                // the next frame is searched after this one.
                highlightRange1.PositionCount = highLightingText.Length; // 字符数量
                highlightRange1.PositionStart = matchIndex; // 索引位置

                // 将高亮显示添加到 TextBlock
                tbk.TextEffects.Add(highlightRange1);

                // 更新起始位置为匹配内容之后
                start = matchIndex + highLightingText.Length;
            }
        }

        private void text_SizeChanged(object sender, SizeChangedEventArgs e)
          {
            // A resize re-runs the bracket scan. The sender is passed on, but Text_TextChanged
            // reads neither argument.
            Text_TextChanged(sender, null);
           
        }


        /// <summary>
        /// 隐藏警告提示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseNotify(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            notify.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 清空文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearText(object sender, RoutedEventArgs e)
        {
            // Only a Yes answer clears the text, and the count is reset here as well.
            if(MessageBox.Show("是否清空文本","ralrinia",MessageBoxButton.YesNo)==MessageBoxResult.Yes) { 
            this.text.Text = "";
            textCount.Text = "0";
           }
        }
        public void ChangeTextMaxLength(string status)
        {
            // Any status other than "1", null included, sets the 5000-character limit; "1" allows
            // 10000.
            if (status == "1")
            {
                text.MaxLength = 10000;
                textMaxLength.Text = "10000";
            }
            else
            {
                text.MaxLength = 5000;
                textMaxLength.Text = "5000";
            }
        }
        private void ShowBackground(object sender, RoutedEventArgs e)
        {
            // Both membership popups close, the main window's background music panel is closed and
            // reopened, and any running voice clip is released. The background music player is not
            // touched here.
            showSvipAnchorPopup.IsOpen = false;
            showSvipSavePopup.IsOpen = false;
            _mainWindow.CloseBackgroundMusic();
            _mainWindow.ShowBackgroundMusic();
            NAudioPlayerUtil.Instance.DisPose();
        }
        public void BackgroundMusic_Change(BackgroundMusicModel backgroundMusicModel_)
        {
            // Does the same as the two background music events. The URL is used from the next
            // SplitText onward.
            backgroundMusicName.Text = backgroundMusicModel_.name;
            backgroundMusicModel = backgroundMusicModel_;
        }

        private async void ShowSynth(object sender, RoutedEventArgs e)
        {
            // The text is stored in settings before the empty check, so an emptied box is saved
            // too.
            UserInfo.UpdateSettingString("text", text.Text);
            if ("" == text.Text)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            // An emotion anchor, or a plain anchor with issvip "1", requires isinsvip "1". Without
            // it the save membership popup opens, not the anchor popup that CheckLoginAndSVip
            // uses.
            if (isEmotionAnchor || ("1" == dubbingAnchorModel.issvip))
            {
                if (UserInfo.GetSettingString("isinsvip") != "1")
                {
                    showSvipSavePopup.IsOpen = true;
                    return;
                }
            }


            if (!CheckAudioDevice())
            {
                return;
            }
            // Stops any playback and resets the buttons before this run replaces splitData.
            Playing(null,null);

            _mainWindow.ShowLoadingSynth();
            splitData = await SplitText();
            // Frames are synthesized one request at a time, in order. Each Synth fills the slot of
            // currentSynthFrame, which is advanced afterwards. The first failure stops playback,
            // closes the loading view and abandons the run.
            for (int i = 0; i < splitData.totalFrames; i++)
            {
                if (!await Synth())
                {
                    Playing(null, null);
                    _mainWindow.CloseLoadingSynth();
                    return;
                }
                splitData.currentSynthFrame++;
            }
            // A single frame already holds its full audio. Several frames are joined by the server
            // into one URL under the split task id.
            if (1 == splitData.totalFrames)
            {
                splitData.intactUrl = splitData.urlArray[0];
            }
            else
            {
                if (!await getIntactUrl())
                {
                    Playing(null, null);
                    _mainWindow.CloseLoadingSynth();
                    return;
                }

            }
            _mainWindow.CloseLoadingSynth();
            // The anchor id and name come from whichever object isEmotionAnchor selects. For an
            // emotion sample the name sent is its anchor's name, not the sample name.
            string anchorId = isEmotionAnchor ? dubbingAnchorSampleModel.id : dubbingAnchorModel.id;
            string anchorName_ = isEmotionAnchor ? dubbingAnchorSampleModel.anchorName : dubbingAnchorModel.name;
            // The speed is the slider value converted by Convert.ToInt32, which rounds halves to
            // even, so 2.5 becomes 2. The data is handed over through the static Send property
            // before the main window shows the synthesis view.
            Delegate_TransferData.Send = new TransferData(anchorId, anchorName_, Convert.ToInt32(speechSpeed.Value).ToString(), text.Text, splitData.intactUrl, isEmotionAnchor ? dubbingAnchorSampleModel.issrt : dubbingAnchorModel.issrt);
            _mainWindow.ShowSynth();
        }

        /// <summary>
        /// 获取完整音频地址
        /// </summary>
        /// <returns></returns>
        private async Task<bool> getIntactUrl()
        {
            // The advance block is the same fixed one that Synth sends.
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");
            // currentFrame is the zero-based index of the last frame, for example 2 for three
            // frames, sent with the task id that SplitText returned.
            JObject jsonResult = await RequestApi.ConnectAudio(new JObject()
            {
                {"advance",advance},
                {"currentFrame",splitData.totalFrames-1},
                {"totalFrame",splitData.totalFrames},
                {"taskId",splitData.taskId}
            });
            // A null response shows a retry prompt and returns false, which ShowSynth treats as a
            // failed run.
            if (jsonResult == null)
            {
                MessageBox.Show("获取完整音频失败，请重试！");
                return false;
            }
            string intactOssUrl = jsonResult["intactOssUrl"].ToString();
            splitData.intactUrl = intactOssUrl;
            return true;
        }
        /// <summary>
        /// 检查电脑声卡设备
        /// </summary>
        /// <returns></returns>
        public bool CheckAudioDevice()
        {

            // 创建 MMDeviceEnumerator 对象
            var deviceEnumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();

            // 获取音频输出设备数量
            var outputDevices = deviceEnumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active);

            // 检查是否有可用的音频输出设备
            if (outputDevices.Count > 0)
            {
                return true;
            }
            else
            {
                // When no active render endpoint exists, the user is told, and every caller
                // returns before any synthesis request is made.
                MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑");
                return false;
            }
        }
        // 分割文本
        private async Task<SplitDataModel> SplitText()
        {
            var text = this.text.Text;

            // Text of 300 characters or fewer stays one local frame with no task id; longer text
            // is split by the server. The text is sent unfiltered, because Synth filters each
            // frame as it sends it.
            if (text.Length <= 300)
            {
                return new SplitDataModel(1, 1, 1, new string[] { text }, new string[1], "", backgroundMusicModel == null ? "" : backgroundMusicModel.url, "");
            }
            JObject splitText = await RequestApi.SplitText(new JObject()
            {
            {"text",text},
            });

            // The server returns the frame count, the frame texts under serverUri and a task id
            // that later Synth and ConnectAudio requests carry. The URL array is sized to
            // totalFrames so each frame's audio has a slot, and OfType drops null entries from the
            // text array.
            int totalFrames = (int)splitText["totalFrames"];
            string[] textArray = splitText["serverUri"].Select(j => (string)j).OfType<string>().ToArray();
            string[] urlArray = new string[(int)splitText["totalFrames"]];
            string taskId = splitText["taskId"].ToString();
            return new SplitDataModel(1, 1, totalFrames, textArray, urlArray, taskId, backgroundMusicModel == null ? "" : backgroundMusicModel.url, "");
        }

        /// <summary>
        /// 开始播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void PrePlay(object sender, RoutedEventArgs e)
        {
            // Starts read-along playback. The first frame is synthesized and played, and when
            // there are several frames the second is synthesized while the first plays.
            UserInfo.UpdateSettingString("text", text.Text);
            if ("" == text.Text)
            {
                MessageBox.Show("请输入配音内容");
                return;
            }
            //检验会员
            if (!CheckLoginAndSVip())
            {
                return;
            }
            if (!CheckAudioDevice())
            {
                return;
            }
            ChangePlayStatus("0");
            splitData = await SplitText();

            if (!await Synth())
            {
                Playing(null, null);
                return;
            }

            //播放音频
            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);
            // Index 0 restarts the read-along search at the top of the text.
            Text_HighLighting(0, splitData.textArray[0]);
            // Background music starts only when splitData carries a non-empty music URL.
            if (splitData.bgmUrl != null && "" != splitData.bgmUrl)
            {
                NAudioBgmPlayerUtil.Instance.Play(splitData.bgmUrl);
            }

            ChangePlayStatus("1");


            if (splitData.totalFrames != 1)
            {
                // Frame two is made ahead of time, so it is ready for PlayStopped when frame one
                // ends.
                splitData.currentSynthFrame = 2;
                if (!await Synth())
                {
                    Playing(null, null);
                    return;
                }
            }
        }
        /// <summary>
        /// 暂停
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Playing(object sender, RoutedEventArgs e)
        {
            // Releases both players rather than pausing them, so playback cannot resume from here.
            // Every failed request uses it as the common reset.
            NAudioPlayerUtil.Instance.DisPose();
            NAudioBgmPlayerUtil.Instance.DisPose();
            ChangePlayStatus("-1");
        }

        /// <summary>
        /// 已结束播放
        /// </summary>
        private async void PlayStopped()
        {
            // Runs when the voice player reports an end with a value other than "1". A one-frame
            // run ends here and releases the background music.
            ChangePlayStatus("-1");
            if (splitData.totalFrames == 1)
            {
                NAudioBgmPlayerUtil.Instance.DisPose();
                return;
            }
            // currentPlayFrame is 1-based: it is advanced first, then urlArray at currentPlayFrame
            // - 1 is played. For three frames, with currentPlayFrame at 1 while frame 1 plays: its
            // end plays urlArray[1] and synthesizes frame 3, the next end plays urlArray[2] and
            // synthesizes nothing, and the last end releases the music.
            if (splitData.currentPlayFrame < splitData.totalFrames)
            {
                ChangePlayStatus("0");
                splitData.currentPlayFrame++;
                NAudioPlayerUtil.Instance.Play(splitData.urlArray[splitData.currentPlayFrame - 1], true);
                // Index 1 keeps the read-along search going from just after the previous match.
                Text_HighLighting(1, splitData.textArray[splitData.currentPlayFrame - 1]);
                ChangePlayStatus("1");
            }
            else
            {
                NAudioBgmPlayerUtil.Instance.DisPose();
            }
            // Keeps synthesis one frame ahead of playback: the frame after the one just started is
            // requested while it plays.
            if (splitData.currentPlayFrame < splitData.totalFrames)
            {
                splitData.currentSynthFrame++;
                if (!await Synth())
                {
                    Playing(null, null);
                    return;
                }
            }
        }

        /// <summary>
        /// 合成
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Synth()
        {
            // The advance block is sent with the same fixed values on every request.
            JObject advance = new JObject();
            advance.Add("afterTextTime", "");
            advance.Add("beforeTextTime", "");
            advance.Add("loopTime", "-1");
            advance.Add("musicEndTime", -1);
            advance.Add("musicStartTime", 0);
            advance.Add("musicVolumeRatio", "1");
            advance.Add("textInterval", "1");
            advance.Add("textVolumeRatio", "1");
            // The anchor comes from the sample for an emotion anchor and otherwise from the plain
            // anchor; if the plain anchor is null, a fixed id and isSrt "1" are used. degree and
            // style are filled only for emotion anchors. currentFrame is currentSynthFrame - 1, so
            // frame 1 is sent as 0 with the text at index 0, filtered just before sending.
            JObject jsonResult = await RequestApi.Synth(new JObject()
            {
                  {"advance",advance},
                  {"anchor",isEmotionAnchor ? dubbingAnchorSampleModel.id : (dubbingAnchorModel == null ? "tx_101018":dubbingAnchorModel.id)},

                  {"anchorVolume",100},
                  {"speed",Convert.ToInt32(speechSpeed.Value)},
                  {"bgMusic",""},
                  {"gender",""}, 
                  {"isEmotion", isEmotionAnchor?1:0},
                  {"degree",isEmotionAnchor?dubbingAnchorSampleModel.degree:""},
                  {"style",isEmotionAnchor?dubbingAnchorSampleModel.style:""},
                  {"isSrt", isEmotionAnchor?dubbingAnchorSampleModel.issrt:(dubbingAnchorModel == null ? "1":dubbingAnchorModel.issrt)},
                  {"currentFrame",splitData.currentSynthFrame-1},
                  {"totalFrame",splitData.totalFrames},
                  {"text",FilterTextUtil.filterText(splitData.textArray[splitData.currentSynthFrame - 1])},
                  {"taskId",splitData.taskId}
            });

            // A null result fails without a message here. A code other than "200" shows the
            // server's message and fails, while a result with no code at all counts as success.
            if (jsonResult == null)
            {
                return false;
            }
            else if (jsonResult.ContainsKey("code") && "200" != jsonResult["code"].ToString())
            {
                MessageBox.Show(jsonResult["message"].ToString());
                return false;
            }

            string ossMp3Url = jsonResult["ossMp3Url"].ToString();
            // The URL lands in the slot of the frame just sent, which is where PrePlay,
            // PlayStopped and ShowSynth read it.
            splitData.urlArray[splitData.currentSynthFrame - 1] = ossMp3Url;
            return true;
        }

        /// <summary>
        /// 改变播放按钮状态
        /// </summary>
        /// <param name="status"></param>
        private void ChangePlayStatus(string status)
        {
            // There are three states: "-1" is idle and shows the play button, "0" shows the
            // loading indicator, and "1" shows the playing button. Any other value changes
            // nothing.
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


        /// <summary>
        /// 普通会员检验 非情绪主播 免费主播 vip
        /// </summary>
        /// <returns></returns>
        private bool CheckLoginAndVip()
        {
            // A missing or empty user id opens the login popup. After that, either vipStatus "1"
            // or isinsvip "1" passes; the chosen anchor plays no part here.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            if (UserInfo.GetSettingString("vipStatus") != "1" && (UserInfo.GetSettingString("isinsvip") != "1"))
            {
                _mainWindow.ShowVipPopup(null, null);
                return false;
            }
            return true;
        }

        /// <summary>
        /// svip会员检验
        /// </summary>
        /// <returns></returns>
        private bool CheckLoginAndSVip()
        {
            // Login comes first, then membership by anchor. An emotion anchor, or a plain anchor
            // with issvip "1", needs isinsvip "1", or else the anchor membership popup opens. Free
            // plain anchors pass with login alone.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }
            if ((isEmotionAnchor) && (UserInfo.GetSettingString("isinsvip") != "1"))
            {
                showSvipAnchorPopup.IsOpen = true;
                return false;
            }
            // dubbingAnchorModel is read even while an emotion anchor is active; in that case the
            // check above has already turned away non-members.
            if ("1" == dubbingAnchorModel.issvip && UserInfo.GetSettingString("isinsvip") != "1")
            {
                showSvipAnchorPopup.IsOpen = true;
                return false;
            }

            return true;
        }

        /// <summary>
        /// 试听前50字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void AuditionButton(object sender, RoutedEventArgs e)
        {

            // Closes the anchor membership popup, then plays the first 50 characters of the
            // filtered text with no login or membership check of its own. Filtered text of 80
            // characters is cut to 50, while 30 characters are sent whole.
            showSvipAnchorPopup.IsOpen = false;
            if (!CheckAudioDevice())
            {
                return;
            }
            string auditionText = "";
            string filteredText = FilterTextUtil.filterText(text.Text);
            if (filteredText.Length > 50)
            {
                auditionText = filteredText.Substring(0, 50);
            }
            else
            {
                auditionText = filteredText;
            }
            ChangePlayStatus("0");
            // One frame with one URL slot, so Synth sends frame 0 and fills urlArray[0].
            splitData = new SplitDataModel(1, 1, 1, new string[] { auditionText }, new string[1], "", "", "");
            if (!await Synth())
            {
                Playing(null, null);
                return;
            }
            //播放音频
            NAudioPlayerUtil.Instance.Play(splitData.urlArray[0], true);
            if (splitData.bgmUrl != null && "" != splitData.bgmUrl)
            {
                NAudioBgmPlayerUtil.Instance.Play(splitData.bgmUrl);
            }
            ChangePlayStatus("1");
        }

        /// <summary>
        /// 显示开通超级vip界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowSvipPopup(object sender, RoutedEventArgs e)
        {
            showSvipAnchorPopup.IsOpen = false;
            showSvipSavePopup.IsOpen = false;
            _mainWindow.ShowVipPopup_Svip();
        }
        /// <summary>
        /// 显示配音主播界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowAnchor(object sender, RoutedEventArgs e)
        {
            // Both membership popups close, the main window shows the anchor list, and any playing
            // voice clip is released.
            showSvipAnchorPopup.IsOpen = false;
            showSvipSavePopup.IsOpen = false;
            _mainWindow.ShowDubbingAnchor();
            NAudioPlayerUtil.Instance.DisPose();
        }
    }
}
