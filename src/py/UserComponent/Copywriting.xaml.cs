/*
 * Drives a three-tab panel that turns a pasted video link, a chosen audio/video file or a chosen
 * text document into editable copy text. Each import handler first passes CheckLoginAndVip, then
 * marks its tab busy through ChangeLoadingStatus_Copywriting, using the tab code "1" for link, "2"
 * for media and "3" for text. Link and media imports first get a media URL, from
 * RequestApi.VideoParse or from an AliyunOssUtil upload. getTaskId submits that URL as a
 * speech-recognition task, and DescribeTaskStatus polls it every second until the transcript lands
 * in that tab's text box. Text import reads the file directly, and the Use buttons hand the text
 * to Delegate_Text.Send and close the panel through the main window.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using py.Utils;
using System;
using System.Linq;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using TencentCloud.Asr.V20190614;
using TencentCloud.Asr.V20190614.Models;
using TencentCloud.Common;
using TencentCloud.Common.Profile;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace py.UserComponent
{
    /// <summary>
    /// Copywriting.xaml 的交互逻辑
    /// </summary>
    public partial class Copywriting : UserControl
    {

        /// <summary>
        /// Looked up once, when the control is constructed, by scanning the application's open
        /// windows. If no MainWindow exists at that moment the field stays null, and every later
        /// call through it throws NullReferenceException.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public Copywriting()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 链接导入
        /// </summary>
        private async void ImprotCopywritingForLink(object sender, RoutedEventArgs e)
        {

            // A failed check has already shown the login or membership prompt, so the handler just
            // stops here.
            if (!this.CheckLoginAndVip()) { return; }

            if (improtCopywritingOfLink_import.Text.Length == 0)
            {
                MessageBox.Show("输入为空");
                return;
            }
            // From here on every exit path must call ChangeLoadingStatus_Copywriting("1", "0"), or
            // the link tab stays disabled with its spinner showing.
            ChangeLoadingStatus_Copywriting("1", "1");


            // 解析视频地址
            JObject result = null;
            // Any exception from the parse request is swallowed and leaves result null, which the
            // check below reports as a parse failure.
            try
            {
                result = await RequestApi.VideoParse(new JObject
                {
                    ["url"] = improtCopywritingOfLink_import.Text
                });
            }
            catch (Exception)
            {
            }

            string url = "";

            // Success needs a "code" property whose text is exactly "200"; the media URL is then
            // read from data.url. Any other code, or no code at all, shows the same failure
            // message and releases the tab.
            if (result?.Property("code") != null)
            {
                if (result["code"].ToString() == "200")
                {
                    url = result["data"]["url"].ToString();
                }
                else
                {
                    MessageBox.Show("解析失败");
                    ChangeLoadingStatus_Copywriting("1", "0");
                    return;
                }
            }
            else
            {
                MessageBox.Show("解析失败");
                ChangeLoadingStatus_Copywriting("1", "0");
                return;
            }

            // getTaskId and the setup part of DescribeTaskStatus run synchronously, so their
            // exceptions land in this catch. DescribeTaskStatus only starts a timer and returns,
            // and its tick handler releases the tab later.
            try
            {
                string taskId = getTaskId(url);
                if (taskId != null && taskId != "")
                {
                    DescribeTaskStatus(taskId, "1");
                }
                else
                {
                    // getTaskId returns "" only for an empty URL; in that case the tab is
                    // re-enabled without any message.
                    ChangeLoadingStatus_Copywriting("1", "0");
                }
            }
            catch (Exception)
            {
                MessageBox.Show("解析失败");
                ChangeLoadingStatus_Copywriting("1", "0");
            }

        }


        /// <summary>
        /// 使用文案(链接导入)
        /// </summary>
        private void UseCopywritingForLink(object sender, RoutedEventArgs e)
        {
            // Whatever the result box holds at click time, including the user's own edits, is what
            // gets passed on.
            Delegate_Text.Send = improtCopywritingOfLink_text.Text;
            _mainWindow.CloseCopywriting();
        }


        /// <summary>
        /// 选择导入文案(音视频导入)
        /// </summary>
        private async void ChooseImprotCopywritingOfMedio(object sender, MouseButtonEventArgs e)
        {

            if (!this.CheckLoginAndVip()) { return; }

            // Several files can be picked, but only FileName, the first selection, is processed
            // below.
            OpenFileDialog openVideo = new OpenFileDialog();
            openVideo.Title = "培音-选择音视频文件";
            openVideo.RestoreDirectory = true;
            openVideo.Multiselect = true; // 启用多选
            openVideo.Filter = "音视频文件|*.mp3;*.mp4;*.wav;*.aac;*.ops";

            bool? openResult = openVideo.ShowDialog();
            // ShowDialog returns false when the dialog is cancelled, and then nothing changes.
            if (openResult.Value)
            {
                ChangeLoadingStatus_Copywriting("2", "1");
                //文件路径
                var fileName = openVideo.FileName;
                //截取文件名
                var str = fileName.Substring(fileName.LastIndexOf("\\") + 1);

                var strName = str.Split('.')[0];

                DateTime currentDate = DateTime.Now;

                try
                {
                    // The upload key is "web2/music/", then year, month and day without zero
                    // padding, then the user id. The seconds since the Unix epoch follow the user
                    // id directly; they are a double, so the text can carry a decimal fraction.
                    // The key always ends in ".mp3", whatever the source extension. The returned
                    // URI is the address the recognition task reads from.
                    Uri uri = AliyunOssUtil.upload("web2/music/" + currentDate.Year + "/" + currentDate.Month + "/" + currentDate.Day + "/" + Common.APP.UserId + (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds.ToString() + ".mp3", fileName);

                    // Upload, task creation and timer setup all run on the UI thread; a failure in
                    // any of them is reported by the catch below.
                    string taskId = getTaskId(uri.ToString());

                    DescribeTaskStatus(taskId, "2");
                }
                catch (Exception)
                {
                    MessageBox.Show("解析失败");
                    ChangeLoadingStatus_Copywriting("2", "0");
                }

            }


        }

        /// <summary>
        /// 使用文案(音视频导入)
        /// </summary>
        private void UseCopywritingForMedio(object sender, RoutedEventArgs e)
        {
            Delegate_Text.Send = improtCopywritingOfMedio_text.Text;
            _mainWindow.CloseCopywriting();
        }

        /// <summary>
        /// 选择导入文案(文案导入)
        /// </summary>
        private async void ChooseImprotCopywritingOfText(object sender, MouseButtonEventArgs e)
        {

            if (!this.CheckLoginAndVip()) { return; }

            OpenFileDialog openText = new OpenFileDialog();
            openText.Title = "培音-选择文本文件";
            openText.RestoreDirectory = true;
            openText.Multiselect = true; // 启用多选
            openText.Filter = "文本文件|*.txt;*.doc;*.docx;*.ass;*.srt";

            bool? openResult = openText.ShowDialog();
            if (openResult.Value)
            {
                ChangeLoadingStatus_Copywriting("3", "1");
                //文件路径
                var fileName = openText.FileName;
                //截取文件名
                var str = fileName.Substring(fileName.LastIndexOf("\\") + 1);

                // The extension is the text after the last dot, compared case-sensitively. Only
                // lowercase "doc" and "docx" go through ReadDocxUtil; every other file, including
                // ".DOCX", is read as plain text with its .ass or .srt markup kept.
                var strType = str.Split('.').Last();

                var content = "";

                try
                {
                    if (strType == "docx" || strType == "doc")
                    {
                        // ReadDocxUtil's output has the literal tokens "<br>" and "&nbsp" removed
                        // before display.
                        content = ReadDocxUtil.ReadFileContentDoc(fileName).Replace("<br>", "").Replace("&nbsp", "");
                    }
                    else
                    {
                        // StreamReader still honours a byte-order mark when one is present; UTF-8
                        // applies when there is none.
                        using (StreamReader reader = new StreamReader(fileName, Encoding.UTF8))
                        {
                            content = reader.ReadToEnd();
                        }
                    }
                }
                catch (Exception)
                {

                    // A read failure only re-enables the tab; no message is shown on this path.
                    ChangeLoadingStatus_Copywriting("3", "0");
                    return;
                }



                // Text import needs no recognition task, so the tab is released and its result
                // shown right here, within the same click.
                ChangeLoadingStatus_Copywriting("3", "0");
                ChangeResultShowStatus_Copywriting("3", "1");
                improtCopywritingOfText_text.Text = string.Join(Environment.NewLine, content);
            }
        }

        /// <summary>
        /// 使用文案(文案导入)
        /// </summary>
        private void UseCopywritingForText(object sender, RoutedEventArgs e)
        {
            Delegate_Text.Send = improtCopywritingOfText_text.Text;
            _mainWindow.CloseCopywriting();
        }

        /// <summary>
        /// 改变加载加载状态
        /// </summary>
        private void ChangeLoadingStatus_Copywriting(string type, string status)
        {

            // type selects the tab ("1" link, "2" media, "3" text), and status "1" means busy
            // while "0" means idle. Any other value of either leaves the UI untouched. Busy
            // disables the import control so a second request cannot start. The spinner is Hidden
            // rather than Collapsed, so it keeps its layout space when idle.
            if (type == "1")
            {
                if (status == "1")
                {
                    improtCopywritingOfLink.IsEnabled = false;
                    improtCopywritingOfLink_loading.Visibility = Visibility.Visible;
                }
                if (status == "0")
                {
                    improtCopywritingOfLink.IsEnabled = true;
                    improtCopywritingOfLink_loading.Visibility = Visibility.Hidden;

                }
            }
            if (type == "2")
            {
                if (status == "1")
                {
                    improtCopywritingOfMedio.IsEnabled = false;
                    improtCopywritingOfMedio_loading.Visibility = Visibility.Visible;
                }
                if (status == "0")
                {
                    improtCopywritingOfMedio.IsEnabled = true;
                    improtCopywritingOfMedio_loading.Visibility = Visibility.Hidden;
                }
            }
            if (type == "3")
            {
                if (status == "1")
                {
                    improtCopywritingOfText.IsEnabled = false;
                    improtCopywritingOfText_loading.Visibility = Visibility.Visible;
                }
                if (status == "0")
                {
                    improtCopywritingOfText.IsEnabled = true;
                    improtCopywritingOfText_loading.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// 改变结果展示状态
        /// </summary>
        private void ChangeResultShowStatus_Copywriting(string type, string status)
        {

            // Uses the same codes as ChangeLoadingStatus_Copywriting, but a hidden result area is
            // Collapsed, so it gives up its space in the layout.
            if (type == "1")
            {
                if (status == "1")
                {
                    improtCopywritingOfLink_result.Visibility = Visibility.Visible;
                }
                if (status == "0")
                {
                    improtCopywritingOfLink_result.Visibility = Visibility.Collapsed;
                }
            }
            if (type == "2")
            {
                if (status == "1")
                {
                    improtCopywritingOfMedio_result.Visibility = Visibility.Visible;
                }
                if (status == "0")
                {
                    improtCopywritingOfMedio_result.Visibility = Visibility.Collapsed;
                }
            }
            if (type == "3")
            {
                if (status == "1")
                {
                    improtCopywritingOfText_result.Visibility = Visibility.Visible;
                }
                if (status == "0")
                {
                    improtCopywritingOfText_result.Visibility = Visibility.Collapsed;
                }
            }
        }

        public string getTaskId(string url)
        {

            // A null or empty URL returns "" without contacting the service; the link import
            // treats "" as no task.
            if (url == "" || url == null)
            {
                return "";
            }


            // Each call builds its own credential and client; nothing is kept between requests.
            Credential cred = new Credential
            {
                SecretId = "YOUR_SECRET_ID",
                SecretKey = "YOUR_SECRET_KEY"
            };

            // 实例化一个http选项，可选的，没有特殊需求可以跳过
            var httpProfile = new HttpProfile();
            httpProfile.Endpoint = ("asr.tencentcloudapi.com");
            // 实例化一个client选项，可选的，没有特殊需求可以跳过
            var clientProfile = new ClientProfile();
            clientProfile.HttpProfile = httpProfile;

            // 实例化要请求产品的client对象,clientProfile是可选的
            var client = new AsrClient(cred, "", clientProfile);

            // 实例化一个请求对象,每个接口都会对应一个request对象

            var req = new CreateRecTaskRequest();
            // The task targets the audio at Url, using the 16k_zh engine model, a single channel
            // and speaker diarization switched off.
            req.EngineModelType = "16k_zh";
            req.ChannelNum = 1;
            req.SpeakerDiarization = 0;
            req.SpeakerNumber = 0;
            req.ResTextFormat = 0;
            req.SourceType = 0;
            req.Url = url.ToString();

            // CreateRecTaskSync blocks the calling thread until the service answers. The response
            // model is turned into JSON and parsed again so the id can be read from Data.TaskId;
            // that lookup throws if the path is absent.
            var json = AbstractModel.ToJsonString(client.CreateRecTaskSync(req));

            JObject jsonMaterialData = (JObject)JsonConvert.DeserializeObject(json);

            return jsonMaterialData["Data"]["TaskId"].ToString();

        }


        /// <summary>
        /// Starts polling and returns at once; results arrive later through the timer's Tick
        /// handler. A DispatcherTimer ticks on the UI thread, so the handler can update the
        /// controls directly. type picks the tab that receives the transcript, using the same codes
        /// as ChangeLoadingStatus_Copywriting.
        /// </summary>
        public void DescribeTaskStatus(string taskId, string type)
        {

            Credential cred = new Credential
            {
                SecretId = "YOUR_SECRET_ID",
                SecretKey = "YOUR_SECRET_KEY"
            };

            // 实例化一个http选项，可选的，没有特殊需求可以跳过
            var httpProfile = new HttpProfile();
            httpProfile.Endpoint = ("asr.tencentcloudapi.com");
            // 实例化一个client选项，可选的，没有特殊需求可以跳过
            var clientProfile = new ClientProfile();
            clientProfile.HttpProfile = httpProfile;

            // 实例化要请求产品的client对象,clientProfile是可选的
            var client = new AsrClient(cred, "", clientProfile);

            // 实例化一个请求对象,每个接口都会对应一个request对象
            var req = new DescribeTaskStatusRequest();
            // The id text is parsed as a signed 64-bit number and cast to ulong. An empty or
            // non-numeric id throws here, before any timer exists, so the caller's catch handles
            // it.
            req.TaskId = (ulong)Convert.ToInt64(taskId);

            // 创建定时器
            DispatcherTimer timer = new DispatcherTimer();
            // Each tick makes one synchronous status request, so the gap between requests is about
            // a second plus the request time.
            timer.Interval = TimeSpan.FromMilliseconds(1000); // 设置定时器的间隔时间为1秒


            // 定义定时器的事件处理函数
            timer.Tick += (s, e) =>
            {
                try
                {
                    var json = AbstractModel.ToJsonString(client.DescribeTaskStatusSync(req));

                    JObject jsonMaterialData = (JObject)JsonConvert.DeserializeObject(json);

                    // Status "2" is treated as finished and "3" as failed. Any other status leaves
                    // the timer running, so the tab stays busy until one of those arrives or a
                    // request throws.
                    if (jsonMaterialData["Data"]["Status"].ToString() == "2")
                    {
                        string copyText = jsonMaterialData["Data"]["Result"].ToString();

                        // Removes every bracketed run that has no inner closing bracket; for
                        // example "a[x]b" becomes "ab". Text outside brackets, line breaks
                        // included, is kept.
                        copyText = Regex.Replace(copyText, @"\[[^\]]+\]", "");

                        if( "1" == type)
                        {
                            ChangeLoadingStatus_Copywriting("1", "0");
                            ChangeResultShowStatus_Copywriting("1", "1");

                            improtCopywritingOfLink_text.Text = copyText;
                        }
                        if ("2" == type)
                        {
                            ChangeLoadingStatus_Copywriting("2", "0");
                            ChangeResultShowStatus_Copywriting("2", "1");

                            improtCopywritingOfMedio_text.Text = copyText;
                        }
                        if ("3" == type)
                        {
                            ChangeLoadingStatus_Copywriting("3", "0");
                            ChangeResultShowStatus_Copywriting("3", "1");

                            improtCopywritingOfText_text.Text = copyText;
                        }

                        // Stopping the timer ends polling; until then the lambda keeps client, req
                        // and timer alive.
                        timer.Stop();
                    }
                    else if(jsonMaterialData["Data"]["Status"].ToString() == "3")
                    {
                        MessageBox.Show("解析失败","");

                        if("1" == type ) 
                        {
                            ChangeLoadingStatus_Copywriting("1", "0");
                        }
                        if ("2" == type)
                        {
                            ChangeLoadingStatus_Copywriting("2", "0");
                        }
                        if ("3" == type)
                        {
                            ChangeLoadingStatus_Copywriting("3", "0");
                        }

                        timer.Stop();
                    }

                }
                catch (Exception)
                {
                    timer.Stop();
                    MessageBox.Show("解析失败","");
                    // This path passes type straight through, which for the three valid codes
                    // gives the same result as the branches above.
                    ChangeLoadingStatus_Copywriting(type, "0");
                    return;
                }


            };

            // 启动定时器
            timer.Start();

        }


        /// <summary>
        /// 链接导入文案Copy
        /// </summary>
        private void improtCopywritingOfLink_copy(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(improtCopywritingOfLink_text.Text);
        }

        /// <summary>
        /// 音视频导入文案Copy
        /// </summary>
        private void improtCopywritingOfMedio_copy(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(improtCopywritingOfMedio_text.Text);
        }

        /// <summary>
        /// 文本导入文案Copy
        /// </summary>
        private void improtCopywritingOfText_copy(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(improtCopywritingOfText_text.Text);
        }

        /// <summary>
        /// 登录状态改变后重置导入面板：各栏可用，加载条隐藏，旧结果清空
        /// </summary>
        public void ChangeStatus()
        {
            // Every tab goes back to idle and every result area is hidden, so the next import
            // starts from an empty panel.
            foreach (string type in new string[] { "1", "2", "3" })
            {
                ChangeLoadingStatus_Copywriting(type, "0");
                ChangeResultShowStatus_Copywriting(type, "0");
            }
            improtCopywritingOfLink_import.Text = "";
            improtCopywritingOfLink_text.Text = "";
            improtCopywritingOfMedio_text.Text = "";
            improtCopywritingOfText_text.Text = "";
        }

        /// <summary>
        /// 检查登录状态和会员状态
        /// </summary>
        /// <returns></returns>
        private bool CheckLoginAndVip()
        {

            // 登录状态判断
            if( UserInfo.GetSettingString("userid") == null || "" == UserInfo.GetSettingString("userid"))
            {
                // A missing or empty stored user id counts as logged out: the login popup opens
                // and the action is refused.
                _mainWindow.ShowLoginPopup(null, null);
                return false;
            }

            // 会员状态判断
            if (UserInfo.GetSettingString("vipStatus") != "1" &&
            UserInfo.GetSettingString("isinsvip") != "1")
            {
                // Membership means either "vipStatus" or "isinsvip" is stored as "1". For a
                // non-member, OK opens the membership popup, and both answers return false, so the
                // action never continues within the same click.
                if (MessageBox.Show("开通会员使用此功能", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    _mainWindow.ShowVipPopup(null, null);
                    return false;
                }
                else
                {
                    return false;
                }
            }

            return true;

        }

        /// <summary>
        /// 关闭改写面板
        /// </summary>
        private void CloseCopywritingPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseCopywriting();
        }
    }
}
