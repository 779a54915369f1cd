/*
 * Code-behind for a sample-text template picker. Clicking a template copies its content into the
 * static Delegate_Text.Send field and then asks the main window to close the picker, while the
 * close button only closes it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using py.Common;
using py.Models;

namespace py.Views
{
    /// <summary>
    /// 范文模板
    /// </summary>
    public partial class SampleTemplate : UserControl
    {
        /// <summary>
        /// Looked up among the open windows at construction, and null if no MainWindow exists at
        /// that moment.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public SampleTemplate()
        {
            InitializeComponent();
            this.DataContext = new CommonViewModel();
        }

        private void ChooseTemplate(object sender, MouseButtonEventArgs e)
        {
            Delegate_Text.Send = ((sender as FrameworkElement).DataContext as TemplateModel).content;
            _mainWindow.CloseSampleTemplate();
        }

        private void CloseTemplatePopup(object sender, RoutedEventArgs e)
        {
            _mainWindow.CloseSampleTemplate();
        }
    }
}
