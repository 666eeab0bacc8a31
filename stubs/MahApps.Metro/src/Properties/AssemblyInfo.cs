// Stand-in for MahApps.Metro (not served here): maps the MahApps controls XAML namespace onto
// MahApps.Metro.Controls and says where the default styles (Themes/Generic.xaml) live.
using System.Windows;
using System.Windows.Markup;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
