/*
 * Lets a signed-in member with either membership flag pick one MP4 file and export a rewritten
 * copy through FFmpegUtil.Md5. ClickSelect stores the chosen path in SelectVideoUrl. ClickExport
 * needs that path to be set, asks for a save location, and runs the rewrite on a worker thread
 * while the main window shows its loading overlay.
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
    public partial class Md5 : UserControl
    {
        private string SelectVideoUrl = "";

        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public Md5()
        {
            InitializeComponent();
        }


        private async void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup();
                return;
            }
            // The user gets through if either vipStatus or isinsvip equals "1", and the general
            // membership popup opens only when both differ; the other tools accept isinsvip alone.
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup();
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "培音选择视频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp4文件|*.mp4";

            if (openFileDialog.ShowDialog() == true)
            {
                this.SelectVideoUrl = openFileDialog.FileName;

                // The label shows only the file name, while the full path is kept for the export.
                OneAudio.Text = Path.GetFileName(openFileDialog.FileName);
            }
        }

        private async void ClickExport(object sender, RoutedEventArgs e)
        {
            if(this.SelectVideoUrl == "")
            {
                MessageBox.Show("请先选择视频...");
                return;
            }

            string fileNameNoExt = Path.GetFileNameWithoutExtension(this.SelectVideoUrl);

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Example: clip.mp4 suggests clip_md5修改.mp4; the user may still type any name, and the
            // confirmed path goes to FFmpegUtil.Md5 unchanged.
            saveFileDialog.FileName = fileNameNoExt + "_md5修改.mp4";
            saveFileDialog.DefaultExt = ".mp4";
            saveFileDialog.Filter = "所有文件|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                string SavePath = saveFileDialog.FileName;

                _mainWindow.ShowLoading();

                bool result = false;
                // result is written inside the worker lambda and read only after the await
                // completes, so the message reflects the finished call.
                await Task.Run(() =>
                {
                    result = FFmpegUtil.Md5(this.SelectVideoUrl, SavePath);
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

    }
}
