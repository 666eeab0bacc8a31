/*
 * Maps the base window's abstract part properties onto the PART_ elements named in this window's
 * XAML markup, which the constructor loads.
 */
using Jalsalio.UI.Windows.Diagnostics;
using Jalsalio.UI.Windows.DllExports;
using Jalsalio.UI.WPF;
using MahApps.Metro.Controls;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Windows;
using wf = System.Windows.Forms;

namespace Jalsalio.UI.UserControls.Windows
{
	public partial class JalsalioUI8Window_markup
	{
		/// <summary>
		/// Each override returns the generated field for a named markup element; these fields stay
		/// null until InitializeComponent runs after the base constructor, and the base reads them
		/// only from event handlers.
		/// </summary>
		protected override System.Windows.Controls.Button ButtonMinimizeWindow { get => PART_ButtonMinimizeWindow; }
		protected override System.Windows.Controls.Button ButtonMaximizeWindow { get => PART_ButtonMaximizeWindow; }
		protected override System.Windows.Controls.Button ButtonRestoreWindow { get => PART_ButtonRestoreWindow; }
		protected override System.Windows.Controls.Button ButtonCloseWindow { get => PART_ButtonCloseWindow; }
		protected override System.Windows.Controls.Border BorderWindow { get => PART_BorderWindow; }
		protected override System.Windows.Controls.Border BorderWindowTitleBar { get => PART_BorderWindowTitleBar; }
		protected override System.Windows.Controls.Border BorderWindowContent { get => PART_BorderWindowContent; }
		protected override System.Windows.Controls.Grid GridTitleBar { get => PART_GridTitleBar; }

		public JalsalioUI8Window_markup() : base()
		{
			// InitializeComponent creates the PART_ elements, which must exist before
			// ContentRendered styles them.
			InitializeComponent();
			Title = "Window title";
		}
	}
}
