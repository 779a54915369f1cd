/*
 * Lets a signed-in SVIP user pick an mp3 and have the server amplify it by a whole-number factor,
 * then plays or downloads the result. ClickSelect checks login and SVIP status before uploading.
 * The audition and export handlers both call StartWork, which sends the selected url with the
 * current factor and a fixed work type.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using py.Api;
using py.Utils;
using py.Component;

namespace py.UserComponent.ToolsComponent
{
    public partial class Volume : UserControl
    {
        #region 方法

        #region 生命周期
        #endregion

        #region 事件
        private void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            #region 处理未登录及未开通
            // A null or empty stored userid opens the login popup; after that, only isinsvip equal
            // to "1" reaches the file picker.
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
            #endregion

            Dictionary<string, string> ret = UpdateFile.UpdateSingleType("mp3");
            // FileNameIsNo means nothing was chosen, so the previous selection and label stay.
            if (ret["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = ret["FileUrl"];
                OneAudio.Text = ret["FileName"];
            }
        }
        /// <summary>
        /// Requires an earlier selection; the login and SVIP checks live in ClickSelect and are not
        /// repeated here. Type 1 plays, type 2 exports.
        /// </summary>
        private void ClickAution(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            StartWork(1);
        }
        private void ClickExport(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SelectAudioUrl == "") 
            {
                System.Windows.MessageBox.Show("请先选择音频...");
                return;
            }
            StartWork(2);
        }
        private async void StartWork(int Type)
        {
            _mainWindow.ShowLoading();
            // The factor is sent as a string, for example "3" once the slider reaches 3, together
            // with work type 1.
            JObject json = new JObject
            {
                {"volume", volume},
                {"mp3url", SelectAudioUrl},
                {"workType", 1},
            };
            JObject ret = await RequestApi.SmallTools(json);
            // Loading closes before the null check, so a failed request ends silently.
            _mainWindow.CloseLoading();
            if (ret != null)
            {
                AudioUrl = ret["mp3Url"].ToString();
                if (Type == 1)
                {
                    PlayAudio(AudioUrl);
                }
                else
                {
                    PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_放大");
                }
            }
        }
        /// <summary>
        /// 滑动条滑动改变数值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PauseValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated to an integer: 2.7 gives "2" and a label reading 放大2倍.
            volume = ((int)bsSlider.Value).ToString();
            bsDesc.Text = "放大" + volume + "倍"; 
        }
        #endregion

        #region 自定义
        private void PlayAudio(string Url)
        {
            NAudioPlayerUtil.Instance.Play(Url, false);
        }
        #endregion

        #endregion

        #region 字段、属性、构造函数
        private string volume = "";
        private string SelectAudioUrl = "";
        private string AudioUrl = "";
        // 获取MainWindow
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public Volume()
        {
            // This is set before InitializeComponent, so requests use "1" until the slider raises
            // a value change. A change raised while the XAML loads replaces it.
            volume = "1";
            InitializeComponent();
        }
        #endregion
    }
}
