/*
 * A mandatory-update panel that downloads a replacement executable into the current working
 * directory as py_update.new, shows byte progress, and then swaps it in for py.exe. Three panels
 * (prompt, progress, done) are switched so that only one is visible at each stage. The WebClient
 * events drive the progress and completion handlers. UpdateApp refuses a missing or empty
 * download; otherwise it closes the main window, renames the running executable to py.old, moves
 * the new file into its place and starts it. Any failure in the swap hands a download page address
 * to explorer.exe.
 */
using Newtonsoft.Json.Linq;
using py.Api;
using py.Gadget;
using py.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Window = System.Windows.Window;

namespace py.UserComponent
{
    /// <summary>
    /// Update_Mandatory.xaml 的交互逻辑
    /// </summary>
    public partial class Update_Mandatory : System.Windows.Controls.UserControl
    {

        MainWindow _mainWindow =
        Application.Current.Windows
            .Cast<Window>()
            .FirstOrDefault(window => window is MainWindow) as MainWindow;

        public Update_Mandatory()
        {
            InitializeComponent();
        }

        //升级新版本
        private void downloadNewVersionAPP(object sender, MouseButtonEventArgs e)
        {
           
            // Switches from the prompt to the progress panel before the download starts.
            showMandatoryUpdatePopup.Visibility = Visibility.Hidden;
            showDownloadPropress.Visibility = Visibility.Visible;
            showDownloadComplete.Visibility = Visibility.Hidden;

            WebClient mywebClient = new WebClient();
            string path = "https://app.example/windows/app/py_update.new";
            string currentDirectory = System.IO.Directory.GetCurrentDirectory(); //获取当前运行目录
            string fileName = "py_update.new";
            // UpdateApp looks in the same current directory, so both steps must run with the same
            // working directory.
            string savePath = Path.Combine(currentDirectory, "py_update.new");
            
            mywebClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);//添加下载文件进度改变事件处理程序
            mywebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(wc_DownloadFileCompleted);//添加下载文件完成事件处理程序
            
            mywebClient.DownloadFileAsync(new Uri(path), savePath, fileName);//执行下载文件操作，参数一：文件的远程URL路径，参数二：文件保存的本地路径，参数三：作为标记的文件名（可以用来取消下载工作）
            mywebClient.Dispose();
        }

        /// <summary>
        /// 下载进度改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            proBarDownLoad.Minimum = 0;//进度条最小值
            // The bar is scaled in bytes: 5000000 of 20000000 received sets Value to 5000000 and
            // the label to 25%.
            proBarDownLoad.Maximum = int.Parse(e.TotalBytesToReceive.ToString());//进度条最大值
            proBarDownLoad.Value = int.Parse(e.BytesReceived.ToString());//进度条当前值
            lblPercent.Text = e.ProgressPercentage.ToString() + "%";//在label控件上实时显示下载百分比
        }

        /// <summary>
        /// 下载完成事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void wc_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A cancelled or failed download deletes any partial file so UpdateApp cannot pick it
            // up, then returns to the prompt for a retry; errors during the delete are ignored.
            if (e.Cancelled || e.Error != null)
            {
                try
                {
                    string partialPath = Path.Combine(Directory.GetCurrentDirectory(), "py_update.new");
                    if (File.Exists(partialPath))
                    {
                        File.Delete(partialPath);
                    }
                }
                catch (Exception)
                {
                }
                // Only errors show a message; a cancellation returns to the prompt silently.
                if (e.Error != null)
                {
                    System.Windows.MessageBox.Show(e.Error.Message);
                }
                showMandatoryUpdatePopup.Visibility = Visibility.Visible;
                showDownloadPropress.Visibility = Visibility.Hidden;
                showDownloadComplete.Visibility = Visibility.Hidden;
                return;
            }
            // Success hides the progress panel and shows the done panel.
            showMandatoryUpdatePopup.Visibility = Visibility.Hidden;
            showDownloadPropress.Visibility = Visibility.Hidden;
            showDownloadComplete.Visibility = Visibility.Visible;
        }

        private void UpdateApp(object sender, MouseButtonEventArgs e) 
        {
            try
            {
                string currentDirectory = Directory.GetCurrentDirectory();
                string newFilePath = Path.Combine(currentDirectory, "py_update.new");
                string currentExePath = Path.Combine(currentDirectory, "py.exe");
                string backupExePath = Path.Combine(currentDirectory, "py.old");

                // An absent or zero-length download throws before the main window closes, so the
                // app keeps running and the catch reports it.
                if (!File.Exists(newFilePath) || new FileInfo(newFilePath).Length == 0)
                {
                    throw new FileNotFoundException("py_update.new");
                }

                _mainWindow.Close(); //关闭主窗口(销毁.exe文件占用)

                // Any earlier backup is removed first because File.Move throws when the
                // destination already exists.
                if (File.Exists(backupExePath))
                {
                    File.Delete(backupExePath);
                }
                // The running executable becomes py.old first, then the new file takes its name
                // and is launched.
                File.Move(currentExePath, backupExePath);
                File.Move(newFilePath, currentExePath);
                Process.Start(currentExePath);
            }
            catch (Exception ex)
            {
                // Any failure, the missing-download case included, shows the message and passes
                // the download page address to explorer.exe.
                System.Windows.MessageBox.Show(ex.Message);
                Process.Start("explorer.exe", "http://app.example/py/downloads");
            }

        }

    }
}
