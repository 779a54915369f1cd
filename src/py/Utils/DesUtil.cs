/*
 * Encrypts UTF-8 text with DES in ECB mode and PKCS7 padding, producing and accepting Base64
 * ciphertext. The key string's UTF-8 bytes are used directly as the DES key, so they must be 8
 * bytes long or setting Key throws.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace py.Utils
{
    public class DesUtil
    {
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="text">需要加密的明文</param>
        /// <returns>加密后的密文</returns>
        public static string Encrypt(string text, string Key)
        {
            string sKey = Key;
            //设置8位秘钥
            DESCryptoServiceProvider desCryptoServiceProvider = new DESCryptoServiceProvider();
            desCryptoServiceProvider.Mode = CipherMode.ECB;
            desCryptoServiceProvider.Padding = PaddingMode.PKCS7;
            // Unlike AesUtil, the key is neither padded nor truncated, so a 7- or 9-byte key
            // throws here, outside any catch.
            desCryptoServiceProvider.Key = Encoding.UTF8.GetBytes(sKey);
            ICryptoTransform transform = desCryptoServiceProvider.CreateEncryptor();
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);
            cs.Write(bytes, 0, bytes.Length);
            cs.FlushFinalBlock();
            // Closing the CryptoStream also closes ms, but MemoryStream.ToArray still returns the
            // contents of a closed stream.
            cs.Close();
            return Convert.ToBase64String(ms.ToArray());
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="ciphertext">密文数据</param>
        /// <returns>解密后的明文</returns>
        public static string Decrypt(string ciphertext, string Key)
        {
            string sKey = Key;
            SymmetricAlgorithm desCryptoServiceProvider = new DESCryptoServiceProvider();
            desCryptoServiceProvider.Mode = CipherMode.ECB;
            desCryptoServiceProvider.Padding = PaddingMode.PKCS7;
            desCryptoServiceProvider.Key = Encoding.UTF8.GetBytes(sKey);
            // The IV is passed in but ignored in ECB mode.
            ICryptoTransform cTransform = desCryptoServiceProvider.CreateDecryptor(desCryptoServiceProvider.Key, desCryptoServiceProvider.IV);
            MemoryStream ms;
            CryptoStream cs;
            try
            {
                byte[] inputByteArray = Convert.FromBase64String(ciphertext);
                ms = new MemoryStream();
                cs = new CryptoStream(ms, cTransform, CryptoStreamMode.Write);
                //将field转化成UTF-8形式的byte数组
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                //将数据冲掉
                cs.FlushFinalBlock();
            }
            catch (Exception)
            {
                // Bad Base64, a wrong key or bad padding all yield the literal string "error"
                // instead of an exception; UserInfo passes this value on to its callers.
                return "error";
            }
            cs.Close();
            return Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
