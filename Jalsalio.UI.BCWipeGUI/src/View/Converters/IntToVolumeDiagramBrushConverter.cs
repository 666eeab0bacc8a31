/*
 * Picks the brush for a VolumeSpaceKind from the VolumeDiagramBrushes lookup on MainViewModel,
 * fetching the view model through the service locator on every call. If any step throws, it falls
 * back to the view model's DefaultBrush. If the view model itself could not be obtained, it
 * returns null.
 */
using System;
using System.Globalization;
using CommonServiceLocator;
using Jalsalio.UI.BCWipeGUI.ViewModel;
using Jalsalio.UI.BCWipeGUI.ViewModel.Volume;
using Jalsalio.UI.UserControls.Converters;

namespace Jalsalio.UI.BCWipeGUI.View.Converters
{
    public class IntToVolumeDiagramBrushConverter : ConverterBase<IntToVolumeDiagramBrushConverter>
    {
        public IntToVolumeDiagramBrushConverter()
        {
        }

        public override object Convert(object value,
                                        Type targetType,
                                        object parameter,
                                        CultureInfo culture)
        {
            // Declared outside the try so the catch can still reach it and use its DefaultBrush.
            MainViewModel mainViewModel = null;
            try
            {
                mainViewModel = ServiceLocator.Current.GetInstance<MainViewModel>();

                VolumeSpaceKind volumeSpaceKind = (VolumeSpaceKind)value;

                // A failed cast or a lookup that throws for this kind ends in the catch.
                return mainViewModel.VolumeDiagramBrushes[volumeSpaceKind];
            }
            catch (Exception)
            {
                return mainViewModel?.DefaultBrush;
            }
        }
    }
}
