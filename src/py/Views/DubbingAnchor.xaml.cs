/*
 * Code-behind for an anchor-picking dialog that sets a new AnchorViewModel as its data context and
 * handles clicks on list items. Each handler reads the clicked element's DataContext as either a
 * DubbingAnchorModel or a DubbingAnchorSampleModel. Audition handlers play the item's url through
 * the shared NAudioPlayerUtil instance. Use handlers store the item in a static Send field and
 * then ask the main window to close the dialog. Favourite handlers pass the item to the view
 * model.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using py.Common;
using py.Models;
using py.Utils;

namespace py.Views
{
    /// <summary>
    /// 配音
    /// </summary>
    public partial class DubbingAnchor : UserControl
    {
        /// <summary>
        /// Found once, when the control is created, by scanning the application's open windows, and
        /// null if no MainWindow is open at that moment.
        /// </summary>
        private MainWindow _mainWindow = Application.Current.Windows.Cast<Window>().FirstOrDefault(window => window is MainWindow) as MainWindow;
        public DubbingAnchor()
        {
            InitializeComponent();
            this.SizeChanged += DubbingAnchor_SizeChanged;
            this.DataContext = new AnchorViewModel();
        }
        /// <summary>
        /// 变化时随之变化的属性
        /// </summary>
        private void DubbingAnchor_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = this.ActualWidth;
            double height = this.ActualHeight;
            // Keeps the inner root proportional to the control; for example, a 1000 by 800 control
            // gives a 690 by 544 root.
            dubbingAnchorRoot.Width =  width * 0.69;
            dubbingAnchorRoot.Height = height * 0.68;
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Closes through DialogUtil, not through the main window that the use handlers call.
            DialogUtil.CloseAnchorDialog();
        }
        /// <summary>
        /// 试听
        /// </summary>
        private void NonEmotionalAnchor_Audition(object sender, MouseButtonEventArgs e)
        {
            DubbingAnchorModel item = (sender as FrameworkElement).DataContext as DubbingAnchorModel;
            NAudioPlayerUtil.Instance.Play(item.url, false);
        }
        /// <summary>
        /// 使用
        /// </summary>
        private async void NonEmotionalAnchor_Use(object sender, MouseButtonEventArgs e)
        {
            // The chosen item is stored before the dialog is closed, so Send already holds it
            // while closing runs.
            Delegate_DubbingAnchor.Send = (sender as FrameworkElement).DataContext as DubbingAnchorModel;
            _mainWindow.CloseDubbingAnchor();
        }
        /// <summary>
        /// 试听
        /// </summary>
        private void EmotionalAnchor_Audition(object sender, RoutedEventArgs e)
        {
            DubbingAnchorSampleModel item = (sender as FrameworkElement).DataContext as DubbingAnchorSampleModel;
            NAudioPlayerUtil.Instance.Play(item.url, false);
        }
        /// <summary>
        /// 使用
        /// </summary>
        private void EmotionalAnchor_Use(object sender, RoutedEventArgs e)
        {
            Delegate_DubbingAnchorSample.Send = (sender as FrameworkElement).DataContext as DubbingAnchorSampleModel;
            _mainWindow.CloseDubbingAnchor();
        }
        /// <summary>
        /// 收藏
        /// </summary>
        private void Collection(object sender, RoutedEventArgs e)
        {
            DubbingAnchorModel item = (sender as FrameworkElement).DataContext as DubbingAnchorModel;
            (this.DataContext as AnchorViewModel).Collection(item);
        }
        /// <summary>
        /// 取消收藏
        /// </summary>
        private void NonCollection(object sender, RoutedEventArgs e)
        {
            DubbingAnchorModel item = (sender as FrameworkElement).DataContext as DubbingAnchorModel;
            (this.DataContext as AnchorViewModel).CancelCollection(item);
        }
    }
}
