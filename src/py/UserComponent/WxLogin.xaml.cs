/*
 * Shows the WeChat QR sign-in page in an embedded browser and checks the address after every
 * finished load. Once that address carries a code parameter, the window closes and passes the code
 * to Login.GetOpenid.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using py.Utils;

namespace py.UserComponent
{
    /// <summary>
    /// WxLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WxLogin : Window
    {
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public WxLogin()
        {
            InitializeComponent();
            string weChatLoginUrl = "https://open.weixin.qq.com/connect/qrconnect?appid=YOUR_WECHAT_APP_ID&redirect_uri=http%3a%2f%2fwww.sample-app.example&response_type=code&scope=snsapi_login&state=123456#wechat_redirect";
            webBrowser.Navigate(new Uri(weChatLoginUrl));
            webBrowser.Navigated += (s, e) => {
                Login.SuppressScriptErrors(webBrowser, true);
            };
            webBrowser.LoadCompleted += (sender, args) =>
            {
                string url = webBrowser.Source.ToString();
                string code = PyeTools.GetQueryString("code", url);
                // Loads whose address has no code parameter, such as the QR page itself, are
                // ignored. The window closes before GetOpenid runs.
                if (code != String.Empty)
                {
                    this.Close();
                    Login.GetOpenid(code);
                }
            };
        }
    }
}
