/*
 * Code-behind for a user-account popup that switches between panels for profile and membership
 * details, consumption records, record choice, invoice forms and an about page. Profile and
 * membership values are read from and written to Utils.UserInfo settings: FlushUserInfo fetches
 * them from the server, stores them, and then initUserInfo renders them. Switching to the records
 * panel fetches the bill history into recordsOfConsumptionList. PreInvoice sets selectedRecord
 * from the row that was clicked, and both invoice buttons send that record, or the first fetched
 * record if none was chosen. Closing the popup, the loading overlay and logging out are delegated
 * to the MainWindow found among the application's open windows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using py.Api;
using Newtonsoft.Json.Linq;
using py.Models;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using HandyControl.Themes;

namespace py.UserComponent
{
    /// <summary>
    /// UserInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class UserInfoView : UserControl
    {
        /// <summary>
        /// Resolved once, when the control is constructed; it is null if no MainWindow is open at
        /// that moment, and every popup, loading or logout call below goes through it.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public UserInfoView()
        {
            InitializeComponent();
            // Opens on the profile panel, which also triggers a server refresh because the user id
            // text is still empty right after InitializeComponent.
            RadioButton1_Checked(null, null);
            Loaded += UserInfoView_Loaded;
        }

        private void UserInfoView_Loaded(object sender, RoutedEventArgs e)
        {
            // The stored "userImage" setting must be a string the Uri constructor accepts as a
            // URI, otherwise loading the control throws.
            userImage.ImageSource = new BitmapImage(new Uri(Utils.UserInfo.GetSettingString("userImage").ToString()));
        }

        /// <summary>
        /// Display-name fallback order: the stored user name, then the telephone, then a fixed
        /// prefix followed by the user id.
        /// </summary>
        public void initUserInfo() 
        {

            if (Utils.UserInfo.GetSettingString("userName").Length > 0) userName.Text = Utils.UserInfo.GetSettingString("userName");
            else if (Utils.UserInfo.GetSettingString("telephone").Length > 0) userName.Text = Utils.UserInfo.GetSettingString("telephone");
            else userName.Text = "用户" + Utils.UserInfo.GetSettingString("userid");
            if (Utils.UserInfo.GetSettingString("userid").Length > 0) userId.Text = Utils.UserInfo.GetSettingString("userid");
            // Super-VIP status takes precedence over regular VIP, so a user with both sees only
            // the super-VIP end time.
            if (Utils.UserInfo.GetSettingString("isinsvip") =="1") vipInfo.Text = "超级会员：" + Utils.UserInfo.GetSettingString("svipendtime");
            else if (Utils.UserInfo.GetSettingString("vipStatus") =="1") {
                // Treats the first four characters of vipendtime as a year; an end year more than
                // 30 years after the current year is shown as lifetime membership instead of the
                // raw end time.
                if ( int.Parse(Utils.UserInfo.GetSettingString("vipendtime").ToString().Substring(0, 4))-DateTime.Now.Year > 30) 
                    vipInfo.Text = "普通会员：终身会员";
                else 
                    vipInfo.Text = "普通会员：" + Utils.UserInfo.GetSettingString("vipendtime");
            }
            else vipInfo.Text = "您还不是VIP会员，充值会员享特权";
            currentVersion.Text = "1.2.2";
        }

        /// <summary>
        /// Holds the most recently fetched bill history; the invoice buttons read it to choose a
        /// fallback record and to refuse invoicing when it is empty.
        /// </summary>
        List<RecordsOfConsumptionModle> recordsOfConsumptionList = new List<RecordsOfConsumptionModle>();

        /// <summary>
        /// Static, so it is shared by every instance of this control; PreInvoice is the only place
        /// that assigns it, and it keeps the last record clicked there.
        /// </summary>
        private static RecordsOfConsumptionModle selectedRecord;

        /// <summary>
        /// Fetched again each time the records panel is shown; each entry under "history" must
        /// carry the six fields read below.
        /// </summary>
        public async void initRecordsOfConsumption()
        {
            JObject result = await RequestApi.getBills(null);
            var recordsOfConsumptionModles = new List<RecordsOfConsumptionModle>();
            foreach (JObject rec in result["history"])
            {
                RecordsOfConsumptionModle item = new RecordsOfConsumptionModle (rec["description"].ToString(), rec["time"].ToString(), rec["userid"].ToString(), rec["fee"].ToString() , rec["tradeno"].ToString(), rec["type"].ToString());
                recordsOfConsumptionModles.Add(item);
            }
            // The same list instance becomes both the displayed ItemsSource and the list the
            // invoice buttons use, so both always reflect the latest fetch.
            recordsOfConsumption.ItemsSource = recordsOfConsumptionModles;
            recordsOfConsumptionList.Clear();
            recordsOfConsumptionList = recordsOfConsumptionModles;
        }

        /// <summary>
        /// Each menu handler checks its own menu item and makes exactly one of the five content
        /// panels visible; they are also called directly with null arguments to switch panels from
        /// code.
        /// </summary>
        public void RadioButton1_Checked(object sender, RoutedEventArgs e)
        {
            if (userId.Text == "") FlushUserInfo();
            userInfoMenu1.IsChecked = true;
            visibilityMyInfo.Visibility= Visibility.Visible;
            visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
            visibilityInvoice.Visibility = Visibility.Collapsed;
            visibilityAboutUs.Visibility = Visibility.Collapsed;
        }

        public void RadioButton2_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu2.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Collapsed;
            visibilityRecordsOfConsumption.Visibility = Visibility.Visible;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
            visibilityInvoice.Visibility = Visibility.Collapsed;
            visibilityAboutUs.Visibility = Visibility.Collapsed;
            initRecordsOfConsumption();

        }

        /// <summary>
        /// Shows the panel for choosing which consumption record to invoice.
        /// </summary>
        private void RadioButton3_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu3.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Collapsed;
            visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Visible;
            visibilityInvoice.Visibility = Visibility.Collapsed;
            visibilityAboutUs.Visibility = Visibility.Collapsed;
        }

        public void RadioButton4_Checked(object sender, RoutedEventArgs e)
        {
            userInfoMenu4.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Collapsed;
            visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed;
            visibilityInvoice.Visibility = Visibility.Collapsed;
            visibilityAboutUs.Visibility = Visibility.Visible;
            currentVersion.Text = "1.2.2";
        }

        private void CloseShowUserInfoPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseUserInfo();
        }

        /// <summary>
        /// The popup is closed before the main window's logout runs.
        /// </summary>
        private void LoginOut(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseUserInfo();
            _mainWindow.LoginOut(null, null);
        }

        /// <summary>
        /// Shows the company invoice form and its submit button and hides the personal ones;
        /// SelectedPersonInvoice does the reverse.
        /// </summary>
        private void SelectedCompanyInvoice(object sender, RoutedEventArgs e)
        {
            companyInvoice.Visibility = Visibility.Visible;
            companyInvoiceButton.Visibility = Visibility.Visible;
            personInvoice.Visibility = Visibility.Collapsed;
            personInvoiceButton.Visibility = Visibility.Collapsed;
            companyInvoiceButton.Visibility = Visibility.Visible;
            personInvoiceButton.Visibility = Visibility.Collapsed;
        }

        private void SelectedPersonInvoice(object sender, RoutedEventArgs e)
        {
            companyInvoice.Visibility = Visibility.Collapsed;
            companyInvoiceButton.Visibility = Visibility.Collapsed;
            personInvoice.Visibility = Visibility.Visible;
            personInvoiceButton.Visibility = Visibility.Visible;
            companyInvoiceButton.Visibility = Visibility.Collapsed;
            personInvoiceButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Validation requires all four fields to be non-blank after trimming and the phone number
        /// to be at least 10 characters long.
        /// </summary>
        private async void CompanyInvoiceButton(object sender, RoutedEventArgs e)
        {
            if (companyName.Text.Trim().Length <= 0 || companyNumber.Text.Trim().Length <= 0 || companyEmail.Text.Trim().Length <= 0 || componyPhoneNumber.Text.Trim().Length <= 0)
            {
                MessageBox.Show("请将信息填写完整！", "");
                return;
            }

            if (componyPhoneNumber.Text.Trim().Length < 10)
            {
                MessageBox.Show("请输入正确的手机号！", "");
                return;
            }
            // The loading overlay is shown before the record check, so the empty-list branch below
            // has to close it before returning.
            _mainWindow.ShowLoading();
            
            JObject param =new JObject();
            param.Add("title", companyName.Text);
            param.Add("code", companyNumber.Text);
            param.Add("email", companyEmail.Text);
            param.Add("phone", componyPhoneNumber.Text);
            param.Add("type", "2");
            param.Add("appname", "winp");
            if (recordsOfConsumptionList.Count == 0) {
                _mainWindow.CloseLoading();
                MessageBox.Show("未消费，无法开票！");
                return;
            }
            // Uses the record picked through PreInvoice, or else the first fetched record.
            param.Add("bills", (selectedRecord ?? recordsOfConsumptionList[0]).tradeno);
            param.Add("fee", (selectedRecord ?? recordsOfConsumptionList[0]).fee);

            Invoice(param);
        }

        /// <summary>
        /// Same flow as CompanyInvoiceButton, but reading the personal form fields; it sends the
        /// same "type" value.
        /// </summary>
        private void PersonInvoiceButton(object sender, RoutedEventArgs e)
        {
            if (personName.Text.Trim().Length <= 0 || personNumber.Text.Trim().Length <= 0 || personEmail.Text.Trim().Length <= 0 || personPhoneNumber.Text.Trim().Length <= 0)
            {
                MessageBox.Show("请将信息填写完整！", "");
                return;
            }
            if (personPhoneNumber.Text.Trim().Length < 10)
            {
                MessageBox.Show("请输入正确的手机号！", "");
                return;
            }
            _mainWindow.ShowLoading();
            JObject param = new JObject();
            param.Add("title", personName.Text);
            param.Add("code", personNumber.Text);
            param.Add("email", personEmail.Text);
            param.Add("phone", personPhoneNumber.Text);
            param.Add("type", "2");
            param.Add("appname", "winp");
            if (recordsOfConsumptionList.Count == 0)
            {
                _mainWindow.CloseLoading();
                MessageBox.Show("未消费过，无法开票！", "");
                return;
            }
            param.Add("bills", (selectedRecord ?? recordsOfConsumptionList[0]).tradeno);
            param.Add("fee", (selectedRecord ?? recordsOfConsumptionList[0]).fee);

            Invoice(param);
        }

        /// <summary>
        /// Shows a success or failure message depending on whether the response's "info" equals
        /// "success", then returns to the record-choice panel and removes the loading overlay once
        /// the message box is dismissed.
        /// </summary>
        private async void Invoice(JObject param) {
            var res = await RequestApi.SendInvoice(param);
            if (res["info"].ToString() == "success") MessageBox.Show("发票创建成功，工作人员会在七个工作日内为您处理，请注意邮箱查收！", "");
            else MessageBox.Show("发票创建失败，请联系客服！", "");
            RadioButton3_Checked(null,null);
            _mainWindow.CloseLoading();
        }

        private void copyUserId(object sender, RoutedEventArgs e)
        {
            Clipboard.SetDataObject(userId.Text);
        }

        /// <summary>
        /// Starts a refresh without awaiting it, then counts the button label down from "4s" to
        /// "0s" at one-second steps before restoring its text, so the refresh and the countdown run
        /// side by side.
        /// </summary>
        private async void FlushVipInfo(object sender, RoutedEventArgs e)
        {
            int numSecond = 5;
            FlushUserInfo();
            for (int i = numSecond - 1; i >= 0; i--)
            {
                flushVip.Content = i.ToString()+"s";
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            flushVip.Content = "刷新会员";
        }

        /// <summary>
        /// A response status of "0" means success; only then are the eight membership fields saved,
        /// while the labels and the main window's login status are refreshed in either case from
        /// whatever is stored.
        /// </summary>
        public async void FlushUserInfo()
        {
            JObject res = await RequestApi.getPaymentInfo(null);
            if (res["status"].ToString().Equals("0"))
            {
                Utils.UserInfo.UpdateSettingString("userid", res["userid"].ToString());
                Utils.UserInfo.UpdateSettingString("vipendtime", res["vipendtime"].ToString());
                Utils.UserInfo.UpdateSettingString("vipStatus", res["vipStatus"].ToString());
                Utils.UserInfo.UpdateSettingString("svipendtime", res["svipendtime"].ToString());
                Utils.UserInfo.UpdateSettingString("isinsvip", res["isinsvip"].ToString());
                Utils.UserInfo.UpdateSettingString("viptextnum", res["viptextnum"].ToString());
                Utils.UserInfo.UpdateSettingString("freetextnum", res["freetextnum"].ToString());
                Utils.UserInfo.UpdateSettingString("viptextsize", res["viptextsize"].ToString());
                
            }
            initUserInfo();
            _mainWindow.ChangeLoginStatus();
        }

        /// <summary>
        /// Triggered from a record row: it moves to the invoice form and takes the clicked
        /// element's DataContext as the record to invoice, which is null if that context is not a
        /// consumption record.
        /// </summary>
        private void PreInvoice(object sender, RoutedEventArgs e)
        {
            userInfoMenu3.IsChecked = true;
            visibilityMyInfo.Visibility = Visibility.Collapsed;
            visibilityRecordsOfConsumption.Visibility = Visibility.Collapsed;
            chooseOneOfTheConsumptionRecords.Visibility = Visibility.Collapsed; 
            visibilityInvoice.Visibility = Visibility.Visible;
            visibilityAboutUs.Visibility = Visibility.Collapsed;
            selectedRecord = (sender as FrameworkElement).DataContext as RecordsOfConsumptionModle;
        }

        /// <summary>
        /// Sends the user back to the records panel, which also reloads the bill history.
        /// </summary>
        private void OneOfTheConsumptionRecordsForInvoice(object sender, RoutedEventArgs e)
        {
            RadioButton2_Checked(null, null);
        }
    }
}
