// Stand-in for the HandyControl library: Growl.Info (Api/Request.cs, failed request) and the
// ScrollViewer that Views/DubbingAnchor.xaml names as hc:ScrollViewer.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    public static class Growl
    {
        /// <summary>Shows the message in a message box; the token (a Growl panel) has no meaning here.</summary>
        public static void Info(string message, string token)
        {
            MessageBox.Show(message);
        }
    }

    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
    }
}
