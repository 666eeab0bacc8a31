using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources;
using System.Collections.ObjectModel;

namespace Jalsalio.UI.BCWipe.Shared.BCWipe.ViewModel
{
#if JALSALIO
    public class EncryptionAlgorithmEntry
    {
        public const string IdNone = "NoEncryptionAlgorithm";
        public const string NameNone = "None";

        public string Id { get; set; } = IdNone;
        public string Name { get; set; } = NameNone;

        public EncryptionAlgorithmEntry(string id, string name)
        {
            this.Id = id;
            this.Name = name;
        }
    }

    public class SwapFileEncryptionViewModel : Jalsalio.UI.MVVM.ViewModel.ViewModelBase, IViewModel, ITurnableOn
    {
        #region private members
        private bool _IsTurnedOn;
        private bool _isRebootRequired;
        private bool _randomOnStart;
        #endregion

        public ViewBindables ViewBindables { get; set; }

        public DisplayString DisplayString { get; private set; }

        public BCWipeMainViewModel MainViewModel { get; set; }

        public bool IsTurnedOn
        {
            get { return _IsTurnedOn; }
            set { _IsTurnedOn = value; }
        }

        public bool IsTurnedOnOriginal { get; set; }

        public bool IsReady { get; set; }

        public bool IsRebootRequired
        {
            get
            {
                return _isRebootRequired;
            }

            set
            {
                _isRebootRequired = value;
                this.RaisePropertyChanged(nameof(IsRestartWarningShown));
            }
        }

        public bool IsRestartWarningShown
        {
            get
            {
                return this.IsRebootRequired;
            }
        }

        public bool RandomOnStart
        {
            get { return _randomOnStart; }
            set { _randomOnStart = value; }
        }

        public ObservableCollection<EncryptionAlgorithmEntry> EncryptionAlgorithmEntries { get; set; }

        public string EncryptionAlgorithmId { get; set; }

        public SwapFileEncryptionViewModel()
        {
            this.DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
            this.EncryptionAlgorithmEntries = new ObservableCollection<EncryptionAlgorithmEntry>()
            {
                new EncryptionAlgorithmEntry("Ranjael", this.DisplayString.Ranjael),
                new EncryptionAlgorithmEntry("Blowfish", this.DisplayString.Blowfish),
                new EncryptionAlgorithmEntry("Twofish", this.DisplayString.Twofish),
                new EncryptionAlgorithmEntry("GOST", this.DisplayString.Gost)
            };
        }

        public long ViewModelId
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public void ProcessDalObject(MVVM.Model.DAL.DalObject dalObject)
        {
            throw new NotSupportedException();
        }

        public void UpdateFrom(IViewModel viewModel, bool preserveOriginalInfo = false)
        {
            throw new NotSupportedException();
        }

        public void RaisePropertiesChanged()
        {
            throw new NotSupportedException();
        }

        public IViewModel Clone()
        {
            throw new NotSupportedException();
        }

        public void ApplyRecentValues()
        {
            throw new NotSupportedException();
        }
    }
#endif
}
