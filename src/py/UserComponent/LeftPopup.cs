/*
 * Code-behind for a side panel that, when constructed, writes the current app version into a text
 * element and pairs mouse handlers that open and close three popups. The applet popup is closed
 * and then reopened on each show event, while the phone and settings popups just have IsOpen set
 * to true or false.
 */
#pragma warning disable CS8981

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using py.Common;

namespace py.UserComponent
{
    public partial class LeftPopup : UserControl
    {
        public LeftPopup()
        {
            InitializeComponent();
            version.Text = APP.CurrentVersion;
        }


        private void ShowAppletPopup(object sender, MouseEventArgs e)
        {
            // Closing first forces a full close-and-open cycle even when the popup already reports
            // itself open, so a repeated show event still re-opens it.
            showAppletPopup.IsOpen = false;
            showAppletPopup.IsOpen = true;
        }

        private void CloseShowAppletPopup(object sender, MouseEventArgs e)
        {
            showAppletPopup.IsOpen = false;
        }



        private void ShowPhonePopup(object sender, MouseEventArgs e)
        {
            showPhonePopup.IsOpen = true;
        }

        private void CloseShowPhonePopup(object sender, MouseEventArgs e)
        {
            showPhonePopup.IsOpen = false;
        }

        private void ShowSetPopup(object sender, MouseEventArgs e)
        {
            showSetPopup.IsOpen = true;
        }

        private void CloseShowSetAppletPopup(object sender, MouseEventArgs e)
        {
            showSetPopup.IsOpen = false;
        }
    }
}
