/*
 * Encrypts and decrypts strings with TripleDES in ECB mode, using a 24-byte key built from the MD5
 * digest of a passphrase. Text is handled as UTF-8 and ciphertext as Base64. Both methods build
 * the key the same way, so only the same passphrase reverses a ciphertext, and both turn any
 * exception into an empty string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZALNERA.SSO.Utility.Helpers
{
    public static class TripleDESHelper
    {
        /// <summary>
        /// 3DES加密
        /// </summary>
        /// <param name="strToEncrypt">源字符串</param>
        /// <param name="strKey">密钥</param>
        /// <returns></returns>
        public static string Encrypt(string strToEncrypt, string strKey)
        {
            try
            {
                TripleDESCryptoServiceProvider objDES = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider objMD5 = new MD5CryptoServiceProvider();
                byte[] byteHash, byteBuff;

                byteHash = new byte[24];

                // Bytes 0–3 and 20–23 stay zero and the 16-byte MD5 digest fills bytes 4–19,
                // giving the 24-byte key TripleDES needs; Decrypt must copy the digest to the same
                // offset.
                Array.Copy(objMD5.ComputeHash(Encoding.UTF8.GetBytes(strKey)), 0, byteHash, 4, 16);
                objMD5 = null;
                objDES.Key = byteHash;
                // ECB uses no IV, so the key alone decrypts the output; padding stays at the
                // provider's PKCS7 default, which matches Decrypt.
                objDES.Mode = CipherMode.ECB;

                byteBuff = Encoding.UTF8.GetBytes(strToEncrypt);
                byte[] by = objDES.CreateEncryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length);
                objDES = null;
                return Convert.ToBase64String(by);
            }
            catch (Exception)
            {
                // A null key or null text makes GetBytes throw, which ends up here.
                return string.Empty;
            }
        }

        /// <summary>
        /// 3DES解密
        /// </summary>
        /// <param name="strEncrypted">加密字符串</param>
        /// <param name="strKey">密钥</param>
        /// <returns></returns>
        public static string Decrypt(string strEncrypted, string strKey)
        {
            try
            {
                TripleDESCryptoServiceProvider objDES = new TripleDESCryptoServiceProvider();
                MD5CryptoServiceProvider objMD5 = new MD5CryptoServiceProvider();
                byte[] byteHash, byteBuff;

                byteHash = new byte[24];

                Array.Copy(objMD5.ComputeHash(Encoding.UTF8.GetBytes(strKey)), 0, byteHash, 4, 16);
                objMD5 = null;

                objDES.Key = byteHash;
                objDES.Mode = CipherMode.ECB;
                objDES.Padding = PaddingMode.PKCS7;

                byteBuff = Convert.FromBase64String(strEncrypted);
                string strDecrypted = Encoding.UTF8.GetString(objDES.CreateDecryptor().TransformFinalBlock(byteBuff, 0, byteBuff.Length));
                objDES = null;
                return strDecrypted;
            }
            catch (Exception)
            {
                // Invalid Base64 or a wrong key (usually a PKCS7 padding failure) lands here, so
                // an empty result can mean either a failure or an empty plaintext.
                return string.Empty;
            }
        }
    }
}
