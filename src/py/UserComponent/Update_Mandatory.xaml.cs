/*
 * Drives a forced-update panel through three states by visibility: prompt, download progress and
 * done. The download saves the new build into the current directory with WebClient, and its
 * progress events fill a bar. On error or cancel, completion deletes the partial file and returns
 * to the prompt. UpdateApp then closes the main window, renames py.exe to py.old, moves the
 * download into py.exe and starts it. On any exception it shows the message and opens the
 * downloads page.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Input;

namespace py.UserComponent
{
    /// <summary>
    /// Update_Mandatory.xaml 的交互逻辑
    /// </summary>
    public partial class Update_Mandatory : System.Windows.Controls.UserControl
    {
        
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        
        public Update_Mandatory()
        {
            InitializeComponent();
        }
        
        private void downloadNewVersionAPP(object sender, MouseButtonEventArgs e)
        {
            // Switches from the prompt to the progress panel before the download starts.
            showMandatoryUpdatePopup.Visibility = Visibility.Collapsed;
            showDownloadPropress.Visibility = Visibility.Visible;
            showDownloadComplete.Visibility = Visibility.Collapsed;
            WebClient myWebClient = new WebClient();
            string down_url = "https://updates.example/windows/app/py_update.new";
            Uri downUrl = new Uri(down_url);
            string current_path = Directory.GetCurrentDirectory();
            string filename = "py_update.new";
            // The save path is built from the working directory. The completion handler and
            // UpdateApp rebuild it the same way, so all three must agree.
            string fileNameBySaved = Path.Combine(current_path, "py_update.new");
            myWebClient.DownloadProgressChanged += wc_DownloadProgressChanged;
            myWebClient.DownloadFileCompleted += wc_DownloadFileCompleted;
            // Returns at once. Progress and completion arrive through the two handlers subscribed
            // above.
            myWebClient.DownloadFileAsync(downUrl, fileNameBySaved, filename);
            myWebClient.Dispose();
        }
        
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            proBarDownLoad.Minimum = 0;
            // The bar is in bytes. For example, 1,250,000 of 5,000,000 received shows 25%.
            proBarDownLoad.Maximum = (int)e.TotalBytesToReceive;
            proBarDownLoad.Value = (int)e.BytesReceived;
            lblPercent.Text = e.ProgressPercentage.ToString() + "%";
        }
        
        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // 下载失败：删除不完整的文件，提示错误，回到第一个面板
            if (e.Cancelled || e.Error != null)
            {
                // Rebuilt exactly as in downloadNewVersionAPP, so the partial file is the one
                // removed.
                string partialPath = Path.Combine(Directory.GetCurrentDirectory(), "py_update.new");
                if (File.Exists(partialPath))
                {
                    File.Delete(partialPath);
                }
                if (e.Error != null)
                {
                    // A cancel with no error only resets the panels, without a message.
                    MessageBox.Show(e.Error.Message);
                }
                showMandatoryUpdatePopup.Visibility = Visibility.Visible;
                showDownloadPropress.Visibility = Visibility.Collapsed;
                showDownloadComplete.Visibility = Visibility.Collapsed;
                return;
            }
            showMandatoryUpdatePopup.Visibility = Visibility.Collapsed;
            showDownloadPropress.Visibility = Visibility.Collapsed;
            showDownloadComplete.Visibility = Visibility.Visible;
        }
        
        private void UpdateApp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string dir = Directory.GetCurrentDirectory();
                string newFilePath = Path.Combine(dir, "py_update.new");
                string currentExePath = Path.Combine(dir, "py.exe");
                string backupExePath = Path.Combine(dir, "py.old");
                // Checked before closing the window, so a missing download leaves the application
                // running and falls to the catch.
                if (!File.Exists(newFilePath))
                {
                    throw new FileNotFoundException("py_update.new");
                }
                
                _mainWindow.Close();
                
                // Overwrite is true, so an old backup from an earlier update is replaced. The
                // second move then has a free target name.
                File.Move(currentExePath, backupExePath, true);
                File.Move(newFilePath, currentExePath);
                Process.Start(currentExePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // Any failure in the swap sends the user to the downloads page in the browser.
                Process.Start("explorer.exe", "http://site.example/py/downloads");
            }
        }
    }
}
