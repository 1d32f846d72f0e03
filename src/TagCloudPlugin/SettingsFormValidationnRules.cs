/*
 * Validation rules for numeric fields on the settings form. Each rule parses the text as an
 * integer and checks it against the inclusive MinValue and MaxValue bounds. The two tag size rules
 * also compare the value with the opposite size stored in TCSettings. Any failure shows a modal
 * message box and then returns an invalid result carrying the same text.
 */
using System.Windows;
using System.Windows.Controls;
using Evderen.PExplorer.TagCloudPlugin.Properties;

namespace Evderen.PExplorer.TagCloudPlugin
{
    /// <summary>
    /// Accepts text that parses as an integer within MinValue and MaxValue inclusive; with bounds 1
    /// and 10, "10" passes, while "11", "abc" and empty text fail with the range message.
    /// </summary>
    public class NumericValidationRule : ValidationRule
    {
        public NumericValidationRule() : base() { }

        /// <summary>
        /// Both bounds default to 0 when not set, in which case only "0" passes.
        /// </summary>
        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            // The message is built up front, so a parse failure and an out-of-range value report
            // the same range text.
            string errorMessage = string.Format("Please enter value between {0} and {1}", MinValue, MaxValue);
            string strValue = value.ToString();

            int val;
            // Is a number
            if (!int.TryParse(strValue, out val))
            {
                return ReturnFalse(errorMessage);
            }

            // Is in min and max range
            if (val < MinValue)
            {
                return ReturnFalse(errorMessage);
            }
            if (val > MaxValue)
            {
                return ReturnFalse(errorMessage);
            }

            // valid result
            return ValidationResult.ValidResult;
        }

        /// <summary>
        /// Every failed Validate call blocks on this dialog until the user dismisses it, then
        /// returns the invalid result.
        /// </summary>
        private ValidationResult ReturnFalse(string error)
        {
            MessageBox.Show(error, "Invalid value", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return new ValidationResult(false, error);
        }
    }

    /// <summary>
    /// Applies the same range check, then requires the value to be at least the saved minimal tag
    /// size.
    /// </summary>
    public class MaxTagSize : ValidationRule
    {
        public MaxTagSize() : base() { }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string errorMessage = string.Format("Please enter value between {0} and {1}", MinValue, MaxValue);
            string strValue = value.ToString();

            int val;
            // Is a number
            if (!int.TryParse(strValue, out val))
            {
                return ReturnFalse(errorMessage);
            }

            // Is in min and max range
            if (val < MinValue)
            {
                return ReturnFalse(errorMessage);
            }
            if (val > MaxValue)
            {
                return ReturnFalse(errorMessage);
            }

            // The comparison uses the stored TCSettings value, not the minimal field's current
            // text; with bounds 1 to 100 and a saved minimum of 20, entering 10 passes the range
            // check but fails here.
            if (val < TCSettings.Default.TCMinTagSize)
            {
                return ReturnFalse("Maximal size should be greater or equal to minimal");
            }
            // valid result
            return ValidationResult.ValidResult;
        }

        private ValidationResult ReturnFalse(string error)
        {
            MessageBox.Show(error, "Invalid value", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return new ValidationResult(false, error);
        }
    }

    /// <summary>
    /// Mirror of the maximal rule: after the range check, the value must not exceed the saved
    /// maximal tag size.
    /// </summary>
    public class MinTagSize : ValidationRule
    {
        public MinTagSize() : base() { }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string errorMessage = string.Format("Please enter value between {0} and {1}", MinValue, MaxValue);
            string strValue = value.ToString();

            int val;
            // Is a number
            if (!int.TryParse(strValue, out val))
            {
                return ReturnFalse(errorMessage);
            }

            // Is in min and max range
            if (val < MinValue)
            {
                return ReturnFalse(errorMessage);
            }
            if (val > MaxValue)
            {
                return ReturnFalse(errorMessage);
            }

            // With a saved maximum of 50, entering 60 fails here even when the range allows up to
            // 100.
            if (val > TCSettings.Default.TCMaxTagSize)
            {
                return ReturnFalse("Minimal size should be less or equal to maximal");
            }
            // valid result
            return ValidationResult.ValidResult;
        }

        private ValidationResult ReturnFalse(string error)
        {
            MessageBox.Show(error, "Invalid value", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            return new ValidationResult(false, error);
        }
    }
}
