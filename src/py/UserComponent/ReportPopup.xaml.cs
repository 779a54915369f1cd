/*
 * Collects a feedback report of text, contact details and up to three images, and posts it through
 * RequestApi.SendAdvice. Each image slot picks a local png or jpg, uploads it on a worker thread
 * and keeps the returned address in its Picture field, which Report later joins into one url
 * string. Loading resets every slot to the placeholder image and clears both text boxes, then
 * closes the main window's loading screen, so each showing starts empty.
 */
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using py.Api;
using py.Common;
using py.Utils;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace py.UserComponent
{
	/// <summary>
	/// ReportPopup.xaml 的交互逻辑
	/// </summary>
	public partial class ReportPopup : UserControl
	{
		private string Picture_1 = "";
		private string Picture_2 = "";
		private string Picture_3 = "";
		/// <summary>
		/// Found once at construction by scanning the application's open windows; null if no
		/// MainWindow is open at that moment.
		/// </summary>
		private MainWindow _mainWindow =
			Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
		public ReportPopup()
		{
			InitializeComponent();
			this.Loaded += ReportPopup_Loaded;
		}

		private void ReportPopup_Loaded(object sender, RoutedEventArgs e)
		{
			Picture_1 = "";
			Picture_2 = "";
			Picture_3 = "";
			reportContent.Text = "";
			contactInformation.Text = "";
			picture_1.Source = new BitmapImage(new Uri("../Assets/Images/Popup/+.png", UriKind.Relative));
			picture_2.Source = new BitmapImage(new Uri("../Assets/Images/Popup/+.png", UriKind.Relative));
			picture_3.Source = new BitmapImage(new Uri("../Assets/Images/Popup/+.png", UriKind.Relative));
			_mainWindow.CloseLoading();
		}
		private void CloseReportPopup(object sender, RoutedEventArgs e)
		{
			_mainWindow.CloseReportPopup();
		}

		private async void SelectPicture_1(object sender, MouseButtonEventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "培音-选择图片";
			ofd.RestoreDirectory = true;
			ofd.Multiselect = false;
			ofd.Filter = "选择图片|*.png;*.jpg";
			if (ofd.ShowDialog() != true) return;

			string filePath = ofd.FileName;

			// Takes the text after the last backslash as the file name and after its last dot as
			// the extension, so C:\pics\a.b.jpg gives jpg.
			string fileNameExt = filePath.Substring(filePath.LastIndexOf("\\") + 1);
			string fileExt = fileNameExt.Substring(fileNameExt.LastIndexOf('.') + 1);

			DateTime dt = DateTime.Now;
			Uri uri = null;
			try
			{
				// The upload runs off the UI thread; the code after await resumes on the
				// dispatcher, so the image control and field can be set directly.
				await Task.Run(() =>
				{
					// The object key is web2/music/ then year/month/day without zero padding, then
					// the user id joined to a 32-hex-digit GUID and the extension.
					uri = AliyunOssUtil.upload("web2/music/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + Guid.NewGuid().ToString("N") + "." + fileExt, filePath);
				});
			}
			catch (Exception)
			{
				// upload has already shown the error and closed its loading screen.
				return;
			}
			// Reached only after a successful upload; the field keeps the remote address, not the
			// local path.
			picture_1.Source = new BitmapImage(uri);
			Picture_1 = uri.ToString();
		}
		private async void SelectPicture_2(object sender, MouseButtonEventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "培音-选择图片";
			ofd.RestoreDirectory = true;
			ofd.Multiselect = false;
			ofd.Filter = "选择图片|*.png;*.jpg";
			if (ofd.ShowDialog() != true) return;

			string filePath = ofd.FileName;

			string fileNameExt = filePath.Substring(filePath.LastIndexOf("\\") + 1);
			string fileExt = fileNameExt.Substring(fileNameExt.LastIndexOf('.') + 1);

			DateTime dt = DateTime.Now;
			Uri uri = null;
			try
			{
				await Task.Run(() =>
				{
					// Same key layout as the first slot.
					uri = AliyunOssUtil.upload("web2/music/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + Guid.NewGuid().ToString("N") + "." + fileExt, filePath);
				});
			}
			catch (Exception)
			{
				// upload has already shown the error and closed its loading screen.
				return;
			}
			picture_2.Source = new BitmapImage(uri);
			Picture_2 = uri.ToString();
		}
		private async void SelectPicture_3(object sender, MouseButtonEventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "培音-选择图片";
			ofd.RestoreDirectory = true;
			ofd.Multiselect = false;
			ofd.Filter = "选择图片|*.png;*.jpg";
			if (ofd.ShowDialog() != true) return;

			string filePath = ofd.FileName;

			string fileNameExt = filePath.Substring(filePath.LastIndexOf("\\") + 1);
			string fileExt = fileNameExt.Substring(fileNameExt.LastIndexOf('.') + 1);

			DateTime dt = DateTime.Now;
			Uri uri = null;
			try
			{
				await Task.Run(() =>
				{
					// Same key layout as the first slot.
					uri = AliyunOssUtil.upload("web2/music/" + dt.Year + "/" + dt.Month + "/" + dt.Day + "/" + APP.UserId + Guid.NewGuid().ToString("N") + "." + fileExt, filePath);
				});
			}
			catch (Exception)
			{
				// upload has already shown the error and closed its loading screen.
				return;
			}
			picture_3.Source = new BitmapImage(uri);
			Picture_3 = uri.ToString();
		}

		private async void Report(object sender, RoutedEventArgs e)
		{
			// Both fields must hold non-whitespace text before the loading screen is shown or
			// anything is sent.
			if (reportContent.Text.Trim() == "")
			{
				MessageBox.Show("请输入反馈内容！");
				return;
			}
			if (contactInformation.Text.Trim() == "")
			{
				MessageBox.Show("请留下您的联系方式！");
				return;
			}

			_mainWindow.ShowLoading();

			JObject data = new JObject
			{
				{ "title","意见反馈"},
				{"type","" },
				{"advice" ,reportContent.Text},
				{"contact",contactInformation.Text }
			};

			string urls = "";

			// Set slots are joined with CRLF: slots 1 and 3 give the first address, a line break,
			// then the third; slot 2 alone gives just its address.
			if (Picture_1 != "")
			{
				urls = Picture_1 + "\r\n";
			}
			if (Picture_2 != "" && Picture_3 != "")
			{
				urls += Picture_2 + "\r\n";
			}
			if (Picture_2 != "" && Picture_3 == "")
			{
				urls += Picture_2;
			}
			if (Picture_3 != "")
			{
				urls += Picture_3;
			}

			data.Add("url", urls);

			JObject result = await RequestApi.SendAdvice(data);

			// Success is judged only by the info field equalling "success"; on both branches the
			// loading screen closes before the message box.
			if (result["info"].ToString() == "success")
			{
				_mainWindow.CloseLoading();
				MessageBox.Show("举报已提交！", "");
				_mainWindow.CloseReportPopup();
			}
			else
			{
				_mainWindow.CloseLoading();
				MessageBox.Show("举报提交失败！", "");
			}
		}
	}
}
