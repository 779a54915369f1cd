/*
 * Lets a premium member raise the loudness of an MP3 by a whole-number factor set with a slider.
 * Both preview and export call FFmpegUtil.Volume and pass that factor as text. The preview goes to
 * a fixed file beside the program and plays through the shared AudioPlayer.Instance. Every handler
 * that starts or stops playback also updates its _isPlaying flag and the playbtn label. Selecting
 * a file or exporting stops a running preview first, and both preview and export need a selected
 * file.
 */
using Microsoft.Win32;
using NAudio.Wave;
using py.CkPlayer;
using py.FFmpeg;
using py.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace py.UserComponent.ToolsComponent
{
    public partial class Volume : UserControl
    {

        /// <summary>
        /// Kept as a string because FFmpegUtil.Volume receives it that way; the constructor sets it
        /// to "1" before the slider can change it.
        /// </summary>
        private string volume = "";
        private string SelectAudioUrl = "";
        private string AudioUrl = "";
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public Volume()
        {
            this.volume = "1";
            InitializeComponent();
        }

        /**
         * 选择音频
         **/
        private async void ClickSelect(object sender, MouseButtonEventArgs e)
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

            // Stopping the shared player here keeps the flag and label matched before a new file
            // is picked, so a later preview press plays instead of stopping.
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

                OneAudio.Text = System.IO.Path.GetFileName(openFileDialog.FileName);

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

            // This is the same preview path the pause tool uses, so a preview from either panel
            // replaces the other's file.
            string previewPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
            bool result = false;
            await Task.Run(() =>
            {
                result = FFmpegUtil.Volume(SelectAudioUrl, previewPath, volume);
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
        private async void ClickExport(object sender, RoutedEventArgs e)
        {
            if (SelectAudioUrl == "")
            {
                MessageBox.Show("请先选择音频...");
                return;
            }

            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
              playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }

            string fileNameNoExt = System.IO.Path.GetFileNameWithoutExtension(SelectAudioUrl);

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Example: voice.mp3 suggests voice_音量放大.mp3; whatever path the user confirms is
            // passed on unchanged.
            saveFileDialog.FileName = fileNameNoExt + "_音量放大.mp3";
            saveFileDialog.DefaultExt = ".mp3";
            saveFileDialog.Filter = "所有文件|*.*";

            if (saveFileDialog.ShowDialog() == true)
            {
                string SavePath = saveFileDialog.FileName;

                _mainWindow.ShowLoading();

                bool result = false;
                await Task.Run(() =>
                {
                    result = FFmpegUtil.Volume(SelectAudioUrl, SavePath, volume);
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

            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
               
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            else
            {
                AudioPlayer.Instance.Play(Url, false);
                // The handler restores the button text and clears the flag once playback stops, so
                // the next press starts playback again.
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

        private void PauseValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {

            // The slider value is truncated, so 2.9 becomes "2" and the label reads 放大2倍; preview
            // and export send this string.
            volume = ((int)this.bsSlider.Value).ToString(); 
            bsDesc.Text = "放大" + this.volume + "倍";

        }

    }
}
