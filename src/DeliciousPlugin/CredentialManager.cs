/*
 * The one saved del.icio.us account: the user name and, when the user lets it be kept, the
 * password, in a file of the user's application data. The password is encrypted for the current
 * Windows user (DPAPI); an empty password is stored as empty.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Evderen.PExplorer.Core.Util;

namespace Evderen.PExplorer.DeliciousPlugin
{
    static class CredentialManager
    {
        internal static string FilePath = Path.Combine(FileUtility.GetUserPath(), "delicious.credential");

        public class Credential
        {
            public string Username { get; private set; }
            public string Password { get; private set; }

            public Credential(string username, string password)
            {
                Username = username;
                Password = password;
            }
        }

        /// <returns>the saved account, or null when none is saved</returns>
        public static Credential GetUserCredential()
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }
            string[] lines = File.ReadAllLines(FilePath);
            string password = "";
            if (lines.Length > 1 && lines[1] != "")
            {
                password = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(lines[1]), null, DataProtectionScope.CurrentUser));
            }
            return new Credential(lines[0], password);
        }

        /// <summary>Replaces the saved account.</summary>
        public static void SaveCredentials(string username, string password)
        {
            string stored = "";
            if (!string.IsNullOrEmpty(password))
            {
                stored = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(password), null, DataProtectionScope.CurrentUser));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllLines(FilePath, new[] { username, stored });
        }
    }
}
