/*
 * Static shortcuts that open and close the app's overlays (dubbing anchor, background music,
 * login, VIP, upload and general loading) by forwarding to MainWindow.Instance. The calls are not
 * marshalled to the UI thread, so code running elsewhere must wrap them in the dispatcher, as
 * AliyunOssUtil does. Each Show has a matching Close.
 */
namespace py.Utils
{
    public class DialogUtil
    {
        #region ShowDialog

        public static void ShowAnchorDialog()
        {
            MainWindow.Instance.ShowDubbingAnchor();
        }
        public static void CloseAnchorDialog()
        {
            MainWindow.Instance.CloseDubbingAnchor();
        }

        public static void ShowBackgroundMusicDialog()
        {
            MainWindow.Instance.ShowBackgroundMusic();
        }
        public static void CloseBackgroundMusicDialog()
        {
            MainWindow.Instance.CloseBackgroundMusic();
        }

        public static void ShowLoginDialog()
        {
            // The popup method takes two arguments, passed as null here because no UI event is
            // behind the call.
            MainWindow.Instance.ShowLoginPopup(null, null);
        }
        public static void CloseLoginDialog()
        {
            MainWindow.Instance.CloseLogin();
        }

        public static void ShowVipDialog()
        {
            MainWindow.Instance.ShowVipPopup(null, null);
        }
        public static void CloseVipDialog()
        {
            MainWindow.Instance.CloseVip();
        }

        public static void ShowLoadingUploadDialog()
        {
            MainWindow.Instance.ShowLoadingUpload();
        }
        public static void CloseLoadingUploadDialog()
        {
            MainWindow.Instance.CloseLoadingUpload();
        }

        public static void ShowLoadingDialog()
        {
            MainWindow.Instance.ShowLoading();
        }
        public static void CloseLoadingDialog()
        {
            MainWindow.Instance.CloseLoading();
        }
        #endregion

    }
}
