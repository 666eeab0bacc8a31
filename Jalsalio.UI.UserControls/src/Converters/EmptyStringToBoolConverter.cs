namespace Jalsalio.UI.UserControls.Converters
{
    using System;

    public class EmptyStringToBoolConverter : ConverterBase<EmptyStringToBoolConverter>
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
            // true only for a non-empty string. null, an empty string and non-string values give
            // false. A string of spaces gives true.
            return !string.IsNullOrEmpty(value as string);
        }
    }
}
