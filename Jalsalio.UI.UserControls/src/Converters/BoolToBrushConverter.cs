namespace Jalsalio.UI.UserControls.Converters
{
    using System;

    using Brushes = System.Windows.Media.Brushes;

    public class BoolToBrushConverter : ConverterBase<BoolToBrushConverter>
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
                // true gives Black and false gives DarkGray.
                return (bool)value ? Brushes.Black : Brushes.DarkGray;
            }
            catch (Exception)
            {
                // null or non-bool input gives LightGray. A missing value therefore looks
                // different from false.
                return Brushes.LightGray;
            }
        }
    }
}
