namespace Jalsalio.UI.UserControls.Converters
{
    using System;
    using System.Windows.Media;

    public class AlternationIndexToBrushConverter : ConverterBase<AlternationIndexToBrushConverter>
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
            // The unboxing cast throws for null or any non-int value. Index 0 and anything above 2
            // give White. With an alternation count of 3, rows cycle White, LightBlue, LightGray.
            switch ((int)value)
            {
                case 1:
                    return Brushes.LightBlue;
                case 2:
                    return Brushes.LightGray;
                default:
                    return Brushes.White;
            }
        }
    }
}
