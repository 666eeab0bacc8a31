namespace Jalsalio.UI.UserControls.Converters
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Logical AND over a multi-binding. The single-value Convert only throws.
    /// </summary>
    public class AndConverter : ConverterBase<AndConverter>, IMultiValueConverter
    {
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
            // A value that is not a bool, such as null or an unset binding value, counts as false.
            // An empty array gives true.
            foreach (var value in values)
            {
                if (value is bool)
                {
                    var booleanValue = (bool)value;
                    if (booleanValue)
                    {
                        continue;
                    }
                }
                // Returns at the first false or non-bool value. Later values are not looked at.
                return false;
            }
            return true;
        }
 
        //Not used.
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { throw new NotSupportedException("AndConverter is a multi-value converter."); }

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
        /// <exception cref="NotSupportedException">AndConverter is a OneWay converter.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only. Multi-bindings that use this converter must not be TwoWay.
            throw new NotSupportedException("AndConverter is a OneWay converter.");
        }
    }
}
