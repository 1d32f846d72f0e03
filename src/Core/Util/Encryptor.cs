using System;
using System.Text;
using System.Security.Cryptography;

namespace Evderen.PExplorer.Core.Util
{
    /// <summary>
    /// This class is used for encryption using TripleDES with ECB mode
    /// and PCKS7 padding. It provides static methods for 
    /// encrypting and decrypting strings.
    /// </summary>
    public static class Encryptor
    {
        #region Public methods
        /// <summary>Encrypts a string with a pre-defined key</summary>
        /// <param name="text">The string to encrypt</param>
        /// <returns>Encrypted string</returns>
        public static string Encrypt(string text)
        {
            // Convert the string to an array of bytes.
            Byte[] data = System.Text.Encoding.UTF8.GetBytes(text);

            // Hash the key string with MD5.
            MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
            Byte[] key = md5CSP.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s_iWillProtectYou));

            // Instantiate a new TripleDES CryptoServiceProvider.
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            // Assign key value, electronic code book (ECB) mode, and PKCS7 padding.
            tdes.Key = key;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            // Create the encryptor, and define an array to receive the results.
            ICryptoTransform des = tdes.CreateEncryptor();
            Byte[] results = des.TransformFinalBlock(data, 0, data.Length);

            // Clear the provider.
            tdes.Clear();

            // Encode and return the encrypted string.
            return Convert.ToBase64String(results, 0, results.Length);
        }

        /// <summary>Decrypts a string with a pre-defined key</summary>
        /// <param name="encText">The string to decrypt</param>
        /// <returns>Decrypted string</returns>
        public static string Decrypt(string encText)
        {
            // Convert the Base64 encoded string to an array of bytes.
            Byte[] data = Convert.FromBase64String(encText);

            // Hash the key string with MD5.
            MD5CryptoServiceProvider md5CSP = new MD5CryptoServiceProvider();
            Byte[] key = md5CSP.ComputeHash(System.Text.Encoding.UTF8.GetBytes(s_iWillProtectYou));

            // Instantiate a new TripleDES CryptoServiceProvider.
            TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();

            // Assign key value, electronic code book (ECB) mode, and PKCS7 padding.
            tdes.Key = key;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            // Create the decryptor, and define an array to receive the results.
            ICryptoTransform des = tdes.CreateDecryptor();
            Byte[] results = des.TransformFinalBlock(data, 0, data.Length);

            // Clear the provider.
            tdes.Clear();

            // Decode and return the decrypted string.
            return System.Text.Encoding.UTF8.GetString(results);
        }
        //------------------------------ End of Public Methods ------------------------------
        #endregion

        private static string s_iWillProtectYou = "<ENCRYPTION_KEY>";
    }
}
