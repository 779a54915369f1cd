/*
 * Lets a signed-in SVIP user pick an mp3, then asks the server to shorten long pauses in it and
 * plays or downloads the result. ClickSelect gates on login and SVIP status and records the
 * uploaded file's url. Both buttons funnel into StartWork, which sends that url with the current
 * pause length held in pauseMs.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows;
using System.Drawing.Drawing2D;
using System.Windows.Input;
using py.Api;
using py.Utils;
using py.Component;
using py.Models;

namespace py.UserComponent.ToolsComponent
{
    public partial class Shorten : UserControl
    {
        #region 方法

        #region 生命周期
        #endregion

        #region 事件
        /// <summary>
        /// ClickSelect sets SelectAudioUrl only after its login and SVIP checks pass; this handler
        /// itself does not repeat them. Type 1 plays the result.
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
        /// <summary>
        /// Because this is async void, callers do not wait for it, and an exception after the await
        /// surfaces on the UI dispatcher.
        /// </summary>
        private async void StartWork(int Type)
        {
            _mainWindow.ShowLoading();
            // The server takes the threshold in seconds, so the default 120 ms is sent as 0.12.
            // volumeThreshold 30 and workType 11 are sent unchanged every time.
            JObject json = new JObject
            {
                {"delayThreshold", pauseMs/1000.0},
                {"volumeThreshold", 30},
                {"mp3url", SelectAudioUrl},
                {"workType", 11},
            };
            JObject ret = await RequestApi.SmallTools(json);
            // Loading is closed before the result is checked, so a null response ends with no
            // message at all.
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
                    PyeTools.DownloadSave(AudioUrl, "mp3", OneAudio.Text + "_缩短");
                }
            }
        }
        // 滑动条滑动改变数值
        private void shortChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is truncated, not rounded: 250.9 becomes 250 ms, which then appears
            // in both labels and in the next request.
            pauseMs = (int)shortSlider.Value;
            shortText.Text = pauseMs.ToString() + "ms";
            shortDescText.Text = "注：将时长大于" + pauseMs.ToString() + "毫秒的停顿缩短到" + pauseMs.ToString() + "毫秒";
        }
        #endregion

        #region 自定义
        private void PlayAudio(string Url)
        {
            NAudioPlayerUtil.Instance.Play(Url, false);
        }

        /// <summary>
        /// 选择音频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            #region 处理未登录及未开通
            // A null or empty stored userid counts as signed out and opens the login popup instead
            // of the picker.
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
            // FileNameIsNo marks that no file was chosen; the earlier selection and label are then
            // kept.
            if (ret["FileName"] != "FileNameIsNo")
            {
                SelectAudioUrl = ret["FileUrl"];
                OneAudio.Text = ret["FileName"];
            }
        }
        #endregion

        #endregion

        #region 字段、属性、构造函数
        // 获取MainWindow
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private string SelectAudioUrl = "";
        private string AudioUrl = "";
        private int pauseMs = 120;
        public Shorten()
        {
            InitializeComponent();
        }
        #endregion
    }
}
