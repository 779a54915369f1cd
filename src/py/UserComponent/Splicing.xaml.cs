/*
 * Joins two chosen MP3s with a pause between them. Each pick is gated by login and SVIP, and the
 * pause length in whole seconds comes from a slider. FFmpegUtil.Splicing writes the result either
 * to a preview file in the application directory or to a path the user saves. Listening goes
 * through the shared AudioPlayer.Instance. Its _isPlaying flag and the playbtn text are toggled
 * together here and reset by the player's PlaybackStopped event.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using NAudio.Wave;
using py.CkPlayer;
using py.FFmpeg;
using py.Utils;

namespace py.UserComponent
{
    /// <summary>
    /// Splicing.xaml 的交互逻辑
    /// </summary>
    public partial class Splicing : System.Windows.Controls.UserControl
    {
        
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        private string SelectAudioUrl = "";
        private string SelectAudioUrl2 = "";
        private string AudioUrl = "";
        /// <summary>
        /// Pause length in seconds, kept as the string handed to FFmpegUtil.Splicing.
        /// </summary>
        private string delay = "";
        
        public Splicing()
        {
            // Starts at one second until PauseValueChanged replaces it.
            delay = "1";
            InitializeComponent();
        }
        
        /// <summary>
        /// 选择音频文件点击
        /// </summary>
        private async void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // Login is checked first, then SVIP. Either failure opens its popup and skips the
            // dialog.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null,null);
                return;
            }
            
            if (UserInfo.GetSettingString("isinsvip") != "1" )
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            
            // A playing preview is stopped so the old result is not heard while a new file is
            // chosen.
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "培音选择音频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp3文件" + "|*.mp3";
            if (openFileDialog.ShowDialog() == true)
            {
                // Replaces the first slot. Cancelling keeps the earlier choice.
                SelectAudioUrl = openFileDialog.FileName;
                OneAudio.Text = Path.GetFileName(openFileDialog.FileName);
            } 
            
        }
        
        private async void ClickSelect2(object sender, MouseButtonEventArgs e)
        {
            // Same gates as ClickSelect, for the second slot.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                _mainWindow.ShowLoginPopup(null,null);
                return;
            }
            
            if (UserInfo.GetSettingString("isinsvip") != "1" )
            {
                _mainWindow.ShowVipPopup_Svip();
                return;
            }
            
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "培音选择音频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp3文件" + "|*.mp3";
            if (openFileDialog.ShowDialog() == true)
            {
                // Replaces the second slot. Cancelling keeps the earlier choice.
                SelectAudioUrl2 = openFileDialog.FileName;
                TwoAudio.Text = Path.GetFileName(openFileDialog.FileName);
            } 
            
        }
        
        private async void ClickAution(object sender,RoutedEventArgs e)
        {
            // A press while the preview plays only stops it, through PlayAudio's stop branch.
            if (AudioPlayer.Instance._isPlaying)
            {
                PlayAudio(null);
                return;
            }
            // Both slots must be filled, checked first before second.
            if (SelectAudioUrl == "")
            {
                MessageBox.Show("请先选择第一个音频...");
                return;
            }
            if (SelectAudioUrl2 == "")
            {
                MessageBox.Show("请选择第二个音频...");
                return;
            }
            _mainWindow.ShowLoading("");
            // Uses the same fixed preview file name as the audio-cut control, so each preview
            // overwrites the last one.
            string previewPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
            bool result = false;
            // The join runs on a worker thread. result is read only after the await, on the UI
            // thread.
            await Task.Run((() =>
            {
                result = FFmpegUtil.Splicing(SelectAudioUrl,SelectAudioUrl2,previewPath,delay);
            }));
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

        private async void ClickExport(object sender,RoutedEventArgs e)
        {
            // The files are checked before the player is stopped, so a missing file leaves a
            // running preview playing.
            if (SelectAudioUrl == "")
            {
                MessageBox.Show("请先选择第一个音频...");
                return;
            }
            if (SelectAudioUrl2 == "")
            {
                MessageBox.Show("请选择第二个音频...");
                return;
            }
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            string fileNameNoExt = Path.GetFileNameWithoutExtension(SelectAudioUrl);
            string fileNameNoExt2 = Path.GetFileNameWithoutExtension(SelectAudioUrl2);
            var saveFileDialog = new SaveFileDialog();
            // For example, "a.mp3" and "b.mp3" suggest "a_b_音频拼接.mp3".
            saveFileDialog.FileName = fileNameNoExt + "_" + fileNameNoExt2 + "_音频拼接.mp3";
            saveFileDialog.DefaultExt = ".mp3";
            saveFileDialog.Filter = "所有文件|*.*";
            if (saveFileDialog.ShowDialog() == true)
            {
                string SavePath = saveFileDialog.FileName;
                _mainWindow.ShowLoading("");
                bool result = false;
                await Task.Run((() =>
                {
                    // Uses the current slider delay, the same value a preview would use.
                    result = FFmpegUtil.Splicing(SelectAudioUrl,SelectAudioUrl2,SavePath,delay);
                }));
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
        
        /// <summary>
        /// Toggles the shared player. When it is playing, it stops and resets the button. Otherwise
        /// it plays Url, subscribes OnPlaybackStopped and marks it playing.
        /// </summary>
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
                AudioPlayer.Instance.player.PlaybackStopped += OnPlaybackStopped;
                playbtn.Content = "停止播放";
                AudioPlayer.Instance._isPlaying = true;
            }
        }
        
        /// <summary>
        /// Runs when the shared player stops, bringing button text and flag back to the idle state.
        /// </summary>
        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            playbtn.Content = "试听效果";
            AudioPlayer.Instance._isPlaying = false;
        }
        
        private void PauseValueChanged(object sender,RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider value is cut to whole seconds. For example, 2.7 gives "2" and the label
            // reads "插入2秒停顿".
            delay = ((int)pauseSlider.Value).ToString();
            descText.Text = "插入" + delay + "秒停顿";
        }
    }
}
