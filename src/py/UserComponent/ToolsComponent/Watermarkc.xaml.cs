/*
 * Takes a pasted video share link, asks the server to parse it, and then copies the returned video
 * url to the clipboard or downloads it as mp4. Both buttons apply the same gate: a signed-in user
 * with VIP or SVIP status, and a non-empty link. The string passed to Water then picks copy ("0")
 * or download ("1").
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Management;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows;
using System.Drawing.Drawing2D;
using py.Api;
using py.Utils;

namespace py.UserComponent.ToolsComponent
{
    public partial class Watermarkc : UserControl
    {
        #region 方法

        #region 生命周期
        #endregion

        #region 事件
        private void ClickAution(object sender, System.Windows.RoutedEventArgs e)
        {
            #region 处理未登录及未开通
            if (py.Utils.UserInfo.GetSettingString("userid") == null || "" == py.Utils.UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            // Either vipStatus or isinsvip equal to "1" is enough; the VIP popup opens only when
            // both differ from "1".
            if (py.Utils.UserInfo.GetSettingString("vipStatus") != "1" && py.Utils.UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null);
                return;
            }
            #endregion

            // Only an exactly empty box is rejected; a link made of spaces is still sent to the
            // server.
            if ("" == text.Text)
            {
                System.Windows.MessageBox.Show("链接不能为空...");
                return;
            }
            Water("0");
        }
        private void ClickExport(object sender, System.Windows.RoutedEventArgs e)
        {
            #region 处理未登录及未开通
            if (py.Utils.UserInfo.GetSettingString("userid") == null || "" == py.Utils.UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            if (py.Utils.UserInfo.GetSettingString("vipStatus") != "1" && py.Utils.UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup(null, null); 
                return;
            }
            #endregion

            if ("" == text.Text) 
            {
                System.Windows.MessageBox.Show("链接不能为空...");
                return;
            }
            Water("1");
        }

        private async void Water(string type)
        {
            _mainWindow.ShowLoading();
            JObject json = new JObject
            {
                {"url", text.Text }
            };
            JObject ret = await RequestApi.videoParse(json);
            // Loading closes before the result is read, so every outcome below runs with the
            // overlay already gone.
            _mainWindow.CloseLoading();
            if (ret != null)
            {
                var code = (int)ret["code"];
                // Only code 200 counts as success; any other code is shown to the user after the
                // failure text.
                if (code == 200)
                {
                    if (type == "0")
                    {
                        // The parsed url replaces whatever text the clipboard held before.
                        System.Windows.Clipboard.SetText(ret["data"]["url"].ToString());
                        System.Windows.MessageBox.Show("链接已经复制", "");
                    }
                    else
                    {
                        // The file name is data.time plus the watermark-removal suffix. When time
                        // is absent, ?. yields null and the name is just the suffix.
                        PyeTools.DownloadSave(ret["data"]["url"].ToString(), "mp4", ret["data"]["time"]?.ToString() + "_去水印");
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show("解析失败" + code.ToString());
                }
            }
            else
            {
                // A null result from videoParse gets a generic retry message instead of a code.
                System.Windows.MessageBox.Show("解析失败，请稍后重试或联系客服.");
            }
        }
        #endregion

        #region 自定义
        #endregion

        #region 首页跳转

        #endregion

        #endregion

        #region 字段、属性、构造函数
        private string VideoUrl = "";
        // 获取MainWindow
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public Watermarkc()
        {
            InitializeComponent();
        }

        private void clickClear(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the link box is cleared; no parse result is kept, so nothing else needs
            // resetting.
            text.Text = "";
        }

        private void clickClose(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        #endregion
    }
}
