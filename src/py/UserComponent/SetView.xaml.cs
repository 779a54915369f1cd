/*
 * Shows the settings panel: version and product name, three highlight colors and three on/off
 * switches. All six settings are stored as strings through UserInfo.GetSettingString and
 * UpdateSettingString. SetView_Loaded reads the stored values back into the controls each time the
 * panel loads, and the select and switch handlers write them as soon as the user changes
 * something. New pause and polyphone colors also make the main window repaint through ChangeColor.
 * UpdateSoft compares the server's version with APP.CurrentVersion and opens the mandatory-update
 * view when a newer one exists.
 */
using System;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;

using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Input;
using py.Utils;
using Microsoft.Win32;
using py.Api;
using py.Common;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace py.UserComponent
{
    /// <summary>
    /// SetView.xaml 的交互逻辑
    /// </summary>
    public partial class SetView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Found once, when the control is built; it stays null if no MainWindow is open at that
        /// moment.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public SetView()
        {
            InitializeComponent();

            // Stored settings are read on every Loaded event rather than here, so reopening the
            // panel rereads what was saved.
            Loaded += SetView_Loaded;

            currentVersion.Text = APP.CurrentVersion;
            softName.Text = "培音";
            webSite.Text = "https://www.voice-studio.example/";
        }

        /// <summary>
        /// 设置界面初始化
        /// </summary>
        private void SetView_Loaded(object sender, RoutedEventArgs e)
        {
            // 初始化暂停颜色
            string PauseColor = UserInfo.GetSettingString("PauseColor");
            string PolyphoneColor = UserInfo.GetSettingString("PolyphoneColor");
            string ReadAloudColor = UserInfo.GetSettingString("ReadAloudColor");
            if (PauseColor != null && PauseColor != "")
            {
                // Stored colors are the strings made by SolidColorBrush.ToString in the select
                // handlers, in #AARRGGBB form, which BrushConverter parses back. A missing or
                // empty value keeps the XAML color, and a malformed one throws.
                pauseColor.Background = new BrushConverter().ConvertFrom(PauseColor) as SolidColorBrush;
            }
            if (PolyphoneColor != null && PolyphoneColor != "")
            {
                polyphoneColor.Background = new BrushConverter().ConvertFrom(PolyphoneColor) as SolidColorBrush;
            }
            if (ReadAloudColor != null && ReadAloudColor != "")
            {
                readAloudColor.Background = new BrushConverter().ConvertFrom(ReadAloudColor) as SolidColorBrush;
            }
            // 初始化暂停开关
            string PauseSwitch = UserInfo.GetSettingString("PauseSwitch");
            // A missing or empty value turns the switch on; "True" and "False" set it, and any
            // other text leaves the XAML default. The toggle handlers store bool?.ToString(),
            // which is "" for an indeterminate state, so that state reloads as on.
            if (PauseSwitch != null && PauseSwitch != "")
            {
                if (PauseSwitch == "True")
                {
                    pauseSwitch.IsChecked = true;
                }
                else if (PauseSwitch == "False")
                {
                    pauseSwitch.IsChecked = false;
                }
            }
            else
            {
                pauseSwitch.IsChecked = true;
            }
            // 初始化多音发声开关
            string PolyphoneSwitch = UserInfo.GetSettingString("PolyphoneSwitch");
            // Follows the same defaulting rules as the pause switch.
            if (PolyphoneSwitch != null && PolyphoneSwitch != "")
            {
                if (PolyphoneSwitch == "True")
                {
                    polyphoneSwitch.IsChecked = true;
                }
                else if (PolyphoneSwitch == "False")
                {
                    polyphoneSwitch.IsChecked = false;
                }
            }
            else
            {
                polyphoneSwitch.IsChecked = true;
            }
            // 初始化朗读提示开关
            string ReadAloudSwitch = UserInfo.GetSettingString("ReadAloudSwitch");
            if (ReadAloudSwitch != null && ReadAloudSwitch != "")
            {
                if (ReadAloudSwitch == "True")
                {
                    readAloudSwitch.IsChecked = true;
                }
                else if (ReadAloudSwitch == "False")
                {
                    readAloudSwitch.IsChecked = false;
                }
            }
            else
            {
                readAloudSwitch.IsChecked = true;
            }
        }

        /// <summary>
        ///  关闭设置界面
        /// </summary>
        private void CloseSetPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseSetPopup();
        }

        /// <summary>
        /// 暂停颜色设置
        /// </summary>
        private void pauseColor_Select(object sender, MouseButtonEventArgs e)
        {
            ColorDialog colorDialog = new ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The WinForms dialog returns a System.Drawing color, so its A, R, G and B
                // channels are copied into a WPF color. The brush built from it is both shown and
                // saved.
                SolidBrush solidBrush = new SolidBrush(colorDialog.Color);
                SolidColorBrush finalColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(solidBrush.Color.A, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B));
                pauseColor.Background = finalColorBrush;
                UserInfo.UpdateSettingString("PauseColor", finalColorBrush.ToString());
                // Only the pause and polyphone colors call ChangeColor; the read-aloud color is
                // saved and shown in its swatch without that call.
                _mainWindow.ChangeColor();
            }
        }

        /// <summary>
        /// 多音发声设置
        /// </summary>
        private void polyphoneColor_Select(object sender, MouseButtonEventArgs e)
        {
            ColorDialog colorDialog = new ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SolidBrush solidBrush = new SolidBrush(colorDialog.Color);
                SolidColorBrush finalColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(solidBrush.Color.A, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B));
                polyphoneColor.Background = finalColorBrush;
                UserInfo.UpdateSettingString("PolyphoneColor", finalColorBrush.ToString());
                _mainWindow.ChangeColor();
            }
        }

        /// <summary>
        /// 朗读颜色设置
        /// </summary>
        private void ReadAloudColor_Select(object sender, MouseButtonEventArgs e)
        {
            ColorDialog colorDialog = new ColorDialog();
            if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SolidBrush solidBrush = new SolidBrush(colorDialog.Color);
                SolidColorBrush finalColorBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(solidBrush.Color.A, solidBrush.Color.R, solidBrush.Color.G, solidBrush.Color.B));
                readAloudColor.Background = finalColorBrush;
                UserInfo.UpdateSettingString("ReadAloudColor", finalColorBrush.ToString());
            }
        }

        /// <summary>
        /// 暂停开关设置
        /// </summary>
        private void PauseSwitch(object sender, RoutedEventArgs e)
        {
            // Runs on each toggle and writes "True" or "False" at once, so there is no separate
            // save step.
            UserInfo.UpdateSettingString("PauseSwitch", pauseSwitch.IsChecked.ToString());
        }

        /// <summary>
        /// 多音发声开关设置
        /// </summary>
        private void PolyphoneSwitch(object sender, RoutedEventArgs e)
        {
            UserInfo.UpdateSettingString("PolyphoneSwitch", polyphoneSwitch.IsChecked.ToString());
        }

        /// <summary>
        /// 朗读提示开关设置
        /// </summary>
        private void ReadAloudSwitch(object sender, RoutedEventArgs e)
        {
            UserInfo.UpdateSettingString("ReadAloudSwitch", readAloudSwitch.IsChecked.ToString());
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        private async void UpdateSoft(object sender, RoutedEventArgs e) 
        {

            // Only a "status" of "0" leads to a version check; any other value ends the handler
            // without a message.
            JObject updateInfo = await RequestApi.GrayControl(null);
            if(updateInfo["status"].ToString().Equals("0")) {


                string newVersionInfo = updateInfo["newversioncode"].ToString();

                // newversioncode has the form "<version>|<intro>"; without a "|", the [1] index
                // below throws IndexOutOfRangeException.
                string newVersion = newVersionInfo.Split('|')[0];

                string newvIntro = newVersionInfo.Split('|')[1];

                Version latestVersion = new Version(newVersion);
                Version installedVersion = new Version(APP.CurrentVersion);
                // System.Version compares component by component as numbers, so "1.2.10" counts as
                // newer than "1.2.9", where a plain string comparison would say the opposite. Both
                // strings must parse as versions, or the constructor throws.
                if (installedVersion < latestVersion )
                {
                    _mainWindow.ShowUpdate_Mandatory();
                }
                else
                {
                    System.Windows.MessageBox.Show("已是最新版本！");
                }

                

                //更新变量
                UserInfo.UpdateSettingString("newversioncode", newVersionInfo);
            }
        }


        /// <summary>
        /// 跳转官网
        /// </summary>
        private void GotoWebSite(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The address is handed to explorer.exe, and any failure to start the process is
                // ignored.
                Process.Start("explorer.exe", "https://www.voice-studio.example/");
            }
            catch (Exception)
            {
            }

        }
    }
}
