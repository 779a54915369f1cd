/*
 * Side panel whose mouse handlers open and close five info popups and whose click handlers ask the
 * main window to show the rights, report and settings popups.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace py.UserComponent
{
	/// <summary>
	/// RightPopup.xaml 的交互逻辑
	/// </summary>
	public partial class RightPopup : UserControl
	{
		/// <summary>
		/// Looked up once at construction; null if no MainWindow is open at that moment.
		/// </summary>
		private MainWindow _mainWindow =
			Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
		public RightPopup()
		{
			InitializeComponent();
		}

		private void ShowWechatPublicAccountPopup(object sender, MouseEventArgs e)
		{
			// Setting IsOpen to false first forces a close and reopen, since setting true on an
			// already open popup changes nothing; the other Show handlers repeat this pattern.
			showWechatPublicAccountPopup.IsOpen = false;
			showWechatPublicAccountPopup.IsOpen = true;
		}
		private void CloseShowWechatPublicAccountPopup(object sender, MouseEventArgs e)
		{

			// Closing is unconditional; setting false on a popup that is already closed has no
			// effect.
			showWechatPublicAccountPopup.IsOpen = false;
		}
		private void ShowServePhoneNumberPopup(object sender, MouseEventArgs e)
		{
			showServePhoneNumberPopup.IsOpen = false;
			showServePhoneNumberPopup.IsOpen = true;
		}
		private void CloseShowServePhoneNumberPopup(object sender, MouseEventArgs e)
		{

			showServePhoneNumberPopup.IsOpen = false;
		}
		private void ShowServeWechatPopup(object sender, MouseEventArgs e)
		{
			showServeWechatPopup.IsOpen = false;
			showServeWechatPopup.IsOpen = true;
		}
		private void CloseShowServeWechatPopup(object sender, MouseEventArgs e)
		{

			showServeWechatPopup.IsOpen = false;
		}
		private void ShowServeMobileAppPopup(object sender, MouseEventArgs e)
		{
			showServeMobileAppPopup.IsOpen = false;
			showServeMobileAppPopup.IsOpen = true;
		}
		private void CloseShowServeMobileAppPopup(object sender, MouseEventArgs e)
		{

			showServeMobileAppPopup.IsOpen = false;
		}
		private void ShowAppletPopup(object sender, MouseEventArgs e)
		{
			showAppletPopup.IsOpen = false;
			showAppletPopup.IsOpen = true;
		}
		private void CloseShowAppletPopup(object sender, MouseEventArgs e)
		{
			showAppletPopup.IsOpen = false;
		}

		/// <summary>
		/// These three handlers only forward to the main window, which decides how each popup is
		/// shown.
		/// </summary>
		private void ShowRightsPopup(object sender, RoutedEventArgs e)
		{
			_mainWindow.ShowRightsPopup();
		}

		private void ShowReportPopup(object sender, MouseButtonEventArgs e)
		{
			_mainWindow.ShowReportPopup();
		}

		private void ShowSetPopup(object sender, MouseButtonEventArgs e)
		{
			_mainWindow.ShowSetPopup();
		}
	}
}
