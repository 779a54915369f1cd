/*
 * Lets a signed-in premium member pick one MP3 file and export it converted to the format chosen
 * with five type buttons. ClickSelect checks login and premium status before storing the path in
 * SelectAudioUrl, and the type buttons overwrite FormatType. ClickExport reads both to suggest a
 * save name, then runs FFmpegUtil.Format off the UI thread between the main window's loading
 * overlay calls. An export before any selection only shows a prompt.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using py;
using py.Utils;
using py.CkPlayer;
using System.IO;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Grid = System.Windows.Controls.Grid;
using py.FFmpeg;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace py.UserComponent.ToolsComponent
{
    public partial class Format : UserControl
    {
        /// <summary>
        /// Found once when the control is built, by scanning the application's open windows; it is
        /// null if no MainWindow is open yet, and every popup and loading call below goes through
        /// it.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        private string SelectAudioUrl = "";
        /// <summary>
        /// Used only as the extension of the suggested save name; it starts as aac, the same value
        /// ClickType1 sets.
        /// </summary>
        private string FormatType = "aac";


        public Format()
        {
            InitializeComponent();

            this.FormatType = "aac";

        }
        private string AudioUrl = "";
        private async void ClickSelect(object sender, MouseButtonEventArgs e)
        {
           
            // A missing or empty userid counts as signed out, so the login popup opens and nothing
            // else happens.
            if(UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup();
                return;
            }
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "培音选择音频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp3文件|*.mp3";
            // A cancelled dialog leaves the previous selection and its label unchanged.
            if (openFileDialog.ShowDialog() == true)
            {
                this.SelectAudioUrl = openFileDialog.FileName;

                OneAudio.Text = Path.GetFileName(openFileDialog.FileName);
            }
        }

        private async void ClickExport(object sender, RoutedEventArgs e)
        {
            if("" == this.SelectAudioUrl)
            {
                MessageBox.Show("请先选择音频...");
                return;
            }

            string fileNameNoExt = Path.GetFileNameWithoutExtension(this.SelectAudioUrl);

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Example: talk.mp3 with m4a chosen suggests talk_格式转换.m4a; FFmpegUtil.Format gets
            // only the two paths, so the chosen type reaches it only through this path's
            // extension.
            saveFileDialog.FileName = fileNameNoExt + "_格式转换." + this.FormatType;
            saveFileDialog.DefaultExt = ".mp3";
            saveFileDialog.Filter = "所有文件|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                string SavePath = saveFileDialog.FileName;

                _mainWindow.ShowLoading();

                bool result = false;
                // The conversion runs on a worker thread so the window stays responsive and the
                // loading overlay can show; the await resumes on the UI thread, where the overlay
                // is closed and the message box is shown.
                await Task.Run(() =>
                {
                    result = FFmpegUtil.Format(this.SelectAudioUrl, SavePath);
                });

                _mainWindow.CloseLoading();
                if (result)
                {
                    MessageBox.Show("导出完成！");
                }
                else
                {
                    MessageBox.Show("生成失败！");
                }
            }
        }

        private void ClickType1(object sender, RoutedEventArgs e)
        {
            this.FormatType = "aac";
        }

        private void ClickType2(object sender, RoutedEventArgs e)
        {
            this.FormatType = "mov";
        }

        private void ClickType3(object sender, RoutedEventArgs e)
        {
            this.FormatType = "wav";
        }
        private void ClickType4(object sender, RoutedEventArgs e)
        {
            this.FormatType = "flac";
        }
        private void ClickType5(object sender, RoutedEventArgs e)
        {
            this.FormatType = "m4a";
        }
    }
}
