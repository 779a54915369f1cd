/*
 * Shows a loading view whose message loadingText replaces by writing the given string straight
 * into tb_text.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using py;
using py.Utils;
using py.CkPlayer;
using TextBox = System.Windows.Controls.TextBox;
using ComboBox = System.Windows.Controls.ComboBox;
using Grid = System.Windows.Controls.Grid;
using py.FFmpeg;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace py.UserComponent.ToolsComponent
{
    public partial class Loading : UserControl
    {
        public Loading()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Call this on the UI thread, since it sets a control property directly.
        /// </summary>
        public async void loadingText(string text)
        {
            this.tb_text.Text = text;
        }

    }
}
