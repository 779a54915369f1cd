/*
 * Panel whose close button hands off to the open MainWindow's CloseEquity.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace py.UserComponent
{
    /// <summary>
    /// Equity.xaml 的交互逻辑：会员权益面板
    /// </summary>
    public partial class Equity : UserControl
    {

        /// <summary>
        /// Looked up once, when the control is built; it is null if no MainWindow is open then.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;

        public Equity()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 关闭会员权益面板
        /// </summary>
        private void CloseEquity(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseEquity();
        }

    }
}
