/*
 * A WPF user control that lists the signed-in user's works from the server and opens one for
 * playback, with LRC lyrics that highlight and scroll in step with the audio; from there the user
 * can export, delete or re-edit it. SelectWorks fills the list. EditWorks downloads the lyric
 * file, opens the audio with NAudio, builds one TextBlock per timed line through LoadLrc, and
 * creates a 100 ms DispatcherTimer whose ticks call LrcRoll to move the slider, the time text, the
 * highlight and the scroll position. The string fields starting with "pre" are shared state: row
 * handlers fill them, and the export, delete and re-edit handlers read them later, acting on
 * whichever row set them last. GoBack stops the audio and clears the lyrics before returning to
 * the list. While the slider is being dragged, timer ticks leave it alone, and releasing it seeks
 * the reader.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NPOI.HSSF.Record.PivotTable;
using py.Api;
using py.Common;
using py.Models;
using py.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Reflection.Emit;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Timers;
using System.Windows.Shapes;
using Line = System.Windows.Shapes.Line;
using System.Windows.Media.Effects;
using System.Security.Cryptography;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Controls.Primitives;
using System.ServiceModel.Channels;
using Application = System.Windows.Application;
using System.Threading;
using NAudio.Wave;
using System.Drawing.Imaging;

namespace py.Views {
    /// <summary>
    /// Works.xaml 的交互逻辑
    /// </summary>
    public partial class Works : UserControl {
        /// <summary>
        /// The lyric currently painted in FocusLrcColor; null until the first LrcRoll call after
        /// lyrics are loaded, which sets it to the first entry of Lrcs.
        /// </summary>
        public LrcModel focusLrc { get; set; }

        /// <summary>
        /// Found once when the control is constructed, by searching the open windows; it is null if
        /// no MainWindow exists at that moment. It is used for the MP4 loading overlay and the VIP
        /// popup.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        /// <summary>
        /// Anchor id, anchor name and text (preEditWorksContent) are filled only by EditWorks and
        /// read only by EditWorksAgain.
        /// </summary>
        private string anchorId = string.Empty;
        private string anchorName_ = string.Empty;
        /// <summary>
        /// Set by PreDeleteWorks just before the confirmation dialog and read by DeleteWorks as the
        /// id to send.
        /// </summary>
        private string preDeleteWorksId = string.Empty;
        private string preSaveWorksUrl = string.Empty;
        private string preSaveWorksSrt = string.Empty;
        private string preSaveWorksLrc = string.Empty;
        private string preSaveWorksName = string.Empty;
        private string preEditWorksContent = string.Empty;



        /// <summary>
        /// 作品列表
        /// </summary>
        private Collection<WorksModel> WorksList = new Collection<WorksModel>();

        /// <summary>
        /// 歌词列表
        /// </summary>
        public Dictionary<double, LrcModel> Lrcs = new Dictionary<double, LrcModel>();

        /// <summary>
        /// 高亮歌词索引
        /// </summary>
        public int FocusLrcLocation { get; set; } = -1;

        /// <summary>
        /// 普通歌词颜色
        /// </summary>
        public SolidColorBrush NormalLrcColor = new SolidColorBrush(Colors.Black);

        /// <summary>
        /// 选中歌词颜色
        /// </summary>
        public SolidColorBrush FocusLrcColor = new SolidColorBrush(Colors.DeepSkyBlue);

        /// <summary>
        /// Created anew in EditWorks, started by the play handler and stopped by the pause handler;
        /// each tick runs LrcRoll().
        /// </summary>
        private DispatcherTimer dt;

        /// <summary>
        /// wave player
        /// </summary>
        private IWavePlayer _device;

        /// <summary>
        /// Decodes the opened work's audio URL; its CurrentTime is what timer ticks read and what a
        /// slider release writes.
        /// </summary>
        private MediaFoundationReader _reader;
        private CancellationTokenSource _cts;
        /// <summary>
        /// True from mouse-down to mouse-up on the slider; while set, ticks don't overwrite the
        /// slider or the elapsed text, and ValueChanged shows the dragged position instead.
        /// </summary>
        private bool _sliderLock;

        public Works() {
            InitializeComponent();
            Loaded += Works_Loaded;
        }

        /// <summary>
        /// Each time the control is loaded, reloads the works list and adds a handler to
        /// Delegate_WorksPlayStopped.Get that stops playback through mediaElement_MediaEnded.
        /// </summary>
        private void Works_Loaded(object sender, RoutedEventArgs e) {
            SelectWorks();
            Delegate_WorksPlayStopped.Get += s => { mediaElement_MediaEnded(null, null); };
        }

        /// <summary>
        /// 编辑作品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void EditWorks(object sender, MouseButtonEventArgs e) {
            // The clicked element's DataContext is the WorksModel bound to that row.
            WorksModel worksModel = (sender as FrameworkElement).DataContext as WorksModel;

            // Copies the row into the shared fields, so the export popup and EditWorksAgain later
            // act on this work.
            preSaveWorksSrt = worksModel.srtUrl;
            preSaveWorksLrc = worksModel.lrcUrl;

            anchorId = worksModel.anchor;
            anchorName_ = worksModel.anchorName;
            preSaveWorksUrl = worksModel.url;
            preSaveWorksName = worksModel.title;
            preEditWorksContent = worksModel.text;

            anchorNameForWokrsdetail.Text = worksModel.anchorName;
            titleForWokrsdetail.Text = worksModel.title;
            backgroundMusicNameForWokrsdetail.Text = worksModel.musicname;
            var lrcurl = worksModel.lrcUrl;
            // A null lyric URL and a failed lyric download both show the expiry message and return
            // while the list view is still showing.
            var hc = new HttpClient();
            if (lrcurl == null) {
                MessageBox.Show("作品保存1个月，现已过期！");
                return;
            }

            var lrc = "";
            try {
                lrc = await hc.GetStringAsync(lrcurl);
            } catch
            {
                MessageBox.Show("作品保存1个月，现已过期！");
                return;
            }
            // Switches to the detail view before the audio is opened; if opening fails, the
            // message is shown and the page goes back to the list view.
            showWorks.Visibility = Visibility.Hidden;
            showEditWorks.Visibility = Visibility.Visible;
            try {
                // WaveOutEvent plays what MediaFoundationReader streams from the work's URL; Init
                // ties the reader to the device. Any exception here shows the full exception text
                // and returns to the list.
                _device = new WaveOutEvent();
                _reader = new MediaFoundationReader(worksModel.url);
                _device.Init(_reader);
            } catch (Exception ex) {
                MessageBox.Show(ex.ToString());
                GoBack(null, null);
                return;
            }

            // Lyrics are built only after the audio opened, so a failed open leaves no TextBlocks
            // behind.
            LoadLrc(lrc);

             // The timer is not started here; playback and lyric rolling begin only when the play
             // button is clicked. Play(false) shows the play button.
             dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromSeconds(0.1);
            dt.Tick += delegate (object ee, EventArgs c) { LrcRoll(); };
            Play(false);
            TimeSpan totalTime = _reader.TotalTime;
            // The slider works in milliseconds, matching what LrcRoll writes and what the mouse-up
            // seek reads; a 3:05 track gives Maximum 185000 and the text "03:05".
            sd.Maximum = (int)totalTime.TotalMilliseconds;
            mttime.Text = totalTime.ToString(@"mm\:ss");
        }

        /// <summary>
        /// Timer-tick body: reads the reader position (zero with no reader), updates the slider and
        /// elapsed text unless a drag is in progress, then updates the lyric highlight from that
        /// position in milliseconds.
        /// </summary>
        private void LrcRoll() {
            TimeSpan ts = _reader?.CurrentTime ?? TimeSpan.Zero;
            if (!_sliderLock) {
                sd.Value = (int)ts.TotalMilliseconds;
                metime.Text = ts.ToString(@"mm\:ss");
            }
            LrcRoll(ts.TotalMilliseconds);
        }

        /// <summary>
        /// Only swaps the two buttons, with pbtn visible when not playing; the audio device is not
        /// touched.
        /// </summary>
        private void Play(bool playing) {
            if (playing) {
                pbtn.Visibility = Visibility.Hidden;
                sbtn.Visibility = Visibility.Visible;
            } else {
                pbtn.Visibility = Visibility.Visible;
                sbtn.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Play handler: refuses when no active output endpoint exists, otherwise shows the stop
        /// button, starts the timer, hooks PlaybackStopped and starts the device.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            if (!CheckAudioDevice()) {
                MessageBox.Show("系统暂无可用音频设备导致本次播放失败，建议检查耳机等设备是否接入、检查声卡驱动、重启客户端或重启电脑", "error");
                return;
            }
            Play(true);
            dt.Start();
            _device.PlaybackStopped += Device_OnPlaybackStopped;
            _device.Play();
        }

        /// <summary>
        /// On a stop, including the end of the track, rewinds the reader to the beginning and
        /// switches to the paused state, so the next play starts from the top.
        /// </summary>
        private void Device_OnPlaybackStopped(object sender, StoppedEventArgs e) {
            if (_reader != null) {
                _reader.Position = 0;
            }
            Button_Click_1(null, null);
        }

        /// <summary>
        /// Pause handler: stopping the timer freezes the slider and highlight, and Pause keeps the
        /// reader position for resuming.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e) {
            Play(false);
            dt.Stop();
            _device.Pause();
        }

        /// <summary>
        /// Counts Core Audio render endpoints in the Active state; returns true when at least one
        /// is present.
        /// </summary>
        public bool CheckAudioDevice() {
            using var enumerator = new NAudio.CoreAudioApi.MMDeviceEnumerator();

            if (enumerator.EnumerateAudioEndPoints(NAudio.CoreAudioApi.DataFlow.Render, NAudio.CoreAudioApi.DeviceState.Active).Count > 0) {
                return true;
            } else {
                return false;
            }
        }
        public class STime {
            public int m { get; set; }
            public int s { get; set; }
        }
        /// <summary>
        /// Takes a number of seconds, rounds it to an int and keeps only the minute and second
        /// parts; 125.4 gives m=2, s=5, and 3725 also gives m=2, s=5 because the hour part is
        /// dropped.
        /// </summary>
        public STime GetStime(double v) {
            STime st = new STime();
            TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(v));
            st.m = ts.Minutes;
            st.s = ts.Seconds;
            return st;
        }

        /// <summary>
        /// 加载LRC歌词方法
        /// </summary>
        /// <param name="lrcstr"></param>
        public void LoadLrc(string lrcstr) {
            // Lines are split on '\n' only, so with "\r\n" line ends each lyric text keeps a
            // trailing '\r'. Each matching line is appended to both Lrcs and c_lrc_items, added to
            // whatever is already there.
            var lrclist = lrcstr.Split('\n');
            for (int i = 0; i < lrclist.Length; i++) {
                // Only lines starting with a time tag such as "[01:23.45]" are read, so blank lines
                // and header tags such as "[ti:Title]" are skipped.
                if (System.Text.RegularExpressions.Regex.IsMatch(lrclist[i], @"^\[\d+:\d+(\.\d+)?\]")) {

                    //取得此句歌词出现的时间（以毫秒为单位返回）
                    var ts = GetTime(lrclist[i]);
                    // Takes only the text between the first and second ']'; a line carrying
                    // several time tags keeps just its first tag's text.
                    string text = lrclist[i].Split(']')[1];

                    // Every lyric is drawn centred at half opacity, capped at 800 wide, with the
                    // full text as tooltip; highlighting later changes only the foreground colour.
                    TextBlock tb = new TextBlock();
                    tb.Text = text;
                    tb.MaxWidth = 800;
                    tb.ToolTip = text;
                    tb.HorizontalAlignment = HorizontalAlignment.Center;
                    tb.FontSize = 13;
                    tb.FontFamily = new System.Windows.Media.FontFamily("微软雅黑");
                    tb.Opacity = 0.5;

                    // The first line gets no top margin and each later one gets 10 above it.
                    if (c_lrc_items.Children.Count > 0) {
                        tb.Margin = new Thickness(0, 10, 0, 0);
                    }
                    // Dictionary key is the line's time in milliseconds, so of two lyric lines with
                    // the same timestamp the later one is kept; keys are kept in file order, which
                    // LrcRoll relies on when it takes the last earlier line.
                    Lrcs[ts.TotalMilliseconds] = new LrcModel {
                        c_LrcTb = tb,
                        LrcText = text,
                        Time = ts.TotalMilliseconds
                    };

                    // A TextBlock is added for every matched line, even when its time duplicates
                    // an earlier key; the TextBlock of a replaced entry stays in the panel but is
                    // never highlighted.
                    c_lrc_items.Children.Add(tb);

                }
            }
        }

        /// <summary>
        /// 实时操作lrc滚动
        /// </summary>
        public void LrcRoll(double nowtime) {
            // Without lyrics there is nothing to highlight.
            if (Lrcs.Count == 0) return;
            if (focusLrc == null) {
                // First tick after loading only highlights the first line and returns without
                // scrolling.
                focusLrc = Lrcs.Values.First();
                focusLrc.c_LrcTb.Foreground = FocusLrcColor;
                return;
            } else {
                // The query is lazy, so Count() and Last() each walk Lrcs again. With keys 0, 5000
                // and 9000 and nowtime 6200, the 0 and 5000 entries match and Last picks the 5000
                // line; before the first key nothing matches and the highlight stays put.
                var smallers = from m in Lrcs where (nowtime >= m.Key) select m;

                //得到所有比当前时间小或等的Lrc

                if (smallers.Count() > 0) {
                    var thelrc = smallers.Last().Value;

                    // Recolours and scrolls on every tick, even when the matched line is already
                    // the focused one.
                    focusLrc.c_LrcTb.Foreground = NormalLrcColor;  //恢复上一句颜色

                    focusLrc = thelrc;
                    focusLrc.c_LrcTb.Foreground = FocusLrcColor;//高亮

                    ResetLrcviewScroll();           //执行Lrc滚动
                }
            }
        }

        /// <summary>
        /// 计算二个时间的间隔总秒数
        /// </summary>
        /// <param name="DateTime1"></param>
        /// <param name="DateTime2"></param>
        /// <returns></returns>
        public double DateDiff(DateTime DateTime1, DateTime DateTime2) {
            // Returns the seconds component plus the milliseconds component of DateTime1 minus
            // DateTime2, added as plain numbers; a difference of 1 min 2.5 s gives 2 + 500 = 502.
            // The catch returns 0.
            double dateDiff = 0;
            try {
                TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
                TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);

                TimeSpan ts = ts1 - ts2;
                dateDiff = ts.Seconds + ts.Milliseconds;
            } catch {
            }
            return dateDiff;
        }

        /// <summary>
        /// LRC滚动到当前值
        /// </summary>
        public void ResetLrcviewScroll() {
            // Takes the focused TextBlock's top edge in c_lrc_items coordinates and scrolls so it
            // sits near the viewer's middle; with Y = 400 and a 300-high viewer the offset is 400
            // - 150 + 10 = 260.
            Point relativePoint = focusLrc.c_LrcTb.TransformToVisual(c_lrc_items).Transform(new Point(0, 0));
            var offsetT = relativePoint.Y - c_scrollviewer.ActualHeight / 2 + 10;
            c_scrollviewer.ScrollToVerticalOffset(offsetT);
        }

        /// <summary>
        /// 获取LRC歌词里的时间数据，并返回总毫秒
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public TimeSpan GetTime(string str) {
            // Expects a tag of the form "[mm:ss]", "[mm:ss.xx]" or "[mm:ss.xxx]" at the start of the
            // line. For "[01:23.45]" this reads "01:23.45" and gives 1 min 23 s and 450 ms; the
            // fraction is read as a decimal fraction of a second, to the millisecond.
            string timestr = str.Substring(1, str.IndexOf(']') - 1);
            // LoadLrc's regex makes sure only digits reach these conversions. Minutes above 59 are
            // accepted because the TimeSpan constructor carries them over, so "[75:00]" becomes 1
            // h 15 min.
            var mins = Convert.ToInt32(timestr.Split(':')[0]); //分钟，10进制
            int secs = 0;//秒，10进制
            int ms = 0;//毫秒，10进制
            if (timestr.Split(':')[1].IndexOf(".") != -1) {
                secs = Convert.ToInt32(timestr.Split(':')[1].Split('.')[0]);
                // The fraction is padded or cut to three digits: ".5" becomes 500 ms and ".4567"
                // becomes 456 ms.
                ms = Convert.ToInt32(timestr.Split(':')[1].Split('.')[1].PadRight(3, '0').Substring(0, 3));
            } else {
                secs = Convert.ToInt32(timestr.Split(':')[1]);
            }
            TimeSpan ts = new TimeSpan(0, 0, mins, secs, ms);
            return ts;
        }

        /// <summary>
        /// 预处理删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PreDeleteWorks(object sender, MouseButtonEventArgs e) {
            WorksModel worksModel = (sender as FrameworkElement).DataContext as WorksModel;
            // Only works marked "new" can be deleted; every row built by SelectWorks is marked
            // "new".
            if (worksModel.newOrOld != "new") {
                MessageBox.Show("更新后老作品不支持删除！");
                return;
            }
            // The id is stored before asking, and DeleteWorks reads it only when the user answers
            // Yes.
            preDeleteWorksId = worksModel.id;

            MessageBoxResult result = MessageBox.Show("是否确定删除此作品？", "培音", MessageBoxButton.YesNo);
            if (result != MessageBoxResult.Yes) {
                return;
            }
            DeleteWorks(null, null);
        }

        /// <summary>
        /// 删除作品
        /// </summary>
        private async void DeleteWorks(object sender, RoutedEventArgs e) {
            // Sends only the stored id. The list is reloaded only on code "200"; any other answer
            // shows nothing.
            JObject response = await RequestApi.deleteWorks(new JObject {
                {"id",preDeleteWorksId},
            });

            if ("200" == response["code"].ToString()) {
                SelectWorks();
            }
        }
        /// <summary>
        /// true shows the list panel and false the no-works panel; both hide the detail panel.
        /// </summary>
        private void worksStatus(bool status)
        {
            if (status) {
                showWorksList.Visibility = Visibility.Visible;
                showEditWorks.Visibility = Visibility.Hidden;
                showNonWorks.Visibility = Visibility.Hidden;
            } else {
                showWorksList.Visibility = Visibility.Hidden;
                showEditWorks.Visibility = Visibility.Hidden;
                showNonWorks.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 查询作品
        /// </summary>
        public async void SelectWorks() {
            // With no stored user id the no-works panel is shown and no request is made.
            ObservableCollection<WorksModel> worksLists = new ObservableCollection<WorksModel>();
            if (UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null) {
                worksStatus(false);
                return;
            }

            JObject response = await RequestApi.getUserWorks_new(null);
            // Items are read only when the code is "200" and data is non-empty; in every other
            // case the list panel still appears, with an empty list.
            if ("200" == response["code"].ToString() && response["data"].ToString() != "") {
                foreach (JObject work in response["data"]) {

                    DateTime dt1 = Convert.ToDateTime(work["time"].ToString());
                    DateTime dt2 = DateTime.Now;

                    // A work is listed only when DiffDays gives at most 30 and all six keys tested
                    // here are present.
                    var days = DateTimeDiff.DiffDays(dt1, dt2);
                    if (days <= 30 && work.ContainsKey("audiourl") && work.ContainsKey("title")
                        && work.ContainsKey("anchor") && work.ContainsKey("time") && work.ContainsKey("musicname")
                        && work.ContainsKey("lrcurl")) {
                        // Inserting at index 0 reverses the server's order, so the last returned
                        // work is shown first. Arguments are positional, so their order must match
                        // the WorksModel constructor; missing optional keys become "", and every
                        // row is marked "new".
                        worksLists.Insert(0, new WorksModel(
                         !work.ContainsKey("id") ? "" : work["id"].ToString(),                 
                         !work.ContainsKey("title") ? "" : work["title"].ToString(),   
                         !work.ContainsKey("audiourl") ? "" : work["audiourl"].ToString(),    
                         !work.ContainsKey("fee") ? "" : work["fee"].ToString(),  
                         !work.ContainsKey("text") ? "" : work["text"].ToString(),   
                         !work.ContainsKey("speed") ? "" : work["speed"].ToString(),   
                         !work.ContainsKey("musicurl") ? "" : work["musicurl"].ToString() == "" ? "" : work["musicurl"].ToString(),   
                         !work.ContainsKey("musicname") ? "" : work["musicname"].ToString(),    
                         !work.ContainsKey("anchorid") ? "" : work["anchorid"].ToString(),       
                         !work.ContainsKey("anchorVolume") ? "" : work["anchorVolume"].ToString(),     
                         !work.ContainsKey("afterTextTime") ? "" : work["afterTextTime"].ToString(),        
                         !work.ContainsKey("beforeTextTime") ? "" : work["beforeTextTime"].ToString(),        
                         !work.ContainsKey("loopTime") ? "" : work["loopTime"].ToString(),   
                         !work.ContainsKey("musicStartTime") ? "" : work["musicStartTime"].ToString(),     
                         !work.ContainsKey("musicEndTime") ? "" : work["musicEndTime"].ToString(),      
                         !work.ContainsKey("musicVolumeRatio") ? "" : work["musicVolumeRatio"].ToString(),     
                         !work.ContainsKey("textInterval") ? "" : work["textInterval"].ToString(),      
                         !work.ContainsKey("textVolumeRatio") ? "" : work["textVolumeRatio"].ToString(),      
                         !work.ContainsKey("time") ? "" : work["time"].ToString(),
                         !work.ContainsKey("lrcurl") ? "" : work["lrcurl"].ToString(),
                         !work.ContainsKey("srturl") ? "" : work["srturl"].ToString(),
                         !work.ContainsKey("iconurl") ? "" : work["iconurl"].ToString(),
                         !work.ContainsKey("anchor") ? "" : work["anchor"].ToString(),
                         "new"
                        ));
                    }
                }
            }
            worksStatus(true);
            worksList.ItemsSource = worksLists;
        }

        /// <summary>
        /// 预处理下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void PreDownloadWorks(object sender, MouseButtonEventArgs e) {
            // Fills only the save fields, not the anchor or text fields, then toggles the export
            // popup.
            WorksModel worksModel = (sender as FrameworkElement).DataContext as WorksModel;
            preSaveWorksName = worksModel.title;
            preSaveWorksUrl = worksModel.url;
            preSaveWorksSrt = worksModel.srtUrl;
            preSaveWorksLrc = worksModel.lrcUrl;

            Save();
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void mediaElement_MediaEnded(object sender, RoutedEventArgs e) {
            // Shows the play button and stops the device when one exists; the timer is not stopped
            // here.
            Play(false);
            _device?.Stop();
        }

        // 预览返回
        public void GoBack(object sender, MouseButtonEventArgs e) {
            // Clears the lyric entries and TextBlocks so the next EditWorks starts from an empty
            // panel.
            mediaElement_MediaEnded(null, null);
            Lrcs.Clear();
            c_lrc_items.Children.Clear();
            showEditWorks.Visibility = Visibility.Hidden;
            showWorks.Visibility = Visibility.Visible;
        }

        // 保存作品按钮
        private void DownLoadWorks(object sender, RoutedEventArgs e) {
            Save();
        }

        private void Save() {
            // Toggle: an open popup is closed and nothing else happens; otherwise the srt option
            // is shown only when an srt URL is stored, and the popup opens.
            if (showExportPopup.IsOpen) {
                showExportPopup.IsOpen = false;
                return;
            }

            if (preSaveWorksSrt == "") {
                srt.Visibility = Visibility.Hidden;
            } else {
                srt.Visibility = Visibility.Visible;
            }

            showExportPopup.IsOpen = true;
        }

        // 保存作品mp3
        private async void SaveWorkForMp3(object sender, MouseButtonEventArgs e) {
            // Each export handler first calls Save, which closes the popup the click came from,
            // and then checks VIP status before acting.
            Save();
            if ("0" == CheckVip()) {
                return;
            }
            PyeTools.DownloadSave(preSaveWorksUrl, "mp3", preSaveWorksName);
        }

        // 保存作品mp4
        private async void SaveWorkForMp4(object sender, MouseButtonEventArgs e) {
            Save();
            if ("0" == CheckVip()) {
                return;
            }
            // The request sends a single space as coverUrl and imageUrl and the work's audio URL
            // as musicUrl. The loading overlay covers the await, and a null result is reported as
            // an expired work.
            var data = new JObject();
            data.Add("coverUrl", " ");
            data.Add("imageUrl", " ");
            data.Add("musicUrl", preSaveWorksUrl);
            _mainWindow.ShowLoadingMP4();
            JObject mp4Result = await RequestApi.GenerateMp4(data);
            _mainWindow.CloseLoadingMP4();
            if (mp4Result != null) {
                PyeTools.DownloadSave(mp4Result["mp4Url"].ToString(), "mp4", preSaveWorksName);
            } else {
                MessageBox.Show("作品已过期，请重新合成！");
            }
        }

        // 保存作品srt
        private void SaveWorkForSrt(object sender, MouseButtonEventArgs e) {
            Save();
            if ("0" == CheckVip()) {
                return;
            }

            // Works without a subtitle URL only show a message.
            if (preSaveWorksSrt == "") {
                MessageBox.Show("该主播不支持生成字幕！");
                return;
            }
            PyeTools.DownloadSave(preSaveWorksSrt, "srt", preSaveWorksName);
        }

        // 保存作品lrc
        private void SaveWorkForLrc(object sender, MouseButtonEventArgs e) {
            Save();
            if ("0" == CheckVip()) {
                return;
            }
            PyeTools.DownloadSave(preSaveWorksLrc, "lrc", preSaveWorksName);
        }

        // 保存作品URL
        private void CopyUrl(object sender, MouseButtonEventArgs e) {
            Save();
            if ("0" == CheckVip()) {
                return;
            }
            // Copies the work's audio URL, the same one used for mp3 export.
            Clipboard.SetText(preSaveWorksUrl);
            MessageBox.Show("作品链接已经复制，请在浏览器打开", "");
        }

        private string CheckVip() {
            // Passes when either the vipStatus or the isinsvip setting is "1"; otherwise it opens
            // the VIP popup and returns "0", which makes every caller stop.
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1") {
                _mainWindow.ShowVipPopup(null, null);
                return "0";
            }
            return "1";
        }

        // 再次编辑作品按钮
        private void EditWorksAgain(object sender, RoutedEventArgs e) {
            // Pauses playback, then assigns the work's text to Delegate_Text.Send and its anchor
            // to Delegate_Anchor.Send.
            Button_Click_1(null, null);
            Delegate_Text.Send = preEditWorksContent;
            Delegate_Anchor.Send = new Edit_Anchor(anchorId, anchorName_);
        }

        public event EventHandler<EventArgs> SelectedItemChanged;

        /// <summary>
        /// Acts only when SelectedItemChanged has a subscriber: it first leaves the detail view,
        /// which stops audio and clears lyrics, then forwards the event.
        /// </summary>
        public void tv_Course_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<Object> e) {
            if (SelectedItemChanged != null) {
                GoBack(null, null);
                SelectedItemChanged(sender, e);
            }
        }
        /// <summary>
        /// Shows the dragged position as mm:ss only during a drag; otherwise the timer keeps the
        /// text.
        /// </summary>
        private void sliderProgress_ValueChanged(object sender, EventArgs e) {
            if (_sliderLock) {
                metime.Text = TimeSpan.FromMilliseconds(sd.Value).ToString(@"mm\:ss");
            }
        }

        private void sliderProgress_MouseDown(object sender, MouseButtonEventArgs e) {
            _sliderLock = true;
        }

        /// <summary>
        /// Returns early when no audio was opened. Otherwise it seeks to the slider's millisecond
        /// value and refreshes the highlight at once; the lock is released only afterwards, so this
        /// LrcRoll call doesn't write the slider back.
        /// </summary>
        private void sliderProgress_MouseUp(object sender, MouseButtonEventArgs e) {
            if (_reader == null) {
                return;
            }
            _reader.CurrentTime = TimeSpan.FromMilliseconds(sd.Value);
            LrcRoll();
            _sliderLock = false;
        }
    }
}
