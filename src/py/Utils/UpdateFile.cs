/*
 * Lets the user pick a music or video file, uploads it to OSS, and returns the file's display name
 * and its presigned URL.
 */
using py.Common;
using System;
using System.Collections.Generic;
using System.Windows;

namespace py.Utils
{
    internal class UpdateFile
    {
        public static Dictionary<string, string> UpdateSingleType(string Type)
        {
            // "FileNameIsNo" marks a cancelled dialog; in that case the result has no FileUrl key.
            Dictionary<string, string> parameter = new()
            {
                { "FileName", "FileNameIsNo" }
            };
            string targetName = "-选择音乐";
            string fileType = "music";
            // Only "mp4" counts as video; every other type is stored under music.
            if (Type.Equals("mp4"))
            {
                targetName = "-选择视频";
                fileType = "video";
            }
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "培音" + targetName,
                RestoreDirectory = true,   //设置保存时是否要还原当前目录
                Multiselect = true,
                Filter = Type + "文件|*." + Type,

            };
            if (dialog.ShowDialog().Value)
            {
                // Only dialog.FileName is uploaded.
                string uploadPath = dialog.FileName;
                string fileName = uploadPath.Substring(uploadPath.LastIndexOf("\\") + 1);
                DateTime time = System.DateTime.Now;
                var yearPath = time.Year + "/" + time.Month + "/" + time.Day + "/" + APP.UserId;
                // The key has the form web2/<music|video>/<year>/<month>/<day>/<user id>/<32-hex
                // guid>.<type>; month and day are not zero-padded, and the guid keeps keys
                // distinct for files with the same name.
                var objectName = "web2/" + fileType + "/" + yearPath + "/" + Guid.NewGuid().ToString("N") + "." + Type;
                // The upload runs synchronously; a failure is rethrown by AliyunOssUtil and
                // propagates out of this method.
                var uri = AliyunOssUtil.upload(objectName, uploadPath);
                // Keeps the name up to the first dot: "my.song.mp3" becomes "my".
                parameter["FileName"] = fileName.Split('.')[0];
                parameter["FileUrl"] = uri.ToString();
            }
            return parameter;
        }
    }
}
