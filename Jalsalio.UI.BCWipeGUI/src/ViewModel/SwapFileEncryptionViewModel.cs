using System.Collections.ObjectModel;

using GalaSoft.MvvmLight.Ioc;

using Jalsalio.UI.Resources;

namespace Jalsalio.UI.BCWipeGUI.ViewModel {
	/// <summary>
	/// The entry for an encryption algorithm list.
	/// </summary>
	public class EncryptionAlgorithmEntry {
		/// <summary>
		/// Gets or sets the encryption algorithm's name.
		/// </summary>
		/// <value>
		/// The encryption algorithm's name.
		/// </value>
		public string Name { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="EncryptionAlgorithmEntry"/> class.
		/// </summary>
		/// <param name="name">The encryption algorithm's name.</param>
		public EncryptionAlgorithmEntry(string name) {
			Name = name;
		}
	}

	/// <summary>
	/// Screen model for the swap file encryption page. The page reads the state through IsTurnedOn,
	/// State and IsRestartWarningShown.
	/// </summary>
	public class SwapFileEncryptionViewModel : GalaSoft.MvvmLight.ViewModelBase, MVVM.ViewModel.ITurnableOn {
		public DisplayString DisplayString { get; private set; }
		public MainViewModel MainViewModel { get; set; }

		public bool IsTurnedOn { get; set; }
		public bool IsTurnedOnOriginal { get; set; }
		public bool IsReady { get; set; }
		public bool IsReadyAndNotJcmManaged {
			get {
				// MainViewModel has to be assigned before this is read, because the constructor
				// never sets it.
				return IsReady && !MainViewModel.IsJcmManaged;
			}
		}
		public bool IsRestartWarningShown {
			get {
				// The warning stays up only while the switch differs from the value it started
				// with, so turning it back clears the warning.
				return IsTurnedOn != IsTurnedOnOriginal;
			}
		}

		public string State {
			get {
				if (!IsTurnedOn) {
					return DisplayString.Off;
				}
				return DisplayString.On;
			}
		}

		public bool RandomOnStart { get; set; }

		public string EncryptionAlgorithmName { get; set; }
		/// <summary>
		/// The list of choices is fixed here. EncryptionAlgorithmName is separate and is not
		/// checked against these entries.
		/// </summary>
		public ObservableCollection<EncryptionAlgorithmEntry> EncryptionAlgorithmEntries { get; set; } =
		new ObservableCollection<EncryptionAlgorithmEntry>() {
				new EncryptionAlgorithmEntry("Rijndael 256-bit key"),
				new EncryptionAlgorithmEntry("Blowfish 448-bit key"),
				new EncryptionAlgorithmEntry("Twofish 256-bit key"),
				new EncryptionAlgorithmEntry("GOST 28147-89 256-bit key")
		};

		public SwapFileEncryptionViewModel() {
			DisplayString = SimpleIoc.Default.GetInstance<DisplayString>();
		}
	}
}
