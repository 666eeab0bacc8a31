// Stand-in for MahApps.Metro (not served here): provides WindowButtonCommands, the minimize,
// maximize/restore and close buttons of a MetroWindow, with their button styles.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Caption buttons of a MetroWindow; its template is in Themes/Generic.xaml. The template
    /// dresses the buttons with the Light styles (this stand-in has only the light theme); the
    /// Dark styles are held for a dark theme.
    /// </summary>
    public class WindowButtonCommands : Control
    {
        public static readonly DependencyProperty LightMinButtonStyleProperty = DependencyProperty.Register(
            nameof(LightMinButtonStyle), typeof(Style), typeof(WindowButtonCommands), new PropertyMetadata(null));

        public static readonly DependencyProperty LightMaxButtonStyleProperty = DependencyProperty.Register(
            nameof(LightMaxButtonStyle), typeof(Style), typeof(WindowButtonCommands), new PropertyMetadata(null));

        public static readonly DependencyProperty LightCloseButtonStyleProperty = DependencyProperty.Register(
            nameof(LightCloseButtonStyle), typeof(Style), typeof(WindowButtonCommands), new PropertyMetadata(null));

        public static readonly DependencyProperty DarkMinButtonStyleProperty = DependencyProperty.Register(
            nameof(DarkMinButtonStyle), typeof(Style), typeof(WindowButtonCommands), new PropertyMetadata(null));

        public static readonly DependencyProperty DarkMaxButtonStyleProperty = DependencyProperty.Register(
            nameof(DarkMaxButtonStyle), typeof(Style), typeof(WindowButtonCommands), new PropertyMetadata(null));

        public static readonly DependencyProperty DarkCloseButtonStyleProperty = DependencyProperty.Register(
            nameof(DarkCloseButtonStyle), typeof(Style), typeof(WindowButtonCommands), new PropertyMetadata(null));

        static WindowButtonCommands()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WindowButtonCommands), new FrameworkPropertyMetadata(typeof(WindowButtonCommands)));
        }

        public Style LightMinButtonStyle
        {
            get => (Style)GetValue(LightMinButtonStyleProperty);
            set => SetValue(LightMinButtonStyleProperty, value);
        }

        public Style LightMaxButtonStyle
        {
            get => (Style)GetValue(LightMaxButtonStyleProperty);
            set => SetValue(LightMaxButtonStyleProperty, value);
        }

        public Style LightCloseButtonStyle
        {
            get => (Style)GetValue(LightCloseButtonStyleProperty);
            set => SetValue(LightCloseButtonStyleProperty, value);
        }

        public Style DarkMinButtonStyle
        {
            get => (Style)GetValue(DarkMinButtonStyleProperty);
            set => SetValue(DarkMinButtonStyleProperty, value);
        }

        public Style DarkMaxButtonStyle
        {
            get => (Style)GetValue(DarkMaxButtonStyleProperty);
            set => SetValue(DarkMaxButtonStyleProperty, value);
        }

        public Style DarkCloseButtonStyle
        {
            get => (Style)GetValue(DarkCloseButtonStyleProperty);
            set => SetValue(DarkCloseButtonStyleProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (GetTemplateChild("PART_Min") is Button min)
            {
                min.Click += (s, e) => SystemCommands.MinimizeWindow(Window.GetWindow(this));
            }
            if (GetTemplateChild("PART_Max") is Button max)
            {
                max.Click += (s, e) =>
                {
                    var window = Window.GetWindow(this);
                    if (window.WindowState == WindowState.Maximized)
                    {
                        SystemCommands.RestoreWindow(window);
                    }
                    else
                    {
                        SystemCommands.MaximizeWindow(window);
                    }
                };
            }
            if (GetTemplateChild("PART_Close") is Button close)
            {
                close.Click += (s, e) => SystemCommands.CloseWindow(Window.GetWindow(this));
            }
        }
    }
}
