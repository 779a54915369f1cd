/*
 * Lets a premium member shorten long pauses in an MP3, with a slider setting the pause length in
 * milliseconds that both preview and export pass to FFmpegUtil.Shorten. A preview writes to a
 * fixed file beside the program and plays it through the shared AudioPlayer.Instance. Every
 * handler that starts or stops playback keeps its _isPlaying flag and the playbtn label in step.
 * Selecting a file or exporting first stops any running preview, and both preview and export need
 * a selected file.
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
using NAudio.Wave;
using System.Windows.Media.Animation;

namespace py.UserComponent.ToolsComponent
{
    public partial class Shorten : UserControl
    {
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        private string SelectAudioUrl = "";
        private string AudioUrl = "";
        /// <summary>
        /// Pause length passed to FFmpegUtil.Shorten; it is 120 until the slider moves, and after
        /// that shortChanged keeps it equal to the slider's whole value.
        /// </summary>
        private int pauseMs = 120;


        public Shorten()
        {
            InitializeComponent();
        }

        /**
         * 选择音频
         **/
        private void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup();
                return;
            }
            if (UserInfo.GetSettingString("isinsvip") != "1")
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }

            // Stopping here clears the shared flag and restores the button text, so the next
            // preview press starts playback instead of being taken as a stop request.
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
               
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "培音选择音频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp3文件|*.mp3";

            if (openFileDialog.ShowDialog() == true)
            {
                SelectAudioUrl = openFileDialog.FileName;

                OneAudio.Text = Path.GetFileName(openFileDialog.FileName);
            }
        }

        private async void ClickAution(object sender, RoutedEventArgs e)
        {
            // A press while the preview plays only stops it, through PlayAudio's stop branch.
            if (AudioPlayer.Instance._isPlaying)
            {
                PlayAudio(null);
                return;
            }
            if (SelectAudioUrl == "")
            {
                MessageBox.Show("请先选择音频...");
                return;
            }

            _mainWindow.ShowLoading();

            // Every preview reuses this file name in the program folder, and the volume panel
            // builds the same path, so each preview run overwrites the last one.
            string previewPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
            bool result = false;
            await Task.Run(() =>
            {
                result = FFmpegUtil.Shorten(SelectAudioUrl, previewPath, pauseMs);
            });

            _mainWindow.CloseLoading();

            if (result)
            {
                PlayAudio(previewPath);
            }
            else
            {
                MessageBox.Show("生成失败！");
            }
        }
        /**
         * 导出
         **/
        private async void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                MessageBox.Show("请先选择音频...");
                return;
            }

            // Stopped before the save dialog so the label and shared flag are reset while the
            // export runs.
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
              
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }

            string fileNameNoExt = Path.GetFileNameWithoutExtension(SelectAudioUrl);

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = fileNameNoExt + "_缩短停顿.mp3";
            saveFileDialog.DefaultExt = ".mp3";
            saveFileDialog.Filter = "所有文件|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                string SavePath = saveFileDialog.FileName;

                _mainWindow.ShowLoading();

                bool result = false;
                await Task.Run(() =>
                {
                    result = FFmpegUtil.Shorten(SelectAudioUrl, SavePath, pauseMs);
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

        //播放音频
        private void PlayAudio(string Url)
        {

            // AudioPlayer.Instance is shared, so a preview started by the volume panel also sets
            // _isPlaying and makes this call stop it.
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
               
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            else
            {
                AudioPlayer.Instance.Play(Url, false);
                // The handler resets the label and flag when playback ends, so the button returns
                // to its preview text.
                AudioPlayer.Instance.player.PlaybackStopped += OnPlaybackStopped;
               
                playbtn.Content = "停止播放";
                AudioPlayer.Instance._isPlaying = true;
            }
        }
        //播放结束
        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {

            playbtn.Content = "试听效果";
            AudioPlayer.Instance._isPlaying = false;
        }

        /// <summary>
        /// The cast truncates: a slider value of 250.8 gives pauseMs = 250, shown as 250ms, and the note
        /// says pauses longer than 250 ms become 250 ms.
        /// </summary>
        private void shortChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            pauseMs = (int)(this.shortSlider.Value);
            shortText.Text = pauseMs.ToString() + "ms";

            shortDescText.Text = "注：将时长大于"+ pauseMs.ToString() + "毫秒的停顿缩短到"+ pauseMs.ToString() + "毫秒";
        }
    }
}
