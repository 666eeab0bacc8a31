/*
 * A ComboBox with the same read-only mode as the CheckBox. Writing IsReadOnly through the CLR
 * setter calls SetReadOnly, which toggles hit testing and tab stops and swaps between NormalStyle
 * and ReadOnlyStyle. Unlike the CheckBox, reading IsReadOnly here does not reapply the mode.
 */
using System;
using System.Windows;
using Jalsalio.UI.UserControls.Interfaces;

namespace Jalsalio.UI.UserControls
{
    [Obsolete("Not fully debugged")]
    public class ComboBox : System.Windows.Controls.ComboBox, IReadOnlyable
    {
        public static readonly DependencyProperty IsReadOnlyProperty =
        DependencyProperty.Register("IsReadOnly", typeof(Boolean), typeof(ComboBox), new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ReadOnlyStyleProperty = DependencyProperty.Register(
            "ReadOnlyStyle",
            typeof(Style),
            typeof(ComboBox), new FrameworkPropertyMetadata(null));

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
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

        public ComboBox()
        {
            if (Style == null)
                Style = FindResource("OrdinaryComboBoxStyle") as Style;
            // NormalStyle is taken after the fallback so that SetReadOnly(false) returns to
            // whichever style was in effect before read-only mode.
            NormalStyle = Style;

            if (ReadOnlyStyle == null)
                ReadOnlyStyle = FindResource("OrdinaryComboBoxStyle") as Style;
        }

        private void SetReadOnly(bool isReadOnly)
        {
            // Both flags are the inverse of isReadOnly: read-only means no hit testing and no tab
            // stop.
            IsHitTestVisible = !isReadOnly;
            IsTabStop = !isReadOnly;
            Style = isReadOnly ? ReadOnlyStyle : NormalStyle;
        }
    }
}
