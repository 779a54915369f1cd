/*
 * Drives a membership purchase panel with three tabs (regular, premium with an optional upgrade
 * mode, character pack) that all share one selected product in info, one payment method in
 * paymentWay and the coupon price. The constructor starts the coupon and membership-status
 * requests, and the Loaded handler takes the bound product lists, picks the starting product and
 * decides whether the premium tab shows plain plans or the upgrade-month combo. Every selection
 * handler updates info and then calls createRQCodeBtn, which sets the coupon images and the pay
 * button text. ClickPay turns info into an order request for a WeChat or Alipay QR code, and
 * closing the panel calls OrderFinish to copy fresh membership status into the stored settings.
 */
using System;
using System.Collections.ObjectModel;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using py.Models;
using py.Utils;

namespace py.UserComponent
{
	public partial class VipView : UserControl
	{
		/// <summary>
		/// Product the pay button and ClickPay act on; null until a tab, radio button or upgrade
		/// month selects one, and createRQCodeBtn does nothing while it is null.
		/// </summary>
		public VipInfoModel info { get; set; }
		/// <summary>
		/// Remembered positions, one per list, so switching tabs restores the last choice; they are
		/// written from VipInfoModel.index, so that index must equal the item's position in its
		/// list.
		/// </summary>
		public int selectVipIndex { get; set; }
		public int selectSvipIndex { get; set; }
		public int selectSvipIndex_ { get; set; }
		public int selectCharacterPackIndex { get; set; }
		string ExistCoupon = "0";
		/// <summary>
		/// Integer part of the coupon amount as text; it stays "0" when no coupon loads, so the
		/// subtraction in the fee and button text then leaves the price unchanged.
		/// </summary>
		string CouponPrice = "0";
			
		/// <summary>
		/// "0" means WeChat and "1" means Alipay; the default matches the WeChat border selected in
		/// the markup.
		/// </summary>
		string paymentWay = "0";

		/// <summary>
		/// The constructor and Vip_Loaded point these at the collections bound from the view model,
		/// so indexing always uses the bound lists.
		/// </summary>
		Collection<VipInfoModel> VipInfoModels = new Collection<VipInfoModel>();
		ObservableCollection<VipInfoModel> SVipInfoModels = new ObservableCollection<VipInfoModel>();
		ObservableCollection<VipInfoModel> SVipInfoModels_ = new ObservableCollection<VipInfoModel>();
		Collection<VipInfoModel> CharacterPackInfoModels = new Collection<VipInfoModel>();
		ObservableCollection<string> UpSvipPriceList = new ObservableCollection<string>();
		
		/// <summary>
		/// Created only when a coupon with a future end time is found.
		/// </summary>
		DispatcherTimer _timer;
		/// <summary>
		/// First open MainWindow, looked up once when the control is constructed.
		/// </summary>
		MainWindow _mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
		public VipView()
		{
			InitializeComponent();
			// The view model supplies the ItemsSource bindings that Vip_Loaded casts back into the
			// list fields; they are handed on here too, since a gate may open a tab before Loaded.
			VipViewModel vipViewModel = new VipViewModel();
			DataContext = vipViewModel;
			VipInfoModels = vipViewModel.VipInfoModels;
			SVipInfoModels = vipViewModel.SVipInfoModels;
			SVipInfoModels_ = vipViewModel.SVipInfoModels_;
			CharacterPackInfoModels = vipViewModel.CharacterInfoModels;
			Loaded += Vip_Loaded;
			selectVipIndex = 0;
			selectSvipIndex = 0;
			selectSvipIndex_ = 0;
			selectCharacterPackIndex = 0;
			// Both calls are async void, so the constructor returns once their first request is in
			// flight and does not wait for the results.
			OrderFinish();
			InitCouponInfo();
		}



		//页面初始化时加载时间数据
		private async void Vip_Loaded(object sender, RoutedEventArgs e)
		{
			// These casts must match the collection types the view model exposes: the regular and
			// pack lists as Collection, the two premium lists as ObservableCollection.
			var VipInfoDatas = (Collection<VipInfoModel>)vipPrice.ItemsSource;
			var SvipInfoDatas = (ObservableCollection<VipInfoModel>)svipPrice.ItemsSource;
			var SvipInfoDatas_ = (ObservableCollection<VipInfoModel>)svipPrice_.ItemsSource;
			var CharacterPackDatas = (Collection<VipInfoModel>)characterPackPrice.ItemsSource;
			VipInfoModels = VipInfoDatas;
			SVipInfoModels = SvipInfoDatas;
			SVipInfoModels_ = SvipInfoDatas_;
			CharacterPackInfoModels = CharacterPackDatas;
			string userId = UserInfo.GetSettingString("userid");
			// Only one of the three tab borders is visible, and the markup starts on the regular
			// tab, so the first load normally picks the remembered regular item.
			if (vipView.Visibility == Visibility.Visible)
			{
				info = VipInfoDatas[selectVipIndex];
			}
			if (svipView.Visibility == Visibility.Visible)
			{
				if ("" != userId && null != userId)
				{
					JObject resultDatas = await RequestApi.getPaymentInfo();
					string Status = resultDatas["status"].ToString();
					if (Status.Equals("0"))
					{
						string upsvipmonths = resultDatas["upsvipmonths"].ToString();
						// A non-zero month count switches the premium tab to upgrade mode. E.g.
						// "3" with a first upgrade item promotion price of "30.00" lists "1个月
						// ￥30", "2个月 ￥60" and "3个月 ￥90"; only the integer part of the price is
						// used.
						if ("0" != upsvipmonths && "" != upsvipmonths && null != upsvipmonths)
						{
							UpSvipPriceList.Clear();
							int upsvipmonths_ = int.Parse(upsvipmonths);
							for (int i = 1; i <= upsvipmonths_; i++)
							{
								// Each month is wrapped on its own, so a bad price shows one
								// message box per month.
								try
								{
									UpSvipPriceList.Add(i.ToString() + "个月 ￥" + (int.Parse((SVipInfoModels_[0].promotionPrice.ToString().Split('.'))[0]) * i).ToString());
								}
								catch (Exception ex)
								{
									MessageBox.Show(ex.Message);
								}
							}
							info = SVipInfoModels_[selectSvipIndex_];
							upSvip.ItemsSource = UpSvipPriceList;
							// Setting the selected item raises upSvip_SelectionChanged, which
							// rebuilds info only when info is the upgrade product.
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
			if (CharacterPackView.Visibility == Visibility.Visible)
			{
				info = CharacterPackDatas[selectCharacterPackIndex];
			}
			// Repeats the account check whatever tab is visible, so the premium panel is already
			// in the right mode when the user switches to it; this block leaves info as it is.
			if ("" != userId && null != userId)
			{
				JObject resultDatas = await RequestApi.getPaymentInfo();
				string Status = resultDatas["status"].ToString();
				if (Status.Equals("0"))
				{
					string upsvipmonths = resultDatas["upsvipmonths"].ToString();
					if ("0" != upsvipmonths && "" != upsvipmonths && null != upsvipmonths)
					{
						UpSvipPriceList.Clear();
						int upsvipmonths_ = int.Parse(upsvipmonths);
						for (int i = 1; i <= upsvipmonths_; i++)
						{
							try
							{
								UpSvipPriceList.Add(i.ToString() + "个月 ￥" + (int.Parse((SVipInfoModels_[0].promotionPrice.ToString().Split('.'))[0]) * i).ToString());
							}
							catch (Exception ex)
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
			// Runs last so that createRQCodeBtn sees the product chosen above.
			LoadUserInfo();
		}

		public void LoadUserInfo()
		{
			// A missing user id shows the sign-in prompts and skips the pay button text.
			if (UserInfo.GetSettingString("userid") == "" || UserInfo.GetSettingString("userid") == null)
			{
				userName.Text = "您还未登录";
				userName2.Text = "您还未登录";
				userName3.Text = "您还未登录";
				svipTime.Text = "开通超级会员专享海量功能";
				vipTime.Text = "开通会员专享海量功能";
			}
			else
			{
				userName.Text = UserInfo.GetSettingString("userid");
				userName2.Text = userName.Text;
				userName3.Text = userName.Text;

				string isInSvip = UserInfo.GetSettingString("isinsvip");
				// Active super membership takes priority, so the regular line then says the user
				// is already a super member.
				if (isInSvip.Equals("1"))
				{
					svipTime.Text = "超级会员到期时间：" + UserInfo.GetSettingString("svipendtime");
					vipTime.Text = "您已是超级会员";
				}
				else
				{
					
					string vipStatus = UserInfo.GetSettingString("vipStatus");
					if (vipStatus.Equals("1"))
					{
						// Treats the first four characters of vipendtime as the year; an end year
						// more than 30 years ahead is shown as lifetime. E.g. 40 years ahead gives
						// 40 > 30, so "终身会员" is shown.
						if (
							(int.Parse(UserInfo.GetSettingString("vipendtime").ToString().Substring(0, 4)) - DateTime.Now.Year) > 30)
						{
							vipTime.Text = "会员到期时间：终身会员";
						}
						else
						{
							vipTime.Text = "会员到期时间：" + UserInfo.GetSettingString("vipendtime");
						}
					}
					else
					{
						vipTime.Text = "开通会员专享海量功能";
					}
					svipTime.Text = "开通超级会员专享海量功能";
				}
				// Pay button text is built only for a signed-in user.
				createRQCodeBtn();
			}


		}

		private async void InitCouponInfo()
		{
			JObject result = await RequestApi.getCouponInfo();

			// Any failure while reading the coupon fields (missing entry, unparsable date) hides
			// the coupon and marks it absent.
			try
			{
				if ("0" == result["status"].ToString())
				{
					string endTimeString = result["coupo"][0]["endtime"].ToString();
					// Parsed with the current culture's date rules.
					DateTime endTime = Convert.ToDateTime(endTimeString);
					DateTime nowTime = DateTime.Now;

					if (endTime > nowTime)
					{
						ExistCoupon = "1"; //代金券存在
						if (CharacterPackView.Visibility != Visibility.Visible)
							ShowCoupon();
						// Keeps only the integer part, e.g. "20.00" gives "20".
						CouponPrice = (result["coupo"][0]["price"].ToString()).Split('.')[0];
						couponTitle.Text = result["coupo"][0]["desc"].ToString();
						couponPrice.Text = (result["coupo"][0]["price"].ToString()).Split('.')[0];
						this._timer = new DispatcherTimer();
						this._timer.Interval = TimeSpan.FromSeconds(1);
						// The countdown is to the next local midnight, not to the coupon's end
						// time. E.g. at 22:15:30 it shows 01:44:30; exactly at midnight the
						// difference is 24 hours, whose Hours part is 0, so it shows 00:00:00.
						this._timer.Tick += delegate
						{
							DateTime now = DateTime.Now;
							DateTime tomorrow = now.Date.AddDays(1);

							TimeSpan diff = tomorrow - now;


							var hours = diff.Hours.ToString("00");
							var minutes = diff.Minutes.ToString("00");
							var seconds = diff.Seconds.ToString("00");

							hour.Text = hours;
							minute.Text = minutes;
							second.Text = seconds;


						};

						// 启动计时器  
						this._timer.Start();
					}
					else
					{
						ExistCoupon = "0";//代金券不存在

						coupon.Visibility = Visibility.Collapsed;
					}
				}
			}
			catch (Exception e)
			{
				ExistCoupon = "0";
				coupon.Visibility = Visibility.Collapsed;
			}

		}

		private void RadioButton_Checked(object sender, RoutedEventArgs e)
		{

			// All three price lists use this handler; the checked button's DataContext is the item
			// it was generated for.
			var info = (sender as FrameworkElement).DataContext as VipInfoModel;
			this.info = info; //待选的商品
			if (info.title == "升级svip")
			{
				// Changing the index raises upSvip_SelectionChanged, which replaces info with a
				// model computed from the chosen month; if the index is already 0 no event fires
				// and info stays the list item.
				upSvip.SelectedIndex = 0;
			}
			if (vipView.Visibility == Visibility.Visible)
			{
				selectVipIndex = this.info.index;
			}
			// In premium mode the index goes to whichever of the two premium lists is visible,
			// matching the list ShowSvip later reads from.
			if (svipView.Visibility == Visibility.Visible && svip_withoutUpSvip.Visibility == Visibility.Visible)
			{
				selectSvipIndex = this.info.index;
			}
			if (svipView.Visibility == Visibility.Visible && svip_withUpSvip.Visibility == Visibility.Visible)
			{
				selectSvipIndex_ = this.info.index;
			}
			if (CharacterPackView.Visibility == Visibility.Visible)
			{
				selectCharacterPackIndex = this.info.index;
			}
			createRQCodeBtn();
		}
		/// <summary>
		/// Used only by the pack list, so it skips the panel-visibility checks and writes the pack
		/// index directly.
		/// </summary>
		private void CharacterPack_Checked(object sender, RoutedEventArgs e) { 
			var info = (sender as FrameworkElement).DataContext as VipInfoModel;
			this.info = info; //待选的商品
			selectCharacterPackIndex = this.info.index;
			createRQCodeBtn(); 
		}
		private void ClickWxCharge(object sender, MouseButtonEventArgs e)
		{
			// Same colours as the selected and unselected borders in the markup (#FD555C and
			// #E2E2E2).
			wxCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(253, 85, 92));
			zhiCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(226, 226, 226));
			zhiCanvas.Visibility = Visibility.Collapsed;
			wxCanvas.Visibility = Visibility.Visible;

			paymentWay = "0";
			// Keeps the pay button in step with the new payment method.
			createRQCodeBtn();
		}

		private void ClickZhiCharge(object sender, MouseButtonEventArgs e)
		{
			zhiCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(253, 85, 92));
			wxCharge.BorderBrush = new SolidColorBrush(Color.FromRgb(226, 226, 226));
			wxCanvas.Visibility = Visibility.Collapsed;
			zhiCanvas.Visibility = Visibility.Visible;

			paymentWay = "1";
			createRQCodeBtn();
		}

		//vip支付接口处理
		private async void ClickPay(object sender = null, RoutedEventArgs e = null)
		{
			string userId = UserInfo.GetSettingString("userid");
			// Without a signed-in user the login popup is shown and no order is made.
			if ("" == userId || null == userId)
			{
				_mainWindow.ShowLoginPopup();
				return;
			}

			if (info == null)
			{
				MessageBox.Show("请重新选择商品");
				return;
			}
			
				// The loading popup is shown before the request, with the same "0" or "1" code as
				// paymentWay.
				if(paymentWay == "0") {
					_mainWindow.ShowPayRQCodeLoadingPopup("0");
				} else {
					_mainWindow.ShowPayRQCodeLoadingPopup("1");
				}

			JObject param = new JObject();
			// Applies the coupon only when the integer price is above 90 and the type is neither
			// "4" (upgrade, whose button text shows no coupon) nor "5". E.g. "128.00" with coupon
			// "20" sends fee "108"; "68.00" is sent unchanged with its decimals.
			if (Convert.ToInt32(info.promotionPrice.Split('.')[0]) > 90 && info.productType != "4" && info.productType != "5") //VIP小于90，暂不支持代金券
				param.Add("fee", (Convert.ToInt32(info.promotionPrice.Split('.')[0]) - Convert.ToInt32(CouponPrice.Split('.')[0])).ToString());
			else
				param.Add("fee", info.promotionPrice);
			param.Add("originPrice", info.price);

			param.Add("neednotifyadd", 1);
			param.Add("type", info.productType);
			param.Add("productName", info.productId);
			param.Add("quantity", info.quantity); //购买数量

			if (UserInfo.GetSettingString("userid").Length == 0) return;

				// Alipay reports success as code "10000" and returns qr_code; the WeChat request
				// reports success as status "0" and returns code_url. Both URLs go to ToPay.
				if(paymentWay == "1") {
					param.Add("descinfo", "支付宝支付");
					param.Add("subject", "支付宝支付");
					JObject resultDatas = await RequestApi.aliPayQRcode(param);
			string Status = resultDatas["code"].ToString();
					if (Status.Equals("10000")) {
						//下单成功
						string code_url = resultDatas["qr_code"].ToString();
						ToPay(code_url);
					} else {
						MessageBox.Show("获取支付二维码失败","");
					}
				} else {
				JObject resultDatas = await RequestApi.getWXPayBarcode(param);
			string Status = resultDatas["status"].ToString(); 

			if (resultDatas["status"].ToString().Equals("0"))
				{
					//下单成功
					string code_url = resultDatas["code_url"].ToString();
					ToPay(code_url);
				}
				else
				{
					MessageBox.Show("获取支付二维码失败","");
				}
				}
		}


		//付款码按键设置
		private void createRQCodeBtn()
		{
			if (info == null)
			{
			}
			else
			{
				// The upgrade product never shows a coupon as selected.
				if (info.title == "升级svip")
				{
					//无代金券
					unSelectedCoupon.Visibility = Visibility.Visible;
					selectedVipCoupon.Visibility = Visibility.Collapsed;
					selectedSvipCoupon.Visibility = Visibility.Collapsed;
				}
				// Coupon images are only worked out for regular and premium plans, with the same
				// above-90 threshold as the fee in ClickPay.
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
				//修改券是否使用
				if (info.productType == "4") //升级
				{
					// Needs a selected upgrade month, since its text is copied into the button.
					textDesc.Content = "升级成为超级会员：￥" + upSvip.SelectedItem.ToString();
				}
				else if (info.productType == "2")//普通会员
				{
					// E.g. type "3" with "128.00", coupon "20" and title t gives "开通超级会员：￥108/t".
					if (Convert.ToInt32(info.promotionPrice.Split('.')[0]) > 90 && info.productType != "5") //VIP小于90，暂不支持代金券
						textDesc.Content = "开通普通会员：" + (Convert.ToInt32(info.promotionPrice.Split('.')[0]) - Convert.ToInt32(CouponPrice.Split('.')[0])).ToString() + "/" + info.title;
					else
						textDesc.Content = "开通普通会员：￥" + info.promotionPrice.ToString() + "/" + info.title;
				}
				else if (info.productType == "3")//超级会员
				{
					if (Convert.ToInt32(info.promotionPrice.Split('.')[0]) > 90 && info.productType != "5") //VIP小于90，暂不支持代金券
						textDesc.Content = "开通超级会员：￥" + (Convert.ToInt32(info.promotionPrice.Split('.')[0]) - Convert.ToInt32(CouponPrice.Split('.')[0])).ToString() + "/" + info.title;
					else
						textDesc.Content = "开通超级会员：￥" + info.promotionPrice.ToString() + "/" + info.title;
				}
				else
				{
					// Any type other than "2", "3" or "4" is labelled as a character pack.
					textDesc.Content = "购买字符包：￥" + info.promotionPrice.ToString();
				}

			}
		}




		/// <summary>
		/// Shows the QR code popup only for a signed-in user; any exception while building or
		/// showing it is caught, so no popup appears.
		/// </summary>
		private void ToPay(string code_url)
		{
			if (UserInfo.GetSettingString("userid").Length > 0)
			{
				try
				{
					_mainWindow.ShowPayRQCodePopup(CreateEr.Create(code_url));
				}
				catch (Exception e)
				{
					code_url = e.Message;
				}
			}

		}

		//支付完成 更新信息
		public async void OrderFinish()
		{
			// Old end times are saved before the refresh so the Advertisement call gets the values
			// from before payment.
			string vipendtime_old = UserInfo.GetSettingString("vipendtime");
			string svipendtime_old = UserInfo.GetSettingString("svipendtime");

			JObject resultDatas = await RequestApi.getPaymentInfo();
			string Status = resultDatas["status"].ToString();
			// Settings are overwritten only when the server reports status "0"; otherwise the
			// stored values stay as they were.
			if (Status.Equals("0"))
			{
				UserInfo.UpdateSettingString("userid", resultDatas["userid"].ToString());
				UserInfo.UpdateSettingString("vipendtime", resultDatas["vipendtime"].ToString());
				UserInfo.UpdateSettingString("vipStatus", resultDatas["vipStatus"].ToString());
				UserInfo.UpdateSettingString("svipendtime", resultDatas["svipendtime"].ToString());
				UserInfo.UpdateSettingString("isinsvip", resultDatas["isinsvip"].ToString());
				UserInfo.UpdateSettingString("viptextnum", resultDatas["viptextnum"].ToString());
				UserInfo.UpdateSettingString("freetextnum", resultDatas["freetextnum"].ToString());
				UserInfo.UpdateSettingString("viptextsize", resultDatas["viptextsize"].ToString());
				UserInfo.UpdateSettingString("upsvipmonths", resultDatas["upsvipmonths"].ToString());
			}


			// Looked up again when this runs, rather than using the instance field.
			MainWindow _mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
			// Called whether or not the refresh succeeded.
			_mainWindow.ChangeLoginStatus();
			try
			{
				if (info != null)
                {
					// Passes the integer part of the selected product's promotion price; any
					// exception here is ignored.
					Advertisement.AdVipPay(
					vipendtime_old,
					svipendtime_old,
					info.promotionPrice.Split('.')[0].ToString()
					);
				}
			}
			catch (Exception ex)
			{

			}

		}

		private void ClickRefresh(object sender, MouseButtonEventArgs e)
		{

			// With no user, asks for login and resets the labels; otherwise only rebuilds the pay
			// button text.
			if (UserInfo.GetSettingString("userId").Length == 0)
			{
				_mainWindow.ShowLoginPopup();
				LoadUserInfo();
			}
			else
			{

				createRQCodeBtn();
			}
		}


		/// <summary>
		/// Hides the coupon when none was loaded, and from users who already have the tier of the
		/// visible tab: vipStatus for the regular tab, isinsvip for any other.
		/// </summary>
		public void ShowCoupon()
		{
			if (vipView.Visibility == Visibility.Visible)
			{
				string vipStatus = UserInfo.GetSettingString("vipStatus");
				if (vipStatus.Equals("1") || ExistCoupon != "1")
				{
					coupon.Visibility = Visibility.Collapsed;
				}
				else
				{
					coupon.Visibility = Visibility.Visible;
				}
			}
			else
			{
				string isInSvip = UserInfo.GetSettingString("isinsvip");
				if (isInSvip.Equals("1") || ExistCoupon != "1")
				{
					coupon.Visibility = Visibility.Collapsed;
				}
				else {
					coupon.Visibility = Visibility.Visible;
				}
			}

		}


		public void ShowVip(object sender, MouseButtonEventArgs e)
		{
			
			vipView.Visibility = Visibility.Visible;
			svipView.Visibility = Visibility.Collapsed;
			CharacterPackView.Visibility = Visibility.Collapsed;
			// Shown first and then possibly hidden again by ShowCoupon.
			coupon.Visibility = Visibility.Visible;

			textDesc.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E3C"));

			wxImage.Source = new BitmapImage(new Uri("../Assets/images/selectedPayWay.png", UriKind.Relative));

			zhiImage.Source = new BitmapImage(new Uri("../Assets/images/selectedPayWay.png", UriKind.Relative));
			ShowCoupon();
			// Restores the remembered regular plan; this needs Vip_Loaded to have replaced the
			// list with the bound one.
			info = VipInfoModels[selectVipIndex];
			createRQCodeBtn();
		}

		public async void ShowSvip(object sender, MouseButtonEventArgs e)
		{
			vipView.Visibility = Visibility.Collapsed;
			svipView.Visibility = Visibility.Visible;
			CharacterPackView.Visibility = Visibility.Collapsed;
			coupon.Visibility = Visibility.Visible;

			textDesc.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#AD2CFF"));
			wxImage.Source = new BitmapImage(new Uri("../Assets/images/selectzhi.png", UriKind.Relative));
			zhiImage.Source = new BitmapImage(new Uri("../Assets/images/selectzhi.png", UriKind.Relative));
			ShowCoupon();
			// Reads from whichever premium list Vip_Loaded made visible, using that list's own
			// remembered index.
			if (svip_withoutUpSvip.Visibility == Visibility.Visible)
			{
				info = SVipInfoModels[selectSvipIndex];
			}
			if (svip_withUpSvip.Visibility == Visibility.Visible)
			{
				info = SVipInfoModels_[selectSvipIndex_];
				// Set after info so the selection handler sees the upgrade product and can rebuild
				// info for the first month.
				upSvip.SelectedIndex = 0;
			}
			createRQCodeBtn();
		}

		public void ShowCharacterPack(object sender, MouseButtonEventArgs e)
		{
			// Character packs never show the coupon, and createRQCodeBtn skips coupon images while
			// this tab is visible.
			coupon.Visibility = Visibility.Collapsed;
			vipView.Visibility = Visibility.Collapsed;
			svipView.Visibility = Visibility.Collapsed;
			CharacterPackView.Visibility = Visibility.Visible;

			textDesc.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF303A"));
			wxImage.Source = new BitmapImage(new Uri("../Assets/images/selectzhi.png", UriKind.Relative));
			zhiImage.Source = new BitmapImage(new Uri("../Assets/images/selectzhi.png", UriKind.Relative));
			info = CharacterPackInfoModels[selectCharacterPackIndex];
			createRQCodeBtn();
		}
		private void ClickClose(object sender = null, MouseButtonEventArgs e = null)
		{
			// Closing also refreshes stored membership status, so a payment made in the popup is
			// picked up.
			_mainWindow.CloseVip();
			OrderFinish();
		}
		private void ClickFinish(object sender, RoutedEventArgs e)
		{
			_mainWindow.CloseVip();
			OrderFinish();
		}


		/// <summary>
		/// Stops the wheel from changing the upgrade month while the pointer is over the combo.
		/// </summary>
		private void ComboBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e) => e.Handled = true;
		private void ChooseUpSvipPrice(object sender, RoutedEventArgs e)
		{

			var upSvipPrice = (sender as FrameworkElement).DataContext as string;


		}

		private void upSvip_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Month changes only matter while the upgrade product is selected.
			if (info.title != "升级svip")
			{
				return;
			}
			if (upSvip.SelectedItem == null)
			{
				return;
			}

			string selectedVal = upSvip.SelectedItem.ToString();
			// The first upgrade item's price needs the character 价 before its number; the text
			// after it, up to the decimal point, is taken. E.g. "…价40.00" gives 40, promotion
			// "30.00" gives 30, "3个月 ￥90" gives 3.
			int basePrice = int.Parse(SVipInfoModels_[0].price.Split('.')[0].Split('价')[1]);
			int basePromotionPrice = int.Parse(SVipInfoModels_[0].promotionPrice.Split('.')[0]);

			int months = int.Parse((selectedVal.Split('个')[0]).ToString());

			// Builds a new model from the first upgrade item with its index set to 0, both prices
			// multiplied by the month count and the month count itself, e.g. "120", "90" and "3"
			// for the values above.
			info = new VipInfoModel(
				0,
				SVipInfoModels_[0].title,
				SVipInfoModels_[0].productId,
				(basePrice * months).ToString(),
				(basePromotionPrice * months).ToString(),
				months.ToString(),
				SVipInfoModels_[0].textsize,
				SVipInfoModels_[0].productType,
				false
				);
			createRQCodeBtn();
		}

		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var scrollViewer = (ScrollViewer)sender;
			// Wheel up pages left and wheel down pages right; marking it handled stops vertical
			// scrolling.
			if (e.Delta > 0)
			{
				scrollViewer.PageLeft();
			}
			else
			{
				scrollViewer.PageRight();
			}
			e.Handled = true;
		}
      
		private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{

			MainWindow _mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
			// Opens the benefits view in the main window.
			_mainWindow.ShowEquity();
		}
		private void VipRightLookDetail(object sender, MouseButtonEventArgs e)
		{

			MainWindow _mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
			// Opens the membership rights detail view in the main window.
			_mainWindow.ShowVipRight();
		}

	}
}
