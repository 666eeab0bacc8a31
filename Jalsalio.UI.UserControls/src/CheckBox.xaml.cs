/*
 * A CheckBox with a read-only mode. SetReadOnly blocks clicks and tab focus and swaps between the
 * style held at construction and ReadOnlyStyle. When no styles are set, the constructor falls back
 * to the "OrdinaryCheckBoxStyle" and "CheckBoxReadOnlyStyle" resources. The IsReadOnly wrapper
 * reapplies the mode on every read and every write.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Jalsalio.UI.UserControls.Interfaces;

namespace Jalsalio.UI.UserControls
{
    /// <summary>
    /// Interaction logic for CheckBox.xaml
    /// </summary>
    public partial class CheckBox : System.Windows.Controls.CheckBox, IReadOnlyable
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register("IsReadOnly", typeof(Boolean), typeof(CheckBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ReadOnlyStyleProperty = DependencyProperty.Register(
            "ReadOnlyStyle",
            typeof(Style),
            typeof(CheckBox), new FrameworkPropertyMetadata(null));


        public bool IsReadOnly
        {
            get
            {
                var value = (bool)GetValue(IsReadOnlyProperty);
                // Reading the property also reapplies the mode, so a value stored straight into
                // the dependency property takes effect once code reads IsReadOnly.
                SetReadOnly(value);
                return value;
            }
            set
            {
                SetValue(IsReadOnlyProperty, value);
                SetReadOnly(value);
            }
        }

        public Style NormalStyle;
        public Style ReadOnlyStyle
        {
            get { return (Style)GetValue(ReadOnlyStyleProperty); }
            set { SetValue(ReadOnlyStyleProperty, value); }
        }

        public CheckBox()
        {
            if (Style == null)
                Style = FindResource("OrdinaryCheckBoxStyle") as Style;
            // Captured after the fallback so that leaving read-only mode restores the style that
            // was active before ReadOnlyStyle replaced it.
            NormalStyle = Style;

            if (ReadOnlyStyle == null)
                ReadOnlyStyle = FindResource("CheckBoxReadOnlyStyle") as Style;
        }

        private void SetReadOnly(bool isReadOnly)
        {
            if (isReadOnly)
            {
                // Turning off hit testing stops mouse toggling, and clearing IsTabStop keeps
                // keyboard focus away, so the value cannot be changed from the UI.
                IsHitTestVisible = false;
                IsTabStop = false;
                Style = ReadOnlyStyle;
            }
            else
            {
                IsHitTestVisible = true;
                IsTabStop = true;
                Style = NormalStyle;
            }
        }

    }

    public class ControlCheckedEventArgs
    {
        public ControlCheckedEventArgs()
        {
            
        }
    }

}
