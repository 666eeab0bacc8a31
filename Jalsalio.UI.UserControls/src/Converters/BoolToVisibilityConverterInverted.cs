namespace Jalsalio.UI.UserControls.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Inverse of BoolToVisibilityConverter, in both single-value and multi-value form.
    /// </summary>
    public class BoolToVisibilityConverterInverted : ConverterBase<BoolToVisibilityConverterInverted>, IMultiValueConverter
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
                // true gives Collapsed and false gives Visible.
                return (bool)value ? Visibility.Collapsed : Visibility.Visible;
            }
            catch (Exception)
            {
                // Non-bool input, including null, is returned unchanged and is not a Visibility.
                return value;
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="values">The values produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Logical NOR. One true value collapses the element. Non-bool values are skipped. An
            // empty array or all false values give Visible.
            foreach (var value in values)
            {
                if (value is bool)
                {
                    var tempValue = (bool)value;
                    if (tempValue)
                    {
                        return Visibility.Collapsed;
                    }
                }
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetTypes">The types to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="NotSupportedException">BoolToVisibilityConverterInverted is a OneWay converter.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only. The multi-binding must not be TwoWay.
            throw new NotSupportedException("BoolToVisibilityConverterInverted is a OneWay converter.");
        }
    }
}
