/*
 * Converts between the six sort modes and their display strings, the same strings
 * ServerCloudSettings reads from stored settings. The two methods are exact inverses, so
 * ModeToString followed by StringToMode returns the original mode.
 */
using System;

namespace Evderen.PExplorer.TagCloudPlugin.CloudPluginBase.Utils
{
    public static class SortOrder{
        public enum Mode { AlphUp, AlphDown, FreqUp, FreqDown, DateUp, DateDown }

        public static Mode StringToMode(string s)
        {
            // Matching is exact and case-sensitive; any other text, null included, falls to
            // default and throws.
            switch (s)
            {
                case "Alphabetical Up":
                    return Mode.AlphUp;
                case "Alphabetical Down":
                    return Mode.AlphDown;
                case "Frequency Up":
                    return Mode.FreqUp;
                case "Frequency Down":
                    return Mode.FreqDown;
                case "Date Up":
                    return Mode.DateUp;
                case "Date Down":
                    return Mode.DateDown;
                default:
                    throw new Exception("No corresponding mode found");
            }
        }

        public static string ModeToString(Mode m)
        {
            switch (m)
            {
                case Mode.AlphUp:
                    return "Alphabetical Up";
                case Mode.AlphDown:
                    return "Alphabetical Down";
                case Mode.FreqUp:
                    return "Frequency Up";
                case Mode.FreqDown:
                    return "Frequency Down";
                case Mode.DateUp:
                    return "Date Up";
                case Mode.DateDown:
                    return "Date Down";
                // Reached only for values cast from integers outside the six defined members.
                default:
                    throw new Exception("No corresponding mode found");
            }
        }
    }
}
