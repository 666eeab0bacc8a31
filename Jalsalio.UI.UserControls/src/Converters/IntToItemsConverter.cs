namespace Jalsalio.UI.UserControls.Converters
{
    using System;

    using Jalsalio.UI.MVVM.ViewModel;
    using Jalsalio.UI.Resources.Strings;
    using Jalsalio.UI.Utils;

    public class IntToItemsConverter : ConverterBase<IntToItemsConverter>
    {
        public DisplayString DisplayString
        {
            get
            {
                // Resolved from IocProvider on every access, so each conversion looks the service
                // up again.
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
                // The value must be a boxed int. Any failure, including the service lookup, gives
                // empty text.
                return StringUtils.UnitsToString((int)value, DisplayString.Item, DisplayString.Items);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
