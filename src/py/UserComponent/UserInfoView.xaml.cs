/*
 * Drives a tabbed account panel whose left-hand radio buttons switch among profile, purchase
 * history, invoice prompt, invoice form and about panels by showing one and hiding the rest.
 * Profile data is fetched from the server and saved to UserInfo settings, and the panel is drawn
 * from those settings. The history tab fetches bills into a list, and that list is what the
 * invoice submit handlers pick a bill from. A row's invoice button stores the chosen record in a
 * shared static field and opens the form. Submitting validates the fields, builds a JObject
 * payload and sends it through RequestApi, while the owning MainWindow shows and hides the loading
 * overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Models;
using py.Utils;
using static System.Runtime.CompilerServices.RuntimeHelpers;

namespace py.UserComponent
{
    /// <summary>
    /// UserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        public UserInfoView()
        {

            // The profile panel is set up right after the named elements exist, so the control
            // opens on the profile tab. Because the ID text is still empty at this point, that
            // call also starts a profile fetch.
            InitializeComponent();
            RadioButton1_Checked(null, null);
            Loaded += UserInfoView_Loaded;

        }
        private void UserInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded rather than in the constructor; the stored userImage setting must
            // hold an absolute URI or the Uri constructor throws.
            userImage.ImageSource = new BitmapImage(new Uri(Utils.UserInfo.GetSettingString("userImage").ToString()));
        }

        /// <summary>
        /// Holds the bills from the most recent history fetch. It stays empty until the history tab
        /// has been opened, and both invoice submit handlers refuse to send anything while it is
        /// empty.
        /// </summary>
        List<RecordsOfConsumptionModle> recordsOfConsumptionList = new List<RecordsOfConsumptionModle>();
        /// <summary>
        /// Found once, when the control is created, by searching the application's open windows.
        /// Closing the popup, logging out, the loading overlay and the login status refresh all go
        /// through this reference.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public void initUserInfo()
        {
            // The display name falls back in order: stored user name, then telephone, then the
            // prefix 用户 joined to the user ID.
            if (UserInfo.GetSettingString("userName").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("userName");
            }
            else if (UserInfo.GetSettingString("telephone").Length > 0)
            {
                userName.Text = UserInfo.GetSettingString("telephone");
            }
            else {
                userName.Text = "用户" + UserInfo.GetSettingString("userid");
            }
            if (UserInfo.GetSettingString("userid").Length > 0)
            {
                userId.Text = UserInfo.GetSettingString("userid");
            }

            // Super membership is checked first, so it wins even when the regular membership flag
            // is also set.
            if (UserInfo.GetSettingString("isinsvip") == "1")
            {
                vipInfo.Text = "超级会员：" + UserInfo.GetSettingString("svipendtime"); ;
                vipSignImage.Visibility = System.Windows.Visibility.Visible;
                vipSignImage.Source = new BitmapImage(new Uri("/Assets/Images/Vip/svipsign.png", UriKind.Relative));
            }
            else if (UserInfo.GetSettingString("vipStatus") == "1")
            {
                // The first four characters of the stored end time are parsed as a year. An end
                // year 31 years past the current one is shown as lifetime, and one exactly 30
                // years past shows the date itself.
                if (int.Parse(UserInfo.GetSettingString("vipendtime").ToString().Substring(0, 4)) - DateTime.Now.Year > 30)
                {
                    vipInfo.Text = "普通会员：终身会员";
                }
                else 
                {
                    vipInfo.Text = "普通会员：" + UserInfo.GetSettingString("vipendtime"); 
                }
                          
                vipSignImage.Visibility = Visibility.Visible;
                vipSignImage.Source = new BitmapImage(new Uri("/Assets/Images/Vip/vipsign.png", UriKind.Relative));
            }
            else
            {
              
                vipInfo.Text = "您还不是VIP会员，充值会员享特权";
                vipSignImage.Visibility = System.Windows.Visibility.Hidden;
            }
            currentVersion.Text = "1.2.6";
        }
        public async void initRecordsOfConsumption()
        {
            // Each history item needs all six keys, read in the order the model constructor takes
            // them: description, time, userid, fee, tradeno, type.
            JObject result = await RequestApi.getBills(null);
            List<RecordsOfConsumptionModle> recordsOfConsumptionList_ = new List<RecordsOfConsumptionModle>();
            foreach (JObject item in result["history"])
            {
                RecordsOfConsumptionModle record = new RecordsOfConsumptionModle(
                   item["description"].ToString(),
                   item["time"].ToString(),
                   item["userid"].ToString(),
                   item["fee"].ToString(),
                   item["tradeno"].ToString(),
                   item["type"].ToString());

                recordsOfConsumptionList_.Add(record);
            }

            // The new list becomes both the displayed source and the field the invoice handlers
            // read, so the two always show the same bills.
            recordsOfConsumption.ItemsSource = recordsOfConsumptionList_;
 
            recordsOfConsumptionList.Clear();
            recordsOfConsumptionList = recordsOfConsumptionList_;
        }

        //默认显示“用户信息”
        public void RadioButton1_Checked(object sender, RoutedEventArgs e)
        {
            if (userId.Text == "") {            
                FlushUserInfo();
            }
            // Marks the matching menu button, so a call from code also leaves the menu in step
            // with the panel shown.
            userInfoMenu1.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Visible;
            visibilityRecordsOfConsumption.Visibility = Visibility.Hidden;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Hidden;
            visibilityInvoice.Visibility = Visibility.Hidden;
            visibilityAboutUs.Visibility = Visibility.Hidden;
        }

        //显示“消费记录记录”
        public void RadioButton2_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu2.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Hidden;
            visibilityRecordsOfConsumption.Visibility = Visibility.Visible;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Hidden;
            visibilityInvoice.Visibility = Visibility.Hidden;
            visibilityAboutUs.Visibility = Visibility.Hidden;
            // Bills are fetched again every time this tab is shown, which replaces whatever list
            // the invoice form would pick from.
            initRecordsOfConsumption();
        }

        //显示“消费记录记录”（弹出选择消费记录项）
        private void RadioButton3_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu3.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Hidden;
            visibilityRecordsOfConsumption.Visibility = Visibility.Hidden;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Visible;
            visibilityInvoice.Visibility = Visibility.Hidden;
            visibilityAboutUs.Visibility = Visibility.Hidden;
        }

        //显示“关于我们”
        public void RadioButton4_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu4.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Hidden;
            visibilityRecordsOfConsumption.Visibility = Visibility.Hidden;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Hidden;
            visibilityInvoice.Visibility = Visibility.Hidden;
            visibilityAboutUs.Visibility = Visibility.Visible;
            // The version text is set again each time the about tab is opened.
            currentVersion.Text = "1.2.6";//当前版本号
        }




        //关闭个人信息弹窗
        private void CloseShowUserInfoPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseUserInfo();
        }

        //退出登录
        private void LoginOut(object sender, RoutedEventArgs e)
        {
            // The popup is closed before the main window's logout runs.
            _mainWindow.CloseUserInfo();
            _mainWindow.LoginOut(null, null);
        }


        //发票相关
        //选择“单位发票”
        private void SelectedCompanyInvoice(object sender, RoutedEventArgs e)
        {
            // The form fields and the submit button are switched together, so the visible submit
            // button always matches the visible form.
            companyInvoice.Visibility = Visibility.Visible;
            companyInvoiceButton.Visibility = Visibility.Visible;
            personInvoice.Visibility = Visibility.Hidden;
            personInvoiceButton.Visibility = Visibility.Hidden;
            companyInvoiceButton.Visibility = Visibility.Visible;
            personInvoiceButton.Visibility = Visibility.Hidden;
        }
        //选择“个人发票”
        private void SelectedPersonInvoice(object sender, RoutedEventArgs e)
        {
            companyInvoice.Visibility = Visibility.Hidden;
            companyInvoiceButton.Visibility = Visibility.Hidden;
            personInvoice.Visibility = Visibility.Visible;
            personInvoiceButton.Visibility = Visibility.Visible;
            companyInvoiceButton.Visibility = Visibility.Hidden;
            personInvoiceButton.Visibility = Visibility.Visible;
        }

        //提交“单位填写发票的信息”
        private async void CompanyInvoiceButton(object sender, RoutedEventArgs e)
        {
            // Each of the four fields must be non-blank after trimming, and the phone must be at
            // least 10 characters after trimming. For example, "138 0000" trims to 8 characters
            // and is rejected. The values that are sent are the untrimmed text.
            if (companyName.Text.Trim().Length > 0 &&
               companyNumber.Text.Trim().Length > 0 &&
               companyEmail.Text.Trim().Length > 0 &&
               componyPhoneNumber.Text.Trim().Length > 0)
            { 
                if (componyPhoneNumber.Text.Trim().Length >= 10)
                {
                    // The loading overlay is shown before the bill check, so the empty-list branch
                    // has to close it itself before returning.
                    _mainWindow.ShowLoading("");
                    JObject companyInvoice = new JObject();
                    companyInvoice.Add("title", companyName.Text);
                    companyInvoice.Add("code", companyNumber.Text);
                    companyInvoice.Add("email", companyEmail.Text);
                    companyInvoice.Add("phone", componyPhoneNumber.Text);
                    companyInvoice.Add("type", "2");
                    companyInvoice.Add("appname", "winp");
                    if (recordsOfConsumptionList.Count == 0)
                    {
                        _mainWindow.CloseLoading();
                        MessageBox.Show("未消费，无法开票！");
                        return;
                    }
                    // Uses the record chosen from a history row if the current list still contains
                    // it (by the model's Equals). Otherwise it falls back to the first bill in the
                    // list.
                    RecordsOfConsumptionModle record = recordsOfConsumptionList.Contains(selectedRecord) ? selectedRecord : recordsOfConsumptionList[0];
                    companyInvoice.Add("bills", record.tradeno);
                    companyInvoice.Add("fee", record.fee);
                    // Invoice runs asynchronously and takes care of closing the loading overlay
                    // and moving to the next tab.
                    Invoice(companyInvoice);

                }
                else
                {

                    MessageBox.Show("请输入正确的手机号！", "");
                }

            }
            else
            {
             
                MessageBox.Show("请将信息填写完整！", "");
            }


        }
        //提交“个人填写发票的信息”
        private void PersonInvoiceButton(object sender, RoutedEventArgs e)
        {
            // Uses the same rules as the company form: four non-blank trimmed fields and a phone
            // of at least 10 trimmed characters.
            if (personName.Text.Trim().Length > 0 &&
              personNumber.Text.Trim().Length > 0 &&
              personEmail.Text.Trim().Length > 0 &&
              personPhoneNumber.Text.Trim().Length > 0)
            {
                if (personPhoneNumber.Text.Trim().Length >= 10)
                {
                    _mainWindow.ShowLoading("");
                    JObject personInvoice = new JObject();
                    personInvoice.Add("title", personName.Text);
                    personInvoice.Add("code", personNumber.Text);
                    personInvoice.Add("email", personEmail.Text);
                    personInvoice.Add("phone", personPhoneNumber.Text);
                    personInvoice.Add("type", "2");
                    personInvoice.Add("appname", "winp");
                    if (recordsOfConsumptionList.Count == 0)
                    {
                        _mainWindow.CloseLoading();
                        MessageBox.Show("未消费过，无法开票！","");
                        return;
                    }
                    // Picks the bill the same way as the company form: the chosen row if it is
                    // still listed, otherwise the first bill.
                    RecordsOfConsumptionModle record = recordsOfConsumptionList.Contains(selectedRecord) ? selectedRecord : recordsOfConsumptionList[0];
                    personInvoice.Add("bills", record.tradeno);

                    personInvoice.Add("fee", record.fee);
                    Invoice(personInvoice);

                }
                else
                {
                   
                    MessageBox.Show("请输入正确的手机号！", "");
                }

            }
            else
            {
                
                MessageBox.Show("请将信息填写完整！", "");
            }

        }
        //创建发票
        private async void Invoice(JObject param)
        {
            JObject result = await RequestApi.SendInvoice(param);
            // Only an "info" value of exactly "success" counts as success; any other value shows
            // the contact-support message.
            if (result["info"].ToString() == "success")
            {
                MessageBox.Show("发票创建成功，工作人员会在七个工作日内为您处理，请注意邮箱查收！","");
            }
            else
            {
                MessageBox.Show("发票创建失败，请联系客服！","");
            }
            // Whatever the outcome, the panel returns to the invoice prompt tab before the loading
            // overlay is hidden.
            RadioButton3_Checked(null, null);
            _mainWindow.CloseLoading();
        }

        //复制ID
        private void copyUserId(object sender, RoutedEventArgs e)
        {
            // Copies the ID exactly as shown, which is only filled in once a user ID is stored.
            Clipboard.SetDataObject(userId.Text);
        }

        //刷新会员信息
        private async void FlushVipInfo(object sender, RoutedEventArgs e)
        {
            int countdownSeconds = 5;
            // FlushUserInfo is started without waiting for it, so the countdown runs while the
            // request is still in flight.
            FlushUserInfo();
            // With 5 the loop shows 4s, 3s, 2s, 1s and 0s, one second each, and then restores the
            // button label about five seconds after the click.
            for (int i = countdownSeconds - 1; i >= 0; i--)
            {
                flushVip.Content = i.ToString() + "s";
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            flushVip.Content = "刷新会员";
        }
        /// <summary>
        /// 刷新用户个人信息
        /// </summary>
        public async void FlushUserInfo()
        {
            JObject resultDatas = await RequestApi.getPaymentInfo(null);
            String Status = resultDatas["status"].ToString();
            // A status of "0" means the session is valid, and only then are the membership fields
            // stored. For any other status the old settings are kept, but the panel is still
            // redrawn from them and the main window is still told to update its login state.
            if (Status.Equals("0")) //已登录、token还在有效期内
            {
                UserInfo.UpdateSettingString("userid", resultDatas["userid"].ToString());
                UserInfo.UpdateSettingString("vipendtime", resultDatas["vipendtime"].ToString());
                UserInfo.UpdateSettingString("vipStatus", resultDatas["vipStatus"].ToString());
                UserInfo.UpdateSettingString("svipendtime", resultDatas["svipendtime"].ToString());
                UserInfo.UpdateSettingString("isinsvip", resultDatas["isinsvip"].ToString());
                UserInfo.UpdateSettingString("viptextnum", resultDatas["viptextnum"].ToString());
                UserInfo.UpdateSettingString("freetextnum", resultDatas["freetextnum"].ToString());
                UserInfo.UpdateSettingString("viptextsize", resultDatas["viptextsize"].ToString());
            }
            initUserInfo();
            _mainWindow.ChangeLoginStatus();
        }

        //在购买记录中申请补发发票
        private void PreInvoice(object sender, RoutedEventArgs e)
        {
            // The menu is checked before the panels are set. Checking it fires
            // RadioButton3_Checked, which shows the prompt panel, and the lines below then replace
            // that with the invoice form. In the reverse order the handler would hide the form.
            userInfoMenu3.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Hidden;
            visibilityRecordsOfConsumption.Visibility = Visibility.Hidden;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Hidden;
            visibilityInvoice.Visibility = Visibility.Visible;
            visibilityAboutUs.Visibility = Visibility.Hidden;
            // The clicked button sits in an ItemsControl row template, so its DataContext is that
            // row's bill.
            selectedRecord = (sender as FrameworkElement).DataContext as RecordsOfConsumptionModle;
        }

        //选择消费记录列表中的一个消费记录 
        private static RecordsOfConsumptionModle selectedRecord = null;
        private void OneOfTheConsumptionRecordsForInvoice(object sender, RoutedEventArgs e)
        {
            // Sends the user to the purchase history list, where each row's invoice button chooses
            // the bill.
            RadioButton2_Checked(null, null);
        }


    }
}
