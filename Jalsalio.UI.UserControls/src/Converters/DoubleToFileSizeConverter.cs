namespace Jalsalio.UI.UserControls.Converters
{
    using System;

    using Jalsalio.UI.MVVM.ViewModel;
    using Jalsalio.UI.Resources.Strings;

    public class DoubleToFileSizeConverter : ConverterBase<DoubleToFileSizeConverter>
    {
        /// <summary>
        /// Resolved from IocProvider on every access and never cached.
        /// </summary>
        public DisplayString DisplayString
        {
            get
            {
                return IocProvider.Instance.GetService<DisplayString>();
            }
        }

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
                // The value must be a boxed double. An int, for example, makes the cast throw. The
                // method name implies the input is in megabytes.
                return DisplayString.MegabytesToString((double)value);
            }
            catch
            {
                // Any failure, including a cast error or a service lookup error, shows empty text.
                return string.Empty;
            }
        }
    }
}
