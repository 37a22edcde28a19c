/*
 * Encrypts and decrypts UTF-8 strings with DES, using a fixed IV and a key supplied by the caller,
 * and passes ciphertext around as base64. A failure in either direction returns an empty string
 * instead of throwing. GetGuidKeys() builds a key that encodes an expiry time. It encrypts eight
 * random hex characters followed by a timestamp seven days ahead, using the DES_Key app setting as
 * the key. Its overload decrypts such a key back to that plain text.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace NorreLia.Net.LibClass
{
    public class DES
    {

        private static byte[] Keys = { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08 };
        /// <summary>
        /// If DES_Key is missing, or its UTF-8 form is not exactly 8 bytes, GetBytes or
        /// CreateEncryptor throws, and every GetGuidKeys call then returns "".
        /// </summary>
        private static string keysTwo = ConfigurationManager.AppSettings["DES_Key"]; //8位
        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="encryptString">待加密的字符串</param>
        /// <param name="encryptKey">加密密钥,要求为8位</param>
        /// <returns>加密成功返回加密后的字符串，失败返回空串</returns>
        public static string EncryptDES(string encryptString, string encryptKey)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(encryptKey);
                byte[] rgbIV = Keys;
                byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
                DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, dCSP.CreateEncryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock pads and writes the last block; without it, the trailing partial
                // block would never reach mStream.
                cStream.FlushFinalBlock();
                return Convert.ToBase64String(mStream.ToArray());
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="decryptString">待解密的字符串</param>
        /// <param name="decryptKey">解密密钥,要求为8位,和加密密钥相同</param>
        /// <returns>解密成功返回解密后的字符串，失败返回空串</returns>
        public static string DecryptDES(string decryptString, string decryptKey)
        {
            try
            {
                byte[] rgbKey = Encoding.UTF8.GetBytes(decryptKey);
                byte[] rgbIV = Keys;
                // Input that is not valid base64 throws here. Ciphertext made with another key
                // typically fails the padding check at FlushFinalBlock. Both cases yield "".
                byte[] inputByteArray = Convert.FromBase64String(decryptString);
                DESCryptoServiceProvider DCSP = new DESCryptoServiceProvider();
                MemoryStream mStream = new MemoryStream();
                CryptoStream cStream = new CryptoStream(mStream, DCSP.CreateDecryptor(rgbKey, rgbIV), CryptoStreamMode.Write);
                cStream.Write(inputByteArray, 0, inputByteArray.Length);
                cStream.FlushFinalBlock();
                return Encoding.UTF8.GetString(mStream.ToArray());
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获取7Day的guidkey
        /// </summary>
        /// <returns></returns>
        public static string GetGuidKeys()
        {
            string guidKey = Guid.NewGuid().ToString("N"); //生成唯一KEY
            // The plain text is 8 hex characters plus a 19-character yyyy-MM-dd hh:mm:ss
            // timestamp, 27 bytes in all. That pads to 32 cipher bytes, giving a 44-character
            // base64 key.
            guidKey = guidKey.Substring(0, 8);
            string dataNow="";
            dataNow = DateTime.Now.AddDays(7).ToString("yyyy-MM-dd hh:mm:ss");
            guidKey = EncryptDES(guidKey + dataNow, keysTwo);
            return guidKey;
        }

        public static string GetGuidKeys(String guidkey)
        {
            // Returns the 27-character plain text for a key made by GetGuidKeys(), or "" if it
            // cannot be decrypted. This method does not compare the timestamp with the current
            // time.
            string openGuidKey = DecryptDES(guidkey, keysTwo);
            return openGuidKey;
        }
       
    }

}
