/*
 * Drives a login panel with two routes: scanning a WeChat QR code, or entering a phone number and
 * an SMS code. Each time the panel loads it fetches a new QR ticket, or reuses the cached image
 * URL while it has not expired. It then starts a 4-second poll timer; a separate 60-second timer
 * marks the code as expired and stops both timers. When a poll returns a non-empty openid and
 * unionid, polling stops and thirdPartyLogin2 signs in, stores session settings and then refreshes
 * membership settings through GetUserInfo. The phone route keeps the server-returned SMS code in a
 * field and compares the typed captcha to it before signing in. Both routes hide the panel through
 * the main window and show its loading overlay, and every completion path closes that overlay
 * again.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace py.UserComponent
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑
    /// </summary>
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// Poll timer. It is started on load and on refresh, and stopped on a successful scan, on
        /// cancel, on expiry, or by Timer_Stop and Timer_AllStop.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Expiry timer. Its tick calls Timer_AllStop, which also stops this timer, so it fires at
        /// most once per start.
        /// </summary>
        private DispatcherTimer timer_60;

        /// <summary>
        /// SMS code written by the send thread in clickGetCode and compared by clickMobileLogin. An
        /// empty value means no code has been received yet.
        /// </summary>
        private String code = "";
        /// <summary>
        /// Cached QR image URL. Empty means no ticket has been fetched or the ticket expired, and
        /// either case makes Login_Loaded fetch a new one.
        /// </summary>
        private String url_wxLogin = "";
        /// <summary>
        /// Last QR response. Its "ticket" and "senceid" values feed every poll, and while it is
        /// null each poll tick returns without sending a request.
        /// </summary>
        private Newtonsoft.Json.Linq.JObject wxLoginQrcode = null;

        /// <summary>
        /// Set after a successful phone login so a running resend countdown stops early. Each load
        /// resets it to false.
        /// </summary>
        private Boolean loginSuccess = false;

        // 获取主窗体引用
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public LoginView()
        {
            InitializeComponent();
            String UserId = Utils.UserInfo.GetSettingString("userid");

            // Login_Loaded runs on every Loaded event, so showing the control again either
            // refreshes or reuses the QR code.
            Loaded += Login_Loaded;
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(4000);
            // Each tick polls with the stored ticket and senceid. Login continues only when both
            // openid and unionid are non-empty; for example, an empty openid leaves the timer
            // polling.
            timer.Tick += async (s, ee) => {
                Console.WriteLine(11111);
                if (wxLoginQrcode == null) return;
                Newtonsoft.Json.Linq.JObject loginInfo = await GetWxLoginInfo(wxLoginQrcode["ticket"].ToString(), wxLoginQrcode["senceid"].ToString());

                String openid = loginInfo["openid"].ToString();
                String unionid = loginInfo["unionid"].ToString();
                if (loginInfo["openid"].ToString() != "" && loginInfo["unionid"].ToString() != "")
                {
                    // The timer is stopped before login starts so no further polls run once a scan
                    // has been accepted.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (timer != null)
                        {
                            timer.Stop();
                        }
                        thirdPartyLogin2(loginInfo["openid"].ToString(), loginInfo["unionid"].ToString());
                    });
                }
            };
            timer_60 = new DispatcherTimer();
            timer_60.Interval = TimeSpan.FromMilliseconds(60000);
            // On expiry the expired overlay is shown and the cached URL is cleared, so the next
            // load fetches a new ticket; polling is stopped together with this timer.
            timer_60.Tick += async (s, ee) => {
                loginUrl_expire.Visibility = Visibility.Visible;
                url_wxLogin = "";
                Timer_AllStop();
            };
            
        }

        /// <summary>
        /// 窗体加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Login_Loaded(object sender, RoutedEventArgs e)
        {
            loading.Visibility = Visibility.Visible;
            loginSuccess = false;
            // Each time the panel is shown, the captcha box and the stored SMS code are cleared.
            ClearText();
            // A new ticket is needed when no URL is cached or the expired overlay is visible.
            // Otherwise the cached image is reused: reopening within 60 s shows the same code, and
            // the expiry timer keeps counting from the first fetch unless it was stopped.
            if (url_wxLogin == "" || loginUrl_expire.Visibility == Visibility.Visible) // 过期重新拉链接
            {
                loginUrl_expire.Visibility = Visibility.Hidden;
                wxLoginQrcode = await GetWxLoginQrcode();
                String url = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + wxLoginQrcode["ticket"].ToString();
                loginUrl.Source = new BitmapImage(new Uri(url));
                url_wxLogin = url;
                // The expiry timer starts only for a new ticket, so the 60 s window is measured
                // from when the ticket was issued.
                timer_60.Start();
                loginUrl_expire.Visibility = Visibility.Hidden;
            }
            else // 未过期继续用
            {
                loginUrl.Source = new BitmapImage(new Uri(url_wxLogin));
                loginUrl_expire.Visibility = Visibility.Hidden;
            }
            loading.Visibility = Visibility.Hidden;
            // Polling starts only after the image is set, for both new and reused tickets.
            timer.Start();
        }

        /**
         * 获取登录二维码 
         */
        private async Task<Newtonsoft.Json.Linq.JObject> GetWxLoginQrcode()
        {
            Newtonsoft.Json.Linq.JObject param = new Newtonsoft.Json.Linq.JObject();
            param.Add("wxappid", "YOUR_WX_APP_ID_QRCODE");
            Newtonsoft.Json.Linq.JObject wxLoginQrcode = await Api.RequestApi.WxLoginQrcode(param);
            return wxLoginQrcode;
        }

        /**
         * 扫码登录  
         */
        private async Task<Newtonsoft.Json.Linq.JObject> GetWxLoginInfo(String ticket, String senceid)
        {
            // The result's openid and unionid are checked by the poll tick to decide whether the
            // code has been scanned.
            Newtonsoft.Json.Linq.JObject param = new Newtonsoft.Json.Linq.JObject();
            param.Add("ticket", ticket);
            param.Add("senceid", senceid);
            param.Add("wxappid", "YOUR_WX_APP_ID_LOGIN");
            Newtonsoft.Json.Linq.JObject loginInfo = await Api.RequestApi.GetWxLoginInfo(param);
            return loginInfo;
        }

        /// <summary>
        /// 微信登录  第三方登录
        /// </summary>
        /// <param name="openid"></param>
        /// <param name="unionid"></param>
        private async void thirdPartyLogin2(String openid, String unionid)  
        {
            // The panel is hidden and the loading overlay shown before the request. The overlay is
            // closed on failure here, and on success inside GetUserInfo.
            _mainWindow.CloseLogin();
            _mainWindow.ShowLoadingLogin();
            Newtonsoft.Json.Linq.JObject param = new Newtonsoft.Json.Linq.JObject();
            param.Add("authtype", "weixin");
            param.Add("authname", "微信用户");
            param.Add("authpassword", openid);
            param.Add("authunionid", unionid);
            Newtonsoft.Json.Linq.JObject loginInfo = await Api.RequestApi.thirdPartyLogin2(param);
            // Any status other than "0" counts as failure: the server's descinfo is shown and no
            // settings are written.
            if (loginInfo["status"].ToString() != "0")
            {
                _mainWindow.CloseLoadingLogin();
                MessageBox.Show(loginInfo["descinfo"].ToString());
                return;
            }

            Utils.UserInfo.UpdateSettingString("sid", loginInfo["sid"].ToString());
            Utils.UserInfo.UpdateSettingString("userImage", "https://cdn.example/dyapp/image/touxiang2.png");
            Utils.UserInfo.UpdateSettingString("userId", loginInfo["userid"].ToString());
            // GetUserInfo is async void and is not awaited, so the first-login handling below runs
            // before the user info arrives.
            GetUserInfo();

            // Any exception from first-login handling, including a missing isFirstLogin key, is
            // caught here and does not affect the login.
            try
            {
                Utils.Advertisement.AdFirstLogin(loginInfo["isFirstLogin"].ToString());
                
            }
            catch (Exception ex)
            {
                
            }
        }

        /// <summary>
        /// 获取用户信息，更新本地会员状态
        /// </summary>
        private async void GetUserInfo() 
        {
            // Membership settings and the main window's login state are updated only when status
            // is "0".
            Newtonsoft.Json.Linq.JObject userInfo = await Utils.Login.GetUserInfo();
            String Status = userInfo["status"].ToString();
            if (Status.Equals("0"))
            {
                Utils.UserInfo.UpdateSettingString("userid", userInfo["userid"].ToString());
                Utils.UserInfo.UpdateSettingString("vipendtime", userInfo["vipendtime"].ToString());
                Utils.UserInfo.UpdateSettingString("vipStatus", userInfo["vipStatus"].ToString());
                Utils.UserInfo.UpdateSettingString("svipendtime", userInfo["svipendtime"].ToString());
                Utils.UserInfo.UpdateSettingString("isinsvip", userInfo["isinsvip"].ToString());
                Utils.UserInfo.UpdateSettingString("upsvipmonths", userInfo["upsvipmonths"].ToString());
                Utils.UserInfo.UpdateSettingString("viptextnum", userInfo["viptextnum"].ToString());
                Utils.UserInfo.UpdateSettingString("freetextnum", userInfo["freetextnum"].ToString());
                Utils.UserInfo.UpdateSettingString("viptextsize", userInfo["viptextsize"].ToString());
                Utils.UserInfo.UpdateSettingString("freetextsize", userInfo["freetextsize"].ToString());
                _mainWindow.ChangeLoginStatus();
            }
            // Runs for every status, so the overlay opened by thirdPartyLogin2 is always closed.
            _mainWindow.CloseLoadingLogin();

        }

        /// <summary>
        /// 获取验证码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void clickGetCode(object sender, MouseButtonEventArgs e)
        {
            // The trimmed entry must be exactly 11 characters long; no other format check is made
            // here.
            if (phoneNumber.Text.Trim().Length == 11)
            {
                String phone = phoneNumber.Text.Trim();
                // 子线程发送验证码
                Thread thread = new Thread(async () =>
                {
                    Newtonsoft.Json.Linq.JObject param = new Newtonsoft.Json.Linq.JObject();
                    param.Add("telephone", phone);
                    param.Add("signName", "示例科技");
                    try
                    {
                        Newtonsoft.Json.Linq.JObject resultDatas = await Api.RequestApi.sendAuthCode(param);
                        code = resultDatas["authcode"].ToString();
                    }
                    catch (Exception)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() => MessageBox.Show("验证码发送失败，请稍后重试", ""));
                    }
                });
                thread.Start();

                // 重新获取验证码，60秒倒数

                // 倒计时时长
                int countdownSeconds = 60;

                // The button is disabled and shows 59 down to 0, one second per step, restoring
                // its original text after 60 steps or earlier once loginSuccess is true.
                // ConfigureAwait(true) resumes on the UI thread, which the label updates require.
                var block = sender as TextBlock;
                var blockVal = block.Text.ToString();
                block.IsEnabled = false;
                for (int i = countdownSeconds-1; i >= 0; i--)
                {
                    block.Text = "重新获取(" + i.ToString() + "s)";
                    await Task.Delay(TimeSpan.FromSeconds(1)).ConfigureAwait(true);
                    if (loginSuccess == true)
                    {
                        break;
                    }
                }
                block.IsEnabled = true;
                block.Text = blockVal;

            }
            else
            {
                MessageBox.Show("请输入正确的手机号", "");
            }
        }


        /// <summary>
        /// 手机号码登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void clickMobileLogin(object sender , RoutedEventArgs e) 
        {
            // 先判断验证码
            if (phoneNumber.Text.Trim().Length != 11)
            {
                MessageBox.Show("请输入正确的手机号");
                return;
            }
            // The captcha must be exactly 4 trimmed characters and equal the stored code. Before
            // any code arrives, code is "", so every 4-character entry is rejected.
            if (captcha.Text.Trim().Length != 4 || captcha.Text.Trim() != code)
            {
                MessageBox.Show("请输入正确的验证码");
                return;
            }
            // 执行登录
            _mainWindow.CloseLogin();
            _mainWindow.ShowLoadingLogin();
            // authname and authpassword are built from the phone number plus a fixed suffix, and
            // authunionid is the bare phone number.
            string phoneNumber_ = phoneNumber.Text.Trim();
            Newtonsoft.Json.Linq.JObject param = new Newtonsoft.Json.Linq.JObject();
            param.Add("name", phoneNumber_);
            param.Add("authname", phoneNumber_ + "winpeiyin");
            param.Add("sex", 0);
            param.Add("authtype", "SMS");
            param.Add("telephone", phoneNumber_);
            param.Add("authpassword", phoneNumber_ + "winpeiyin");
            param.Add("authunionid", phoneNumber_);
            Newtonsoft.Json.Linq.JObject resultDatas = await Api.RequestApi.thirdPartyLogin(param);
            // A non-"0" status closes the overlay, shows descinfo and stops before any setting is
            // written.
            if (resultDatas["status"].ToString() != "0")
            {
                _mainWindow.CloseLoadingLogin();
                MessageBox.Show(resultDatas["descinfo"].ToString());
                return;
            }
            // The user id is also kept in a static field, in addition to the settings store.
            py.Common.APP.UserId = resultDatas["userid"].ToString();  // 静态类存储 userid

            Utils.UserInfo.UpdateSettingString("sid", resultDatas["sid"].ToString());
            Utils.UserInfo.UpdateSettingString("telephone", resultDatas["telephone"].ToString());
            Utils.UserInfo.UpdateSettingString("userImage", "https://cdn.example/dyapp/image/touxiang2.png");
            Utils.UserInfo.UpdateSettingString("userId", resultDatas["userid"].ToString());

            // 是否第一次登录
            try
            {
                Utils.Advertisement.AdFirstLogin(resultDatas["isFirstLogin"].ToString());
            }
            catch (Exception ex)
            {

            }
            
            // From here the membership refresh repeats GetUserInfo's steps but is awaited inline,
            // and loginSuccess is set only when the user-info status is "0".
            String Status = resultDatas["status"].ToString();
            if (Status.Equals("0"))
            {
                // 保存手机号
                Utils.UserInfo.UpdateSettingString("telephone", phoneNumber_);
                                   // 保存本地会员信息
                Newtonsoft.Json.Linq.JObject userInfo = await Utils.Login.GetUserInfo();
                // 判断状态
                String status = userInfo["status"].ToString();
                if (status.Equals("0"))
                {
                    // 到这登录成功
                    Utils.UserInfo.UpdateSettingString("userid", userInfo["userid"].ToString());
                    Utils.UserInfo.UpdateSettingString("vipendtime", userInfo["vipendtime"].ToString());
                    Utils.UserInfo.UpdateSettingString("vipStatus", userInfo["vipStatus"].ToString());
                    Utils.UserInfo.UpdateSettingString("svipendtime", userInfo["svipendtime"].ToString());
                    Utils.UserInfo.UpdateSettingString("isinsvip", userInfo["isinsvip"].ToString());
                    Utils.UserInfo.UpdateSettingString("upsvipmonths", userInfo["upsvipmonths"].ToString());
                    Utils.UserInfo.UpdateSettingString("viptextnum", userInfo["viptextnum"].ToString());
                    Utils.UserInfo.UpdateSettingString("freetextnum", userInfo["freetextnum"].ToString());
                    Utils.UserInfo.UpdateSettingString("viptextsize", userInfo["viptextsize"].ToString());
                    Utils.UserInfo.UpdateSettingString("freetextsize", userInfo["freetextsize"].ToString());
                    _mainWindow.ChangeLoginStatus();
                    // A running resend countdown sees this flag after its next one-second delay
                    // and ends.
                    loginSuccess = true;
                    ClearText();
                }
                // The overlay closes whether or not the user-info status is "0".
                _mainWindow.CloseLoadingLogin();
            }
            else
            {
                _mainWindow.CloseLoadingLogin();
                MessageBox.Show("登录失败，请联系客服或稍后重试", "");
                return;
            }

            
        }
        /// <summary>
        /// 取消登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseLogin(object sender, RoutedEventArgs e)
        {
            // Cancelling stops polling but not the expiry timer, so the 60 s window keeps running
            // while the panel is hidden.
            if (timer != null)
            {
                timer.Stop();
            }
            loading.Visibility = Visibility.Hidden;
            _mainWindow.CloseLogin();
        }

        /// <summary>
        /// 刷新登录链接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void refreshLoginUrl(object sender, MouseButtonEventArgs e)
        {
            // Both timers are stopped first and restarted after the new ticket is set, so expiry
            // is counted again from the new ticket.
            Timer_AllStop();
            loading.Visibility = Visibility.Visible;
            loginUrl.Visibility = Visibility.Hidden;
            loginUrl_expire.Visibility = Visibility.Hidden;
            wxLoginQrcode = await GetWxLoginQrcode();
            String url = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + wxLoginQrcode["ticket"].ToString();
            loginUrl.Source = new BitmapImage(new Uri(url));
            url_wxLogin = url;
            loading.Visibility = Visibility.Hidden;
            loginUrl.Visibility = Visibility.Visible;
            loginUrl_expire.Visibility = Visibility.Hidden;
            timer.Start();
            timer_60.Start();
        }


        /// <summary>
        /// Stops polling and expiry together. Both the expiry tick and refresh call it, and it is
        /// public for callers outside the control.
        /// </summary>
        public void Timer_AllStop() {
            if (timer != null)
            {
                timer.Stop();
            }
            if (timer_60 != null)
            {
                timer_60.Stop();
            }
        }
        /// <summary>
        /// Stops only polling; the expiry timer keeps counting.
        /// </summary>
        public void Timer_Stop() {
            if (timer != null)
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// With the URL emptied, the next Loaded fetches a new ticket; until then, poll ticks do
        /// nothing because the response is null.
        /// </summary>
        public void Clear_wxLoginQrcode() {
            wxLoginQrcode = null;
            url_wxLogin = "";
        }

        /// <summary>
        /// Clearing code means the next phone login needs a newly sent SMS code.
        /// </summary>
        public void ClearText() {
            captcha.Text = "";
            code = "";
        }

    }
}
