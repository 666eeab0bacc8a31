/*
 * Base for borderless dialog windows built on MahApps MetroWindow. The constructor hides the
 * native title bar and buttons, makes the window transparent, fixes it at 500 by 590, and wires
 * window events plus the close and system menu commands. A subclass supplies the borders, title
 * bar grid and buttons through abstract properties. These are read once content has rendered, when
 * rounded corners, a drop shadow, title bar dragging and the cancel handler are set up; Activated
 * and Deactivated then switch the border brush and shadow strength. Closing runs through the close
 * command, the cancel button, Escape or the system menu's Close entry.
 */
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.WPF;
using Jalsalio.UI.Windows;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.Windows.DllExports;
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Cursors = System.Windows.Input.Cursors;
using Point = System.Windows.Point;

namespace Jalsalio.UI.UserControls.Windows
{
    public abstract class JalsalioUI8DialogWindow : MetroWindow
    {
        #region Properties

        /// <summary>
        /// Resolved in the constructor and possibly left null, in which case the close button
        /// tooltip falls back to a fixed English text.
        /// </summary>
        public DisplayString WindowDisplayString { get; set; }
        /// <summary>
        /// Accent brush, read once at construction and reapplied to the border on every activation.
        /// </summary>
        private Brush _borderBrushActive;

        /// <summary>
        /// May return null, and then no custom close button is styled. The other abstract members
        /// are used without null checks once content has rendered.
        /// </summary>
        protected abstract Button ButtonCloseWindow { get; }
        /// <summary>
        /// Resource key passed to FindResource when content has rendered; an override must name a
        /// Style that this window can reach, because a missing key throws.
        /// </summary>
        protected virtual string CloseWindowButtonStyleName { get; } = "CloseCustomWindowButtonStyle";
        protected abstract Button ButtonCancel { get; }

        protected abstract Border BorderWindow { get; }
        protected abstract Border BorderWindowTitleBar { get; }
        protected abstract Border BorderWindowContent { get; }
        protected abstract Grid GridTitleBar { get; }

        /// <summary>
        /// Each getter builds a new value. The upper and lower radii round only the outer corners,
        /// so the title bar and content fill the fully rounded outer border.
        /// </summary>
        private CornerRadius WindowCornerRadiusNormal { get { return new CornerRadius(8, 8, 8, 8); } }
        private CornerRadius WindowCornerRadiusNormalUpper { get { return new CornerRadius(8, 8, 0, 0); } }
        private CornerRadius WindowCornerRadiusNormalLower { get { return new CornerRadius(0, 0, 8, 8); } }
        #endregion Properties

        public JalsalioUI8DialogWindow()
        {
            // The service lookup runs inside DebugLogger's Try; the null check in the
            // content-rendered handler covers a run that assigns nothing.
            DebugLogger.Instance.Try(() => { WindowDisplayString = IocProvider.Instance.GetService<DisplayString>(); });
            // This runs before any subclass constructor body, so the key must be found in
            // resources that are already available, such as the application's.
            _borderBrushActive = FindResource("BrushAccent") as Brush;
            
            BorderBrush = Brushes.Transparent;
            BorderThickness = new Thickness(0, 0, 0, 0);

            ShowIconOnTitleBar = false;
            ShowTitleBar = false;
            TitleBarHeight = 1;
            IsMaxRestoreButtonEnabled = false;
            IsMinButtonEnabled = false;

            WindowTitleBrush = Brushes.Transparent;
            NonActiveWindowTitleBrush = Brushes.Transparent;
            Background = Brushes.Transparent;

            TitleCharacterCasing = System.Windows.Controls.CharacterCasing.Normal;
            WindowStyle = System.Windows.WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            // AllowsTransparency is only allowed together with WindowStyle None, which is set on
            // the line before.
            AllowsTransparency = true;
            TitleTemplate = new DataTemplate();

            // Minimum sizes equal the start size, and with NoResize the dialog keeps 500 by 590
            // unless a subclass changes these values.
            Height = 590;
            Width = 500;
            MinHeight = 590;
            MinWidth = 500;

            SourceInitialized += JalsalioUI8DialogWindow_SourceInitialized;
            PreviewMouseUp += JalsalioUI8DialogWindow_PreviewMouseUp;
            // Activated and Deactivated check BorderWindow for null, unlike the content-rendered
            // handler, which assumes it is set.
            Activated += JalsalioUI8DialogWindow_Activated;
            Deactivated += JalsalioUI8DialogWindow_Deactivated;
            ContentRendered += JalsalioUI8DialogWindow_ContentRendered;
            StateChanged += JalsalioUI8DialogWindow_StateChanged;

            // Close can always execute; the system menu command opens the native menu at the
            // pointer and handles the chosen entry itself.
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, CloseWindowCommand_Executed, CloseWindowCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(SystemCommands.ShowSystemMenuCommand, ShowSystemMenuCommand_Executed, ShowSystemMenuCommand_CanExecute));

            System.Windows.Forms.Application.EnableVisualStyles();
        }

        protected void JalsalioUI8DialogWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Disables minimization and maximization, also by a double click on the caption bar.
            Window window = (Window)sender;
            // SourceInitialized is the first point where the window handle exists, which these
            // native calls need.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Jalsalio.UI.WPF.WindowSubsystem.DisableMinimization(window);
                Jalsalio.UI.WPF.WindowSubsystem.DisableMaximization(window);
            });
        }

        private void JalsalioUI8DialogWindow_StateChanged(object sender, EventArgs e)
        {
            // Any state change, such as Minimized or Maximized set from code, is reverted at once;
            // the repeated event then finds Normal already set.
            WindowState = WindowState.Normal;
        }

        private void JalsalioUI8DialogWindow_ContentRendered(object sender, EventArgs e)
        {
            // The new style is based on the current one and overrides only the close button
            // styles, so the other window buttons keep their look. Both the light and dark
            // variants are replaced, so the native close button stays empty in either theme.
            Style WindowButtonsStyle = new Style(typeof(WindowButtonCommands), WindowButtonCommands.Style);

            // Removes native close window button
            WindowButtonsStyle.Setters.Add(new Setter(WindowButtonCommands.LightCloseButtonStyleProperty, FindResource("EmptyWindowButtonStyle") as Style));
            WindowButtonsStyle.Setters.Add(new Setter(WindowButtonCommands.DarkCloseButtonStyleProperty, FindResource("EmptyWindowButtonStyle") as Style));
            WindowButtonCommands.Style = WindowButtonsStyle;

            // Customizes close window button
            if (ButtonCloseWindow != null)
            {
                ButtonCloseWindow.Style = FindResource(CloseWindowButtonStyleName) as Style;
                ButtonCloseWindow.ToolTip = WindowDisplayString != null ? WindowDisplayString.Close : "Close window";
            }

            // From here on, BorderWindow, the two inner borders, GridTitleBar and ButtonCancel are
            // used without null checks.
            BorderWindow.CornerRadius = WindowCornerRadiusNormal;
            BorderWindowTitleBar.CornerRadius = WindowCornerRadiusNormalUpper;
            BorderWindowContent.CornerRadius = WindowCornerRadiusNormalLower;
            // Opacity 0.5 matches the value Activated restores; Deactivated lowers it to 0.4.
            BorderWindow.Effect = new DropShadowEffect() { Color = Color.FromRgb(0, 0, 0), Opacity = 0.5, ShadowDepth = 0.7 };

            GridTitleBar.MouseDown += GridTitleBar_MouseDown;
            GridTitleBar.MouseUp += GridTitleBar_MouseUp;

            ButtonCancel.Click += ButtonCancel_Click;
        }

        private void JalsalioUI8DialogWindow_Deactivated(object sender, EventArgs e)
        {
            if (BorderWindow == null)
                return;

            // An inactive window takes the control foreground brush for its border.
            BorderWindow.BorderBrush = FindResource("BrushControlForeground") as Brush;
            if (BorderWindow.Effect != null)
            {
                (BorderWindow.Effect as DropShadowEffect).Opacity = 0.4;
            }
        }

        private void JalsalioUI8DialogWindow_Activated(object sender, EventArgs e)
        {
            if (BorderWindow == null)
                return;

            BorderWindow.BorderBrush = _borderBrushActive;
            if (BorderWindow.Effect != null)
            {
                (BorderWindow.Effect as DropShadowEffect).Opacity = 0.5;
            }
        }

        private void JalsalioUI8DialogWindow_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends the move or size mode started from the system menu: the SizeAll cursor set
            // there gives way to Arrow on the next button release anywhere in the window.
            if (System.Windows.Input.Mouse.OverrideCursor == Cursors.SizeAll)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.Input.Mouse.OverrideCursor = Cursors.Arrow;
                });
            }
        }

        /// <summary>
        /// A subclass can bind this pair to a command to keep that command permanently disabled.
        /// </summary>
        protected void DisabledWindowCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        protected void DisabledWindowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        protected void CloseWindowCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected void CloseWindowCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Close runs inside DebugLogger's Try, as on the cancel button and Escape paths.
            DebugLogger.Instance.Try(() => { Close(); });
        }

        protected void ShowSystemMenuCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        protected void ShowSystemMenuCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            User32.ExecuteExported(() =>
            {
                // GetWindow(this) yields this window; its handle is needed to fetch the native
                // system menu.
                IntPtr hwnd = new WindowInteropHelper(GetWindow(this)).Handle;
                IntPtr hMenu = User32.GetSystemMenu(hwnd, false);

                System.Windows.Point position = Jalsalio.UI.WPF.Mouse.GetAbsolutePosition(this);
                // The menu opens at the pointer's absolute position, and the return value is read
                // as the chosen system command. Any value matching none of the cases below does
                // nothing.
                User32.SystemMenuCommand cmd = (User32.SystemMenuCommand)User32.TrackPopupMenuEx(hMenu, 0x00000100, (int)position.X, (int)position.Y, hwnd, IntPtr.Zero);

                if (cmd == User32.SystemMenuCommand.SC_MOVE)
                {
                    // For Move, the pointer is placed at the middle of the title bar, 10 units
                    // below its top, and shown as SizeAll. A left press there then drags through
                    // DragMove, and the next button release resets the cursor.
                    Point relativePos = GridTitleBar.TransformToAncestor(this).Transform(new Point(GridTitleBar.ActualWidth / 2, 10));
                    Point absolutePos = new Point(Left + relativePos.X, Top + relativePos.Y);

                    User32.SetCursorPos((int)absolutePos.X, (int)absolutePos.Y);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeAll;
                    });
                }
                else if (cmd == User32.SystemMenuCommand.SC_SIZE)
                {
                    // For Size, the pointer goes half the window's width and height from the title
                    // bar's origin; only the cursor changes in this branch.
                    Point relativePos = GridTitleBar.TransformToAncestor(this).Transform(new Point(Width / 2, Height / 2));
                    Point absolutePos = new Point(Left + relativePos.X, Top + relativePos.Y);

                    User32.SetCursorPos((int)absolutePos.X, (int)absolutePos.Y);

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeAll;
                    });
                }
                else if (cmd == User32.SystemMenuCommand.SC_CLOSE)
                {
                    // With a null target the command routes from the element with keyboard focus,
                    // which reaches this window's close binding when focus is inside it.
                    SystemCommands.CloseWindowCommand.Execute(null, null);
                }
            });
        }

        protected void GridTitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The left button drags the window; the right button opens the system menu at the
            // pointer through the bound command.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                SystemCommands.ShowSystemMenuCommand.Execute(null, null);
            }
        }

        protected void GridTitleBar_MouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DebugLogger.Instance.Try(() => { Close(); });
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Escape closes the window on key release, anywhere inside it, unless a child has
            // already marked the event handled.
            if (e.Key == Key.Escape)
            {
                DebugLogger.Instance.Try(() => { Close(); });
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Focus goes to the cancel button on every render pass, so keyboard input starts
            // there.
            ButtonCancel.Focus();
        }
    }
}
