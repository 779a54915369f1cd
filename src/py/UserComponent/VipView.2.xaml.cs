/*
 * Drives a membership purchase panel with three tabs: regular VIP, SVIP with an optional
 * pay-by-month upgrade, and character packs. The currently chosen product is kept in info and
 * turned into a payment request. The constructor starts an account-settings refresh and a coupon
 * lookup without awaiting them. Vip_Loaded later adopts the list controls' item sources, picks the
 * product for the visible tab and, for a logged-in user, builds the upgrade price list from the
 * server's month count. Selection handlers, tab switches and payment-method clicks all end in
 * createRQCodeBtn, which sets the coupon badges and summary label from info and CouponPrice, while
 * ClickPay applies the same price rule to build the order and passes the returned code URL to
 * ToPay.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using py.Models;


namespace py.UserComponent
{
    public partial class VipView : UserControl
    {
        /// <summary>
        /// Created and started only by InitCouponInfo, and only when the first coupon has not yet
        /// expired. Each tick rewrites the hour, minute and second boxes with the time left until
        /// local midnight.
        /// </summary>
        System.Windows.Threading.DispatcherTimer _timer;

        /// <summary>
        /// The product the next payment is for. It is read by ClickPay, createRQCodeBtn,
        /// OrderFinish and upSvip_SelectionChanged. It stays null until Vip_Loaded or a selection
        /// sets it, and createRQCodeBtn dereferences it without a check.
        /// </summary>
        public VipInfoModel info { get; set; }

        /// <summary>
        /// Set by InitCouponInfo and read by ShowVip and ShowSvip to decide whether the coupon
        /// banner reappears after a tab switch.
        /// </summary>
        string ExistCoupon = "0"; // 0-过期，1- 可用
        /// <summary>
        /// Whole-yuan part of the coupon amount. It stays "0" when no valid coupon exists, so the
        /// subtraction in createRQCodeBtn and ClickPay then leaves the price unchanged: "128.00"
        /// gives 128 - 0 = 128.
        /// </summary>
        string CouponPrice = "0";
        /// <summary>
        /// Remembered list positions, one per tab, copied from the checked item's index. ShowVip,
        /// ShowSvip and ShowCharacterPack use them to restore the previous product, and
        /// selectSvipIndex_ serves the SVIP tab while its upgrade panel is shown.
        /// </summary>
        public int selectVipIndex { get; set; }
        public int selectSvipIndex { get; set; }
        public int selectSvipIndex_ { get; set; }
        public int selectCharacterPackIndex { get; set; }
        /// <summary>
        /// "0" is set by ClickWxCharge and "1" by ClickZhiCharge. ClickPay branches on it to choose
        /// the loading popup argument and the payment API.
        /// </summary>
        string paymentWay = "0";

        /// <summary>
        /// These empty instances are placeholders: Vip_Loaded replaces each one with the matching
        /// list control's ItemsSource, so indexing them before the control has loaded finds no
        /// items.
        /// </summary>
        Collection<VipInfoModel> VipInfoModels = new Collection<VipInfoModel>();
        ObservableCollection<VipInfoModel> SVipInfoModels = new ObservableCollection<VipInfoModel>();
        ObservableCollection<VipInfoModel> SVipInfoModels_ = new ObservableCollection<VipInfoModel>();
        Collection<VipInfoModel> CharacterPackInfoModels = new Collection<VipInfoModel>();
        /// <summary>
        /// Holds strings of the form "N个月 ￥total". upSvip_SelectionChanged splits the selected
        /// string on '个' to recover N, so the prefix format must stay in step with that parse.
        /// </summary>
        ObservableCollection<String> UpSvipPriceList = new ObservableCollection<String>();

        /// <summary>
        /// Resolved once, when the control is constructed, by taking the first open window of type
        /// MainWindow. If none exists yet, the field is null and every later call through it fails.
        /// </summary>
        MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public VipView()
        {
            InitializeComponent(); 
            this.DataContext = new py.Common.VipViewModel(); 

            this.Loaded += Vip_Loaded;

            selectVipIndex = 0;
            selectSvipIndex = 0;
            selectSvipIndex_ = 0;
            selectCharacterPackIndex = 0;

            // Both calls are async void. Each runs up to its first await and then returns, so the
            // constructor does not wait, and their settings and UI updates arrive later on the
            // dispatcher.
            OrderFinish();
            InitCouponInfo();
        }

        private async void Vip_Loaded(object sender, RoutedEventArgs e)
        {
            // The casts require the list controls' ItemsSource to be exactly these collection
            // types; a different type throws InvalidCastException here. Only the shared references
            // are taken, so later changes to the bound collections show up in the fields.
            Collection<VipInfoModel> vipDatas = (Collection<VipInfoModel>)vipPrice.ItemsSource;
            ObservableCollection<VipInfoModel> sVipDatas = (ObservableCollection<VipInfoModel>)svipPrice.ItemsSource;
            ObservableCollection<VipInfoModel> sVipDatas_ = (ObservableCollection<VipInfoModel>)svipPrice_.ItemsSource;
            Collection<VipInfoModel> CharacterPackDatas = (Collection<VipInfoModel>)characterPackPrice.ItemsSource;
            VipInfoModels = vipDatas;
            SVipInfoModels = sVipDatas;
            SVipInfoModels_ = sVipDatas_;
            CharacterPackInfoModels = CharacterPackDatas;

            string userId = py.Utils.UserInfo.GetSettingString("userid");

            // Each tab that is visible picks its own product from its remembered index. When more
            // than one block matches, the last one to run decides info.
            if(vipView.Visibility == Visibility.Visible)
            {
                info = vipDatas[selectVipIndex];
            }

            if(svipView.Visibility == Visibility.Visible)
            {
                // Without a logged-in user the upgrade panel is never offered, and the plain SVIP
                // list is used.
                if(userId != "" && userId != null)
                {
                    JObject getInfoRes = await py.Api.RequestApi.getPaymentInfo(null);
                    if (getInfoRes["status"].ToString().Equals("0"))
                    {
                        // The server reports how many months the upgrade may be bought for. "0",
                        // empty or missing means no upgrade is offered, and the plain SVIP list
                        // stays in use.
                        string upSvipMonths = getInfoRes["upsvipmonths"].ToString();
                        if ("0" != upSvipMonths && upSvipMonths != "" && upSvipMonths != null)
                        {
                            UpSvipPriceList.Clear();
                            int month = int.Parse(upSvipMonths);
                            for (int i = 1; i <= month; i++)
                            {
                                try
                                {
                                      // Each entry is i times the whole-yuan part of the first
                                      // upgrade item's promotion price. With "30.00" and a month
                                      // count of 3, this yields "1个月 ￥30", "2个月 ￥60" and "3个月
                                      // ￥90". A parse failure for one month shows a message box
                                      // and skips only that entry.
                                      UpSvipPriceList.Add(i.ToString() + "个月 ￥" + (int.Parse((SVipInfoModels_[0].promotionPrice.ToString().Split('.')[0])) * i).ToString());
                                }
                                catch (System.Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                }
                              
                            }
                            // While the upgrade panel is shown, the product comes from the upgrade
                            // list rather than the plain SVIP list.
                            info = SVipInfoModels_[selectSvipIndex_];
                            upSvip.ItemsSource = UpSvipPriceList;
                            // Selecting the first entry raises upSvip_SelectionChanged, which
                            // rebuilds info for one month when the current title is the upgrade
                            // title. This line relies on the loop having added at least one entry.
                            upSvip.SelectedItem = UpSvipPriceList[0];
                            svip_withoutUpSvip.Visibility = Visibility.Collapsed;
                            svip_withUpSvip.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            svip_withoutUpSvip.Visibility = Visibility.Visible;
                            svip_withUpSvip.Visibility = Visibility.Collapsed;
                            info = SVipInfoModels[selectSvipIndex];
                        }
                    }
                    else
                    {
                        svip_withoutUpSvip.Visibility = Visibility.Visible;
                        svip_withUpSvip.Visibility = Visibility.Collapsed;
                        info = SVipInfoModels[selectSvipIndex];
                    }
                }
                else
                {
                    svip_withoutUpSvip.Visibility = Visibility.Visible;
                    svip_withUpSvip.Visibility = Visibility.Collapsed;
                    info = SVipInfoModels[selectSvipIndex];
                }
            }

            // The character-pack product replaces whatever an earlier block chose when that tab is
            // the one showing.
            if(CharacterPackView.Visibility == Visibility.Visible)
            {
                info = CharacterPackDatas[selectCharacterPackIndex];
            }

            // 获取当前升级svip价格选项
            if (userId != "" && userId != null)
            {
                // This block runs whatever tab is visible and requests payment info a second time.
                // It leaves the upgrade panel and the upgrade combo box matching the server's
                // month count even when the SVIP tab is hidden, so ShowSvip finds the right panel
                // later. Unlike the block above, it does not change info.
                JObject getInfoRes = await py.Api.RequestApi.getPaymentInfo(null);
                if (getInfoRes["status"].ToString().Equals("0"))
                {
                    string upSvipMonths = getInfoRes["upsvipmonths"].ToString();
                    if ("0" != upSvipMonths && upSvipMonths != "" && upSvipMonths != null)
                    {
                        UpSvipPriceList.Clear();
                        int month = int.Parse(upSvipMonths);
                        for (int i = 1; i <= month; i++)
                        {
                            try
                            {
                                  UpSvipPriceList.Add(i.ToString() + "个月 ￥" + (int.Parse((SVipInfoModels_[0].promotionPrice.ToString().Split('.')[0])) * i).ToString());
                            }
                            catch (System.Exception ex)
                            {
                                MessageBox.Show(ex.Message);
                            }
                        }
                        upSvip.ItemsSource = UpSvipPriceList;
                        upSvip.SelectedItem = UpSvipPriceList[0];
                        svip_withoutUpSvip.Visibility = Visibility.Collapsed;
                        svip_withUpSvip.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        svip_withoutUpSvip.Visibility = Visibility.Visible;
                        svip_withUpSvip.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    svip_withoutUpSvip.Visibility = Visibility.Visible;
                    svip_withUpSvip.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                svip_withoutUpSvip.Visibility = Visibility.Visible;
                svip_withUpSvip.Visibility = Visibility.Collapsed;
            }
            // Runs last, after the awaits above, so the labels reflect settings that may have been
            // refreshed in the meantime.
            LoadUserInfo();
        }
        /// <summary>
        /// Fills the account header from stored settings. A blank or missing user id shows only the
        /// logged-out prompts. Otherwise SVIP membership takes precedence over regular VIP, and the
        /// method finishes by redrawing the summary, which needs info to be set.
        /// </summary>
        public void LoadUserInfo()
        {
            if (py.Utils.UserInfo.GetSettingString("userid") == "" || py.Utils.UserInfo.GetSettingString("userid") == null)
            {
                userName.Text = "您还未登录";
                userName2.Text = "您还未登录";
                svipTime.Text = "开通超级会员专享海量功能";
                vipTime.Text = "开通会员专享海量功能";
            }
            else
            {
                userName.Text = py.Utils.UserInfo.GetSettingString("userid");
                userName2.Text = userName.Text;
                userName3.Text = userName.Text;

                if (py.Utils.UserInfo.GetSettingString("isinsvip").Equals("1"))
                {
                    svipTime.Text = "超级会员到期时间：" + py.Utils.UserInfo.GetSettingString("svipendtime");
                    vipTime.Text = "您已是超级会员";
                }
                else
                {
                    if (py.Utils.UserInfo.GetSettingString("vipStatus").Equals("1"))
                    {
                        // The first four characters of the stored VIP end time are parsed as a
                        // year. An end year more than 30 years beyond the current year is shown as
                        // a lifetime membership instead of the raw end time. A value shorter than
                        // four characters, or one that is not numeric there, throws.
                        if((int.Parse(py.Utils.UserInfo.GetSettingString("vipendtime").ToString().Substring(0, 4)) - DateTime.Now.Year) > 30)
                        {
                            vipTime.Text = "会员到期时间：" + "终身会员";
                        }
                        else
                        {
                            vipTime.Text = "会员到期时间：" + py.Utils.UserInfo.GetSettingString("vipendtime");
                        }
                    }
                    else
                    {
                        vipTime.Text = "开通会员专享海量功能";
                    }
                    svipTime.Text = "开通超级会员专享海量功能";
                }

                // The summary label and coupon badges depend on info, so they are redrawn whenever
                // a logged-in header is shown.
                createRQCodeBtn();
            }
        }
        /// <summary>
        /// 查询当前优惠券使用情况
        /// </summary>
        private async void InitCouponInfo()
        {
            // The request is awaited outside the try below, so a failure of the request itself is
            // not caught here; only errors in reading the response are.
            JObject res = await py.Api.RequestApi.getCouponInfo(null);
            try
            {
                if ("0" == res["status"].ToString())
                {
                    //当前优惠券状态
                    DateTime endDate = Convert.ToDateTime(res["coupo"][0]["endtime"].ToString());
                    DateTime nowDate = DateTime.Now;
                    // Only the first coupon in the response is considered. It counts as available
                    // while its end time lies after the current local time.
                    if (endDate > nowDate)
                    {
                        ExistCoupon = "1";
                        // The banner stays hidden while the character-pack tab is showing, because
                        // that tab does not use the coupon. ShowVip and ShowSvip bring it back
                        // later from ExistCoupon.
                        if (CharacterPackView.Visibility != Visibility.Visible)
                        {
                            coupon.Visibility = Visibility.Visible;
                        }
                        // Only the part before the decimal point is kept: a price of "20.00"
                        // becomes "20". This is the amount subtracted from items above 90.
                        CouponPrice = res["coupo"][0]["price"].ToString().Split('.')[0];
                        couponTitle.Text = res["coupo"][0]["desc"].ToString();
                        couponPrice.Text = res["coupo"][0]["price"].ToString().Split('.')[0];

                        _timer = new System.Windows.Threading.DispatcherTimer();
                        _timer.Interval = TimeSpan.FromSeconds(1);//在间隔时间里循环执行
                        _timer.Tick += (s, e) =>
                        {
                            DateTime time = DateTime.Now;
                            // The countdown runs to the next local midnight. At 22:15:30, span is
                            // 1:44:30, which is shown as "01", "44" and "30".
                            TimeSpan span = time.Date.AddDays(1) - time;
                            string hours = span.Hours.ToString("00");
                            string minutes = span.Minutes.ToString("00");
                            string seconds = span.Seconds.ToString("00");

                            hour.Text = hours;
                            minute.Text = minutes;
                            second.Text = seconds;
                        };
                        _timer.Start();
                    }
                    else
                    {
                        ExistCoupon = "0";
                        coupon.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception)
            {
                // Any malformed response, such as a missing coupon array or an unparsable end
                // time, is treated as having no coupon.
                ExistCoupon = "0";
                coupon.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shared handler for the product radio buttons. The checked button's DataContext becomes
        /// info. Its index is then stored against whichever tab and panel is visible, so a later
        /// tab switch restores the same choice.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            VipInfoModel _info = (sender as FrameworkElement).DataContext as VipInfoModel;
            info = _info;

            // When the upgrade item is chosen, the month selector resets to its first entry.
            // Through upSvip_SelectionChanged, this replaces info with a one-month upgrade
            // product.
            if (_info.title == "升级svip")
            {
                upSvip.SelectedIndex = 0;
            }
            if(vipView.Visibility == Visibility.Visible)
            {
                selectVipIndex = info.index;
            }
            // The two SVIP panels keep separate indices, because they list different collections.
            if(svipView.Visibility == Visibility.Visible && svip_withoutUpSvip.Visibility == Visibility.Visible)
            {
                selectSvipIndex = info.index;
            }
            if(svipView.Visibility == Visibility.Visible && svip_withUpSvip.Visibility == Visibility.Visible)
            {
                selectSvipIndex_ = info.index;
            }
            if(CharacterPackView.Visibility == Visibility.Visible)
            {
                selectCharacterPackIndex = info.index;
            }
            createRQCodeBtn();
        }
        /// <summary>
        /// Handler for the character-pack list. It always records into the character-pack index,
        /// whatever tab is showing.
        /// </summary>
        private void CharacterPack_Checked(object sender, RoutedEventArgs e)
        {
            VipInfoModel _info = (sender as FrameworkElement).DataContext as VipInfoModel;
            info = _info;
            selectCharacterPackIndex = info.index;
            createRQCodeBtn();
        }

        /// <summary>
        /// 点击微信支付
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickWxCharge(object sender, MouseButtonEventArgs e)
        {
            wxCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(253, 85, 92));
            zhiCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(226, 226, 226));

            zhiCanvas.Visibility = Visibility.Collapsed;
            wxCanvas.Visibility = Visibility.Visible;
            // The summary is redrawn after the method switch even though its text does not depend
            // on paymentWay.
            paymentWay = "0";
            createRQCodeBtn();
        }

        /// <summary>
        /// 点击支付宝支付
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickZhiCharge(object sender, MouseButtonEventArgs e)
        {
            zhiCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(253, 85, 92));
            wxCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(226, 226, 226));

            wxCanvas.Visibility = Visibility.Collapsed;
            zhiCanvas.Visibility = Visibility.Visible;

            paymentWay = "1";
            createRQCodeBtn();
        }

        /// <summary>
        /// 点击支付
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ClickPay(object sender, RoutedEventArgs e)
        {
            // Checks run in order: login first, then a chosen product. The loading popup is shown
            // before the order request is awaited, and ToPay later shows the code for the method
            // chosen here.
            string userId = py.Utils.UserInfo.GetSettingString("userid"); 
            if ("" == userId || userId == null)
            {
                _mainWindow.ShowLoginPopup(null, null);
                return;
            }

            if(info == null)
            {
                MessageBox.Show("请重新选择商品");
                return;
            }

            if(paymentWay == "0")
            {
                // The first argument follows paymentWay, so the loading popup matches the chosen
                // payment method.
                _mainWindow.ShowPayRQCodeLoadingPopup("0", "0");
            }
            else
            {
                _mainWindow.ShowPayRQCodeLoadingPopup("1", "0");
            }
            JObject param = new JObject();
            // Items whose whole-yuan promotion price is above 90 get the coupon amount subtracted,
            // except product types "4" (upgrade, whose label shows no coupon) and "5". Example:
            // "128.00" with a coupon of "20" sends fee "108". At 90 or below the promotion price
            // goes unchanged, decimals included.
            if (Convert.ToInt32(info.promotionPrice.Split('.')[0]) > 90 && info.productType != "4" && info.productType != "5")
            {
                param.Add("fee", (Convert.ToInt32(info.promotionPrice.Split('.')[0]) - Convert.ToInt32(CouponPrice.Split('.')[0])).ToString());
            }
            else
            {
                param.Add("fee", info.promotionPrice);
            }
            // Besides the fee, the order carries the listed price, the product type and id, and
            // the quantity from info. For an upgrade built by upSvip_SelectionChanged, the
            // quantity is the chosen month count.
            param.Add("originPrice", info.price);
            param.Add("neednotifyadd", 1);
            param.Add("type", info.productType);
            param.Add("productName", info.productId);
            param.Add("quantity", info.quantity);
            
            if(py.Utils.UserInfo.GetSettingString("userid").Length == 0)
            {
                return;
            }

            if (paymentWay == "1")
            {
                param.Add("descinfo", "支付宝支付");
                param.Add("subject", "支付宝支付");
                JObject res = await py.Api.RequestApi.aliPayQRcode(param);
                // An Alipay response counts as successful only when its code is "10000". Its
                // qr_code field then supplies the text that gets encoded.
                if (res["code"].ToString().Equals("10000"))
                {
                    string code_url = res["qr_code"].ToString();
                    ToPay(code_url);
                }
                else
                {
                    MessageBox.Show("获取支付二维码失败", "");
                }
            }
            else
            {
                JObject res = await py.Api.RequestApi.getWXPayBarcode(param);
                string status = res["status"].ToString();
                // A WeChat response counts as successful only when status is "0". Its code_url
                // field then supplies the text that gets encoded.
                if (res["status"].ToString().Equals("0"))
                {
                    string code_url = res["code_url"].ToString();
                    ToPay(code_url);
                }
                else
                {
                    MessageBox.Show("获取支付二维码失败", "");
                }
            }
        }
        
        /// <summary>
        /// 组合vip信息选择
        /// </summary>
        private void createRQCodeBtn()
        {
            // Sets the coupon badges and the summary label from info, so info must be non-null.
            // The upgrade item shows the no-coupon badge. Other items outside the character-pack
            // tab show the tab's coupon badge only when their whole-yuan promotion price is above
            // 90.
            if(info.title == "升级svip")
            {
                unSelectedCoupon.Visibility = Visibility.Visible;
                selectedVipCoupon.Visibility = Visibility.Collapsed;
                selectedSvipCoupon.Visibility = Visibility.Collapsed;
            }

            // When the character-pack tab is showing, this block is skipped, so the badges keep
            // whatever state they had before.
            if (CharacterPackView.Visibility == Visibility.Collapsed && info.title != "升级svip")
            {
                if (Convert.ToInt32(info.promotionPrice.Split('.')[0]) > 90 && vipView.Visibility == Visibility.Visible)
                {
                    unSelectedCoupon.Visibility = Visibility.Collapsed;
                    selectedVipCoupon.Visibility = Visibility.Visible;
                    selectedSvipCoupon.Visibility = Visibility.Collapsed;
                }
                else if (Convert.ToInt32(info.promotionPrice.Split('.')[0]) > 90 && svipView.Visibility == Visibility.Visible)
                {
                    unSelectedCoupon.Visibility = Visibility.Collapsed;
                    selectedVipCoupon.Visibility = Visibility.Collapsed;
                    selectedSvipCoupon.Visibility = Visibility.Visible;
                }
                else
                {
                    unSelectedCoupon.Visibility = Visibility.Visible;
                    selectedVipCoupon.Visibility = Visibility.Collapsed;
                    selectedSvipCoupon.Visibility = Visibility.Collapsed;
                }
            }
            // Each branch returns, so only one summary text is written, chosen by product type.
            if (info.productType == "4")
            {
                // For upgrades, the label repeats the selected month string, such as "2个月 ￥60".
                // This requires the month selector to have a selection.
                textDesc.Content = "升级成为超级会员：￥" + upSvip.SelectedItem.ToString();
                return;
            }
            else if(info.productType == "2")
            {
                if (Convert.ToInt32(info.promotionPrice.Split('.')[0]) > 90)
                {
                    // Uses the same rule as the fee in ClickPay. "128.00" with CouponPrice "20"
                    // shows 108 followed by "/" and the item's title.
                    textDesc.Content = "开通普通会员：" + (Convert.ToInt32(info.promotionPrice.Split('.')[0]) - Convert.ToInt32(CouponPrice.Split('.')[0])).ToString() + "/" + info.title;
                }
                else
                {
                    textDesc.Content = "开通普通会员：￥" + info.promotionPrice.ToString() + "/" + info.title;
                }
                return;
            }
            else if(info.productType == "3"){
                if (Convert.ToInt32(info.promotionPrice.Split('.')[0]) > 90)
                {
                    textDesc.Content = "开通超级会员：￥" + (Convert.ToInt32(info.promotionPrice.Split('.')[0]) - Convert.ToInt32(CouponPrice.Split('.')[0])).ToString() + "/" + info.title;
                }
                else
                {
                    textDesc.Content = "开通超级会员：￥" + info.promotionPrice.ToString() + "/" + info.title;
                }
                return;
            }
            else
            {
                // Any type other than "2", "3" or "4" is labelled as a character pack with its
                // unreduced promotion price.
                textDesc.Content = "购买字符包：￥" + info.promotionPrice.ToString();
                return;
            }
           
        }


        /// <summary>
        /// 跳转支付成功
        /// </summary>
        /// <param name="code_url"></param>
        private void ToPay(string code_url)
        {
            // Nothing is shown unless a user id is stored. If building the code image or showing
            // the popup throws, the exception is caught and no popup appears.
            if (py.Utils.UserInfo.GetSettingString("userid").Length > 0)
            {
                try
                {
                    _mainWindow.ShowPayRQCodePopup(py.Utils.CreateEr.Create(code_url));
                }
                catch (Exception e)
                {
                    code_url = e.Message;
                }
            }
        }

        /// <summary>
        /// Copies the server's account fields into stored settings when status is "0", then asks
        /// the main window to refresh its login state either way. It runs at construction and
        /// whenever the panel is closed.
        /// </summary>
        public async void OrderFinish()
        {
            // The end times are captured before the update, so AdVipPay receives the values from
            // before the refresh.
            string vipendtime_old = py.Utils.UserInfo.GetSettingString("vipendtime");
            string svipendtime_old = py.Utils.UserInfo.GetSettingString("svipendtime");

            JObject res = await py.Api.RequestApi.getPaymentInfo(null);

            if (res["status"].ToString().Equals("0"))
            {
                py.Utils.UserInfo.UpdateSettingString("userid", res["userid"].ToString());

                py.Utils.UserInfo.UpdateSettingString("vipendtime", res["vipendtime"].ToString());
                py.Utils.UserInfo.UpdateSettingString("vipStatus", res["vipStatus"].ToString());

                py.Utils.UserInfo.UpdateSettingString("svipendtime", res["svipendtime"].ToString());
                py.Utils.UserInfo.UpdateSettingString("isinsvip", res["isinsvip"].ToString());
                py.Utils.UserInfo.UpdateSettingString("viptextnum", res["viptextnum"].ToString());
                py.Utils.UserInfo.UpdateSettingString("freetextnum", res["freetextnum"].ToString());
                py.Utils.UserInfo.UpdateSettingString("viptextsize", res["viptextsize"].ToString());
                py.Utils.UserInfo.UpdateSettingString("upsvipmonths", res["upsvipmonths"].ToString());
            }
            (Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow).ChangeLoginStatus();

            try
            {
                // At construction, info is still null, so the purchase report is skipped. After a
                // selection, the whole-yuan promotion price of the current product is passed on,
                // and any exception from that call is ignored.
                if (info == null)
                {
                    return;
                }
               py.Utils.Advertisement.AdVipPay(vipendtime_old, svipendtime_old, info.promotionPrice.Split('.')[0].ToString());
            }
            catch (Exception)
            {
               
            }
        }

        /// <summary>
        /// Without a stored id under this key, it opens the login popup and resets the header.
        /// Otherwise it only redraws the summary for the current product.
        /// </summary>
        private void ClickRefresh(object sender, MouseButtonEventArgs e)
        {
            if(py.Utils.UserInfo.GetSettingString("userId").Length == 0)
            {
                _mainWindow.ShowLoginPopup(null, null);
                LoadUserInfo();
                return;
            }
            createRQCodeBtn();
        }

        public void ShowVip(object sender, MouseButtonEventArgs e)
        {
            vipView.Visibility = Visibility.Visible;
            svipView.Visibility = Visibility.Collapsed;
            CharacterPackView.Visibility = Visibility.Collapsed;
            // The coupon banner returns only when InitCouponInfo found an unexpired coupon.
            coupon.Visibility = ExistCoupon == "1" ? Visibility.Visible : Visibility.Collapsed;

            textDesc.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E3C"));

            this.wxImage.Source = new BitmapImage(
                new Uri(@"../Assets/images/selectedPayWay.png",
                UriKind.Relative));
            this.zhiImage.Source = new BitmapImage(
                new Uri(@"../Assets/images/selectedPayWay.png",
                UriKind.Relative));

            // Restores the regular VIP product last checked. This needs Vip_Loaded to have
            // replaced the placeholder list first.
            info = VipInfoModels[selectVipIndex];

            createRQCodeBtn();
        }
        /// <summary>
        /// Shows the SVIP tab and picks the product from the panel that is visible, as Vip_Loaded
        /// left it. It is declared async but contains no await, so it runs synchronously.
        /// </summary>
        public async void ShowSvip(object sender, MouseButtonEventArgs e)
        {
            vipView.Visibility = Visibility.Collapsed;
            svipView.Visibility = Visibility.Visible;
            CharacterPackView.Visibility = Visibility.Collapsed;
            coupon.Visibility = ExistCoupon == "1" ? Visibility.Visible : Visibility.Collapsed;

            textDesc.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AD2CFF"));

            this.wxImage.Source = new BitmapImage(
               new Uri(@"../Assets/images/selectzhi.png",
               UriKind.Relative));
            this.zhiImage.Source = new BitmapImage(
                new Uri(@"../Assets/images/selectzhi.png",
                UriKind.Relative));
            // Only one of the two panels is expected to be visible. If both were, the upgrade
            // panel would win, because its check comes second.
            if (svip_withoutUpSvip.Visibility == Visibility.Visible)
            {
                info = SVipInfoModels[selectSvipIndex];
            }
            if (svip_withUpSvip.Visibility == Visibility.Visible)
            {
                info = SVipInfoModels_[selectSvipIndex_];
                // Resetting to the first month re-enters upSvip_SelectionChanged only when the
                // index actually changes. Otherwise info stays at the upgrade list item chosen
                // above.
                upSvip.SelectedIndex = 0;
            }

            createRQCodeBtn();
        }

        public void ShowCharacterPack(object sender, MouseButtonEventArgs e)
        {
            // The coupon banner is hidden here without clearing ExistCoupon, so the VIP and SVIP
            // tabs can show it again.
            coupon.Visibility = Visibility.Collapsed;
            vipView.Visibility = Visibility.Collapsed;
            svipView.Visibility = Visibility.Collapsed;
            CharacterPackView.Visibility = Visibility.Visible;
            textDesc.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF303A"));

            this.wxImage.Source = new BitmapImage(
                new Uri(@"../Assets/images/selectzhi.png",
                UriKind.Relative));
            this.zhiImage.Source = new BitmapImage(
                new Uri(@"../Assets/images/selectzhi.png",
                UriKind.Relative));
            info = CharacterPackInfoModels[selectCharacterPackIndex];

            createRQCodeBtn();
        }

        /// <summary>
        /// Closing and finishing both refresh the account state after the panel closes, so a
        /// payment completed in the meantime is picked up.
        /// </summary>
        private void ClickClose(object sender, MouseButtonEventArgs e)
        {
            _mainWindow.CloseVip();
            OrderFinish();
        }

        private void ClickFinish(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseVip();
            OrderFinish();
        }

        private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview event as handled stops the wheel from changing the combo box
            // selection while the pointer is over it.
            e.Handled = true;
        }

        private void ChooseUpSvipPrice(object sender, RoutedEventArgs e)
        {
            VipInfoModel _info = (sender as FrameworkElement).DataContext as VipInfoModel;
        }

        /// <summary>
        /// Rebuilds info as an upgrade product for the chosen number of months. It acts only while
        /// the current product is the upgrade item, and when a month string is selected.
        /// </summary>
        private void upSvip_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {   
            if(info.title != "升级svip")
            {
                return;
            }
            if(upSvip.SelectedItem == null)
            {
                return;
            }


            String selectedVal = upSvip.SelectedItem.ToString();
            // The listed price must contain '价' before its digits. A price of "原价50.00" gives
            // "原价50" and then 50. With a promotion price of "30.00" and the selection "2个月 ￥60",
            // months is 2.
            int basePrice = int.Parse(SVipInfoModels_[0].price.Split('.')[0].Split('价')[1]);
            int basePromotionPrice = int.Parse(SVipInfoModels_[0].promotionPrice.Split('.')[0]);
            int months = int.Parse(selectedVal.Split('个')[0].ToString());
            // For the example above, the new product gets the price "100", the promotion price
            // "60" and the quantity "2", reusing the first upgrade item's title, id, textsize and
            // type. Its index is 0.
            info = new VipInfoModel(0, SVipInfoModels_[0].title, SVipInfoModels_[0].productId, (basePrice * months).ToString(), (basePromotionPrice * months).ToString(), months.ToString(), SVipInfoModels_[0].textsize, SVipInfoModels_[0].productType, false);
            createRQCodeBtn();
        }

        /// <summary>
        /// Converts vertical wheel motion into horizontal paging. Scrolling up pages left and
        /// scrolling down pages right, and marking the event handled keeps any parent from
        /// scrolling as well.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var root = (ScrollViewer)sender;
            if (e.Delta > 0)
            {
                root.PageLeft();
            }
            else
            {
                root.PageRight();
            }

            e.Handled = true;
        }
    }
}
