/*
 * Builds and runs the About window: the constructor resolves the display strings and composes the
 * version and title text, and each render starts the "Storyboard" resource after a half-second
 * delay and moves focus to the Ok button. The buttons open the home page, a support mail prefilled
 * with the version, the help file or the release notes. Return, Space or Escape close the window
 * only after OnPreviewKeyDown has recorded a fresh key press. If the help file is missing, the
 * error is logged and shown through the main window's message view.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Jalsalio.UI.BCWipe.Shared;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.BCWipe.Shared.Resources;
using Jalsalio.UI.BCWipe.Shared.Utils;
using Jalsalio.UI.MVVM.View;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.PrivacyGuardGui.ViewModel;
using Jalsalio.UI.Utils;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.PrivacyGuardGui.View
{
  /// <summary>
  /// Interaction logic for AboutDialog.xaml
  /// </summary>
  public partial class AboutDialog : System.Windows.Window
  {
    public string VersionString {get; set;}
    public string TaskManagerServiceVersionString { get; set; }
    public string CopyrightName => DisplayString.CopyrightName;
    public string AboutString => DisplayString.About + " " + DisplayString.PrivacyGuard;
    /// <summary>
    /// The constructor replaces this initial instance with the one resolved from IocProvider.
    /// </summary>
    public DisplayStringPrivacyGuard2 DisplayString { get; } = new DisplayStringPrivacyGuard2();
    public string AboutText { get; set; } = string.Empty;

    /// <summary>
    /// Set by the first non-repeated key press inside the dialog; Window_KeyUp closes only once
    /// this is true.
    /// </summary>
    private bool _keyDownSeen;

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
      base.OnPreviewKeyDown(e);
      // Auto-repeat presses are ignored, so a key still held down from before the dialog opened
      // never arms the close.
      if (!e.IsRepeat)
        _keyDownSeen = true;
    }

    public AboutDialog()
    {
      DisplayString = IocProvider.Instance.GetService<DisplayStringPrivacyGuard2>();
      // For example, a version of "7.2" gives VersionString "v7.2" and AboutText "<PrivacyGuard
      // string> v7.2 for Windows".
      VersionString = "v" + PrivacyGuardGui.Utils.Application.Version;
      AboutText = DisplayString.PrivacyGuard + " " + VersionString + " for Windows";
      // The texts are assigned before InitializeComponent, so they are in place when the XAML
      // bindings first read them.
      InitializeComponent();
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);

      TextBlockJalsalioHomePage.Text = "http://www.vendor.example";
      TextBlockSupportEmail.Text = "mailto:support@vendor.example";

      // The task sleeps off the thread pool, then marshals Begin onto the dispatcher, because the
      // storyboard must be started on the UI thread.
      new Task(() =>
      {
        Thread.Sleep(500);
        System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
          new Action(() =>
          {
            ((Storyboard)Resources["Storyboard"]).Begin();
          }));
      }).Start();

      ButtonOk.Focus();
    }


    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private void ButtonHomePage_Click(object sender, RoutedEventArgs e)
    {
      Process.Start("http://www.vendor.example");
    }

    private void ButtonEmail_Click(object sender, RoutedEventArgs e)
    {
      // VersionString is passed as the format argument, so the generated mail link carries the
      // running version.
      Process.Start(string.Format(Strings.EmailJalsalioSupportPrivacyGuard, VersionString));
    }

    private void Window_KeyUp(object sender, KeyEventArgs e)
    {
      // Return, Space and Escape all close the dialog, once their key went down in the dialog:
      // the key-up of the press that opened it does not close it.
      if (_keyDownSeen && (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Escape))
      {
        Close();
      }
    }

    private void ButtonHelp_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        HelpUtils.ShowHtmlHelp(HelpUtils.HelpFile.PrivacyGuard, HelpUtils.HelpTopic.PrivacyGuard);
      }
      catch (System.IO.FileNotFoundException)
      {
        // The failure is logged first and then reported to the user, so nothing is rethrown to the
        // click handler.
        DebugLogger.Instance.Log(DisplayString.ErrorHelpFileNotFound + ": " + HelpUtils.HelpFile.PrivacyGuard, DebugLogger.LogLevel.Error);

        var viewMessage = new ViewMessage();
        viewMessage.Text = DisplayString.ErrorHelpFileNotFound;
        viewMessage.Kind = ViewMessage.MessageKind.Error;
        (System.Windows.Application.Current.MainWindow as IMainView).ShowSimpleMessage(viewMessage, null);
      }
    }

    private void HyperlinkUpdateLink_Click(object sender, RoutedEventArgs e)
    {
      // DebugLogger.Try wraps the launch.
      DebugLogger.Instance.Try(() =>
      {
        Process.Start("http://www.vendor.example/product-release-notes-privacy-guard");
      });
    }
  }
}
