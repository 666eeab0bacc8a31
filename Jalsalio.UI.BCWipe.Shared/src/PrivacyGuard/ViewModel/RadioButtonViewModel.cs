/*
 * Wraps one RadioButton model option as a view model owned by a GroupElementViewModel. The
 * constructor copies the option's Id, Name and descriptions into a new list, and the explicit
 * conversion copies them back; Clone uses that conversion to build a twin under the same group
 * element. Description and TooltipDescription format the description list for display, and
 * UpdateFrom refreshes the copied fields from another instance before raising notifications.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.BCWipe.Shared.PrivacyGuard.Model.DAL;
using Jalsalio.UI.MVVM.ViewModel;
using System;
using System.Collections.Generic;

namespace Jalsalio.UI.BCWipe.Shared.PrivacyGuard.ViewModel
{
    public class RadioButtonViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IEquatable<RadioButtonViewModel>,IViewModel
    {
        #region fields and properties
        bool _isChecked;
        public ViewBindables ViewBindables { get; set; }
        public long ViewModelId { get; set; }

        public string Id { get; set; } = String.Empty;
        public string Name { get; set; } = String.Empty;
 
        public GroupElementViewModel GroupElement { get; private set; }

        /// <summary>
        /// Joins Name and the formatted Description, e.g. "Off" with the single description "Stops
        /// sync" gives "Off: Stops sync.".
        /// </summary>
        public string DescribedName { get => Name + ": " + Description; }
        /// <summary>
        /// Formatted description in a string. 
        /// </summary>
        public string Description
        {
            get
            {
                if (Descriptions.Count == 0)
                {
                    return string.Empty;
                }
                else if (Descriptions.Count == 1)
                {
                    return Descriptions[0] + ".";
                }

                // With two or more entries each is followed by ". " and the trailing two
                // characters are cut, so ["A", "B"] becomes "A. B".
                string ret = string.Empty;

                foreach (var description in Descriptions)
                {
                    ret += description;
                    ret += ". ";
                }

                // delete last 2 characters
                if (ret.Length > 0) ret = ret.Substring(0, ret.Length - 2);

                return ret;
            }
        }

        public string TooltipDescription
        {
            get
            {
                if (Descriptions.Count == 0)
                {
                    return string.Empty;
                }
                else if (Descriptions.Count == 1)
                {
                    // A single description is returned bare, with no dash prefix.
                    return Descriptions[0];
                }

                // Several descriptions become a dash list, one per line: ["A", "B"] gives "- A\n-
                // B" once the last newline is cut.
                string ret = string.Empty;

                foreach (var description in Descriptions)
                {
                    ret += "- ";
                    ret += description;
                    ret += "\n";
                }

                // delete last characters "\n" 
                if (ret.Length > 0) ret = ret.Substring(0, ret.Length - 1);

                return ret;
            }
        }

        public IList<string> Descriptions { get; set; } = new List<string>();

        /// <summary>
        /// A plain field: setting it raises no PropertyChanged, and RaisePropertiesChanged does not
        /// include it either.
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
            }
        }
        public PrivacyGuardMainViewModel MainViewModel { get ; set ; }
        #endregion

        #region construction
        public RadioButtonViewModel(RadioButton action, GroupElementViewModel elementViewModel)
        {
            // The main view model is fetched from SimpleIoc once here and kept.
            MainViewModel = SimpleIoc.Default.GetInstance<PrivacyGuardMainViewModel>();
            GroupElement = elementViewModel;
            Id = action.Id;
            Name = action.Name;


            // Descriptions go into a new list, so adding to or removing from the model's list
            // later does not reach this view model.
            Descriptions = new List<string>();
            foreach (var desc in action.Descriptions) Descriptions.Add(desc);
        }

        /// <summary>
        /// Copies Id, Name and the descriptions into a new RadioButton; GroupElement, IsChecked and
        /// MainViewModel are not copied.
        /// </summary>
        public static explicit operator RadioButton(RadioButtonViewModel radioButtonViewModel)
        {
            RadioButton radioButton = new RadioButton();

            radioButton.Id = radioButtonViewModel.Id;
            radioButton.Name = radioButtonViewModel.Name;
            radioButton.Descriptions = new List<string>();
            foreach (var desc in radioButtonViewModel.Descriptions) radioButton.Descriptions.Add(desc);

            return radioButton;
        }

        #endregion construction
        #region IViewModel members
        /// <summary>
        /// The clone shares this instance's GroupElement, and its IsChecked starts false because
        /// the conversion does not carry it.
        /// </summary>
        public IViewModel Clone()
        {
            return new RadioButtonViewModel((RadioButton)this, this.GroupElement);
        }

        public  void RaisePropertiesChanged()
        {
            RaisePropertyChanged(nameof(Id));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(DescribedName));
            RaisePropertyChanged(nameof(Descriptions));
            RaisePropertyChanged(nameof(Description));
            RaisePropertyChanged(nameof(TooltipDescription));
        }

        /// <summary>
        /// Replaces Id, Name and a fresh copy of the descriptions, keeping GroupElement, IsChecked
        /// and MainViewModel, then raises notifications; any other type throws
        /// TypeInitializationException directly.
        /// </summary>
        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            if (viewModel is RadioButtonViewModel src)
            {

                this.Id = src.Id;
                this.Name = src.Name;
                this.Descriptions = new List<string>();
                foreach (var desc in src.Descriptions) this.Descriptions.Add(desc);

                RaisePropertiesChanged();

            }
            else
                throw new TypeInitializationException(typeof(RadioButtonViewModel).FullName, null);
        }

        public void ProcessDalObject(MVVM.Model.DAL.DalObject dalObject)
        {
        }

        public void ApplyRecentValues()
        {
        }
        #endregion IViewModel members

        #region IEquatable
        /// <summary>
        /// Compares the option Ids, so options with different Ids are never equal.
        /// </summary>
        public bool Equals(RadioButtonViewModel other)
        {
            // Name, descriptions and checked state are ignored, and a null other gives false.
            return other != null && Id == other.Id;
        }
        #endregion IEquatable
    }
}
