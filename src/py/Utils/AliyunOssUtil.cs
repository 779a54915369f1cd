/*
 * Uploads a local file to an Aliyun OSS bucket and returns a presigned URL to the stored object,
 * with a loading dialog covering the window while it runs. The dialog calls go through the
 * application dispatcher, so upload can run on a background thread. The upload itself is
 * synchronous and blocks its caller.
 */
using Aliyun.OSS;
using System;
using System.Windows;

namespace py.Utils
{
    public static class AliyunOssUtil
    {
        public static string bucketName = "webtts";
        const string accessKeyId = "YOUR_ACCESS_KEY_ID";
        const string accessKeySecret = "YOUR_ACCESS_KEY_SECRET";
        const string endpoint = "oss-cn-qingdao.aliyuncs.com";
        public static Uri upload(string objectName, string localFilename)
        {
            Uri uri;
            try
            {
                //打开loadingUpload对话框，遮盖所有界面
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogUtil.ShowLoadingUploadDialog();
                });
                var ossClient = new OssClient(endpoint, accessKeyId, accessKeySecret);
                ossClient.PutObject(bucketName, objectName, localFilename);
                // No expiry is passed, so the SDK's default applies to the signed link.
                uri = ossClient.GeneratePresignedUri(bucketName, objectName);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogUtil.CloseLoadingUploadDialog();
                });
            }
            catch (Exception ex)
            {
                // On failure the dialog is closed first so the UI is not left covered, then the
                // full exception is shown and rethrown to the caller.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    DialogUtil.CloseLoadingUploadDialog();
                });
                MessageBox.Show(ex.ToString());
                throw;
            }
            return uri;
        }
    }
}
