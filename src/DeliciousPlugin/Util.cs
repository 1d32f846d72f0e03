using System;
using System.Collections.Generic;
using System.Linq;
using Evderen.PExplorer.Collections;
using Gajatko.IniFiles;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Evderen.PExplorer.FrontendPlugin;
using Microsoft.Win32;
using System.Windows;
using Evderen.PExplorer.Core.Util;


namespace Evderen.PExplorer.DeliciousPlugin
{
    static class Util
    {
        
        public static IniFileValue GetValue(List<IniFileElement> section, string key)
        {
            return PLinq.FirstOrDefault(section, x => x is IniFileValue && (x as IniFileValue).Key == key) as IniFileValue;
        }

        public static List<string> ParseTags(string tagsStr)
        {
            MatchCollection ms = Regex.Matches(tagsStr, @"[^\s]+");
            List<string> tags = new List<string>();
            foreach (Match m in ms)
            {
                if (!tags.Contains(m.Value))
                {
                    tags.Add(m.Value);
                }
            }
            return tags;
        }

        public static string TagsToString(IEnumerable<string> tags)
        {
            string tagStr = "";
            foreach (string tag in tags)
            {
                tagStr += " " + tag;
            }
            return tagStr.TrimStart(' ');
        }


        public static string ToDeliciousFormatDate(DateTime dt)
        {
            /* The delicious Date-Time format is:
             * 2006-03-04T21:11:16Z 
             * Value      Info
             * yyyy       Year, zero-padded to four digits
             * MM         Month, zero-padded to two digits
             * dd         Day, zero-padded to two digits
             * 
             * T          All letters must be upper case. Literal "T", required in some cases.
             * 
             * HH         Hour, zero-padded to two digits, in 24 hour notation
             * mm         Minutes, zero-padded to two digits
             * ss         Seconds, zero-padded to two digits
             * 
             * Z          All letters must be upper case. Literal "Z", for time format UTC.
             */
            const string format = "yyyy-MM-ddTHH:mm:ssZ";
            return dt.ToUniversalTime().ToString(format, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
