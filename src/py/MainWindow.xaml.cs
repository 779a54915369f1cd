/*
 * Runs the main dubbing window: a start page, and a side-menu page whose Frame shows one tool page
 * at a time, with popups stacked over the root grid as adorners. The constructor prepares the
 * settings database and the start-page tool list. Loaded then creates the reused pages and one
 * OverlayAdorner per popup, selects the text-to-speech menu and syncs the login display. Other
 * code reaches the window through the static Instance and calls the paired Show/Close methods,
 * which add or remove an adorner on the shared adornerLayer. Login and VIP state are read from
 * UserInfo settings, which logout clears.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using py.Api;
using py.CkPlayer;
using py.Common;
using py.DB;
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
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace py
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set in the constructor, so pages and popups can call the window's Show/Close and
        /// navigation methods without holding a reference; the last constructed window wins.
        /// </summary>
        public static MainWindow Instance
        {
            get; private set;
        }
        public MainWindow()
        {
            InitializeComponent();
            Instance = this;
            // GetControl runs synchronously only up to its first await, so the old-file cleanup
            // happens here and the rest continues later on the UI thread.
            GetControl();
            SqliteHelperUtil.Instance.initDb();
            // DataContext is assigned after InitializeComponent, so bindings declared in XAML only
            // pick up this view model once it is set here.
            DataContext = new CommonViewModel();
            initFirstPageTools();
            Loaded += MainWindow_Loaded;
            // These three overlays are built before Loaded, unlike the rest, but still cannot be
            // shown until Loaded assigns adornerLayer.
            adornerDubbingAnchor = new OverlayAdorner(root, new DubbingAnchor());
            adornerBackgroundMusic = new OverlayAdorner(root, new BackgroundMusic());
            adornerSampleTemplate = new OverlayAdorner(root, new SampleTemplate());
        }

        /// <summary>
        /// Builds the pages and overlays that need the visual tree.
        /// AdornerLayer.GetAdornerLayer(root) only finds a layer once the window is loaded, so
        /// every Show/Close method depends on this having run.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            workSpace = new WorkSpace();
            dialogueDubbing = new DialogueDubbing();
            // Restores the text saved by Ctrl+S or the close button, so the editor reopens with
            // the last draft.
            workSpace.text.Text = UserInfo.GetSettingString("text");
            sampleTemplate = new SampleTemplate();
            works = new Works();
            userInfoView = new UserInfoView();
            cutAudio = new CutAudio();
            vipView = new VipView();
            loginView = new LoginView();
            payRQCodePopup = new PayRQCodePopup();
            polyphonicWord_All = new PolyphonicWord_All();
            copywriting = new Copywriting();
            loading = new Loading();
            adornerLayer = AdornerLayer.GetAdornerLayer(root);
            
            adornerPayRQCode = new OverlayAdorner(root, payRQCodePopup);
            adornerLogin = new OverlayAdorner(root, loginView);
            adornerVip = new OverlayAdorner(root, vipView);
            adornerLoadingLogin = new OverlayAdorner(root, new LoadingLogin());
            adornerLoadingSynth = new OverlayAdorner(root, new LoadingSynth());
            adornerLoadingMP4 = new OverlayAdorner(root, new LoadingMP4());
            adornerLoadingUpload = new OverlayAdorner(root, new LoadingUpload());
            adornerLoadingSave = new OverlayAdorner(root, new LoadingSave());
            adornerSynth = new OverlayAdorner(root, new Synth());
            adornerUserInfo = new OverlayAdorner(root, userInfoView);
            adornerUpdateMandatory = new OverlayAdorner(root, new Update_Mandatory());
            adornerLoading = new OverlayAdorner(root, loading);
            adornerRights = new OverlayAdorner(root, new RightsPopup());
            adornerReport = new OverlayAdorner(root, new ReportPopup());
            adornerSet = new OverlayAdorner(root, new SetView());
            adornerPolyphonicWord_All = new OverlayAdorner(root, polyphonicWord_All);
            adornerCopywriting = new OverlayAdorner(root, copywriting);
            vipRight = new VipRightView();
            adornerVipRight = new OverlayAdorner(root, vipRight);
            equity = new Equity();
            // Menu selection and ChangeLoginStatus come last because both use workSpace, and
            // ChangeLoginStatus also uses copywriting and vipView, which are created above.
            adornerEquity = new OverlayAdorner(root, equity);
            
            checkedMenu_1();
            ChangeLoginStatus();
        }

        /// <summary>
        /// Startup check against the server: deletes the "py.old" that Update_Mandatory leaves in the working directory,
        /// then reads the GrayControl reply. When status is "0" it stores the record key and ID on
        /// APP, saves the anchor detail version, and compares versions.
        /// </summary>
        private async void GetControl()
        {
            string dir = Directory.GetCurrentDirectory();
            string filePath = Path.Combine(dir, "py.old");
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // The reply is indexed without checks; a failed request or a reply missing a field or
            // the separator is caught below.
            try
            {
                JObject GrayControl = await RequestApi.GrayControl();
                if (GrayControl["status"].ToString().Equals("0"))
                {
                    string txRecordKey = GrayControl["TxRecordKey"].ToString();
                    string txRecordID = GrayControl["TxRecordID"].ToString();
                    APP.TxRecordKey = txRecordKey;
                    APP.TxRecordID = txRecordID;

                    string LineAnchorDetailVersion = GrayControl["AnchorDetailVersion"].ToString();
                    UserInfo.UpdateSettingString("LineAnchorDetailVersion", LineAnchorDetailVersion);
                }
                if (GrayControl["status"].ToString().Equals("0"))
                {
                    // newversioncode has the form "version|flag". The versions are compared part by
                    // part, so "1.3.0|1" or "2.0|1" is newer than "1.2.6" and opens the
                    // mandatory-update overlay. The raw string is saved to settings either way.
                    string newversioncode = GrayControl["newversioncode"].ToString();
                    string version= newversioncode.Split('|')[0];
                    string mandatory = newversioncode.Split('|')[1];
                    Version newVersion = new Version(version);
                    Version currentVersion = new Version("1.2.6");
                    if (currentVersion < newVersion)
                    {
                        // The overlay needs adornerLayer, which MainWindow_Loaded assigns.
                        if (IsLoaded)
                        {
                            ShowUpdate_Mandatory();
                        }
                        else
                        {
                            Loaded += (s, e) => ShowUpdate_Mandatory();
                        }
                    }
                    UserInfo.UpdateSettingString("newversioncode", newversioncode);
                }
            }
            catch (Exception)
            {
                HandyControl.Controls.Growl.Info("服务器请求失败", "");
            }
        }
        /// <summary>
        /// Number of the last side-menu page picked through checkedMenu. ChangeLoginStatus and
        /// LoginOut read it to rebuild the article-reading page (13) when login state changes.
        /// </summary>
        public static string MenuNo = "0";

        /// <summary>
        /// Click handler shared by all side-menu buttons. It first stops the three audio players
        /// and resets the works and cut-audio pages, so sound from the page being left does not
        /// keep playing.
        /// </summary>
        private void checkedMenu(object sender, RoutedEventArgs e)
        {
            NAudioPlayerUtil.Instance.Dispose();
            NAudioBgmPlayerUtil.Instance.Dispose();
            AudioPlayer.Instance.Dispose();
            works.GoBack(null,null);
            cutAudio.Playing(null,null);
            // The menu number is taken from the button's DataContext image path set in XAML. For
            // "/Assets/Images/Menu/menu-1.png", cutting at ".png" leaves "...menu-1". Its last two
            // characters "-1" start with "-", so the number is "1". "menu10.png" gives "10"
            // directly.
            var url = (sender as FrameworkElement).DataContext as string;
            var stem = url.Replace(".png", "|").Split('|')[0];
            var no = stem.Substring(stem.Length - 2, 2);
            if ("-" == no.Substring(0, 1))
            {
                no = no.Substring(1, 1);
            }
            MenuNo = no;
            switch (no)
            {
                // Pages kept in fields (workSpace, dialogueDubbing, cutAudio, works) keep their
                // state between visits. The tool pages created with new start fresh each time.
                case "1":
                    frame.NavigationService.Navigate(workSpace);
                    break;
                case "2"://配音剧工坊
                    frame.NavigationService.Navigate(dialogueDubbing);
                    break;
                // Numbers 3, 8 and 16 navigate nowhere; their buttons are collapsed in the XAML.
                case "3":
                    break;
                case "4":// 音频剪辑
                    frame.NavigationService.Navigate(cutAudio);
                    break;
                case "5":// 音频拼接
                    frame.NavigationService.Navigate(new Splicing());
                    break;
                case "6":// 音频修改
                    frame.NavigationService.Navigate(new Extract());
                    break;
                case "7":// 音量调整
                    frame.NavigationService.Navigate(new Volume());
                    break;
                case "8":
                    break;
                case "9":// 格式转换
                    frame.NavigationService.Navigate(new Format());
                    break;
                case "10"://背景音乐
                    frame.NavigationService.Navigate(new AddBgm());
                    break;
                case "11":// 音频提取
                    frame.NavigationService.Navigate(new ExtractAudio());
                    break;
                case "12":// 音频变速
                    frame.NavigationService.Navigate(new Shorten());
                    break;
                // The article-reading page is a new Copywriting with its top bar hidden, separate
                // from the copywriting field used by the popup overlay.
                case "13":// 朗读文章
                    Copywriting copywriting = new Copywriting();
                    copywriting.copywritingTop.Visibility = Visibility.Collapsed;
                    frame.NavigationService.Navigate(copywriting);
                    break;
                case "14":
                    frame.NavigationService.Navigate(new Md5());
                    break;
                case "15":
                    frame.NavigationService.Navigate(new Watermarkc());
                    break;
                case "16":
                    break;
                // My-works page is cached and reloads its list on every visit.
                case "17":
                    frame.NavigationService.Navigate(works);
                    works.SelectWorks();
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Setting IsChecked from code raises no Click, so checkedMenu and its player cleanup and
        /// MenuNo update do not run on this path; navigation is done here directly.
        /// </summary>
        public void checkedMenu_1()
        {
            Menu1.IsChecked = true;
            frame.NavigationService.Navigate(workSpace);
        }
        public void checkedMenu_2()
        {
            Menu2.IsChecked = true;
            frame.NavigationService.Navigate(dialogueDubbing);
        }
        /// <summary>
        /// Opens My Works on the list view rather than the edit view, and reloads the list first.
        /// </summary>
        public void checkedMenu_17()
        {
            works.GoBack(null, null);
            Menu17.IsChecked = true;
            frame.NavigationService.Navigate(works);
            works.SelectWorks();
            works.showEditWorks.Visibility = Visibility.Collapsed;
            works.showWorks.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Clears the login form and then removes the login overlay before adding it, so repeated
        /// calls leave a single copy on the layer.
        /// </summary>
        public void ShowLoginPopup(object sender = null, RoutedEventArgs e = null)
        {
            loginView.ClearText();
            if (adornerLogin != null)
            {
                adornerLayer.Remove(adornerLogin);
            }
            adornerLayer.Add(adornerLogin);
        }
        /// <summary>
        /// Also stops the login view's timer, so the timer does not keep running after the popup is
        /// closed.
        /// </summary>
        public void CloseLogin()
        {
            adornerLayer.Remove(adornerLogin);
            loginView.Timer_Stop();
        }
        /// <summary>
        /// Swaps the login popup for the VIP popup. Removing before adding keeps a single copy, and
        /// a failing ad-click report is swallowed so the popup still shows.
        /// </summary>
        public async void ShowVipPopup(object sender = null, MouseButtonEventArgs e = null)
        {
            if (adornerLogin != null)
            {
                adornerLayer.Remove(adornerLogin);
            }
            adornerLayer.Remove(adornerVip);
            adornerLayer.Add(adornerVip);
            try
            {
                Advertisement.AdClickVip();
            }
            catch(Exception)
            {

            }
        }
        /// <summary>
        /// Same as ShowVipPopup, then switches the VIP view to its SVIP tab.
        /// </summary>
        public async void ShowVipPopup_Svip()
        {
            if (adornerLogin != null)
            {
                adornerLayer.Remove(adornerLogin);
            }
            adornerLayer.Remove(adornerVip);
            adornerLayer.Add(adornerVip);
            vipView.ShowSvip(null,null);
        }
        /// <summary>
        /// Same as ShowVipPopup, then switches the VIP view to its character-pack tab.
        /// </summary>
        public async void ShowVipPopup_CharacterPack()
        {
            if (adornerLogin != null)
            {
                adornerLayer.Remove(adornerLogin);
            }
            adornerLayer.Remove(adornerVip);
            adornerLayer.Add(adornerVip);
            vipView.ShowCharacterPack(null, null);
        }
        public void CloseVip()
        {
            adornerLayer.Remove(adornerVip);
        }
        /// <summary>
        /// Updates the header and editor from stored settings. loginBtnShow is a hidden radio
        /// button used as a string holder: the XAML binds the login button's Visibility to its
        /// Content and the user menu's Visibility to its Tag. "Collapsed"/"Visible" therefore hides
        /// the login button and shows the user menu.
        /// </summary>
        public void ChangeLoginStatus()
        {
            if (null != UserInfo.GetSettingString("userId") && "" != UserInfo.GetSettingString("userId"))
            {
                loginBtnShow.Content = "Collapsed";
                loginBtnShow.Tag = "Visible";
                userName.Content = UserInfo.GetSettingString("userid");
                // An SVIP user ("isinsvip" is "1") gets the "1" text-length limit in the editor;
                // everyone else, including logged-out users, gets "0".
                if ("1" == UserInfo.GetSettingString("isinsvip"))
                {
                    workSpace.ChangeTextMaxLength("1");
                } else
                {
                    workSpace.ChangeTextMaxLength("0");
                }
                copywriting.ChangeStatus();
                // The article page shown for menu 13 is not the copywriting field, so a fresh one
                // is navigated to for it to pick up the new status.
                if (MenuNo == "13")
                {
                    Copywriting copywriting = new Copywriting();
                    copywriting.copywritingTop.Visibility = Visibility.Collapsed;
                    frame.NavigationService.Navigate(copywriting);
                }
                // The SVIP badge takes priority over the plain VIP badge; with neither flag set to
                // "1", the badge is hidden.
                if ("1" == UserInfo.GetSettingString("isinsvip"))
                {
                    vipSignImage.Visibility = Visibility.Visible;
                    vipSignImage.Source = new BitmapImage(new Uri("/Assets/Images/Vip/svipsign.png", UriKind.Relative));
                }
                else if ("1" == UserInfo.GetSettingString("vipStatus"))
                {
                    vipSignImage.Visibility = Visibility.Visible;
                    vipSignImage.Source = new BitmapImage(new Uri("/Assets/Images/Vip/vipsign.png", UriKind.Relative));
                }
                else
                {
                    vipSignImage.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                loginBtnShow.Content = "Visible";
                loginBtnShow.Tag = "Collapsed";
                workSpace.ChangeTextMaxLength("0");
            }
            // vipView is checked for null here because vipView is only created in Loaded.
            if (null != vipView)
            {
                vipView.LoadUserInfo();
                vipView.ShowCoupon();
            }
        }
        public void ShowLoadingLogin()
        {
            adornerLayer.Add(adornerLoadingLogin);
        }
        public void CloseLoadingLogin()
        {
            adornerLayer.Remove(adornerLoadingLogin);
        }
        public void ShowLoadingSynth()
        {
            adornerLayer.Add(adornerLoadingSynth);

        }
        public void CloseLoadingSynth()
        {
            adornerLayer.Remove(adornerLoadingSynth);
        }
        public void ShowLoadingMP4()
        {
            adornerLayer.Add(adornerLoadingMP4);

        }
        public void CloseLoadingMP4()
        {
            adornerLayer.Remove(adornerLoadingMP4);
        }
        public void ShowLoadingUpload()
        {
            adornerLayer.Add(adornerLoadingUpload);
        }
        public void CloseLoadingUpload()
        {
            adornerLayer.Remove(adornerLoadingUpload);
        }
        public void ShowLoadingSave()
        {
            adornerLayer.Add(adornerLoadingSave);
        }
        public void CloseLoadingSave()
        {
            adornerLayer.Remove(adornerLoadingSave);
        }
        /// <summary>
        /// Sets the overlay's message before adding it; an empty text is passed on to the loading
        /// view as is.
        /// </summary>
        public void ShowLoading(string text = "")
        {
            loading.loadingText(text);
            adornerLayer.Add(adornerLoading);
        }
        public void CloseLoading()
        {
            adornerLayer.Remove(adornerLoading);
        }
        public void ShowSynth()
        {
            adornerLayer.Add(adornerSynth);
        }
        public void CloseSynth()
        {
            adornerLayer.Remove(adornerSynth);
        }
        /// <summary>
        /// Opens the user-info overlay and picks its tab. "1" also refreshes the user data, "2" and
        /// "4" only switch tabs, and any other value leaves the current tab.
        /// </summary>
        public void ShowUserInfo(string menu = "")
        {
            adornerLayer.Add(adornerUserInfo);
            if ("1" == menu)
            {
                userInfoView.RadioButton1_Checked(null, null);
                userInfoView.FlushUserInfo();
            }
            if ("2" == menu)
            {
                userInfoView.RadioButton2_Checked(null, null);
            }
            if ("4" == menu)
            {
                userInfoView.RadioButton4_Checked(null, null);
            }
        }
        public void CloseUserInfo()
        {
            adornerLayer.Remove(adornerUserInfo);
        }
        public void ShowUpdate_Mandatory()
        {
            adornerLayer.Add(adornerUpdateMandatory);
        }
        public void CloseUpdate_Mandatory()
        {
            adornerLayer.Remove(adornerUpdateMandatory);
        }
        public void CloseWindow()
        {
            Close();
        }
        public void ShowWindow()
        {
            Show();
        }
        public void ShowDubbingAnchor()
        {
            adornerLayer.Add(adornerDubbingAnchor);
        }
        public void CloseDubbingAnchor()
        {
            adornerLayer.Remove(adornerDubbingAnchor);
        }
        public void ShowBackgroundMusic()
        {
            adornerLayer.Add(adornerBackgroundMusic);
        }
        public void CloseBackgroundMusic()
        {
            adornerLayer.Remove(adornerBackgroundMusic);
        }
        public void ShowCopywriting()
        {
            adornerLayer.Add(adornerCopywriting);
        }
        public void CloseCopywriting()
        {
            adornerLayer.Remove(adornerCopywriting);
        }
        public void ShowSampleTemplate()
        {
            adornerLayer.Add(adornerSampleTemplate);
        }
        public void CloseSampleTemplate()
        {
            adornerLayer.Remove(adornerSampleTemplate);
        }
        public void ShowRightsPopup()
        {
            adornerLayer.Add(adornerRights);
        }
        public void CloseRightsPopup()
        {
            adornerLayer.Remove(adornerRights);
        }
        /// <summary>
        /// Reporting needs a logged-in user; with an empty or missing "userid" the login popup
        /// opens instead.
        /// </summary>
        public void ShowReportPopup()
        {
            if (null == UserInfo.GetSettingString("userid") || "" == UserInfo.GetSettingString("userid"))
            {
                ShowLoginPopup(null, null);
            }
            else
                adornerLayer.Add(adornerReport);
        }
        public void CloseReportPopup()
        {
            adornerLayer.Remove(adornerReport);
        }
        /// <summary>
        /// First step of payment display: opens the QR popup with a spinner. payWay "0" shows the
        /// WeChat prompt and any other value the Alipay prompt. ShowPayRQCodePopup must follow to
        /// replace the spinner with the code image.
        /// </summary>
        public void ShowPayRQCodeLoadingPopup(string payWay, string status = null)
        {
            adornerLayer.Add(adornerPayRQCode);
            if (payWay == "0")
            {
                payRQCodePopup.dscText.Text = "请使用微信扫一扫支付";
            }
            else
            {
                payRQCodePopup.dscText.Text = "请使用支付宝扫一扫支付";
            }
            payRQCodePopup.erImage.Visibility = Visibility.Collapsed;
            payRQCodePopup.qrLoading.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Second step: it only changes controls inside the popup, so the popup must already be on
        /// the layer from ShowPayRQCodeLoadingPopup.
        /// </summary>
        public void ShowPayRQCodePopup(ImageSource rqCode)
        {
            payRQCodePopup.erImage.Source = rqCode;
            payRQCodePopup.erImage.Visibility = Visibility.Visible;
            payRQCodePopup.qrLoading.Visibility = Visibility.Collapsed;
        }
        public void ClosePayRQCodePopup()
        {
            adornerLayer.Remove(adornerPayRQCode);
        }
        public void vip_OrderFinish()
        {
            vipView.OrderFinish();
        }
        public void ShowSetPopup()
        {
            adornerLayer.Add(adornerSet);
        }
        public void CloseSetPopup()
        {
            adornerLayer.Remove(adornerSet);
        }
        /// <summary>
        /// Re-runs the editor's text-changed handler so its text colouring is applied again.
        /// </summary>
        public void ChangeColor()
        {
            workSpace.Text_TextChanged(null, null);
        }
        /// <summary>
        /// Opens the polyphonic-character overlay on the editor's current text, then switches to
        /// the text-to-speech page behind it through TTS.
        /// </summary>
        private void ShowPolyphonicCharacterView(object sender, RoutedEventArgs e)
        {
            adornerLayer.Add(adornerPolyphonicWord_All);
            polyphonicWord_All.SetText(workSpace.text.Text);
            TTS(null, null);
        }
        public void ClosePolyphonicCharacterView(object sender, RoutedEventArgs e)
        {
            adornerLayer.Remove(adornerPolyphonicWord_All);
        }
        /// <summary>
        /// Writes back the text with polyphonic words replaced and re-runs the editor's change
        /// handler so its display updates.
        /// </summary>
        public void ReplaceAllPolyphonicWord(string text)
        {
            workSpace.text.Text = text;
            workSpace.Text_TextChanged(null, null);
        }
        private void ShowUserInfo1(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("1");
        }
        private void ShowUserInfo2(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("2");
        }
        /// <summary>
        /// The third menu entry maps to tab "4" in ShowUserInfo.
        /// </summary>
        private void ShowUserInfo3(object sender, RoutedEventArgs e)
        {
            ShowUserInfo("4");
        }
        /// <summary>
        /// Logs out on the server, then blanks every stored user and VIP key so that
        /// ChangeLoginStatus takes its logged-out branch. That branch does not rebuild the article
        /// page, so that is done here for menu 13.
        /// </summary>
        public void LoginOut(object sender, RoutedEventArgs e)
        {
            RequestApi.UserLogout();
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
            UserInfo.UpdateSettingString("telephone", "");
            loginView.Clear_wxLoginQrcode();
            ChangeLoginStatus();
            if (MenuNo == "13")
            {
                Copywriting copywriting = new Copywriting();
                copywriting.copywritingTop.Visibility = Visibility.Collapsed;
                frame.NavigationService.Navigate(copywriting);
            }
        }
        /// <summary>
        /// Builds the start page's tool tiles. The content strings are also the keys FirstPageTools
        /// matches on, so a renamed label must be renamed there too.
        /// </summary>
        private void initFirstPageTools()
        {
            List<TemplateModel> tools = new List<TemplateModel>();
            tools.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_1.png", "音频剪辑"));
            tools.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_2.png", "音频拼接"));
            tools.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_3.png", "背景音乐"));
            tools.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_4.png", "音频变速"));
            tools.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_5.png", "音量调整"));
            tools.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_6.png", "音频修改"));
            tools.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_7.png", "格式转换"));
            tools.Add(new TemplateModel("../Assets/Images/FirstPage/firstPage_tool_8.png", "音频提取"));
            firstPageTools.ItemsSource = tools;
        }
        /// <summary>
        /// Leaves the start page for the side-menu page and opens text-to-speech.
        /// </summary>
        private void TTS(object sender, MouseButtonEventArgs e)
        {
            firstPage.Visibility = Visibility.Collapsed;
            SecondPage.Visibility = Visibility.Visible;
            checkedMenu_1();
        }
        private void LiveDubbing(object sender, MouseButtonEventArgs e)
        {
            firstPage.Visibility = Visibility.Collapsed;
            SecondPage.Visibility = Visibility.Visible;
            checkedMenu_2();
        }
        /// <summary>
        /// Handles a start-page tool tile: it hides the start page and selects the side-menu button
        /// and page matching the tile's label. Because IsChecked is set from code, checkedMenu does
        /// not run and MenuNo is left unchanged.
        /// </summary>
        private void FirstPageTools(object sender, MouseButtonEventArgs e)
        {
            var tool = (sender as FrameworkElement).DataContext as TemplateModel;
            firstPage.Visibility = Visibility.Collapsed;
            SecondPage.Visibility = Visibility.Visible;
            if (tool.content == "音频剪辑")
            {
                Menu4.IsChecked = true;
                frame.NavigationService.Navigate(cutAudio);
            }
            else if (tool.content == "音频拼接")
            {
                Menu5.IsChecked = true;
                Splicing splicing = new Splicing();
                frame.NavigationService.Navigate(splicing);
            }
            else if (tool.content == "背景音乐")
            {
                Menu10.IsChecked = true;
                frame.NavigationService.Navigate(new AddBgm());
            }
            else if (tool.content == "音频变速")
            {
                Menu12.IsChecked = true;
                frame.NavigationService.Navigate(new Shorten());
            }
            else if (tool.content == "音量调整")
            {
                Menu7.IsChecked = true;
                frame.NavigationService.Navigate(new Volume());
            }
            else if (tool.content == "音频修改")
            {
                Menu6.IsChecked = true;
                frame.NavigationService.Navigate(new Extract());
            }
            else if (tool.content == "格式转换")
            {
                Menu9.IsChecked = true;
                Format format = new Format();
                frame.NavigationService.Navigate(format);
            }
            else if (tool.content == "音频提取")
            {
                Menu11.IsChecked = true;
                ExtractAudio extractAudio = new ExtractAudio();
                frame.NavigationService.Navigate(extractAudio);
            }
        }

        /// <summary>
        /// Ctrl+S with no other modifier saves the editor text to settings; Ctrl+Shift+S does not
        /// match.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.S)
            {
                UserInfo.UpdateSettingString("text", workSpace.text.Text);
            }
        }

        private void Window_Max(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        private void Window_Min(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Window_Revert(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        /// <summary>
        /// Saves the editor text before closing, so it can be restored when the window next loads.
        /// </summary>
        private void Window_Close(object sender, RoutedEventArgs e)
        {
            UserInfo.UpdateSettingString("text", workSpace.text.Text);
            Close();
        }

        /// <summary>
        /// Keeps exactly one of the maximize and restore buttons visible for the current window
        /// state.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                windowMax.Visibility = Visibility.Collapsed;
                windowRevert.Visibility = Visibility.Visible;
            }
            else
            {
                windowMax.Visibility = Visibility.Visible;
                windowRevert.Visibility = Visibility.Collapsed;
            }
        }
        public void ShowVipRight()
        {
            adornerLayer.Add(adornerVipRight);
        }
        public void CloseVipRight()
        {
            adornerLayer.Remove(adornerVipRight);
        }
        public void ShowEquity()
        {
            adornerLayer.Add(adornerEquity);
        }
        public void CloseEquity()
        {
            adornerLayer.Remove(adornerEquity);
        }
        /// <summary>
        /// Pages kept for reuse across navigations, so their state survives switching menus.
        /// </summary>
        private WorkSpace workSpace;
        private DialogueDubbing dialogueDubbing;
        private DubbingAnchor dubbingAnchor;
        private SampleTemplate sampleTemplate;
        private Works works;
        private UserInfoView userInfoView;
        private CutAudio cutAudio;
        private VipView vipView;
        private LoginView loginView;
        private PayRQCodePopup payRQCodePopup;
        private PolyphonicWord_All polyphonicWord_All;
        private Copywriting copywriting;
        private Loading loading;
        /// <summary>
        /// The root grid's adorner layer, assigned in Loaded. Each OverlayAdorner below wraps one
        /// popup view and is added to or removed from this layer by the matching Show/Close method.
        /// </summary>
        private AdornerLayer adornerLayer;
        private OverlayAdorner adornerLogin;
        private OverlayAdorner adornerVip;
        private OverlayAdorner adornerLoadingLogin;
        private OverlayAdorner adornerLoadingSynth;
        private OverlayAdorner adornerLoadingMP4;
        private OverlayAdorner adornerLoadingUpload;
        private OverlayAdorner adornerLoadingSave;
        private OverlayAdorner adornerSynth;
        private OverlayAdorner adornerUserInfo;
        private OverlayAdorner adornerUpdateMandatory;
        private OverlayAdorner adornerLoading;
        private OverlayAdorner adornerDubbingAnchor;
        private OverlayAdorner adornerBackgroundMusic;
        private OverlayAdorner adornerCopywriting;
        private OverlayAdorner adornerSampleTemplate;
        private OverlayAdorner adornerRights;
        private OverlayAdorner adornerReport;
        private OverlayAdorner adornerPayRQCode;
        private OverlayAdorner adornerSet;
        private OverlayAdorner adornerPolyphonicWord_All;
        private VipRightView vipRight;
        private OverlayAdorner adornerVipRight;
        private Equity equity;
        private OverlayAdorner adornerEquity;
    }
}
