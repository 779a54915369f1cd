// Stand-in for the Aliyun OSS SDK: an object store in a local folder, with the three calls
// Utils/AliyunOssUtil.upload makes. The folder is the OSS_ROOT environment variable
// (default: "oss" under the temp folder); an object is kept at <root>/<bucket>/<key>.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class OssClient
    {
        static readonly string Root = Environment.GetEnvironmentVariable("OSS_ROOT") ?? Path.Combine(Path.GetTempPath(), "oss");

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
        }

        /// <summary>Copies the file to the store; a missing file throws FileNotFoundException.</summary>
        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            string target = Path.Combine(Root, bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(fileToUpload, target, true);
        }

        /// <summary>The file: URI of the stored copy.</summary>
        public Uri GeneratePresignedUri(string bucketName, string key)
        {
            return new Uri(Path.GetFullPath(Path.Combine(Root, bucketName, key)));
        }
    }
}
