#pragma warning disable CS8981

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;

namespace py.UserComponent
{
    public partial class LeftPopup : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        public LeftPopup()
        {
            InitializeComponent();
            version.Text = "1.2.2";
        }


        private void ShowAppletPopup(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
            showAppletPopup.IsOpen = true;
        }

        private void CloseShowAppletPopup(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
        }



        private void ShowPhonePopup(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            showPhonePopup.IsOpen = true;
        }

        private void CloseShowPhonePopup(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            showPhonePopup.IsOpen = false;
        }

        private void ShowSetPopup(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            showSetPopup.IsOpen = true;
        }

        private void CloseShowSetAppletPopup(System.Object sender, System.Windows.Input.MouseEventArgs e)
        {
            showSetPopup.IsOpen = false;
        }
    }
}
