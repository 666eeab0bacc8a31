/*
 * Turns an Icon value into tooltip text. Browser values get fixed product names, and drive and
 * location values get localized text from a DisplayString instance. Values with no case, such as
 * Folder, Internet or Other, give null, so there is no tooltip. Input that cannot be cast to Icon
 * is returned unchanged.
 */
using System;
using System.Globalization;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.UserControls.Converters;

namespace Jalsalio.UI.BCWipeGUI.View.Converters
{
    public class IconEnumToTooltipConverter : ConverterBase<IconEnumToTooltipConverter>
    {
        public DisplayString DisplayString { get; set; }

        public IconEnumToTooltipConverter()
        {
            // Resolved once in the constructor, so DisplayString must already be registered in
            // SimpleIoc.Default when the converter is created. The property setter allows it to be
            // replaced later.
            this.DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
        }

        public override object Convert(object value,
                                        Type targetType,
                                        object parameter,
                                        CultureInfo culture)
        {
            try
            {
                Icon icon = (Icon)value;

                switch (icon)
                {
                    // Browser names are literal and stay the same in every UI language, unlike the
                    // DisplayString entries below.
                    case Icon.IE:
                        return "Microsoft Internet Explorer";

                    case Icon.Chrome:
                        return "Google Chrome";

                    case Icon.Firefox:
                        return "Mozilla Firefox";

                    case Icon.Edge:
                        return "Microsoft Edge";
                    case Icon.Opera:
                        return "Opera";
                    case Icon.Brave:
                        return "Brave";
                    case Icon.Dissenter:
                        return "Dissenter";
                    case Icon.USB:
                        return this.DisplayString.Removable;

                    case Icon.Windows:
                        return this.DisplayString.System;

                    case Icon.NetworkDrive:
                        return this.DisplayString.Network;

                    case Icon.Temp:
                        return this.DisplayString.TemporaryFiles;

                    case Icon.Registry:
                        // The registry label comes from the nested EntityNames group, not from
                        // DisplayString directly.
                        return this.DisplayString.EntityNames.RegistryKeysCapsStart;

                    case Icon.Recycle:
                        return this.DisplayString.RecycleBin;

                    case Icon.Internet1:
                        return this.DisplayString.InternetFiles;
                }
            }
            catch (Exception ex)
            {
                return value;
            }

            // Reached only for Icon values the switch does not list.
            return null;
        }
    }
}
