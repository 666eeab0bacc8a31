using GalaSoft.MvvmLight.Ioc;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Jalsalio.UI.BCWipeGUI.View
{
	using UI = Jalsalio.UI.UserControls;

	public class MessageBox : UI.MessageBox
	{
		private const string _iconPath = "pack://application:,,,/BCWipeGUI;component/BCWipe.ico";
		/// <summary>
		/// Read once when the type is first used, so the container must already have a
		/// DisplayString registered by then.
		/// </summary>
		private static readonly string _caption = SimpleIoc.Default.GetInstance<ViewModel.DisplayString>().NotLocalize_BCWipe;

		public MessageBox() : base(false, "", null, null)
		{
		}

		/// <summary>
		/// Shows a message box that has a message and returns a result.
		/// </summary>
		/// <param name="messageBoxText">A text that specifies the message box message.</param>
		/// <param name="icon">A value that specifies the icon that is displayed by the message box.</param>
		/// <param name="isCheckBoxVisible">A value that specifies if the checkbox can be seen in this message box.</param>
		/// <param name="checkBoxText">A text that specifies the message displayed over checkbox.</param>
		/// <param name="isChecked">A value for checkbox to be enabled/disabled.</param>
		/// <returns>Result box from user interactions.</returns>
		public static bool? Show(string messageBoxText, MessageBoxImage icon = MessageBoxImage.Asterisk, bool isCheckBoxVisible = false, string checkBoxText = "", bool? isChecked = null, string technicalText = null)
		{
			UI.MessageBox.DisplayStringStatic = SimpleIoc.Default.GetInstance<ViewModel.DisplayString>();
			// Uses the application's own caption as the title.
			return Show(messageBoxText, _caption, icon, isCheckBoxVisible, checkBoxText, isChecked, technicalText);
		}

		/// <summary>
		/// Shows a message box that has a message and returns a result.
		/// </summary>
		/// <param name="messageBoxText">A text that specifies the message box message.</param>
		/// <param name="caption">A text that specifies the title bar message.</param>
		/// <param name="icon">A value that specifies the icon that is displayed by the message box.</param>
		/// <param name="isCheckBoxVisible">A value that specifies if the checkbox can be seen in this message box.</param>
		/// <param name="checkBoxText">A text that specifies the message displayed over checkbox.</param>
		/// <param name="isChecked">A value for checkbox to be enabled/disabled.</param>
		/// <param name="technicalInfo">A text that specifies the infomation displayed when the technical detail button clicked.</param>
		/// <returns>Result box from user interactions.</returns>
		public static bool? Show(string messageBoxText, string caption, MessageBoxImage icon = MessageBoxImage.Asterisk, bool isCheckBoxVisible = false, string checkBoxText = "", bool? isChecked = null, string technicalInfo = null)
		{
			bool? result;
			// The result of this check is discarded, so it does not affect which thread the box is
			// shown on.
			Dispatcher.CurrentDispatcher.CheckAccess();
			result = null;
			try
			{
				// Marshals the call onto the application's interface thread so callers on worker
				// threads can show a box. If there is no current Application, nothing is shown and
				// null is returned.
				Application.Current?.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
				{
					// Sets the shared static Icon before every show, so each box carries the
					// application icon regardless of what was set earlier.
					Icon = new BitmapImage(new Uri(_iconPath));
					try
					{
						// Refreshes the static display strings inside the dispatched call, just
						// before the base box is built.
						DisplayStringStatic = SimpleIoc.Default.GetInstance<ViewModel.DisplayString>();
						result = UI.MessageBox.Show(messageBoxText, caption, icon, isCheckBoxVisible, checkBoxText, isChecked, technicalInfo);
					}
					catch (InvalidOperationException)
					{
					}
				}));
			}
			catch (InvalidOperationException)
			{

			}
			return result;
		}
	}
}
