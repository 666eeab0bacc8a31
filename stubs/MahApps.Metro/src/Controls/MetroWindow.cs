// Stand-in for MahApps.Metro (not served here): provides MetroWindow, a Window that draws its own
// title bar (icon, cased title, caption buttons) through WindowChrome, with the title bar, caption
// button, resize border and opening transition settings the callers set.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shell;

namespace MahApps.Metro.Controls
{
    /// <summary>
    /// Window with a self-drawn title bar; its template is in Themes/Generic.xaml.
    /// </summary>
    public class MetroWindow : Window
    {
        public static readonly DependencyProperty ShowIconOnTitleBarProperty = DependencyProperty.Register(
            nameof(ShowIconOnTitleBar), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty ShowTitleBarProperty = DependencyProperty.Register(
            nameof(ShowTitleBar), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true, OnChromeChanged));

        public static readonly DependencyProperty TitleBarHeightProperty = DependencyProperty.Register(
            nameof(TitleBarHeight), typeof(int), typeof(MetroWindow), new PropertyMetadata(30, OnChromeChanged));

        public static readonly DependencyProperty WindowTitleBrushProperty = DependencyProperty.Register(
            nameof(WindowTitleBrush), typeof(Brush), typeof(MetroWindow), new PropertyMetadata(SystemColors.ActiveCaptionBrush));

        public static readonly DependencyProperty NonActiveWindowTitleBrushProperty = DependencyProperty.Register(
            nameof(NonActiveWindowTitleBrush), typeof(Brush), typeof(MetroWindow), new PropertyMetadata(SystemColors.InactiveCaptionBrush));

        public static readonly DependencyProperty TitleCharacterCasingProperty = DependencyProperty.Register(
            nameof(TitleCharacterCasing), typeof(CharacterCasing), typeof(MetroWindow), new PropertyMetadata(CharacterCasing.Upper));

        public static readonly DependencyProperty TitleTemplateProperty = DependencyProperty.Register(
            nameof(TitleTemplate), typeof(DataTemplate), typeof(MetroWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty ResizeBorderThicknessProperty = DependencyProperty.Register(
            nameof(ResizeBorderThickness), typeof(Thickness), typeof(MetroWindow), new PropertyMetadata(new Thickness(6), OnChromeChanged));

        public static readonly DependencyProperty IsMinButtonEnabledProperty = DependencyProperty.Register(
            nameof(IsMinButtonEnabled), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty IsMaxRestoreButtonEnabledProperty = DependencyProperty.Register(
            nameof(IsMaxRestoreButtonEnabled), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        public static readonly DependencyProperty WindowTransitionsEnabledProperty = DependencyProperty.Register(
            nameof(WindowTransitionsEnabled), typeof(bool), typeof(MetroWindow), new PropertyMetadata(true));

        private readonly WindowChrome _windowChrome = new WindowChrome
        {
            GlassFrameThickness = new Thickness(0),
            CornerRadius = new CornerRadius(0),
            UseAeroCaptionButtons = false
        };

        static MetroWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MetroWindow), new FrameworkPropertyMetadata(typeof(MetroWindow)));
        }

        public MetroWindow()
        {
            // The title bar is drawn by the template, so the system one is dropped; this also lets
            // callers turn on AllowsTransparency.
            SetCurrentValue(WindowStyleProperty, WindowStyle.None);
            UpdateWindowChrome();
            WindowChrome.SetWindowChrome(this, _windowChrome);
            Loaded += MetroWindow_Loaded;
        }

        public bool ShowIconOnTitleBar
        {
            get => (bool)GetValue(ShowIconOnTitleBarProperty);
            set => SetValue(ShowIconOnTitleBarProperty, value);
        }

        public bool ShowTitleBar
        {
            get => (bool)GetValue(ShowTitleBarProperty);
            set => SetValue(ShowTitleBarProperty, value);
        }

        public int TitleBarHeight
        {
            get => (int)GetValue(TitleBarHeightProperty);
            set => SetValue(TitleBarHeightProperty, value);
        }

        public Brush WindowTitleBrush
        {
            get => (Brush)GetValue(WindowTitleBrushProperty);
            set => SetValue(WindowTitleBrushProperty, value);
        }

        public Brush NonActiveWindowTitleBrush
        {
            get => (Brush)GetValue(NonActiveWindowTitleBrushProperty);
            set => SetValue(NonActiveWindowTitleBrushProperty, value);
        }

        public CharacterCasing TitleCharacterCasing
        {
            get => (CharacterCasing)GetValue(TitleCharacterCasingProperty);
            set => SetValue(TitleCharacterCasingProperty, value);
        }

        public DataTemplate TitleTemplate
        {
            get => (DataTemplate)GetValue(TitleTemplateProperty);
            set => SetValue(TitleTemplateProperty, value);
        }

        public Thickness ResizeBorderThickness
        {
            get => (Thickness)GetValue(ResizeBorderThicknessProperty);
            set => SetValue(ResizeBorderThicknessProperty, value);
        }

        public bool IsMinButtonEnabled
        {
            get => (bool)GetValue(IsMinButtonEnabledProperty);
            set => SetValue(IsMinButtonEnabledProperty, value);
        }

        public bool IsMaxRestoreButtonEnabled
        {
            get => (bool)GetValue(IsMaxRestoreButtonEnabledProperty);
            set => SetValue(IsMaxRestoreButtonEnabledProperty, value);
        }

        /// <summary>
        /// When true, the content fades in as the window is loaded.
        /// </summary>
        public bool WindowTransitionsEnabled
        {
            get => (bool)GetValue(WindowTransitionsEnabledProperty);
            set => SetValue(WindowTransitionsEnabledProperty, value);
        }

        /// <summary>
        /// The caption buttons of the template (PART_WindowButtonCommands).
        /// </summary>
        public WindowButtonCommands WindowButtonCommands { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            WindowButtonCommands = GetTemplateChild("PART_WindowButtonCommands") as WindowButtonCommands;
        }

        private static void OnChromeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MetroWindow)d).UpdateWindowChrome();
        }

        private void UpdateWindowChrome()
        {
            _windowChrome.ResizeBorderThickness = ResizeBorderThickness;
            _windowChrome.CaptionHeight = ShowTitleBar ? TitleBarHeight : 0;
        }

        private void MetroWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= MetroWindow_Loaded;
            if (WindowTransitionsEnabled && Content is UIElement content)
            {
                content.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.25)));
            }
        }
    }

    /// <summary>
    /// Applies TitleCharacterCasing to the title text shown on the title bar.
    /// </summary>
    internal sealed class TitleCasingConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var title = values[0] as string ?? string.Empty;
            switch (values[1] is CharacterCasing casing ? casing : CharacterCasing.Normal)
            {
                case CharacterCasing.Upper:
                    return title.ToUpper(culture);
                case CharacterCasing.Lower:
                    return title.ToLower(culture);
                default:
                    return title;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
