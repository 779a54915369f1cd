/*
 * UI helpers: one reads a query-string parameter from a URL with a regex; the other lets the user
 * pick a save location and then downloads a file there with WebClient.
 */
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
namespace py.Utils
{
    internal class PyeTools
    {
        /// <summary>
        /// 根据名称获取查询字符串的值
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetQueryString(string name, string url)
        {
            //正则：(^|&)?(\w+)=([^&]+)(&|$)?
            Regex reg = new Regex("(^|&)?(\\w+)=([^&]+)(&|$)?", RegexOptions.Compiled);

            foreach (Match match in reg.Matches(url))
            {
                if (match.Result("$2").Equals(name))
                {
                    return match.Result("$3");
                }
            }
            return "";
        }


        /// <summary>
        /// 下载音乐文件
        /// </summary>
        public static async void DownloadSave(string url, string type, string title)
        {

            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog.Title = "培音-保存";           //创建一个保存目标地址的的对话框
            saveFileDialog.RestoreDirectory = true;                                         //设置保存时是否要还原当前目录
            // No filter is set; the extension comes from DefaultExt, so type "mp3" appends ".mp3"
            // when the user types none.
            saveFileDialog.Filter = null;                                                   //设置以何种文件格式保存
            saveFileDialog.FileName = title;                                 //保存文件的初始文件名
            saveFileDialog.DefaultExt = "." + type;                                         //保存文件的默认扩展名
            // ShowDialog returns false on cancel, in which case nothing is downloaded.
            if (saveFileDialog.ShowDialog().Value)
            {


                string localPath = saveFileDialog.FileName;                                    //获取目录地址


                WebClient webClient = new WebClient();
                try
                {
                    // The download is awaited, so the UI stays responsive; a failure shows an
                    // error and skips the completion message.
                    await webClient.DownloadFileTaskAsync(url, localPath);                  //开始从指定uri下载音乐
                }
                catch
                {
                    MessageBox.Show("下载出错，请重新合成！");
                    return;
                }

                MessageBox.Show("作品下载完成", "");
            }

        }
    }
}
