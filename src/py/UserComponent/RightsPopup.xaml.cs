/*
 * Code-behind for a popup whose only behaviour is its close handler, which asks the first open
 * MainWindow, found once when the control is built, to close it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace py.UserComponent
{
    /// <summary>
    /// RightsPopup.xaml 的交互逻辑
    /// </summary>
    public partial class RightsPopup : UserControl
    {

        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public RightsPopup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 关闭VIP面板
        /// </summary>
        private void CloseRightsPopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseRightsPopup();

        }

    }
}
