/*
 * Holds five ordered flags and four read-only After flags, each true when its own flag and at
 * least one later flag are set. Each flag setter raises change notifications for the After
 * properties whose getters read it. The five label strings are built once in the constructor by
 * dropping the last character of plural display strings.
 */
using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.Resources.Strings;

namespace Jalsalio.UI.UserControls.ViewModel
{
	public class ControlInARowScheduleViewModel : ViewModelBase
	{
		public DisplayString DisplayString { get; private set; }
		private bool _theFirst = false;
		private bool _theSecond = false;
		private bool _theThird = false;
		private bool _theFourth = false;
		private bool _theLast = false;
		/// <summary>
		/// TheFirst is read only by AfterFirst, so that is the one notification raised here.
		/// </summary>
		public bool TheFirst
		{
			get => _theFirst;
			set
			{
				_theFirst = value;
				this.RaisePropertyChanged(nameof(AfterFirst));
			}
		}
		public bool TheSecond
		{
			get => _theSecond;
			set
			{
				_theSecond = value;
				this.RaisePropertyChanged(nameof(AfterSecond));
				this.RaisePropertyChanged(nameof(AfterFirst));
			}
		}
		public bool TheThird
		{
			get => _theThird;
			set
			{
				_theThird = value;
				this.RaisePropertyChanged(nameof(AfterThird));
				this.RaisePropertyChanged(nameof(AfterSecond));
				this.RaisePropertyChanged(nameof(AfterFirst));
			}
		}
		public bool TheFourth
		{
			get => _theFourth;
			set
			{
				_theFourth = value;
				this.RaisePropertyChanged(nameof(AfterFourth));
				this.RaisePropertyChanged(nameof(AfterThird));
				this.RaisePropertyChanged(nameof(AfterSecond));
				this.RaisePropertyChanged(nameof(AfterFirst));
			}
		}
		/// <summary>
		/// TheLast appears in every After getter, so all four are notified.
		/// </summary>
		public bool TheLast
		{
			get => _theLast;
			set
			{
				_theLast = value;
				this.RaisePropertyChanged(nameof(AfterFourth));
				this.RaisePropertyChanged(nameof(AfterThird));
				this.RaisePropertyChanged(nameof(AfterSecond));
				this.RaisePropertyChanged(nameof(AfterFirst));
			}
		}
		public bool AfterFourth
		{
			get
			{
				return TheFourth && TheLast ? true : false;
			}
		}
		public bool AfterThird
		{
			get
			{
				return TheThird && (TheFourth || TheLast) ? true : false;
			}
		}
		public bool AfterSecond
		{
			get
			{
				return TheSecond && (TheThird || TheFourth || TheLast) ? true : false;
			}
		}
		/// <summary>
		/// Example: with TheFirst and TheFourth set, AfterFirst is true, AfterSecond and AfterThird
		/// are false because their own flags are clear, and AfterFourth is false while TheLast is
		/// clear.
		/// </summary>
		public bool AfterFirst
		{
			get
			{
				return TheFirst && (TheSecond || TheThird || TheFourth || TheLast) ? true : false;
			}
		}
		public string First { get; set; }
		public string Second { get; set; }
		public string Third { get; set; }
		public string Fourth { get; set; }
		public string Last { get; set; }
		public ControlInARowScheduleViewModel()
		{
			DisplayString = new DisplayString();
			// Substring(0, Length - 1) drops the final character, so a six-character string keeps
			// its first five; an empty string gives a length of -1 and Substring throws
			// ArgumentOutOfRangeException.
			First = DisplayString.FirstCapsStartPlural.Substring(0, DisplayString.FirstCapsStartPlural.Length - 1);
			Second = DisplayString.SecondCapsStartPlural.Substring(0, DisplayString.SecondCapsStartPlural.Length - 1);
			Third = DisplayString.ThirdCapsStartPlural.Substring(0, DisplayString.ThirdCapsStartPlural.Length - 1);
			Fourth = DisplayString.FourthCapsStartPlural.Substring(0, DisplayString.FourthCapsStartPlural.Length - 1);
			Last = DisplayString.LastCapsStartPlural.Substring(0, DisplayString.LastCapsStartPlural.Length - 1);
		}
	}
}
