/*
 * Downloads a file synchronously to fileName and returns that name combined with the application
 * base directory. Path.Combine returns a rooted fileName unchanged, and download errors propagate
 * to the caller.
 */
using System;
using System.IO;
using System.Net;

namespace py.Utils
{
    public class DownloadImage
    {
        public static string DownloadUserHeadImage(string imageUrl, string fileName)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(imageUrl, fileName);
            }
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName);
        }
    }
}
