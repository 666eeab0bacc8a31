/*
 * Maps an Icon enum value to a pack URI string for an image resource inside the BCWipeGUI
 * assembly, for use as a value converter. Each listed value has its own image file, mostly .png,
 * with Edge and Brave pointing at .ico files. Any value without a case gets the folder image. If
 * the input cannot be read as an Icon, the input itself is handed back instead of a path.
 */
using System;
using System.Globalization;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.UserControls.Converters;

namespace Jalsalio.UI.BCWipeGUI.View.Converters
{
    public class IconEnumToPathConverter : ConverterBase<IconEnumToPathConverter>
    {
        public IconEnumToPathConverter()
        {
        }

        public override object Convert(object value,
                                        Type targetType,
                                        object parameter,
                                        CultureInfo culture)
        {
            try
            {
                // Unboxing throws for null or a non-Icon object, and the catch below handles both.
                Icon icon = (Icon)value;

                switch (icon)
                {
                    case Icon.Chrome:
                        return "/BCWipeGUI;component/View/Images/Icons/Chrome.png";

                    case Icon.Firefox:
                        return "/BCWipeGUI;component/View/Images/Icons/Firefox.png";

                    case Icon.Edge:
                        return "/BCWipeGUI;component/View/Images/Icons/Edge1.ico";

                    case Icon.IE:
                        return "/BCWipeGUI;component/View/Images/Icons/IE.png";

                    case Icon.Opera:
                        return "/BCWipeGUI;component/View/Images/Icons/Opera.png";

                    case Icon.Brave:
                        return "/BCWipeGUI;component/View/Images/Icons/Brave.ico";

                    case Icon.Dissenter:
                        return "/BCWipeGUI;component/View/Images/Icons/Dissenter.png";

                    case Icon.USB:
                        return "/BCWipeGUI;component/View/Images/Icons/USB.png";

                    case Icon.Windows:
                        return "/BCWipeGUI;component/View/Images/Icons/Windows.png";

                    case Icon.Folder:
                        return "/BCWipeGUI;component/View/Images/Icons/Folder.png";

                    case Icon.Recycle:
                        return "/BCWipeGUI;component/View/Images/Icons/Recycle.png";

                    case Icon.Internet:
                        return "/BCWipeGUI;component/View/Images/Icons/Internet.png";

                    // Internet1 has its own image, separate from Internet, and Internet1 is also
                    // the value the tooltip converter labels as internet files.
                    case Icon.Internet1:
                        return "/BCWipeGUI;component/View/Images/Icons/Internet1.png";

                    case Icon.Printer:
                        return "/BCWipeGUI;component/View/Images/Icons/Printer.png";

                    case Icon.Shortcuts:
                        return "/BCWipeGUI;component/View/Images/Icons/Shortcuts.png";

                    case Icon.Explorer:
                        return "/BCWipeGUI;component/View/Images/Icons/Explorer.png";

                    case Icon.Network:
                        return "/BCWipeGUI;component/View/Images/Icons/Network.png";

                    case Icon.Temp:
                        return "/BCWipeGUI;component/View/Images/Icons/Temp.png";

                    case Icon.Registry:
                        return "/BCWipeGUI;component/View/Images/Icons/Registry.png";

                    case Icon.NetworkDrive:
                        return "/BCWipeGUI;component/View/Images/Icons/NetworkDrive.png";

                    case Icon.Other:
                        return "/BCWipeGUI;component/View/Images/Icons/Other.png";

                    // Catches values with no case, such as an integer outside the enum cast to
                    // Icon, and gives them the same image as Icon.Folder.
                    default:
                        return "/BCWipeGUI;component/View/Images/Icons/Folder.png";
                }
            }
            catch (Exception ex)
            {
                // On a failed cast the binding receives the raw value, not a path.
                return value;
            }
        }
    }
}
