/*
 * Re-encodes a chosen MP3 with a picked sample rate, bit rate and channel mode for signed-in
 * premium members, and can preview or save the result. Each slider position is an index into a
 * fixed list, not a rate. The change handlers copy the matching rate into sampleRate or bitRate,
 * and the radio buttons set channels. The preview and export handlers pass these three values as
 * strings to FFmpegUtil.Extract on a worker thread, then play the preview through the shared
 * AudioPlayer or report the outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NAudio.Wave;
using py.CkPlayer;
using py.FFmpeg;
using py.Utils;

namespace py.UserComponent.ToolsComponent
{
    /// <summary>
    /// Extract.xaml 的交互逻辑
    /// </summary>
    public partial class Extract : UserControl
    {
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public Extract()
        {
            InitializeComponent();
            // Each slider's range is set to the last index of its list, 0 to 7 for sample rates
            // and 0 to 6 for bit rates, so every position maps to an entry.
            cySlider.Maximum = GetSampleRates().Count - 1;
            btSlider.Maximum = GetBitRates().Count - 1;
            // Moving both sliders to index 2 raises their ValueChanged handlers, which set sampleRate to
            // 16000 and bitRate to 96. The labels are also written directly.
            cySlider.Value = 2;
            btSlider.Value = 2;
            cyText.Text = GetSampleRates()[2].ToString() + "hz";
            btText.Text = GetBitRates()[2].ToString() + "k";
        }

        private string SelectAudioUrl = "";
        private string AudioUrl = "";

        /// <summary>
        /// Sample rate in hertz, bit rate shown with a "k" suffix, and channel mode. In channels, 0 keeps
        /// the source channels, 1 is mono and 2 is stereo, matching the radio buttons' captions.
        /// </summary>
        private int sampleRate = 8000;
        private int bitRate = 32;
        private int channels =0;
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

            _mainWindow.ShowLoading("");

            string previewPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "试听.mp3");
            
            bool result = false;

            await Task.Run(() =>
            {
                // Values are passed as decimal strings. For example, indices 6 and 3 with stereo
                // send "44100", "128" and "2".
                result = FFmpegUtil.Extract(SelectAudioUrl, previewPath, sampleRate+"",bitRate+"",channels + "");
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
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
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
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.FileName = fileNameNoExt + "_音频修改.mp3";
            saveFileDialog.DefaultExt = ".mp3";
            saveFileDialog.Filter = "所有文件|*.*";
            if (saveFileDialog.ShowDialog().Value)
            {
                string SavePath = saveFileDialog.FileName;

                _mainWindow.ShowLoading("");

                bool result = false;
                await Task.Run(() =>
                {
                    result = FFmpegUtil.Extract(SelectAudioUrl, SavePath, sampleRate + "", bitRate + "", channels + "");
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

        /// <summary>
        /// Toggles playback and keeps the button caption and AudioPlayer.Instance._isPlaying in
        /// step. OnPlaybackStopped restores both when the file ends.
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
                // 设置播放结束回调
                AudioPlayer.Instance.player.PlaybackStopped += OnPlaybackStopped;
                playbtn.Content = "停止播放";
                AudioPlayer.Instance._isPlaying = true;
            }
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            playbtn.Content = "试听效果";
            AudioPlayer.Instance._isPlaying = false;
        }

        private async void ClickSelect(object sender, MouseButtonEventArgs e)
        {
            // Picking a file requires a non-empty userid and an isinsvip value of exactly "1".
            // Otherwise the matching popup opens and nothing else happens.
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
            if (AudioPlayer.Instance._isPlaying)
            {
                AudioPlayer.Instance.player.Stop();
                playbtn.Content = "试听效果";
                AudioPlayer.Instance._isPlaying = false;
            }
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Title = "培音选择音频";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = true;
            openFileDialog.Filter = "mp3文件|*.mp3";
            if (openFileDialog.ShowDialog().Value)
            {
                SelectAudioUrl = openFileDialog.FileName;
                OneAudio.Text = Path.GetFileName(openFileDialog.FileName);
            }
        }
        /// <summary>
        /// The channel buttons share one group, so exactly one is checked. The first is checked in
        /// the XAML, which matches the starting value 0 of channels.
        /// </summary>
        private void ClickType1(object sender, RoutedEventArgs e)
        {
            channels = 0;

        }
        private void ClickType2(object sender, RoutedEventArgs e)
        {
            channels = 1;

        }

        private void ClickType3(object sender, RoutedEventArgs e)
        {
            channels = 2;
        }
        private void cyChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int value =(int) cySlider.Value;
            // The index check guards the list lookup. With Maximum set to Count - 1, every snapped
            // whole position passes; for example, position 6 gives 44100.
            if (value < GetSampleRates().Count)
            {
                sampleRate = GetSampleRates()[value];
                cyText.Text = sampleRate + "hz";
            }
        }
        private void btChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int value = (int)btSlider.Value;
            if (value < GetBitRates().Count)
            {
                bitRate = GetBitRates()[value];
                btText.Text = bitRate + "k";
            }
        }

        /// <summary>
        /// Builds a new list on every call. Slider positions depend on this fixed order, from 8000
        /// at index 0 to 48000 at index 7.
        /// </summary>
        private List<int> GetSampleRates()
        {
            List<int> rates = new List<int>();
            rates.Add(8000);
            rates.Add(11025);
            rates.Add(16000);
            rates.Add(22050);
            rates.Add(24000);
            rates.Add(32000);
            rates.Add(44100);
            rates.Add(48000);
            return rates;
        }
        /// <summary>
        /// Bit rates use the same index scheme, from 32 at index 0 to 320 at index 6.
        /// </summary>
        private List<int> GetBitRates()
        {
            List<int> rates = new List<int>();
            rates.Add(32);
            rates.Add(64);
            rates.Add(96);
            rates.Add(128);
            rates.Add(160);
            rates.Add(192);
            rates.Add(320);
            return rates;
        }


    }

}
