/*
 * Decrypts a Base64 string with AES in CBC mode with PKCS7 padding, using a key and IV built from
 * fixed UTF-8 strings, and returns the UTF-8 plaintext. Null or empty input and any failure, such
 * as bad Base64, wrong key length or bad padding, yield an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FentaLia.Utils
{
    internal class Encrypt
    {
        /// <summary>
        /// AES 解密
        /// </summary>
        /// <param name="decryptStr"></param>
        /// <returns></returns>
        public static string DecryptStr(string decryptStr)
        {
            if (string.IsNullOrEmpty(decryptStr))
            {
                return "";
            }
            string decrypt = string.Empty;
            try
            {
                byte[] encryptBytes = Convert.FromBase64String(decryptStr);
                var aes = new RijndaelManaged
                {
                    Key = Encoding.UTF8.GetBytes("YOUR_32_BYTE_AES_KEY_PLACEHOLDER"), // 密钥
                    IV = Encoding.UTF8.GetBytes("YOUR_16B_IV_HERE"),             // 偏移向量
                    Mode = CipherMode.CBC, // 加密模式 ECB/CBC/CFB/OFB
                    Padding = PaddingMode.PKCS7, // 填充模式 ANSIX923/ISO10126/None/PKCS7/Zeros
                    BlockSize = 128 // Block 大小
                };

                // 解密操作
                ICryptoTransform cryptoTransform = aes.CreateDecryptor();
                // TransformFinalBlock decrypts the whole buffer at once and strips the padding.
                // Input not a multiple of 16 bytes, or with invalid padding, throws and ends in
                // the empty result.
                byte[] returnBytes = cryptoTransform.TransformFinalBlock(encryptBytes, 0, encryptBytes.Length);
                decrypt = Encoding.UTF8.GetString(returnBytes);
            }
            catch (Exception)
            {
                decrypt = "";
            }
            return decrypt;
        }
    }
}
