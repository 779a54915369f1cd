/*
 * Saves the audio track of a chosen MP4 as a separate file for signed-in premium members.
 * Selecting a video records its path and its length in milliseconds. Exporting checks sign-in and
 * membership again, asks where to save, and runs FFmpegUtil.ExtractAudio on a worker thread before
 * reporting the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NAudio.Wave;
using py.FFmpeg;
using py.Utils;

namespace py.UserComponent.ToolsComponent
{
    /// <summary>
    /// ExtractAudio.xaml 的交互逻辑
    /// </summary>
    public partial class ExtractAudio : UserControl
    {
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public ExtractAudio()
        {
            InitializeComponent();
        }

        private string SelectVideoUrl = "";

        private int TotalMilliseconds = 0;

        private async void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // A missing or empty userid opens the sign-in popup, and an isinsvip value other than
            // "1" opens the membership popup, before any dialog appears.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null,null);
                return;
            }
            //vip检查
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = "培音选择视频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp4文件|*.mp4";
            if (openFileDialog.ShowDialog().Value)
            {
                SelectVideoUrl = openFileDialog.FileName;
                OneAudio.Text = Path.GetFileName(openFileDialog.FileName);
                // NAudio opens the video only to read its duration, truncated to whole
                // milliseconds, and the reader is disposed straight afterwards. A video whose
                // audio it cannot read is not selected.
                try
                {
                    using (AudioFileReader audioFile = new AudioFileReader(SelectVideoUrl))
                    {
                        TotalMilliseconds = (int)audioFile.TotalTime.TotalMilliseconds;
                    }
                }
                catch (Exception)
                {
                    SelectVideoUrl = "";
                    OneAudio.Text = "点击选择视频";
                    MessageBox.Show("无法读取该视频的音频，请换一个视频");
                }
            }
        }

        private async void ClickExport(object sender, RoutedEventArgs e)
        {
            // Both settings are read again on every export click, so a video chosen earlier cannot
            // be exported once either check no longer passes.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }
            //vip检查
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            if (SelectVideoUrl == "")
            {
                MessageBox.Show("请先选择视频...");
                return;
            }

            // The suggested name adds a suffix to the video's base name. The user may change it or
            // cancel, and cancelling runs nothing.
            string fileNameNoExt = System.IO.Path.GetFileNameWithoutExtension(SelectVideoUrl);
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = fileNameNoExt + "_音频提取.mp3";
            saveFileDialog.DefaultExt = ".mp3";
            saveFileDialog.Filter = "所有文件|*.*";
            if (saveFileDialog.ShowDialog().Value)
            {
                string SavePath = saveFileDialog.FileName;


                _mainWindow.ShowLoading("");

                bool result= false;
                // Extraction runs off the UI thread while the loading overlay is shown, and the
                // overlay is closed before the result message appears.
                await Task.Run(() =>
                {
                    result=FFmpegUtil.ExtractAudio(SelectVideoUrl, SavePath);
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
