/*
 * WPF validation rule that accepts only integer text within MinValue to MaxValue, both ends
 * inclusive; each failure shows a modal warning naming the range before returning an invalid
 * result.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Evderen.PExplorer.FrontendPlugin.CommonViews
{
  public class PimpochkaValidationRule : ValidationRule
  {
    public PimpochkaValidationRule()
    {
    }

    public int MinValue { get; set; }
    public int MaxValue { get; set; }

    public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
    {
      // The same message serves every failure case.
      string error = string.Format("Please enter value between {0} and {1}", MinValue, MaxValue);
      string str = value.ToString();
      int number;
      // Empty, fractional or non-numeric text, or a number outside the int range, fails here
      // before the range checks.
      if (!int.TryParse(str, out number))
      {
        return ReturnFalse(error);
      }
      if (number < MinValue)
      {
        return ReturnFalse(error);
      }
      if (number > MaxValue)
      {
        return ReturnFalse(error);
      }
      return ValidationResult.ValidResult;
    }

    private ValidationResult ReturnFalse(string error)
    {
      // The dialog blocks until dismissed, then the same message becomes the validation error.
      System.Windows.MessageBox.Show(error, "Invalid value", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
      return new ValidationResult(false, error);
    }
  }
}
