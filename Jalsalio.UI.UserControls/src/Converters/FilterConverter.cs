namespace Jalsalio.UI.UserControls.Converters
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Data;
    using System.Windows.Markup;

    using Jalsalio.UI.UserControls.ViewModel;

    /// <summary>
    /// Not derived from ConverterBase, so it cannot be used as a markup extension. It has to be
    /// created as a resource.
    /// </summary>
    public class FilterConverter : IMultiValueConverter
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
            // values[0] must be the item list and values[1] the filter. A wrong type becomes null
            // through the as casts.
            var unfilteredItems = values[0] as IList<TreeViewSubElementViewModel>;
            var filter = values[1] as Predicate<object>;

            // GetDefaultView returns the view shared by every binding to the same list. The filter
            // and sort set here apply to all of them.
            var collectionView = CollectionViewSource.GetDefaultView(unfilteredItems);
            if (collectionView == null)
            {
                return null;
            }

            collectionView.Filter = filter;
            // The items must expose a property named SortProperty for this sort to work.
            collectionView.SortDescriptions.Add(new SortDescription("SortProperty", ListSortDirection.Ascending));
            // Refresh re-applies the filter and sort to the current items.
            collectionView.Refresh();
            return collectionView;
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
        /// <exception cref="NotSupportedException">FilterConverter is a OneWay converter.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("FilterConverter is a OneWay converter.");
        }
    }
}
