/*
 * Converts between DateTime values and Unix timestamps in whole seconds from the epoch; the epoch
 * is built as a DateTime of unspecified kind.
 */
using System;

namespace Evderen.PExplorer.Core.Util {
    public class DateTimeUtility {

        public static DateTime UnixToDateTime(int timestamp) {
            DateTime unixStartDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return unixStartDate.AddSeconds(timestamp);
        }

        public static DateTime UnixToDateTime(string timestamp) {
            // Null or empty text, and any text Int32.Parse rejects, give DateTime.MinValue instead
            // of an exception.
            if (String.IsNullOrEmpty(timestamp))
                return DateTime.MinValue;
            try {
                int stamp = Int32.Parse(timestamp);
                return UnixToDateTime(stamp);
            }
            catch (Exception ex) {
                Logging.Info(ex, timestamp);
            }
            return DateTime.MinValue;
        }

        public static int DateTimeToUnix(DateTime date) {
            DateTime unixStartDate = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            // Fractional seconds are truncated toward zero, and the date's Kind is ignored;
            // checked makes results outside the Int32 range throw OverflowException.
            return checked((int)((date - unixStartDate).TotalSeconds));
        }
    }
}
