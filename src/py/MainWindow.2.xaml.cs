/*
 * Holds the main window's code-behind: it switches between a tool-tile home page and a second page
 * whose frame shows one work page at a time, chosen by menu radio buttons or tiles. Popups and
 * loading screens are OverlayAdorner objects that other code opens and closes by adding them to,
 * or removing them from, one adorner layer over the root element. Most overlays and reused pages
 * are built in MainWindow_Loaded, so the Show/Close methods must not run before Loaded. The
 * constructor also runs a background check that can store an anchor version and raise a
 * mandatory-update overlay. Login state, the editor text and the VIP flags are read from and
 * written to UserInfo settings.
 */
using Newtonsoft.Json.Linq;
using Pinyin4net;
using py.Api;
using py.Common;
using py.Models;
using py.UserComponent;
using py.UserComponent.ToolsComponent;
using py.Utils;
using py.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace py {
    public partial class MainWindow : Window {
        /// <summary>
        /// Set in the constructor, so other components can reach the one live window and call its
        /// public Show/Close methods.
        /// </summary>
        public static MainWindow Instance {
            get; private set;
        }

        /// <summary>
        /// The order matters: InitializeComponent must create the named controls before
        /// initFirstPageTools fills firstPageTools. The four overlays built here wrap their own new
        /// control instances, and every other overlay is built later in MainWindow_Loaded.
        /// </summary>
        public MainWindow() {
            this.InitializeComponent();
            Instance = this;
            // GetControl is async void and is not awaited. It runs up to its first await and then
            // returns, so the rest of the constructor goes on while the request is still pending.
            this.GetControl();
            this.DataContext = new CommonViewModel();
            this.initFirstPageTools();

            this.Loaded += this.MainWindow_Loaded;

            this.adornerDubbingAnchor = new OverlayAdorner(this.root, new DubbingAnchor());
            this.adornerBackgroundMusic = new OverlayAdorner(this.root, new BackgroundMusic());
            this.adornerCopywriting = new OverlayAdorner(this.root, new Copywriting());
            this.adornerSampleTemplate = new OverlayAdorner(this.root, new SampleTemplate());
        }

        /// <summary>
        /// The overlays below are assigned in MainWindow_Loaded, except adornerDubbingAnchor,
        /// adornerBackgroundMusic, adornerCopywriting and adornerSampleTemplate, which the
        /// constructor assigns. Until then each is null.
        /// </summary>
        private OverlayAdorner adornerLogin { get; set; }
        private OverlayAdorner adornerVip { get; set; }
        private OverlayAdorner adornerLoadingLogin { get; set; }
        private OverlayAdorner adornerLoadingSynth { get; set; }
        private OverlayAdorner adornerLoadingMP4 { get; set; }
        private OverlayAdorner adornerLoadingUpload { get; set; }
        private OverlayAdorner adornerLoadingSave { get; set; }
        private OverlayAdorner adornerSynth { get; set; }
        private OverlayAdorner adornerUserInfo { get; set; }
        private OverlayAdorner adornerUpdateMandatory { get; set; }
        private OverlayAdorner adornerLoading { get; set; }
        private OverlayAdorner adornerDubbingAnchor { get; set; }
        private OverlayAdorner adornerBackgroundMusic { get; set; }
        private OverlayAdorner adornerCopywriting { get; set; }
        private OverlayAdorner adornerSampleTemplate { get; set; }
        private OverlayAdorner adornerRights { get; set; }
        private OverlayAdorner adornerReport { get; set; }
        private OverlayAdorner adornerPayRQCode { get; set; }
        private OverlayAdorner adornerSet { get; set; }
        private OverlayAdorner adornerPolyphonicWord_All { get; set; }
        /// <summary>
        /// Pages and popup views kept as single instances, so their state lasts between
        /// navigations. The checkedMenu_* methods and the popup helpers reuse them.
        /// </summary>
        private WorkSpace workSpace { get; set; }
        private DialogueDubbing dialogueDubbing { get; set; }
        private AdornerLayer adornerLayer { get; set; }
        private DubbingAnchor dubbingAnchor { get; set; }
        private SampleTemplate sampleTemplate { get; set; }
        private Works works { get; set; }
        private UserInfoView userInfoView { get; set; }
        private CutAudio cutAudio { get; set; }
        private VipView vipView { get; set; }
        private LoginView loginView { get; set; }
        private PayRQCodePopup payRQCodePopup { get; set; }
        private PolyphonicWord_All polyphonicWord_All { get; set; }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e) {
            //初始化弹窗页面
            this.workSpace = new WorkSpace();
            this.dialogueDubbing = new DialogueDubbing();
            // Restores the editor text that Window_KeyDown (Ctrl+S) and Window_Close store under
            // the "text" setting.
            this.workSpace.text.Text = UserInfo.GetSettingString("text");
            this.sampleTemplate = new SampleTemplate();
            this.works = new Works();
            this.userInfoView = new UserInfoView();
            this.cutAudio = new CutAudio();
            this.vipView = new VipView();
            this.loginView = new LoginView();
            this.payRQCodePopup = new PayRQCodePopup();
            this.polyphonicWord_All = new PolyphonicWord_All();

            this.adornerLayer = AdornerLayer.GetAdornerLayer(this.root);
            // These overlays wrap the view instances created above (payRQCodePopup, loginView,
            // vipView, userInfoView, polyphonicWord_All), so the methods that change those views
            // change what the overlays show.
            this.adornerPayRQCode = new OverlayAdorner(this.root, this.payRQCodePopup);
            this.adornerLogin = new OverlayAdorner(this.root, this.loginView);
            this.adornerVip = new OverlayAdorner(this.root, this.vipView);
            this.adornerLoadingLogin = new OverlayAdorner(this.root, new LoadingLogin());
            this.adornerLoadingSynth = new OverlayAdorner(this.root, new LoadingSynth());
            this.adornerLoadingMP4 = new OverlayAdorner(this.root, new LoadingMP4());
            this.adornerLoadingUpload = new OverlayAdorner(this.root, new LoadingUpload());
            this.adornerLoadingSave = new OverlayAdorner(this.root, new LoadingSave());
            this.adornerSynth = new OverlayAdorner(this.root, new Synth());
            this.adornerUserInfo = new OverlayAdorner(this.root, this.userInfoView);
            this.adornerUpdateMandatory = new OverlayAdorner(this.root, new Update_Mandatory());
            this.adornerLoading = new OverlayAdorner(this.root, new Loading());
            this.adornerRights = new OverlayAdorner(this.root, new RightsPopup());
            this.adornerReport = new OverlayAdorner(this.root, new ReportPopup());
            this.adornerSet = new OverlayAdorner(this.root, new SetView());
            this.adornerPolyphonicWord_All = new OverlayAdorner(this.root, this.polyphonicWord_All);
            //框架状态更新
            this.checkedMenu_1();
            // Runs last because it calls workSpace.ChangeTextMaxLength, which needs workSpace to
            // exist already.
            this.ChangeLoginStatus();
        }

        private async void GetControl() {
            //为了更好的用户体验，删除在线更新的旧exe
            string filePath = Path.Combine(Directory.GetCurrentDirectory(), "培音.old");
            // Clears the leftover ".old" executable from the current directory. This call sits
            // outside the try block below.
            if (File.Exists(filePath)) {
                File.Delete(filePath);
            }
            try {
                // Any failure from here on is caught: a request failure, a missing "status",
                // "AnchorDetailVersion" or "newversioncode" key, a value with no '|' (index out of
                // range) or a version string that Version cannot parse. Each one only shows the
                // Growl notice, and the settings after the failing line are not saved.
                JObject grayControljson = await RequestApi.GrayControl();
                if (grayControljson["status"].ToString().Equals("0")) {
                    string LineAnchorDetailVersion = grayControljson["AnchorDetailVersion"].ToString();
                    UserInfo.UpdateSettingString("LineAnchorDetailVersion", LineAnchorDetailVersion);
                }
                if (grayControljson["status"].ToString().Equals("0")) {
                    string versioncode = grayControljson["newversioncode"].ToString();
                    // newversioncode has the form "version|flag". For example, "1.2.3|1" gives version
                    // 1.2.3, which is compared part by part with the built-in "1.2.2". Any newer
                    // version shows the mandatory update overlay. The flag after '|' is split out but
                    // never read.
                    string versioncode_1 = versioncode.Split('|')[0];
                    string isMandatory = versioncode.Split('|')[1];
                    Version version = new Version(versioncode_1);
                    string caVersioncode = "1.2.2";
                    if (new Version(caVersioncode) < version) {
                        // This runs after the await and needs adornerLayer, which MainWindow_Loaded
                        // assigns, so before Loaded it waits for it.
                        if (this.IsLoaded) {
                            ShowUpdate_Mandatory();
                        } else {
                            this.Loaded += (s, e) => ShowUpdate_Mandatory();
                        }
                    }
                    // Saved only after the comparison has succeeded, so a malformed value is never
                    // stored. The full string, including the part after '|', is what gets saved.
                    UserInfo.UpdateSettingString("newversioncode", versioncode);
                }
            }
            catch (Exception ex) {
                HandyControl.Controls.Growl.Info("服务器请求失败", "");
            }
        }

        //本地菜单选中状态更新
        private void checkedMenu(object sender, RoutedEventArgs e) {
            //首先停止所有播放的语音
            NAudioPlayerUtil.Instance.Dispose();
            // Playback is stopped before any page change, so audio from the page being left does
            // not keep playing.
            NAudioBgmPlayerUtil.Instance.Dispose();
            // Both reused pages get reset calls with null arguments. This needs MainWindow_Loaded
            // to have created works and cutAudio, and their handlers must accept null sender and
            // args.
            this.works.GoBack(null, null);
            this.cutAudio.Playing(null, null);
            //获取menu
            String templateContent = (((FrameworkElement)sender).DataContext) as String;
            String menuString_a = (templateContent.Replace(".png", "|")).Split('|')[0];
            // Takes the last two characters before ".png". For example, "icon-7.png" gives
            // "icon-7", then "-7", and the leading '-' is dropped to leave "7". "icon-17.png"
            // gives "17". A one-digit number with no '-' before it keeps the extra character and
            // so falls to default.
            String menuString_temp = menuString_a.Substring(menuString_a.Length - 2, 2);
            if ("-".Equals(menuString_temp.Substring(0, 1))) {
                menuString_temp = menuString_temp.Substring(1, 1);
            }

            // Cases "1", "2", "4" and "17" reuse the kept page instances. All other pages are
            // built new each time, so their state does not carry over. Numbers with no case, such
            // as "3", "8" or "16", change nothing.
            switch (menuString_temp) {
                case "1":
                    this.frame.NavigationService.Navigate(this.workSpace);
                    break;

                case "2":
                    this.frame.NavigationService.Navigate(this.dialogueDubbing);
                    break;

                case "4":
                    this.frame.NavigationService.Navigate(this.cutAudio);
                    break;

                case "5":
                    this.frame.NavigationService.Navigate(new py.UserComponent.Splicing());
                    break;

                case "6":
                    this.frame.NavigationService.Navigate(new Extract());
                    break;

                case "7":
                    this.frame.NavigationService.Navigate(new Volume());
                    break;

                case "9":
                    this.frame.NavigationService.Navigate(new Format());
                    break;

                case "10":
                    this.frame.NavigationService.Navigate(new AddBgm());
                    break;

                case "11":
                    this.frame.NavigationService.Navigate(new ExtractAudio());
                    break;

                case "12":
                    this.frame.NavigationService.Navigate(new Shorten());
                    break;

                case "13":
                    Copywriting copywriting = new Copywriting();
                    // Copywriting is also used as an overlay. Here its top bar is hidden because
                    // it is shown as a full page in the frame.
                    copywriting.copywritingTop.Visibility = Visibility.Hidden;
                    this.frame.NavigationService.Navigate(copywriting);
                    break;

                case "14":
                    this.frame.NavigationService.Navigate(new Md5());
                    break;

                case "15":
                    this.frame.NavigationService.Navigate(new Watermarkc());
                    break;

                case "17":
                    this.frame.NavigationService.Navigate(this.works);
                    // Reloads the works list every time the page is entered.
                    this.works.SelectWorks();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Checking the radio button only updates its visual state. The code navigates itself, so
        /// the navigation does not depend on whether checkedMenu runs.
        /// </summary>
        public void checkedMenu_1() {
            this.Menu1.IsChecked = true;
            this.frame.NavigationService.Navigate(this.workSpace);
        }

        public void checkedMenu_2() {
            this.Menu2.IsChecked = true;
            this.frame.NavigationService.Navigate(this.dialogueDubbing);
        }

        public void checkedMenu_17() {
            this.Menu17.IsChecked = true;
            this.frame.NavigationService.Navigate(this.works);
            this.works.SelectWorks();
            // Forces the list view rather than the edit view, whatever state works was left in.
            this.works.showEditWorks.Visibility = Visibility.Hidden;
            this.works.showWorks.Visibility = Visibility.Visible;
        }

        public void ShowLoginPopup(Object sender, RoutedEventArgs e) {
            // Remove-then-Add keeps a single copy of the login overlay on the layer when this
            // handler fires repeatedly.
            if (this.adornerLogin != null) {
                this.adornerLayer.Remove(this.adornerLogin);
            }
            this.adornerLayer.Add(this.adornerLogin);
        }

        public void CloseLogin() {
            this.adornerLayer.Remove(this.adornerLogin);
            // Stops the login view's timer so it does not keep running after the overlay is gone.
            this.loginView.Timer_Stop();
        }

        public async void ShowVipPopup(object sender, MouseButtonEventArgs e) {

            // Closes the login overlay first, so the VIP overlay is not stacked over it. The VIP
            // overlay is then removed and re-added so only one copy exists.
            if (this.adornerLogin != null) {
                this.adornerLayer.Remove(this.adornerLogin);
            }
            this.adornerLayer.Remove(this.adornerVip);
            this.adornerLayer.Add(this.adornerVip);

            // The ad-click report is best effort: any exception is swallowed so it cannot stop the
            // popup, which is already shown.
            try {
                Advertisement.AdClickVip();
            }
            catch (Exception ex) {

            }
        }

        public async void ShowVipPopup_Svip() {

            if (this.adornerLogin != null) {
                this.adornerLayer.Remove(this.adornerLogin);
            }
            this.adornerLayer.Remove(this.adornerVip);
            this.adornerLayer.Add(this.adornerVip);
            // Same overlay as ShowVipPopup, then the view is switched to its SVIP section. No ad
            // click is reported here.
            this.vipView.ShowSvip(null, null);
        }

        public async void ShowVipPopup_CharacterPack() {

            if (this.adornerLogin != null) {
                this.adornerLayer.Remove(this.adornerLogin);
            }
            this.adornerLayer.Remove(this.adornerVip);
            this.adornerLayer.Add(this.adornerVip);
            // Same as ShowVipPopup_Svip, but it opens the character-pack section instead.
            this.vipView.ShowCharacterPack(null, null);
        }

        public void CloseVip() {
            this.adornerLayer.Remove(this.adornerVip);
        }

        public void ChangeLoginStatus() {
            // Logged out means the setting is null or empty. Content and Tag get opposite
            // visibility strings, so the login button and the user area swap.
            if (UserInfo.GetSettingString("userId") == null || UserInfo.GetSettingString("userId") == "") {
                this.loginBtnShow.Content = "Visible";
                this.loginBtnShow.Tag = "Collapsed";
                // The text limit mode is "1" only for a logged-in user whose "isinsvip" is exactly
                // "1". Every other case, including logged out, uses "0".
                this.workSpace.ChangeTextMaxLength("0");
            }
            else {
                this.loginBtnShow.Content = "Collapsed";
                this.loginBtnShow.Tag = "Visible";
                // The name label shows the value of the "userid" setting.
                this.userName.Content = UserInfo.GetSettingString("userid");
                string isinsvip = UserInfo.GetSettingString("isinsvip");
                if ("1" == isinsvip) {
                    this.workSpace.ChangeTextMaxLength("1");
                }
                else {
                    this.workSpace.ChangeTextMaxLength("0");
                }
            }
        }

        public void ShowLoadingLogin() {
            this.adornerLayer.Add(this.adornerLoadingLogin);
        }

        public void CloseLoadingLogin() {
            this.adornerLayer.Remove(this.adornerLoadingLogin);
        }

        public void ShowLoadingSynth() {
            this.adornerLayer.Add(this.adornerLoadingSynth);
        }

        public void CloseLoadingSynth() {
            this.adornerLayer.Remove(this.adornerLoadingSynth);
        }

        public void ShowLoadingMP4() {
            this.adornerLayer.Add(this.adornerLoadingMP4);
        }
        public void CloseLoadingMP4() {
            this.adornerLayer.Remove(this.adornerLoadingMP4);
        }

        public void ShowLoadingUpload() {
            this.adornerLayer.Add(this.adornerLoadingUpload);
        }

        public void CloseLoadingUpload() {
            this.adornerLayer.Remove(this.adornerLoadingUpload);
        }

        public void ShowLoadingSave() {
            this.adornerLayer.Add(this.adornerLoadingSave);
        }

        public void CloseLoadingSave() {
            this.adornerLayer.Remove(this.adornerLoadingSave);
        }

        public void ShowLoading() {
            this.adornerLayer.Add(this.adornerLoading);
        }

        public void CloseLoading() {
            this.adornerLayer.Remove(this.adornerLoading);
        }

        public void ShowSynth() {
            this.adornerLayer.Add(this.adornerSynth);
        }

        public void CloseSynth() {
            this.adornerLayer.Remove(this.adornerSynth);
        }

        /// <summary>
        /// menu picks the tab to open: "1" for the first tab, which also reloads the user info, "2"
        /// for the second and "4" for the fourth. Any other value, including the default "", shows
        /// the overlay on whatever tab was last selected.
        /// </summary>
        public void ShowUserInfo(String menu = "") {
            //弹窗信息校正
            this.adornerLayer.Add(this.adornerUserInfo);

            if ("1".Equals(menu)) {
                this.userInfoView.RadioButton1_Checked(null, null);
                this.userInfoView.FlushUserInfo();
            }

            if ("2".Equals(menu)) {
                this.userInfoView.RadioButton2_Checked(null, null);
            }

            if ("4".Equals(menu)) {
                this.userInfoView.RadioButton4_Checked(null, null);
            }
        }

        public void CloseUserInfo() {
            this.adornerLayer.Remove(this.adornerUserInfo);
        }

        /// <summary>
        /// May be called from GetControl's Loaded handler, which is why GetControl defers it until
        /// adornerLayer exists.
        /// </summary>
        public void ShowUpdate_Mandatory() {
            this.adornerLayer.Add(this.adornerUpdateMandatory);
        }

        public void CloseUpdate_Mandatory() {
            this.adornerLayer.Remove(this.adornerUpdateMandatory);
        }
        /// <summary>
        /// Closes without saving the editor text. Only Window_Close saves it first.
        /// </summary>
        public void CloseWindow() {
            this.Close();
        }

        public void ShowWindow() {
            this.Show();
        }

        public void ShowDubbingAnchor() {
            this.adornerLayer.Add(this.adornerDubbingAnchor);
        }

        public void CloseDubbingAnchor() {
            this.adornerLayer.Remove(this.adornerDubbingAnchor);
        }

        public void ShowBackgroundMusic() {
            this.adornerLayer.Add(this.adornerBackgroundMusic);
        }

        public void CloseBackgroundMusic() {
            this.adornerLayer.Remove(this.adornerBackgroundMusic);
        }

        public void ShowCopywriting() {
            this.adornerLayer.Add(this.adornerCopywriting);
        }

        public void CloseCopywriting() {
            this.adornerLayer.Remove(this.adornerCopywriting);
        }

        public void ShowSampleTemplate() {
            this.adornerLayer.Add(this.adornerSampleTemplate);
        }

        public void CloseSampleTemplate() {
            this.adornerLayer.Remove(this.adornerSampleTemplate);
        }

        public void ShowRightsPopup() {
            this.adornerLayer.Add(this.adornerRights);
        }

        public void CloseRightsPopup() {
            this.adornerLayer.Remove(this.adornerRights);
        }

        public void ShowReportPopup() {
            this.adornerLayer.Add(this.adornerReport);
        }

        public void CloseReportPopup() {
            this.adornerLayer.Remove(this.adornerReport);
        }

        //显示支付二维码加载弹窗
        public void ShowPayRQCodeLoadingPopup(string payWay,string status) {
            // Shows the overlay in its waiting state: the QR image is hidden and the spinner is
            // shown. ShowPayRQCodePopup later swaps them once the code image is ready. payWay "0"
            // picks the WeChat prompt, and any other value picks Alipay.
            this.adornerLayer.Add(this.adornerPayRQCode);
            if (payWay == "0") {
                this.payRQCodePopup.dscText.Text = "请使用微信扫一扫支付";
            }
            else {
                this.payRQCodePopup.dscText.Text = "请使用支付宝扫一扫支付";
            }
            this.payRQCodePopup.erImage.Visibility = Visibility.Hidden;
            this.payRQCodePopup.qrLoading.Visibility = Visibility.Visible;
        }

        //显示支付二维码
        public void ShowPayRQCodePopup(ImageSource rqCode) {
            // Does not add the overlay itself, so it expects ShowPayRQCodeLoadingPopup to have run
            // first.
            this.payRQCodePopup.erImage.Source = rqCode;
            this.payRQCodePopup.erImage.Visibility = Visibility.Visible;
            this.payRQCodePopup.qrLoading.Visibility = Visibility.Hidden;
        }

        public void ClosePayRQCodePopup() {
            this.adornerLayer.Remove(this.adornerPayRQCode);
        }

        public void vip_OrderFinish() {
            this.vipView.OrderFinish();
        }

        public void ShowSetPopup() {
            this.adornerLayer.Add(this.adornerSet);
        }

        public void CloseSetPopup() {
            this.adornerLayer.Remove(this.adornerSet);
        }

        public void ChangeColor() {
            // Calls the workspace's text-changed handler directly to re-run its colouring with no
            // real edit.
            this.workSpace.Text_TextChanged(null, null);
        }


        private void ShowPolyphonicCharacterView(object sender, RoutedEventArgs e) {
            // The current editor text is passed to the polyphonic view. TTS then moves to the
            // second page and selects the workspace menu, so the editor is behind the overlay.
            this.adornerLayer.Add(this.adornerPolyphonicWord_All);
            this.polyphonicWord_All.SetText(this.workSpace.text.Text);
            this.TTS(null,null);
        }

        public void ClosePolyphonicCharacterView(object sender, RoutedEventArgs e) {
            this.adornerLayer.Remove(this.adornerPolyphonicWord_All);
        }

        public void ReplaceAllPolyphonicWord(string text) {
            // Setting Text replaces the whole editor text. The handler is then called to refresh
            // the workspace's derived display.
            this.workSpace.text.Text = text;
            this.workSpace.Text_TextChanged(null, null);
        }

        private void ShowUserInfo1(object sender, RoutedEventArgs e) {
            this.ShowUserInfo("1");
        }

        private void ShowUserInfo2(object sender, RoutedEventArgs e) {
            this.ShowUserInfo("2");
        }

        private void ShowUserInfo3(object sender, RoutedEventArgs e) {
            // This button opens tab "4"; no handler here passes "3".
            this.ShowUserInfo("4");
        }

        /// <summary>
        /// Logging out only blanks the stored account and VIP settings. The keys must match the
        /// ones ChangeLoginStatus and the other views read, and "userId" (checked by
        /// ChangeLoginStatus) is not among them. It then clears the WeChat login QR and refreshes
        /// the header and text limit.
        /// </summary>
        public void LoginOut(object sender, RoutedEventArgs e) {
            UserInfo.UpdateSettingString("userid", "");
            UserInfo.UpdateSettingString("vipendtime", "");
            UserInfo.UpdateSettingString("vipStatus", "");
            UserInfo.UpdateSettingString("svipendtime", "");
            UserInfo.UpdateSettingString("isinsvip", "");
            UserInfo.UpdateSettingString("upsvipmonths", "");
            UserInfo.UpdateSettingString("viptextnum", "");
            UserInfo.UpdateSettingString("freetextnum", "");
            UserInfo.UpdateSettingString("viptextsize", "");
            UserInfo.UpdateSettingString("freetextsize", "");
            UserInfo.UpdateSettingString("userImage", "");
            UserInfo.UpdateSettingString("userName", "");
            UserInfo.UpdateSettingString("localUserImage", "");
            loginView.Clear_wxLoginQrcode();
            ChangeLoginStatus();
        }

        private void initFirstPageTools() {
            //首页工具栏
            List<TemplateModel> firstPageToolsList = new List<TemplateModel>();
            // Each label here is matched word for word in FirstPageTools, so a changed label must
            // also be changed there or its tile will stop navigating.
            firstPageToolsList.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_1.png", "音频剪辑"));
            firstPageToolsList.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_2.png", "音频拼接"));
            firstPageToolsList.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_3.png", "背景音乐"));
            firstPageToolsList.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_4.png", "音频变速"));
            firstPageToolsList.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_5.png", "音量调整"));
            firstPageToolsList.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_6.png", "音频修改"));
            firstPageToolsList.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_7.png", "格式转换"));
            firstPageToolsList.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_8.png", "音频提取"));
            this.firstPageTools.ItemsSource = firstPageToolsList;
        }


        #region 页面跳转
        /// <summary>
        /// tts
        /// </summary>
        private void TTS(object sender, MouseButtonEventArgs e) {
            // Leaves the home tiles for the second page and opens the workspace.
            this.firstPage.Visibility = Visibility.Hidden;
            this.SecondPage.Visibility = Visibility.Visible;
            this.checkedMenu_1();
        }

        /// <summary>
        /// 直播配音
        /// </summary>
        private void LiveDubbing(object sender, MouseButtonEventArgs e) {
            this.firstPage.Visibility = Visibility.Hidden;
            this.SecondPage.Visibility = Visibility.Visible;
            this.checkedMenu_2();
        }

        /// <summary>
        /// 工具页切换
        /// </summary>
        private void FirstPageTools(object sender, MouseButtonEventArgs e) {
            //获取menu
            TemplateModel template = ((FrameworkElement)sender).DataContext as TemplateModel;
            // The page switch happens before the label is matched, so a tile whose label matches
            // no branch shows the second page with the frame left as it was.
            this.firstPage.Visibility = Visibility.Hidden;
            this.SecondPage.Visibility = Visibility.Visible;

            // Each branch checks the menu radio button that belongs to its page and navigates
            // straight to the page. checkedMenu is not run, so audio already playing is not
            // stopped here.
            if (template.content == "音频剪辑") {
                this.Menu4.IsChecked = true;
                this.frame.NavigationService.Navigate(this.cutAudio);
            }
            else if (template.content == "音频拼接") {
                this.Menu5.IsChecked = true;
                py.UserComponent.Splicing splicing = new py.UserComponent.Splicing();
                this.frame.NavigationService.Navigate(splicing);
            }
            else if (template.content == "背景音乐") {
                this.Menu10.IsChecked = true;
                this.frame.NavigationService.Navigate(new AddBgm());
            }
            else if (template.content == "音频变速") {
                this.Menu12.IsChecked = true;
                this.frame.NavigationService.Navigate(new Shorten());
            }
            else if (template.content == "音量调整") {
                this.Menu7.IsChecked = true;
                this.frame.NavigationService.Navigate(new Volume());
            }
            else if (template.content == "音频修改") {
                this.Menu6.IsChecked = true;
                this.frame.NavigationService.Navigate(new Extract());
            }
            else if (template.content == "格式转换") {
                this.Menu9.IsChecked = true;
                Format format = new Format();
                this.frame.NavigationService.Navigate(format);
            }
            else if (template.content == "音频提取") {
                this.Menu11.IsChecked = true;
                ExtractAudio extractAudio = new ExtractAudio();
                this.frame.NavigationService.Navigate(extractAudio);
            }
        }
        #endregion

        /// <summary>
        /// CTRL+S
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e) {
            //文本自动保存CTRL + S
            if (Keyboard.Modifiers == ModifierKeys.Control) {
                //当按下 Ctrl + s 时
                if (e.Key == Key.S) {
                    //文本保存
                    UserInfo.UpdateSettingString("text", this.workSpace.text.Text);
                }
            }
        }

        #region 窗口操作

        //最大化
        private void Window_Max(object sender, RoutedEventArgs e) {
            this.WindowState = WindowState.Maximized;
        }

        //最小化
        private void Window_Min(object sender, RoutedEventArgs e) {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        //正常化
        private void Window_Revert(object sender, RoutedEventArgs e) {
            this.WindowState = System.Windows.WindowState.Normal;
        }

        //关闭
        private void Window_Close(object sender, RoutedEventArgs e) {
            //文本保存
            UserInfo.UpdateSettingString("text", this.workSpace.text.Text);
            //关闭
            this.Close();
        }

        //窗口变化
        private void Window_StateChanged(object sender, EventArgs e) {
            // Only Maximized shows the restore button. Normal and Minimized both show the maximize
            // button.
            if (this.WindowState == System.Windows.WindowState.Maximized) {
                this.windowMax.Visibility = Visibility.Hidden;
                this.windowRevert.Visibility = Visibility.Visible;
            }
            else {
                this.windowMax.Visibility = Visibility.Visible;
                this.windowRevert.Visibility = Visibility.Hidden;
            }
        }
        #endregion

    }

}
