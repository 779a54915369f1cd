/*
 * Handles the buttons of a payment QR-code popup by delegating to the main window. Finishing
 * closes the popup and the VIP view and then reports the order as finished; cancelling only closes
 * the popup.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace py.UserComponent
{
    /// <summary>
    /// payRQCodePopup.xaml 的交互逻辑
    /// </summary>
    public partial class PayRQCodePopup : UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// First open MainWindow, looked up once when the popup is constructed.
        /// </summary>
        private MainWindow _mainWindow = System.Windows.Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public PayRQCodePopup()
        {
            InitializeComponent();
        }

        private void ClickFinish(object sender, RoutedEventArgs e)
        {
            _mainWindow.ClosePayRQCodePopup();
            _mainWindow.CloseVip();
            _mainWindow.vip_OrderFinish();
        }

        private void CancelPay(object sender, RoutedEventArgs e)
        {
            _mainWindow.ClosePayRQCodePopup();
        }
    }
}
