/*
 * Hosts the membership benefits popup. Clicking its close image finds the app's MainWindow among
 * the open windows and asks it to hide the popup.
 */
using py.Utils;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace py.UserComponent
{
    /// <summary>
    /// VipRightView.xaml 的交互逻辑
    /// </summary>
    public partial class VipRightView : UserControl
    {
        public VipRightView()
        {
           
            InitializeComponent();
        }
        private void Close(object sender, RoutedEventArgs e)
        {
            // The window is looked up on every click instead of being stored, so the search always
            // runs against the windows open at that moment.
            MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
            _mainWindow.CloseVipRight();
        }
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    
    }

}
