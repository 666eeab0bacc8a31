namespace Jalsalio.UI.UserControls.Converters
{

    using System;
    using System.Collections.Generic;

    using Brushes = System.Drawing.Brushes;

    public class IntToDiagramBrushConverter : ConverterBase<IntToDiagramBrushConverter>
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
            // The converter parameter must be an IDictionary<int, System.Drawing.Brush>. Results
            // are System.Drawing brushes, not WPF brushes.
            IDictionary<int, System.Drawing.Brush> brushes = parameter as IDictionary<int, System.Drawing.Brush>;

            int valueInteger;
            if (brushes != null && value is int)
            {
                valueInteger = (int)value;
            }
            else
            {
                // A missing dictionary or a non-int value gives Black.
                return Brushes.Black;
            }

            try
            {
                // An index that is not in the dictionary throws KeyNotFoundException. That falls
                // back to Black as well.
                return brushes[valueInteger];
            }
            catch (Exception)
            {
                return Brushes.Black;
            }
        }
    }
}
