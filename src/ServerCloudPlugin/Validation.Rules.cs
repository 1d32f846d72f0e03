/*
 * WPF validation rules for numeric settings fields. Each parses the text as an integer and accepts
 * it only between MinValue and MaxValue inclusive. The two tag-size rules also compare against the
 * saved opposite bound in SCSettings, so an entered minimum cannot exceed the saved maximum and
 * vice versa. Every rejection shows a warning box before returning the invalid result.
 */
using System;
using System.Windows.Controls;
using Evderen.PExplorer.TagCloudPlugin.Properties;
using System.Globalization;
using System.Windows;

namespace Evderen.PExplorer.ServerCloudPlugin
{
    public class NumericValidationRule : ValidationRule
    {
        public NumericValidationRule()
        { }
        /// <summary>
        /// Both bounds default to 0, so unless they are set, only the value 0 passes.
        /// </summary>
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string error = String.Format("Please enter value between {0} and {1}", MinValue, MaxValue);
            string input = value.ToString();
            int intVal;
            // Empty text, or text such as 12.5, fails to parse and is reported with the range
            // message.
            if (!int.TryParse(input, out intVal))
                return ReturnFalse(error);
            if (intVal < MinValue)
                return ReturnFalse(error);
            if (intVal > MaxValue)
                return ReturnFalse(error);
            return ValidationResult.ValidResult;
        }
        private ValidationResult ReturnFalse(string error)
        {
            // The box is modal, so the validation call waits until the user dismisses it.
            System.Windows.MessageBox.Show(error, "Invalid value", MessageBoxButton.OK, MessageBoxImage.Warning);
            return new ValidationResult(false, error);
        }
    }

    public class MaxTagSize : ValidationRule
    {
        public MaxTagSize()
        { }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string error = String.Format("Please enter value between {0} and {1}", MinValue, MaxValue);
            string input = value.ToString();
            int intVal;
            if (!int.TryParse(input, out intVal))
                return ReturnFalse(error);
            if (intVal < MinValue)
                return ReturnFalse(error);
            if (intVal > MaxValue)
                return ReturnFalse(error);
            // This checks against the saved minimum, not the value being edited. With 10 saved, a
            // maximum of 8 is rejected even when 8 is inside the range.
            if (intVal < SCSettings.Default.SCMinTagSize)
                return ReturnFalse("Maximal size should be greater or equal to minimal");
            return ValidationResult.ValidResult;
        }
        /// <summary>
        /// The message box here behaves the same as in NumericValidationRule.
        /// </summary>
        private ValidationResult ReturnFalse(string error)
        {
            System.Windows.MessageBox.Show(error, "Invalid value", MessageBoxButton.OK, MessageBoxImage.Warning);
            return new ValidationResult(false, error);
        }
    }

    public class MinTagSize : ValidationRule
    {
        public MinTagSize()
        { }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string error = String.Format("Please enter value between {0} and {1}", MinValue, MaxValue);
            string input = value.ToString();
            int intVal;
            if (!int.TryParse(input, out intVal))
                return ReturnFalse(error);
            if (intVal < MinValue)
                return ReturnFalse(error);
            if (intVal > MaxValue)
                return ReturnFalse(error);
            // This is the mirror check: with a saved maximum of 20, entering 25 as the minimum
            // fails here even if the range allows 25.
            if (intVal > SCSettings.Default.SCMaxTagSize)
                return ReturnFalse("Minimal size should be less or equal to maximal");
            return ValidationResult.ValidResult;
        }
        private ValidationResult ReturnFalse(string error)
        {
            System.Windows.MessageBox.Show(error, "Invalid value", MessageBoxButton.OK, MessageBoxImage.Warning);
            return new ValidationResult(false, error);
        }
    }
}
