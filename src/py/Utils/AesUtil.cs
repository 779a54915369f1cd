/*
 * Encrypts and decrypts byte arrays with AES (RijndaelManaged at its default 128-bit block), plus
 * string wrappers that take UTF-8 text and Base64 ciphertext. Both byte methods derive a 16-byte
 * key and IV from strings in the same way, so Encrypt and Decrypt given the same strings, mode and
 * padding round-trip. Crypto failures are caught and reported as null, which the string wrappers
 * turn into "".
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace py.Utils
{
    public class AesUtil
    {
        public static byte[] Encrypt(AesModel aesModel)
        {
            // 转Key
            byte[] key = new byte[16];
            // The key string is padded with spaces to 16 characters and its UTF-8 bytes are cut to
            // 16; for example, "abc" becomes "abc" plus 13 spaces. A longer or multi-byte key
            // keeps only its first 16 bytes, and a null Key throws here, before the try.
            Array.Copy(Encoding.UTF8.GetBytes(aesModel.Key.PadRight(key.Length)), key, key.Length);

            byte[] iv = new byte[16];
            // The IV is built the same way, so an empty IV becomes 16 spaces; ECB mode does not
            // use it.
            Array.Copy(Encoding.UTF8.GetBytes(aesModel.IV.PadRight(iv.Length)), iv, iv.Length);

            RijndaelManaged rDel = new RijndaelManaged();
            // 参数Model
            rDel.Mode = aesModel.Mode;
            rDel.Padding = aesModel.Padding;
            // 填充Key
            rDel.Key = key;
            rDel.IV = iv;
            byte[] result = null;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, rDel.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(aesModel.Data, 0, aesModel.Data.Length);
                        // FlushFinalBlock writes the last padded block; reading ms before this
                        // call would miss it.
                        cs.FlushFinalBlock();
                        result = ms.ToArray();
                    }
                }
            }
            catch
            {
            }
            return result;
        }
        public static byte[] Decrypt(AesModel aesModel)
        {
            // 转Key
            byte[] key = new byte[16];
            Array.Copy(Encoding.UTF8.GetBytes(aesModel.Key.PadRight(key.Length)), key, key.Length);

            byte[] iv = new byte[16];
            Array.Copy(Encoding.UTF8.GetBytes(aesModel.IV.PadRight(iv.Length)), iv, iv.Length);

            RijndaelManaged rDel = new RijndaelManaged();
            // 参数Model
            rDel.Mode = aesModel.Mode;
            rDel.Padding = aesModel.Padding;
            // 填充Key
            rDel.Key = key;
            rDel.IV = iv;
            byte[] result = null;
            try
            {
                using (MemoryStream ms = new MemoryStream(aesModel.Data))
                {
                    using (CryptoStream cs = new CryptoStream(ms, rDel.CreateDecryptor(), CryptoStreamMode.Read))
                    {
                        using (MemoryStream msOut = new MemoryStream())
                        {
                            // Reads the plaintext in 1 MiB chunks until Read returns 0; a wrong
                            // key or bad padding throws during the read and leaves result null.
                            byte[] data = new byte[1024 * 1024];
                            // 实际读取长度
                            int readLen = 0;
                            while ((readLen = cs.Read(data, 0, data.Length)) > 0)
                            {
                                msOut.Write(data, 0, readLen);
                            }
                            result = msOut.ToArray();
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        public static string Encrypt(string data, string key, string iv = "")
        {
            byte[] aesData = Encoding.UTF8.GetBytes(data);
            // The string form always uses ECB with PKCS7, so the iv argument has no effect on its
            // output.
            byte[] result = Encrypt(new AesModel { Data = aesData, Key = key, IV = iv, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 });
            if (result == null)
            {
                return "";
            }
            return Convert.ToBase64String(result);
        }
        public static string Decrypt(string data, string key, string iv = "")
        {
            // Invalid Base64 throws here, outside the byte method's catch, so it reaches the
            // caller instead of returning "".
            byte[] dataBase64 = Convert.FromBase64String(data);
            byte[] result = Decrypt(new AesModel { Data = dataBase64, Key = key, IV = iv, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 });
            if (result == null)
            {
                return "";
            }
            return Encoding.UTF8.GetString(result);
        }

        /// <summary>
        /// Carries the inputs of one call; Key and IV must be non-null strings.
        /// </summary>
        public class AesModel
        {
            public byte[] Data { get; set; }
            public string Key { get; set; }
            public string IV { get; set; }
            public CipherMode Mode { get; set; }
            public PaddingMode Padding { get; set; }
        }
    }
}
