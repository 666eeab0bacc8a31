/*
 * Shows an information window whose caption, message and description are passed into the
 * constructor. The Ok button and Escape close it with a dialog result of true. Try now opens the
 * download page and closes it with false. The link and the Return key open the information page
 * and leave the window open.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel;
using Jalsalio.UI.Resources.Strings;
using Jalsalio.UI.Windows.Diagnostics;

namespace Jalsalio.UI.PrivacyGuardGui.View
{
  public partial class WindowBCWipeInfo : Window
  {
    public DisplayStringPrivacyGuard2 DisplayString { get; } = new DisplayStringPrivacyGuard2();
    public string CaptionText { get; set; } = string.Empty;
    public string MessageText { get; set; } = string.Empty;
    public string DescriptionText { get; set; } = string.Empty;

    public WindowBCWipeInfo(string captionText, string messageText, string descriptionText)
    {
      CaptionText = captionText;
      MessageText = messageText;
      DescriptionText = descriptionText;

      InitializeComponent();
      // The icon is loaded from a pack resource after InitializeComponent, overriding whatever the
      // XAML set.
      Icon = new BitmapImage(new Uri("pack://application:,,,/PrivacyGuardGui;component/View/Images/PrivacyGuardSmall.png"));
    }

    #region Private methods

    private void HyperlinkBCWipe_Click(object sender, RoutedEventArgs e)
    {
      DebugLogger.Instance.Try(() =>
      {
        Process.Start("http://www.vendor.example/data-wiping/wipe-files-bcwipe");
      });
    }

    private void ButtonTryNow_Click(object sender, RoutedEventArgs e)
    {
      DebugLogger.Instance.Try(() =>
      {
        Process.Start("http://www.vendor.example/download/bcwipe");
      });
      // A false result lets the caller of ShowDialog tell Try now apart from Ok or Escape, which
      // both return true.
      DialogResult = false;
      Close();
    }

    private void ButtonOk_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }

    private void TheWindowBCWipeInfo_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        DialogResult = true;
        Close();
      }
      else if (e.Key == Key.Return)
      {
        // Unlike Escape, Return only opens the page and keeps the window open.
        DebugLogger.Instance.Try(() =>
        {
          Process.Start("http://www.vendor.example/data-wiping/wipe-files-bcwipe");
        });
      }
    }

    #endregion
  }
}
