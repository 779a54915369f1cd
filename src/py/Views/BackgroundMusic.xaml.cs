/*
 * Runs a dialog for choosing background music, whose list comes from BackgroundMusicViewModel: the
 * user can preview an entry, use it, clear the choice or upload a local mp3. Each path that ends
 * in a choice closes the dialog through DialogUtil and then assigns a BackgroundMusicModel to
 * Common.Delegate_BackgroundMusic.Send, which is how the result leaves this control. An upload
 * first checks the stored user id and VIP flags, then sends the file on a worker thread and
 * publishes the returned URL.
 */
using py.Common;
using py.Models;
using py.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.Net.Mime.MediaTypeNames;

namespace py.Views
{
    /// <summary>
    /// BackgroundMusic.xaml 的交互逻辑
    /// </summary>
    public partial class BackgroundMusic : UserControl
    {
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public BackgroundMusic()
        {
            this.InitializeComponent();
            this.SizeChanged += this.BackgroundMusic_SizeChanged;
            this.DataContext = new BackgroundMusicViewModel();
        }
        private void BackgroundMusic_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            //// 获取窗口当前的宽度 
            double width = this.ActualWidth;

            // 获取窗口当前的高度
            double height = this.ActualHeight;

            // The inner panel is kept at fixed fractions of the control, so a 1000 by 800 control
            // gives a 690 by 488 panel.
            this.backgroundMusicRoot.Width = width * 0.69;
            this.backgroundMusicRoot.Height = height * 0.61;
        }

        // 关闭弹框
        private void Close(object sender, RoutedEventArgs e)
        {
            DialogUtil.CloseBackgroundMusicDialog();
        }

        private void BackgroundMusic_Clear(object sender, RoutedEventArgs e)
        {
            Close(null, null);
            // Clearing publishes a model with empty first and third fields and the default
            // placeholder label as its title.
            Common.Delegate_BackgroundMusic.Send = new BackgroundMusicModel("", "添加背景音乐", "");
        }

        private async void BackgroundMusic_Upload(object sender, RoutedEventArgs e)
        {
            // Without a stored user id the login dialog opens instead, and this dialog is closed
            // before it is shown.
            if (UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                Close(null, null);
                DialogUtil.ShowLoginDialog();
                return;
            }
            // Uploading requires either vipStatus or isinsvip to equal "1"; otherwise the VIP
            // dialog is shown.
            if (UserInfo.GetSettingString("vipStatus") != "1" && UserInfo.GetSettingString("isinsvip") != "1")
            {
                Close(null, null);
                DialogUtil.ShowVipDialog();
                return;
            }
            var op = new Microsoft.Win32.OpenFileDialog();
            op.Title = "培音-选择音乐";
            op.RestoreDirectory = true;
            op.Multiselect = false;
            op.Filter = "mp3文件|*.mp3";
            // Only an explicit false returns here; one file is chosen, as one music is used.
            if (op.ShowDialog() == false) return;

            Close(null, null);
            var path = op.FileName;
            // The name is the text after the last backslash, so C:\music\song.mp3 gives song.mp3.
            var musicName = path.Substring(path.LastIndexOf("\\") + 1);
            // For "song.remix.mp3" the title is "song.remix", as only the extension is dropped.
            var title = System.IO.Path.GetFileNameWithoutExtension(musicName);
            DateTime dt = DateTime.Now;
            Uri uri = null;
            // The object key combines the local date, the user id and a new GUID.
            try
            {
                await Task.Run(() => uri = AliyunOssUtil.upload("web2/music/" + dt.Year.ToString() + "/" + dt.Month.ToString() + "/" + dt.Day.ToString() + "/" + Common.APP.UserId + Guid.NewGuid().ToString("N") + ".mp3", path));
            }
            catch (Exception)
            {
                // upload has already shown the error and closed its loading screen.
                return;
            }
            // This is reached only when the upload did not throw, and the uploaded address becomes
            // the model's url.
            Common.Delegate_BackgroundMusic.Send = new BackgroundMusicModel("", title, uri.ToString());
        }

        private void BackgroundMusic_Audition(object sender, RoutedEventArgs e)
        {
            // The clicked element's DataContext is the list entry it was bound to, and its url is
            // what gets played.
            BackgroundMusicModel music = (sender as FrameworkElement).DataContext as BackgroundMusicModel;
            NAudioPlayerUtil.Instance.Play(music.url, false);
        }

        private void BackgroundMusic_Use(object sender, MouseButtonEventArgs e)
        {
            Close(null, null);
            Common.Delegate_BackgroundMusic.Send = (sender as FrameworkElement).DataContext as BackgroundMusicModel;
        }
    }
}
