namespace Jalsalio.UI.UserControls.Converters
{
    using System;
    using System.Windows;

    public class IntToVisibilityConverter : ConverterBase<IntToVisibilityConverter>
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Zero and negative counts give Hidden, which keeps the layout space, unlike
                // Collapsed.
                return ((int)value > 0) ? Visibility.Visible : Visibility.Hidden;
            }
            catch (Exception)
            {
                // Non-int input, including null, is returned unchanged and is not a Visibility.
                return value;
            }
        }
    }
}
