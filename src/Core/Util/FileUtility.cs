using System;
using System.IO;
using System.Configuration;

namespace Evderen.PExplorer.Core.Util {
    public class FileUtility {
        static readonly string fileUriPrefix = "file://";

        public static string GetFileName(string uri) {
            string file = uri;
            if (file.StartsWith(fileUriPrefix))
                file = file.Replace(fileUriPrefix, "");
            return file;
        }

        public static string MakeFileUri(string path) {
            // An already-prefixed path is returned unchanged, so calling this twice adds the
            // prefix only once.
            if (path.StartsWith(fileUriPrefix))
                return path;
            return fileUriPrefix + path;
        }

        public static string GetAppdataPath() {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // Falls back from local application data to USERPROFILE and then to the temp folder;
            // an unset variable gives null, which Directory.Exists treats as missing.
            if (!Directory.Exists(path))
                path = Environment.GetEnvironmentVariable("USERPROFILE");   // Use User's home directory
            if (!Directory.Exists(path))
                path = Path.GetTempPath();      // Use System's TEMP folder!

            string appName = "EVDEREN";
            path = Path.Combine(path, appName);
            // The EVDEREN folder is created on any call that finds it missing; the logs and user
            // subfolders below are only combined into paths, never created.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            path = Path.GetFullPath(path);

            return path;
        }

        public static string GetLogsPath() {
            return Path.Combine(GetAppdataPath(), "logs");
        }

        public static string GetUserPath() {
            return Path.Combine(GetAppdataPath(), "user");
        }

        public static string GetUserIniPath() {
            return Path.Combine(GetUserPath(), "user.ini");
        }

        public static string GetConfigFilePath() {
            // Returns the path of the per-user local configuration file for the running
            // executable.
            Configuration Conf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            return Conf.FilePath;
        }
    }
}
