/*
 * A user control that joins two mp3 files chosen by a logged-in SVIP user, with a pause of a
 * chosen number of seconds between them, by sending both URLs and the delay to the SmallTools API
 * as work type 7. The first file is sent as mp3url and the second as bgmurl. The returned mp3Url
 * is played through the shared NAudioPlayerUtil or downloaded, depending on which button started
 * the work.
 */
using Newtonsoft.Json.Linq;
using py.Api;
using py.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Window = System.Windows.Window;

namespace py.UserComponent
{
    /// <summary>
    /// Splicing.xaml 的交互逻辑
    /// </summary>
    public partial class Splicing : System.Windows.Controls.UserControl
    {

        /// <summary>
        /// Resolved once, at construction; it is null if no MainWindow is open at that moment.
        /// </summary>
        MainWindow _mainWindow =
        Application.Current.Windows
            .Cast<Window>()
            .FirstOrDefault(window => window is MainWindow) as MainWindow;
        private string SelectAudioUrl = "";
        private string SelectAudioUrl2 = "";
        private string AudioUrl = "";
        /// <summary>
        /// Whole seconds kept as a string because it is sent in the request as is.
        /// </summary>
        private string delay = "";
        public Splicing()
        {
            // Starts at "1"; PauseValueChanged replaces it whenever the slider moves.
            delay = "1";
            InitializeComponent();
        }

        //选择第一个音频
        private void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // Login check first, then the SVIP check, the same as ClickSelect2; this one fills
            // only the first slot.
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
            if (UserFile["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = UserFile["FileUrl"];
                OneAudio.Text = UserFile["FileName"];
            }
        }

        //选择第二个音频
        private void ClickSelect2(object sender, MouseButtonEventArgs e)
        {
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
            // Choosing again replaces the second file; a FileNameIsNo result leaves the slot
            // unchanged.
            if (UserFile["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl2 = UserFile["FileUrl"];
                TwoAudio.Text = UserFile["FileName"];
            }
        }

        //预览
        private void ClickAution(object sender, RoutedEventArgs e)
        {
            // Both slots must be filled, and the first empty one is the one reported.
            if(SelectAudioUrl == "")
            {
                System.Windows.MessageBox.Show("请先选择第一个音频...");
                return;
            }
            if (SelectAudioUrl2 == "")
            {
                System.Windows.MessageBox.Show("请选择第二个音频...");
                return;
            }
            StartWork(1);
        }

        //生成并导出
        private void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                System.Windows.MessageBox.Show("请先选择第一个音频...");
                return;
            }
            if (SelectAudioUrl2 == "")
            {
                System.Windows.MessageBox.Show("请选择第二个音频...");
                return;
            }
            StartWork(2);
        }

        //开始生成
        private async void StartWork(int Type)
        {
            _mainWindow.ShowLoading();
            // Work type 7 with the first file, the second file and the pause length that descText
            // shows.
            JObject result = await RequestApi.SmallTools(new JObject {{ "bgmurl",  SelectAudioUrl2 },{ "delay", delay },{ "mp3url",  SelectAudioUrl },{ "workType", 7 }});
            _mainWindow.CloseLoading();
            // A null result ends the work with no message once the overlay closes.
            if (result!= null)
            {
                AudioUrl = result["mp3Url"].ToString();
                if (Type == 1)
                {
                    PlayAudio(AudioUrl);
                }
                else
                {
                    // Saved under the first audio's displayed name plus the suffix _拼接.
                    py.Utils.PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_拼接");
                }
            }
        }

        //播放
        private void PlayAudio(string Url)
        {
            py.Utils.NAudioPlayerUtil.Instance.Play(Url,false);
        }

        //等待秒数改变
        private void PauseValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated: 2.7 gives delay "2" and the label 插入2秒停顿.
            delay = ((int)pauseSlider.Value).ToString();
            descText.Text = "插入" + delay + "秒停顿";
        }
    }
}
