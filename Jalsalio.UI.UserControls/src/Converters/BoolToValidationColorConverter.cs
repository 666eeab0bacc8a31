namespace Jalsalio.UI.UserControls.Converters
{
    using System;

    using Color = System.Drawing.Color;

    public class BoolToValidationColorConverter : ConverterBase<BoolToValidationColorConverter>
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
                // Returns System.Drawing.Color values, not System.Windows.Media colours. true
                // gives Black and false gives Red.
                return (bool)value ? Color.Black : Color.Red;
            }
            catch (Exception)
            {
                // Anything that is not a bool is shown as invalid, in Red.
                return Color.Red;
            }
        }
    }
}
