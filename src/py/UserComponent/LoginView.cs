/*
 * Runs the login dialog with two routes: a scan-to-log-in QR code, and a phone number with an SMS
 * verification code. On load or refresh it fetches a QR ticket and shows its image. A 4-second
 * timer then polls for the scan result, and a 60-second timer marks the code expired and stops
 * both timers. Both routes post credentials to a login API, save the returned sid and user id in
 * settings, copy the user's membership and quota fields into settings, and ask the main window to
 * update its login state. The fields code, wxLoginQrcode and url_wxLogin are shared by the click
 * handlers, the load handler and the timer ticks.
 */
#pragma warning disable CS8981

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Threading.Tasks;
using py;
using System.Windows.Automation;
using System.Security.Policy;
using System.Windows.Threading;
using System.Diagnostics.Eventing.Reader;
using py.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace py.UserComponent
{
    public partial class LoginView : UserControl
    {
        /// <summary>
        /// Verification code returned by the send-code request; clickMobileLogin compares the typed
        /// captcha with it. It stays empty until a send succeeds and is written from a background
        /// thread.
        /// </summary>
        private String code = "";
        /// <summary>
        /// Server response for the current QR code. Every poll reuses its ticket and senceid; null
        /// means there is nothing to poll.
        /// </summary>
        private JObject wxLoginQrcode;
        /// <summary>
        /// Image address of the current QR code. Empty means none is cached, so the next load
        /// requests a new ticket.
        /// </summary>
        private String url_wxLogin = "";

        /// <summary>
        /// Polling timer that asks every 4 seconds whether the QR code has been scanned.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Expiry timer that fires 60 seconds after a code is shown. Its own tick stops it through
        /// Timer_AllStop, so it fires only once per start.
        /// </summary>
        private DispatcherTimer timer_60;

        /// <summary>
        /// First open MainWindow, looked up once when the control is constructed; the dialog relies
        /// on it to close itself and to show or hide the loading overlay.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;


        public LoginView()
        {
            InitializeComponent();
            string userId = Utils.UserInfo.GetSettingString("userid");

            // Loaded can fire again each time the control is put back into the visual tree, so
            // reopening the dialog re-runs the QR logic in Login_Loaded.
            this.Loaded += Login_Loaded;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(4000); // 设置定时器间隔为4000毫秒（4秒）
            // DispatcherTimer ticks run on the UI thread, and the async lambda frees that thread
            // while the poll request is awaited.
            timer.Tick += async (s, ee) => { // 每隔4秒执行的方法
                Console.WriteLine(11111);
                // No code has been loaded yet, or Clear_wxLoginQrcode has reset it, so this tick
                // does nothing.
                if (wxLoginQrcode == null)
                {
                    return;
                }
                var loginInfo = await GetWxLoginInfo(wxLoginQrcode["ticket"].ToString(), wxLoginQrcode["senceid"].ToString());
                var openid = loginInfo["openid"].ToString();
                var unionid = loginInfo["unionid"].ToString();
                Console.WriteLine("aa" + openid);
                Console.WriteLine("bb" + unionid);
                // The scan counts as completed only when both ids come back non-empty; otherwise
                // polling continues on the next tick.
                if (loginInfo["openid"].ToString() != "" && loginInfo["unionid"].ToString() != "")
                {
                    // The timer stops before the login call, so later ticks cannot start a second
                    // login with the same ids.
                    Application.Current.Dispatcher.Invoke(() =>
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
            // Treats the code as expired: the overlay is shown and the cached address is cleared,
            // so the next load fetches a new ticket instead of reusing the old image.
            timer_60.Tick += async (s, ee) => {
                loginUrl_expire.Visibility = Visibility.Visible;
                url_wxLogin = "";
                Timer_AllStop();
            };


        }


        /// <summary>
        /// Reuses the cached QR image when one exists and has not expired; otherwise it requests a
        /// new ticket and starts the expiry countdown. Polling starts on both paths, and the
        /// loading overlay covers the request.
        /// </summary>
        private async void Login_Loaded(object sender, RoutedEventArgs e)
        {
            // 加载微信登录二维码
            loading.Visibility = Visibility.Visible;

            // A new code is needed when none is cached or when the expired overlay is showing, for
            // example after timer_60 has cleared url_wxLogin.
            if (url_wxLogin == "" || loginUrl_expire.Visibility == Visibility.Visible)
            {
                loginUrl_expire.Visibility = Visibility.Hidden;
                wxLoginQrcode = await GetWxLoginQrcode();
                // The image address is the ticket from the server appended as a query parameter to
                // the QR display endpoint.
                string login_url = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + wxLoginQrcode["ticket"].ToString();


                loginUrl.Source = new BitmapImage(new Uri(login_url));
                url_wxLogin = login_url;

                // Only a newly fetched code starts the 60-second countdown; the cached-image
                // branch leaves it as it is.
                timer_60.Start();
                loginUrl_expire.Visibility = Visibility.Hidden;
            }
            else
            {
                loginUrl.Source = new BitmapImage(new Uri(url_wxLogin));
                loginUrl_expire.Visibility = Visibility.Hidden;
            }

            loading.Visibility = Visibility.Hidden;

            timer.Start();


            // 定时检查是否有登录信息 
        }

        /// <summary>
        /// Asks the API for a new QR login ticket. The result must carry 'ticket' and 'senceid',
        /// which the polling timer reads.
        /// </summary>
        private async Task<JObject> GetWxLoginQrcode()
        {

            var inputs = new JObject
            {
                  {"wxappid","<wx-app-id-qrcode>" },
            };

            return await Api.RequestApi.WxLoginQrcode(inputs);
        }

        /// <summary>
        /// Sends the ticket and scene id to the login-status API. The polling tick reads 'openid'
        /// and 'unionid' from the result.
        /// </summary>
        private async Task<JObject> GetWxLoginInfo(string ticket, string senceid)
        {

            var inputs = new JObject
            {
                  {"ticket",ticket },
                  {"senceid",senceid },
                  { "wxappid","<wx-app-id>" }
            };
            return await Api.RequestApi.GetWxLoginInfo(inputs);
        }



        // 微信登录
        private async void thirdPartyLogin2(string openid, string unionid)
        {

            // The dialog closes and the loading overlay appears before the request. The failure
            // branch below closes the overlay directly, and the success path closes it inside
            // GetUserInfo.
            _mainWindow.CloseLogin();
            _mainWindow.ShowLoadingLogin();
            // For the 'weixin' auth type, the openid is sent as the password and the unionid as
            // the union id.
            var inputs = new JObject
            {
                {"authtype","weixin"},
                {"authname","微信用户"},
                {"authpassword",openid},
                {"authunionid",unionid}
            };
            var thirdPartyRes = await Api.RequestApi.thirdPartyLogin2(inputs);
            // Any status other than "0" is a failure: the server's descinfo is shown and nothing
            // is saved.
            if (thirdPartyRes["status"].ToString() != "0")
            {
                _mainWindow.CloseLoadingLogin();
                MessageBox.Show(thirdPartyRes["descinfo"].ToString());
                return;
            }
            Utils.UserInfo.UpdateSettingString("sid", thirdPartyRes["sid"].ToString());
            Utils.UserInfo.UpdateSettingString("userId", thirdPartyRes["userid"].ToString());

            // GetUserInfo is async void and is not awaited, so the ad call below runs while the
            // user-info request is still in progress.
            GetUserInfo();

            try
            {
                // A missing isFirstLogin field, or any failure in the ad call, is swallowed so it
                // cannot interrupt a login that has already succeeded.
                Advertisement.AdFirstLogin(thirdPartyRes["isFirstLogin"].ToString());
            }
            catch (Exception)
            { }
        }


        /// <summary>
        /// 获取用户信息
        /// </summary>
        private async void GetUserInfo()
        {
            // Copies the membership and quota fields into settings only when the status is "0".
            // The loading overlay is closed either way, which ends the overlay started by the QR
            // login.
            var userInfoRes = await Login.GetUserInfo();
            if (userInfoRes["status"].ToString().Equals("0"))
            {
                // 设置登录信息
                Utils.UserInfo.UpdateSettingString("userid", userInfoRes["userid"].ToString());
                Utils.UserInfo.UpdateSettingString("vipendtime", userInfoRes["vipendtime"].ToString());
                Utils.UserInfo.UpdateSettingString("vipStatus", userInfoRes["vipStatus"].ToString());
                Utils.UserInfo.UpdateSettingString("svipendtime", userInfoRes["svipendtime"].ToString());
                Utils.UserInfo.UpdateSettingString("isinsvip", userInfoRes["isinsvip"].ToString());

                Utils.UserInfo.UpdateSettingString("upsvipmonths", userInfoRes["upsvipmonths"].ToString());

                Utils.UserInfo.UpdateSettingString("viptextnum", userInfoRes["viptextnum"].ToString());
                Utils.UserInfo.UpdateSettingString("freetextnum", userInfoRes["freetextnum"].ToString());
                Utils.UserInfo.UpdateSettingString("viptextsize", userInfoRes["viptextsize"].ToString());
                Utils.UserInfo.UpdateSettingString("freetextsize", userInfoRes["freetextsize"].ToString());
                _mainWindow.ChangeLoginStatus();




            }
            _mainWindow.CloseLoadingLogin();
        }
        /// <summary>
        /// Only an 11-character trimmed number is accepted. The code request runs on its own thread
        /// while the clicked text block counts down 60 seconds with clicks disabled, so the code
        /// cannot be re-sent during the countdown.
        /// </summary>
        private async void clickGetCode(object sender, MouseButtonEventArgs e)
        {
            if (phoneNumber.Text.Trim().Length == 11)
            {
                string phone = phoneNumber.Text.Trim();
                // On this new thread the async lambda returns at its first await, and the
                // continuation that sets code runs without the UI context. That is why the error
                // box is invoked through the application dispatcher.
                Thread t = new Thread(async () =>
                {

                    var jarr = new JObject
                    {
                        {"telephone",phone }
                    };
                    try
                    {
                        var sendAuthCodeRes = await Api.RequestApi.sendAuthCode(jarr);
                        code = sendAuthCodeRes["authcode"].ToString();
                    }
                    catch (Exception)
                    {
                        Application.Current.Dispatcher.Invoke(() => MessageBox.Show("验证码发送失败，请稍后重试", ""));
                    }


                });
                t.Start();
                // The countdown does not wait for the request's result. It shows i from 59 down to
                // 0, one step per second (first "(59s)", last "(0s)"), which is 60 seconds in
                // total, and then restores the saved label.
                int count = 60;
                TextBlock block = sender as TextBlock;
                string text = block.Text.ToString();
                block.IsEnabled = false;
                for (int i = count - 1; i >= 0; i--)
                {
                    block.Text = "重新获取" + "(" + i.ToString() + "s)";
                    await Task.Delay(TimeSpan.FromSeconds(1));
                }
                block.IsEnabled = true;
                block.Text = text;
            }
            else
            {
                MessageBox.Show("请输入正确的手机号", "");
            }


        }
        /// <summary>
        /// Checks the phone number and code locally, then posts an SMS-type login. Both the auth
        /// name and the password are the phone number with a fixed suffix. On success it saves the
        /// session data and the same membership fields that GetUserInfo writes.
        /// </summary>
        private async void clickMobileLogin(object sender, RoutedEventArgs e)
        {
            // 验证手机号是否合法 验证验证码是否正确 
            if (phoneNumber.Text.Trim().Length != 11)
            {
                MessageBox.Show("请输入正确的手机号");
                return;
            }
            // The typed code must be 4 characters long and equal the last code received. While no
            // code has arrived, code is empty and the length check fails first.
            if (captcha.Text.Trim().Length != 4 || captcha.Text.Trim() != code)
            {
                MessageBox.Show("请输入正确的验证码");
                return;
            }
            // Once this point is reached, every outcome below closes the loading overlay.
            _mainWindow.CloseLogin();
            _mainWindow.ShowLoadingLogin();
            // 发送登录请求
            var jarr = new JObject();
            var phoneNumber_ = phoneNumber.Text.Trim();
            jarr.Add("name", phoneNumber_);
            jarr.Add("authname", phoneNumber_ + "winpeiyin");
            jarr.Add("sex", 0);
            jarr.Add("authtype", "SMS");
            jarr.Add("telephone", phoneNumber_);
            jarr.Add("authpassword", phoneNumber_ + "winpeiyin");
            jarr.Add("authunionid", phoneNumber_);
            var thirdPartyLoginRes = await Api.RequestApi.thirdPartyLogin(jarr);




            var status = thirdPartyLoginRes["status"].ToString();
            if (status != "0")
            {
                _mainWindow.CloseLoadingLogin();
                MessageBox.Show(thirdPartyLoginRes["descinfo"].ToString());
                return;
            }
            // Phone logins also set APP.UserId, which the QR route does not.
            Common.APP.UserId = thirdPartyLoginRes["userid"].ToString();

            // 赋值sid userId
            Utils.UserInfo.UpdateSettingString("sid", thirdPartyLoginRes["sid"].ToString());
            Utils.UserInfo.UpdateSettingString("telephone", thirdPartyLoginRes["telephone"].ToString());
            // Phone logins store a fixed default avatar image.
            Utils.UserInfo.UpdateSettingString("userImage", "https://cdn.example/dyapp/image/touxiang2.png");
            Utils.UserInfo.UpdateSettingString("userId", thirdPartyLoginRes["userid"].ToString());
            try
            {
                Advertisement.AdFirstLogin(thirdPartyLoginRes["isFirstLogin"].ToString());
            }
            catch (Exception)
            { }
            if (thirdPartyLoginRes["status"].ToString().Equals("0"))
            {
                // 获取用户是否为会员信息
                Utils.UserInfo.UpdateSettingString("telephone", phoneNumber_);
                // Unlike the QR route, the membership lookup is awaited here. The typed phone
                // number, saved just before, replaces the telephone value returned by the server.
                var userInfoRes = await Login.GetUserInfo();
                if (userInfoRes["status"].ToString().Equals("0"))
                {
                    // 设置登录信息
                    Utils.UserInfo.UpdateSettingString("userid", userInfoRes["userid"].ToString());
                    Utils.UserInfo.UpdateSettingString("vipendtime", userInfoRes["vipendtime"].ToString());
                    Utils.UserInfo.UpdateSettingString("vipStatus", userInfoRes["vipStatus"].ToString());
                    Utils.UserInfo.UpdateSettingString("svipendtime", userInfoRes["svipendtime"].ToString());
                    Utils.UserInfo.UpdateSettingString("isinsvip", userInfoRes["isinsvip"].ToString());
                    Utils.UserInfo.UpdateSettingString("upsvipmonths", userInfoRes["upsvipmonths"].ToString());

                    Utils.UserInfo.UpdateSettingString("viptextnum", userInfoRes["viptextnum"].ToString());
                    Utils.UserInfo.UpdateSettingString("freetextnum", userInfoRes["freetextnum"].ToString());
                    Utils.UserInfo.UpdateSettingString("viptextsize", userInfoRes["viptextsize"].ToString());
                    Utils.UserInfo.UpdateSettingString("freetextsize", userInfoRes["freetextsize"].ToString());
                    _mainWindow.ChangeLoginStatus();


                }
                _mainWindow.CloseLoadingLogin();
            }
            else
            {
                _mainWindow.CloseLoadingLogin();
                MessageBox.Show("登录失败，请联系客服或稍后重试", "");
            }

        }

        /// <summary>
        /// 关闭登录窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseLogin(object sender, RoutedEventArgs e)
        {
            // Only polling stops here. The expiry timer keeps running, so the code can still
            // expire while the dialog is closed, and the next load will then fetch a new one.
            if (timer != null)
            {
                timer.Stop();
            }
            loading.Visibility = Visibility.Hidden;
            _mainWindow.CloseLogin();
        }



        private async void refreshLoginUrl(object sender, MouseButtonEventArgs e)
        {
            // Both timers stop before the request, so the Start calls below time each interval
            // from the beginning again.
            Timer_AllStop();
            loading.Visibility = Visibility.Visible;

            loginUrl.Visibility = Visibility.Hidden;
            loginUrl_expire.Visibility = Visibility.Hidden;
            // A new ticket is always fetched here, whether or not the current code has expired.
            wxLoginQrcode = await GetWxLoginQrcode();
            string login_url = "https://mp.weixin.qq.com/cgi-bin/showqrcode?ticket=" + wxLoginQrcode["ticket"].ToString();


            loginUrl.Source = new BitmapImage(new Uri(login_url));
            url_wxLogin = login_url;
            loading.Visibility = Visibility.Hidden;
            loginUrl.Visibility = Visibility.Visible;
            loginUrl_expire.Visibility = Visibility.Hidden;
            timer.Start();
            timer_60.Start();
        }
        /// <summary>
        /// 关闭登录时 关闭所有定时器
        /// </summary>
        public void Timer_AllStop()
        {
            // Stops both timers. The expiry tick also calls this to stop itself after firing once.
            if (timer != null)
            {
                timer.Stop();
            }
            if (timer_60 != null)
            {
                timer_60.Stop();
            }
        }

        public void Timer_Stop()
        {
            // Stops only polling and leaves the expiry countdown running.
            if (timer != null)
            {
                timer.Stop();
            }
        }

        public void Clear_wxLoginQrcode()
        {
            // After this, polling ticks return early, and the next load fetches a fresh code
            // because url_wxLogin is empty.
            wxLoginQrcode = null;
            url_wxLogin = "";
        }



    }
}
