/*
 * Provides an abstract borderless MahApps MetroWindow that draws its own rounded, shadowed frame
 * and caption buttons, with subclasses supplying the buttons, borders and title bar grid through
 * abstract properties. NominalWindowState holds the state the window presents, while the real
 * WindowState is kept at Normal. Maximize and restore commands save or restore the bounds, set
 * NominalWindowState and flip WindowState; StateChanged then sets WindowState back to Normal and,
 * when nominally maximized, squares the corners and covers the screen's working area.
 * LocationChanged and the preview mouse handlers turn a drag of a nominally maximized window into
 * a restore on mouse up.
 */
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.Windows.DllExports;
using MahApps.Metro;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using wf = System.Windows.Forms;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.UserControls.ViewModel;

namespace Jalsalio.UI.UserControls.Windows
{
	/// <summary>
	/// Subclasses must return live elements from the eight abstract part properties;
	/// ContentRendered, the title bar handler and the look-and-feel methods dereference them, and
	/// only the activation handlers and the look-and-feel methods check BorderWindow for null.
	/// </summary>
	public abstract class JalsalioUI8Window : MetroWindow
	{
		private Brush _borderBrushNormal = null;
		private Brush _borderBrushMaximized = null;
		/// <summary>
		/// Each getter builds a new CornerRadius: 8 on all corners for the whole frame, only the
		/// top corners for the title bar and only the bottom ones for the content, so the three
		/// borders join into one rounded outline; maximized uses 0 everywhere.
		/// </summary>
		private CornerRadius WindowCornerRadiusNormal { get => new CornerRadius(8, 8, 8, 8); }
		private CornerRadius WindowCornerRadiusNormalUpper { get => new CornerRadius(8, 8, 0, 0); }
		private CornerRadius WindowCornerRadiusNormalLower { get => new CornerRadius(0, 0, 8, 8); }
		private CornerRadius WindowCornerRadiusMaximized { get => new CornerRadius(0); }
		public DisplayString WindowDisplayString { get; set; }
		/// <summary>
		/// Written only by SaveUnmaximizedDimensions and read back by RestoreUnmaximizedDimensions
		/// and by a drag of a nominally maximized window.
		/// </summary>
		private double _unmaximizedLeft = double.NaN;
		private double _unmaximizedTop = double.NaN;
		private double _unmaximizedWidth = -1;
		private double _unmaximizedHeight = -1;
		/// <summary>
		/// Can differ from WindowState: while nominally maximized the real WindowState is Normal
		/// and the bounds are set by hand. It starts as Normal, the enum's default, and the
		/// CanExecute handlers and StateChanged branch on it.
		/// </summary>
		public WindowState NominalWindowState { get; set; }
		/// <summary>
		/// Set by LocationChanged during a left-button drag of a nominally maximized window,
		/// cleared on every PreviewMouseDown and consumed by the next PreviewMouseUp.
		/// </summary>
		private bool _restoreOnMouseUp = false;

		/// <summary>
		/// Resource keys looked up with FindResource in ContentRendered; subclasses may override
		/// them to use other styles.
		/// </summary>
		protected virtual string MinimizeWindowButtonStyleName { get; } = "MinimizeWindowButtonStyle8";
		protected virtual string MaximizeWindowButtonStyleName { get; } = "MaximizeWindowButtonStyle8";
		protected virtual string RestoreWindowButtonStyleName { get; } = "RestoreWindowButtonStyle8";
		protected virtual string CloseWindowButtonStyleName { get; } = "CloseWindowButtonStyle8";

		protected abstract System.Windows.Controls.Button ButtonMaximizeWindow { get; }
		protected abstract System.Windows.Controls.Button ButtonMinimizeWindow { get; }
		protected abstract System.Windows.Controls.Button ButtonRestoreWindow { get; }
		protected abstract System.Windows.Controls.Button ButtonCloseWindow { get; }
		protected abstract System.Windows.Controls.Border BorderWindow { get; }
		protected abstract System.Windows.Controls.Border BorderWindowTitleBar { get; }
		protected abstract System.Windows.Controls.Border BorderWindowContent { get; }
		protected abstract System.Windows.Controls.Grid GridTitleBar { get; }

		/// <summary>
		/// Only sets properties and subscribes handlers; the part properties are not touched here
		/// because subclass markup is loaded in the derived constructor, after this one returns.
		/// </summary>
		public JalsalioUI8Window() : base()
		{
			WindowDisplayString = IocProvider.Instance.GetService<DisplayString>();
			// FindResource throws when the key cannot be found, so BrushAccent must be reachable
			// before any subclass markup is loaded.
			_borderBrushNormal = FindResource("BrushAccent") as Brush;
			_borderBrushMaximized = System.Windows.Media.Brushes.Transparent;

			BorderBrush = System.Windows.Media.Brushes.Transparent;
			BorderThickness = new Thickness(0, 0, 0, 0);

			ShowIconOnTitleBar = false;
			ShowTitleBar = false;
			WindowTitleBrush = System.Windows.Media.Brushes.Transparent;
			NonActiveWindowTitleBrush = System.Windows.Media.Brushes.Transparent;
			TitleCharacterCasing = System.Windows.Controls.CharacterCasing.Normal;

			// With no system frame, AllowsTransparency (which requires WindowStyle None) and a
			// transparent background, only the frame drawn by the markup shows;
			// ResizeBorderThickness keeps a 10-unit resize grip around it.
			WindowStyle = System.Windows.WindowStyle.None;

			ResizeMode = System.Windows.ResizeMode.CanResize;
			AllowsTransparency = true;
			Background = System.Windows.Media.Brushes.Transparent;

			TitleTemplate = new System.Windows.DataTemplate();

			ResizeBorderThickness = new Thickness(10);
			SizeChanged += JalsalioUI8Window_SizeChanged;

			// StateChanged and LocationChanged carry the emulated maximize; the preview mouse
			// handlers finish a drag out of that state.
			StateChanged += JalsalioUI8Window_StateChanged;
			LocationChanged += JalsalioUI8Window_LocationChanged;
			PreviewMouseUp += JalsalioUI8Window_PreviewMouseUp;
			PreviewMouseDown += JalsalioUI8Window_PreviewMouseDown;

			Activated += JalsalioUI8Window_Activated;
			Deactivated += JalsalioUI8Window_Deactivated;

			ContentRendered += JalsalioUI8Window_ContentRendered;

			// Binding the built-in SystemCommands here lets Execute(null, null) elsewhere route
			// from the focused element up to these handlers.
			CommandBindings.Add(new CommandBinding(SystemCommands.ShowSystemMenuCommand, ShowSystemMenuCommand_Executed, ShowSystemMenuCommand_CanExecute));
			CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, MaximizeWindowCommand_Executed, MaximizeWindowCommand_CanExecute));
			CommandBindings.Add(new CommandBinding(SystemCommands.RestoreWindowCommand, RestoreWindowCommand_Executed, RestoreWindowCommand_CanExecute));
			CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, MinimizeWindowCommand_Executed, MinimizeWindowCommand_CanExecute));
			CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, CloseWindowCommand_Executed, CloseWindowCommand_CanExecute));

			wf.Application.EnableVisualStyles();
		}

		// we want to overwrite some of styles provided by MetroWindow

		private void JalsalioUI8Window_ContentRendered(System.Object sender, System.EventArgs e)
		{

			// The new style is based on MetroWindow's current caption button style and gives all
			// six light and dark minimize, maximize and close button styles
			// EmptyWindowButtonStyle.
			Style windowButtonCommandsStyle = new Style(typeof(WindowButtonCommands), WindowButtonCommands.Style);

			windowButtonCommandsStyle.Setters.Add(new Setter(WindowButtonCommands.LightMinButtonStyleProperty, FindResource("EmptyWindowButtonStyle") as Style));
			windowButtonCommandsStyle.Setters.Add(new Setter(WindowButtonCommands.DarkMinButtonStyleProperty, FindResource("EmptyWindowButtonStyle") as Style));
			windowButtonCommandsStyle.Setters.Add(new Setter(WindowButtonCommands.LightMaxButtonStyleProperty, FindResource("EmptyWindowButtonStyle") as Style));
			windowButtonCommandsStyle.Setters.Add(new Setter(WindowButtonCommands.DarkMaxButtonStyleProperty, FindResource("EmptyWindowButtonStyle") as Style));
			windowButtonCommandsStyle.Setters.Add(new Setter(WindowButtonCommands.LightCloseButtonStyleProperty, FindResource("EmptyWindowButtonStyle") as Style));
			windowButtonCommandsStyle.Setters.Add(new Setter(WindowButtonCommands.DarkCloseButtonStyleProperty, FindResource("EmptyWindowButtonStyle") as Style));

			WindowButtonCommands.Style = windowButtonCommandsStyle;

			// we want our buttons

			ButtonMinimizeWindow.Style = FindResource(MinimizeWindowButtonStyleName) as Style;
			// Tooltip texts come from the DisplayString resolved in the constructor.
			ButtonMinimizeWindow.ToolTip = WindowDisplayString.Minimize;

			ButtonMaximizeWindow.Style = FindResource(MaximizeWindowButtonStyleName) as Style;
			ButtonMaximizeWindow.ToolTip = WindowDisplayString.Maximize;

			ButtonRestoreWindow.Style = FindResource(RestoreWindowButtonStyleName) as Style;
			ButtonRestoreWindow.ToolTip = WindowDisplayString.Restore;

			ButtonCloseWindow.Style = FindResource(CloseWindowButtonStyleName) as Style;
			ButtonCloseWindow.ToolTip = WindowDisplayString.Close;

			BorderWindow.CornerRadius = WindowCornerRadiusNormal;
			BorderWindowTitleBar.CornerRadius = WindowCornerRadiusNormalUpper;
			BorderWindowContent.CornerRadius = WindowCornerRadiusNormalLower;
			// 0.5 is the active shadow opacity; Activated and Deactivated switch this same effect
			// between 0.5 and 0.4.
			BorderWindow.Effect = new DropShadowEffect() { Color = Colors.Black, Opacity = 0.5, ShadowDepth = 0.7 };

			// GridTitleBar comes from subclass markup, so its handlers are attached here rather
			// than in the constructor.
			GridTitleBar.MouseDown += GridTitleBar_MouseDown;
			GridTitleBar.MouseUp += GridTitleBar_MouseUp;

		}

		protected void MinimizeWindowCommand_CanExecute(System.Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		protected void MinimizeWindowCommand_Executed(System.Object sender, ExecutedRoutedEventArgs e)
		{
			WindowState = WindowState.Minimized;
		}

		protected void MaximizeWindowCommand_CanExecute(System.Object sender, CanExecuteRoutedEventArgs e)
		{
			// Maximize is offered only while nominally Normal and Restore in every other nominal
			// state, so exactly one of them can execute at a time.
			e.CanExecute = (NominalWindowState == WindowState.Normal);
		}

		protected void MaximizeWindowCommand_Executed(System.Object sender, ExecutedRoutedEventArgs e)
		{
			// The bounds are saved before StateChanged resizes the window so the restore command
			// can put them back.
			SaveUnmaximizedDimensions();
			NominalWindowState = WindowState.Maximized;
			// The real WindowState is normally Normal here, so this sets Maximized; StateChanged
			// then sees NominalWindowState Maximized, applies the squared look, covers the working
			// area and sets WindowState back to Normal.
			WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
		}

		protected void RestoreWindowCommand_CanExecute(System.Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = (NominalWindowState != WindowState.Normal);
		}

		protected void RestoreWindowCommand_Executed(System.Object sender, ExecutedRoutedEventArgs e)
		{
			// Bounds are put back first; the toggle then briefly sets WindowState to Maximized,
			// and StateChanged, seeing NominalWindowState Normal, applies the rounded look and
			// returns WindowState to Normal.
			RestoreUnmaximizedDimensions();
			NominalWindowState = WindowState.Normal;
			WindowState = WindowState == WindowState.Normal ? WindowState.Maximized : WindowState.Normal;
		}

		protected void CloseWindowCommand_CanExecute(System.Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		protected void CloseWindowCommand_Executed(System.Object sender, ExecutedRoutedEventArgs e)
		{
			DebugLogger.Instance.Try(() =>
			{
				Close();
			});
		}

		protected void ShowSystemMenuCommand_CanExecute(System.Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		protected void ShowSystemMenuCommand_Executed(System.Object sender, ExecutedRoutedEventArgs e)
		{
			Point mousePoint = Jalsalio.UI.WPF.Mouse.GetAbsolutePosition(this);
			var windowInteropHelper = new WindowInteropHelper(GetWindow(this)); IntPtr hwnd = windowInteropHelper.Handle;
			User32.SystemMenuCommand showMenuCommand = User32.SystemMenuCommand.Move;
			User32.ExecuteExported(() =>
			{
				IntPtr hmenu = User32.GetSystemMenu(hwnd, false);
				// TPM_RETURNCMD makes TrackPopupMenuEx return the chosen item instead of posting
				// it to the window, so the switch below performs the action; showMenuCommand
				// starts as Move and keeps that value if the lambda does not assign it.
				showMenuCommand = (User32.SystemMenuCommand)User32.TrackPopupMenuEx(hmenu, User32.TPM_RETURNCMD, (int)mousePoint.X, (int)mousePoint.Y, hwnd, IntPtr.Zero);
			});
			switch (showMenuCommand)
			{
				case User32.SystemMenuCommand.Move: // move command
						// Puts the cursor at the middle of the title bar, 10 units down, converted
						// to screen coordinates by adding Left and Top, and sets the SizeAll
						// override cursor, which the next PreviewMouseUp clears.
						Point lpm = GridTitleBar.TransformToAncestor(this).Transform(new Point(GridTitleBar.ActualWidth / 2, 10));
						Point cursorPosition = new Point(Left + lpm.X, Top + lpm.Y);
						User32.ExecuteExported(() => { User32.SetCursorPos((int)cursorPosition.X, (int)cursorPosition.Y); });
						Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.SizeAll; });
					break;
				case User32.SystemMenuCommand.Size: // resize command
						// Maps half the window's Width and Height through the title bar's
						// transform and adds Left and Top; an 800×600 window at 100,50 with the
						// title bar at its origin puts the cursor at 500,350.
						Point lpc = GridTitleBar.TransformToAncestor(this).Transform(new Point(Width / 2, Height / 2));
						Point cursorPositionCenter = new Point(Left + lpc.X, Top + lpc.Y);
						User32.ExecuteExported(() => { User32.SetCursorPos((int)cursorPositionCenter.X, (int)cursorPositionCenter.Y); });
						Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.SizeAll; });
					break;
				case User32.SystemMenuCommand.Minimize:
					SystemCommands.MinimizeWindowCommand.Execute(null, null);
					break;
				case User32.SystemMenuCommand.Maximize:
					// The menu item toggles by NominalWindowState, because the real WindowState
					// stays Normal.
					if (NominalWindowState == WindowState.Maximized)
					{
						SystemCommands.RestoreWindowCommand.Execute(null, null);
					}
					else
					{
						SystemCommands.MaximizeWindowCommand.Execute(null, null);
					}
					break;
				case User32.SystemMenuCommand.Close:
					SystemCommands.CloseWindowCommand.Execute(null, null);
					break;
				case User32.SystemMenuCommand.None:
					break;
			}
		}

		private void JalsalioUI8Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Clears a flag left from an earlier drag, so a restore follows only a drag made
			// during this press.
			_restoreOnMouseUp = false;
		}

		protected void JalsalioUI8Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// A SizeAll override cursor means a Move or Size item from the system menu was chosen;
			// this mouse up only resets the cursor and skips the restore check.
			if (Mouse.OverrideCursor == Cursors.SizeAll)
			{
				Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.Arrow; });
				return;
			}
			if (_restoreOnMouseUp) // form is maximized and we have just moved with form
			{
				_restoreOnMouseUp = false; // single shot
				SystemCommands.RestoreWindowCommand.Execute(null, null);
			}
		}

		protected void JalsalioUI8Window_LocationChanged(object sender, System.EventArgs e)
		{
			// Moving a nominally maximized, really Normal window with the left button held is a
			// drag out of the maximized layout: the rounded look is applied at once and the
			// restore waits for mouse up.
			if (Mouse.LeftButton == MouseButtonState.Pressed && WindowState != WindowState.Maximized && NominalWindowState == WindowState.Maximized)
			{
				EmulateRestoredLookAndFeel();
				_restoreOnMouseUp = true;
			}
		}
		protected void JalsalioUI8Window_StateChanged(object sender, System.EventArgs e)
		{
			// NominalWindowState keeps its value while minimized, so returning to Normal from a
			// nominal Maximized reaches no branch below and leaves the emulated layout as it was.
			if (WindowState == WindowState.Minimized)
			{
				return;
			}
			// our system commands - minimize button
			if (NominalWindowState == WindowState.Minimized)
			{
				// restore
				if (WindowState == WindowState.Normal)
				{
					// With NominalWindowState Minimized, a return to Normal restores the saved
					// bounds and rounded look and resets the nominal state; any other
					// non-minimized state is turned back into Minimized.
					RestoreUnmaximizedDimensions();
					EmulateRestoredLookAndFeel();
					NominalWindowState = WindowState.Normal;
					return;
				}
				if (WindowState != WindowState.Minimized)
				{
					WindowState = WindowState.Minimized;
					return;
				}
			}
			// our system commands - maximize buttons
			if (WindowState != WindowState.Normal)
			{
				// Reached by a system maximize or the command toggle; the nominal state picks the
				// look, so a maximize that left NominalWindowState at Normal keeps the rounded
				// look and is undone below.
				if (NominalWindowState == WindowState.Normal)
				{
					EmulateRestoredLookAndFeel();
				}
				else if (NominalWindowState == WindowState.Maximized)
				{
					EmulateMaximizedLookAndFeel();
					SetWindowRectMaximizedCurrentScreen();
				}
				WindowState = WindowState.Normal; // intercept and revert maximize system command, apply only our command
			}
		}

		protected void JalsalioUI8Window_Activated(object sender, System.EventArgs e)
		{
			// Returns when the subclass has no BorderWindow yet.
			if (BorderWindow == null)
			{
				return;
			}
			// The shadow is created in ContentRendered, so before then only the border brush
			// changes.
			BorderWindow.BorderBrush = _borderBrushNormal;
			if (BorderWindow.Effect != null)
			{
				(BorderWindow.Effect as DropShadowEffect).Opacity = 0.5;
			}
		}

		protected void JalsalioUI8Window_Deactivated(object sender, System.EventArgs e)
		{
			if (BorderWindow == null)
			{
				return;
			}
			BorderWindow.BorderBrush = (FindResource("BrushControlForeground") as Brush);
			if (BorderWindow.Effect != null)
			{
				(BorderWindow.Effect as DropShadowEffect).Opacity = 0.4;
			}
		}

		protected void JalsalioUI8Window_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
		}

		// title bar mouse events

		protected void GridTitleBar_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				// DragMove does not return until the left button is released, so comparing Left
				// and Top afterwards tells whether the window actually moved.
				double leftBeforeDrag = Left;
				double topBeforeDrag = Top;
				DragMove();
				// A moved, nominally maximized window gets rounded corners and its saved
				// unmaximized size; NominalWindowState is not changed here.
				if (NominalWindowState == WindowState.Maximized && (Left != leftBeforeDrag || Top != topBeforeDrag))
				{
					BorderWindow.CornerRadius = WindowCornerRadiusNormal;
					BorderWindowTitleBar.CornerRadius = WindowCornerRadiusNormalUpper;
					BorderWindowContent.CornerRadius = WindowCornerRadiusNormalLower;
					Width = _unmaximizedWidth;
					Height = _unmaximizedHeight;
				}
				// A double click toggles by the nominal state, as the system menu's maximize item
				// does.
				if (e.ClickCount >= 2)
				{
					if (NominalWindowState == WindowState.Maximized)
					{
						SystemCommands.RestoreWindowCommand.Execute(null, null);
					}
					else
					{
						SystemCommands.MaximizeWindowCommand.Execute(null, null);
					}
				}
			}
			else if (e.ChangedButton == MouseButton.Right)
			{
				SystemCommands.ShowSystemMenuCommand.Execute(null, null);
			}
		}

		protected void GridTitleBar_MouseUp(object sender, MouseButtonEventArgs e)
		{

		}

		/// <summary>
		/// Only the maximize button's visibility is switched; ButtonRestoreWindow is not touched
		/// here.
		/// </summary>
		private void ToggleOnRestoreButton()
		{
			ButtonMaximizeWindow.Visibility = System.Windows.Visibility.Collapsed;
		}

		private void ToggleOnMaximizeButton()
		{
			ButtonMaximizeWindow.Visibility = System.Windows.Visibility.Visible;
		}

		private void EmulateMaximizedLookAndFeel()
		{
			if (BorderWindow != null)
			{
				// All three borders square off and the frame brush becomes transparent;
				// EmulateRestoredLookAndFeel sets each of these back.
				BorderWindow.CornerRadius = WindowCornerRadiusMaximized;
				BorderWindowTitleBar.CornerRadius = WindowCornerRadiusMaximized;
				BorderWindowContent.CornerRadius = WindowCornerRadiusMaximized;
				BorderWindow.BorderBrush = _borderBrushMaximized;
			}
			ToggleOnRestoreButton();
		}

		protected void EmulateRestoredLookAndFeel()
		{
			if (BorderWindow != null)
			{
				BorderWindow.CornerRadius = WindowCornerRadiusNormal;
				BorderWindowTitleBar.CornerRadius = WindowCornerRadiusNormalUpper;
				BorderWindowContent.CornerRadius = WindowCornerRadiusNormalLower;
				BorderWindow.BorderBrush = _borderBrushNormal;
			}
			ToggleOnMaximizeButton();
		}

		private void SetWindowRectMaximizedCurrentScreen()
		{
			// The screen is the one containing this window. A 1920×1040 working area at
			// 0,0 gives Left -9, Top -10 and 1938×1059, overhanging by 9 at left, right and bottom
			// and 10 at top.
			var screenContainingWindow = wf.Screen.FromHandle(new WindowInteropHelper(this).Handle);
			Left = screenContainingWindow.WorkingArea.Left - 9;
			Top = screenContainingWindow.WorkingArea.Top - 10;
			Width = screenContainingWindow.WorkingArea.Width + 18;
			Height = screenContainingWindow.WorkingArea.Height + 19;
		}

		protected void SaveUnmaximizedDimensions()
		{
			// Width and Height hold their set values and are NaN when never set; NaN fails the
			// positive check in RestoreUnmaximizedDimensions, which then leaves the size
			// unchanged.
			_unmaximizedLeft = this.Left;
			_unmaximizedTop = this.Top;
			_unmaximizedWidth = this.Width;
			_unmaximizedHeight = this.Height;
		}

		protected void RestoreUnmaximizedDimensions()
		{
			// NaN marks a position never saved, which becomes 0, and -1 a size never saved; a size
			// that is not positive keeps the current size.
			Left = !double.IsNaN(_unmaximizedLeft) ? _unmaximizedLeft : 0; // we want to restore window at starting screen coordinates
			Top = !double.IsNaN(_unmaximizedTop) ? _unmaximizedTop : 0;
			if (_unmaximizedWidth > 0)
			{
				Width = _unmaximizedWidth;
			}
			if (_unmaximizedHeight > 0)
			{
				Height = _unmaximizedHeight;
			}
		}

		/// <summary>
		/// Each of these setters overwrites one button's tooltip; values set before ContentRendered
		/// are replaced there by the DisplayString texts.
		/// </summary>
		public void SetWindowButtonTooltipMinimize(string tooltip)
		{
			ButtonMinimizeWindow.ToolTip = tooltip;
		}

		public void SetWindowButtonTooltipMaximize(string tooltip)
		{
			ButtonMaximizeWindow.ToolTip = tooltip;
		}

		public void SetWindowButtonTooltipRestore(string tooltip)
		{
			ButtonRestoreWindow.ToolTip = tooltip;
		}

		public void SetWindowButtonTooltipClose(string tooltip)
		{
			ButtonCloseWindow.ToolTip = tooltip;
		}

		protected void ActivateTitleBarDefault()
		{
			// Uses system palette colors: the active border brush and the lightest control brush,
			// with the inactive pair in DeactivateTitleBarDefault.
			BorderWindow.BorderBrush = System.Windows.SystemColors.ActiveBorderBrush;
			BorderWindowTitleBar.Background = System.Windows.SystemColors.ControlLightLightBrush;
		}

		protected void DeactivateTitleBarDefault()
		{
			BorderWindow.BorderBrush = System.Windows.SystemColors.InactiveBorderBrush;
			BorderWindowTitleBar.Background = System.Windows.SystemColors.ControlLightBrush;
		}
	}
}
