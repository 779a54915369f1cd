/*
 * Button handlers for the payment QR popup, which delegate to the main window. Finishing closes
 * the popup and the VIP view, then calls vip_OrderFinish, in that order; cancelling only closes
 * the popup.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace py.UserComponent
{
    /// <summary>
    /// PayRQCodePopup.xaml 的交互逻辑
    /// </summary>
    public partial class PayRQCodePopup : UserControl
    {
        // 获取主窗体引用
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public PayRQCodePopup()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 充值完成，显示充值确认弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickFinish(object sender, RoutedEventArgs e)
        {
            // The popup is closed before the VIP view, and the order-finish step runs last.
            _mainWindow.ClosePayRQCodePopup();
            _mainWindow.CloseVip();
            _mainWindow.vip_OrderFinish();


        }


        /// <summary>
        /// 充值行为取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelPay(object sender, RoutedEventArgs e)
        {
            _mainWindow.ClosePayRQCodePopup();
        }


    }
}
