using Jalsalio.UI.MVVM.ViewModel;
using Jalsalio.UI.WPF;
using System;
namespace Jalsalio.UI.UserControls.ViewModel.ListEntry
{
    /// <summary>
    /// Represents the model for list entry
    /// </summary>
    public class ListEntry : ObservableObjectBase
    {
        /// <summary>
        /// Indicates the last value 100001
        /// </summary>
        public const int ValueLast = 100001;

        /// <summary>
        /// Tag object
        /// </summary>
        private object _tag;

        /// <summary>
        /// Value of the entry
        /// </summary>
        public object Value { get; set; }
        /// <summary>
        /// Displayed value
        /// </summary>
        public virtual string DisplayValue { get; protected set; }
        /// <summary>
        /// Tag
        /// </summary>
        public object Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                _tag = value;
            }
        }

        /// <summary>
        /// Boolean value of the tag
        /// </summary>
        public bool TagBoolean
        {
            get
            {
                // True only when Tag holds a boxed bool that is true. A null or non-bool Tag reads
                // as false.
                return Tag != null && Tag.GetType() == typeof(bool) && (bool)Tag;
            }
            set
            {
                if (value.GetType() == typeof(bool))
                {
                    Tag = value;
                }
                else
                {
                    Tag = false;
                }
            }
        }

        /// <summary>
        /// Additional tag 2
        /// </summary>
        public object Tag2 { get; set; }
        /// <summary>
        /// Double value of tag 2
        /// </summary>
        public double Tag2Double
        {
            get
            {
                // Only a boxed double counts. A boxed int 5, for example, reads as 0.
                if (Tag2 != null && Tag2.GetType() == typeof(double))
                {
                    return (double)Tag2;
                }

                return 0;
            }
            set
            {
                if (value.GetType() == typeof(double))
                {
                    Tag2 = value;
                }
                else
                {
                    Tag2 = null;
                }
            }
        }

        /// <summary>
        /// Initializes fields
        /// </summary>
        /// <param name="value"></param>
        /// <param name="displayValue"></param>
        /// <param name="tag"></param>
        /// <param name="tag2"></param>
        public ListEntry(object value, string displayValue = null, object tag = null, object tag2 = null)
        {
            Value = value;
            // With no displayValue, value.ToString() is used, so a null value throws
            // NullReferenceException here.
            DisplayValue = displayValue == null ? value.ToString() : displayValue;
            Tag = tag;
            Tag2 = tag2;
        }
    }

    /// <summary>
    /// Represents the checked list entry model
    /// </summary>
    public class CheckedListEntry : ListEntry
    {
        /// <summary>
        /// Indicates whether the entry is checked
        /// </summary>
        public bool IsChecked
        {
            get
            {
                // Tag must hold a bool. A null Tag throws NullReferenceException on unboxing, and
                // another type throws InvalidCastException.
                return (bool)Tag;
            }
            set
            {
                Tag = value;
            }
        }

        /// <summary>
        /// Stat 2 property
        /// </summary>
        public object Stat
        {
            get
            {
                // Stat shares storage with Tag2, so Tag2Double also reads a double stat.
                return Tag2;
            }
            set
            {
                Tag2 = value;
            }
        }

        /// <summary>
        ///  Initializes new instance of checked list entry model
        /// </summary>
        /// <param name="value"></param>
        /// <param name="displayValue"></param>
        /// <param name="isChecked"></param>
        /// <param name="stat"></param>
        public CheckedListEntry(object value, string displayValue = null, bool isChecked = false, object stat = null) : base(value, displayValue, isChecked, stat)
        {
        }
    }

    /// <summary>
    /// Represents the index list entry model
    /// </summary>
    public class IndexedListEntry : ListEntry
    {
        /// <summary>
        /// Index
        /// </summary>
        public int Index
        {
            get
            {
                int index = 0;
                // Value must be a boxed int of exactly that type. Otherwise the error goes through
                // AppDispatcherThread.Throw, and -1 is returned if that call comes back.
                if (Value.GetType() == typeof(int))
                {
                    index = (int)Value;
                }
                else
                {
                    AppDispatcherThread.Throw(new TypeAccessException(@"List entry value is not an integer"));
                    return -1;
                }
                return index;
            }
            set
            {
                // Stores a boxed int, so reading Index back passes the type check.
                Value = value;
            }
        }

        /// <summary>
        /// Initializes new instance of indexed list entry
        /// </summary>
        /// <param name="value"></param>
        public IndexedListEntry(int value) : base(value)
        {
        }
    }

    /// <summary>
    /// Represents the integer indexed list entry model
    /// </summary>
    public class IntegerIndexedListEntry : IndexedListEntry
    {
        /// <summary>
        /// Display format
        /// </summary>
        private string _displayFormat;

        /// <summary>
        /// Displayed value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                if (_displayFormat != null)
                {
                    // The format is spliced into a composite item. For example, format "D3" and
                    // value 7 give "{0:D3}", which displays as "007".
                    return string.Format($"{{0:{_displayFormat}}}", Value);
                }
                // With no format, the number is shown with default current-culture formatting.
                return string.Format("{0}", Value);
            }
        }

        /// <summary>
        /// Initializes new instance of integer indexed list entry
        /// </summary>
        /// <param name="value"></param>
        /// <param name="displayFormat"></param>
        public IntegerIndexedListEntry(int value, string displayFormat = null) : base(value)
        {
            _displayFormat = displayFormat;
        }
    }

    /// <summary>
    /// Represents the string indexed list entry model
    /// </summary>
    public class StringIndexedListEntry : IndexedListEntry
    {
        /// <summary>
        /// Display value
        /// </summary>
        private string _displayValue;

        /// <summary>
        /// Displayed value
        /// </summary>
        public override string DisplayValue
        {
            get
            {
                // SetDisplayValue(null) reverts the display to the plain number text.
                if (_displayValue != null)
                {
                    return _displayValue;
                }

                return $"{Value}";
            }
        }

        /// <summary>
        /// Initializes new instance of integer indexed list entry
        /// </summary>
        /// <param name="value"></param>
        /// <param name="displayValue"></param>
        public StringIndexedListEntry(int value, string displayValue = null) : base(value)
        {
            _displayValue = displayValue;
        }

        /// <summary>
        /// Sets the displayed value
        /// </summary>
        /// <param name="displayValue"></param>
        public void SetDisplayValue(string displayValue)
        {
            _displayValue = displayValue;
        }
    }

    /// <summary>
    /// Represents the string list entry model
    /// </summary>
    public class StringListEntry : ListEntry
    {
        /// <summary>
        /// Initializes new instance of string list entry model
        /// </summary>
        /// <param name="value"></param>
        public StringListEntry(object value) : base(value)
        {

        }

        /// <summary>
        /// Initializes new instance of string list entry model
        /// </summary>
        /// <param name="value"></param>
        /// <param name="displayValue"></param>
        public StringListEntry(object value, string displayValue) : base(value)
        {
            Value = value;
            // A null displayValue falls back to value.ToString(), as in the base constructor.
            DisplayValue = displayValue == null ? value.ToString() : displayValue;
        }
    }

    /// <summary>
    /// Represents the regularity list entry model
    /// </summary>
    public class RegularityListEntry : ListEntry
    {
        /// <summary>
        /// View type of the list entry
        /// </summary>
        public RegularityViewType ViewType
        {
            get
            {
                RegularityViewType type = RegularityViewType.Undefined;
                // Value must be exactly a RegularityViewType. Any other type reports the error and
                // yields Undefined.
                if (Value.GetType() == typeof(RegularityViewType))
                {
                    type = (RegularityViewType)Value;
                }
                else
                {
                    AppDispatcherThread.Throw(new TypeAccessException(@"List entry value is not a RegularityView"));
                    return RegularityViewType.Undefined;
                }

                return type;
            }
            private set
            {
                Value = value;
            }
        }

        /// <summary>
        /// Initializes new instance of regularity view type
        /// </summary>
        /// <param name="name"></param>
        /// <param name="viewType"></param>
        /// <param name="tag"></param>
        public RegularityListEntry(string name, RegularityViewType viewType = RegularityViewType.Undefined, object tag = null) : base(viewType)
        {
            // Replaces the enum name that the base constructor set as DisplayValue. A null name
            // leaves DisplayValue null.
            DisplayValue = name;
            Tag = tag;
        }
    }

    /// <summary>
    /// Represents the localization list entry model
    /// </summary>
    public class LocalizationListEntry : ListEntry
    {
        /// <summary>
        /// Path fre no localization
        /// </summary>
        public const string PathNoLocalization = @"NO_LOCALIZATION";

        /// <summary>
        /// Name of the traslator
        /// </summary>
        public string TranslatorName { get; set; } = string.Empty;
        /// <summary>
        /// Webpage of the translator
        /// </summary>
        public string TranslatorWebPage { get; set; } = string.Empty;
        /// <summary>
        /// Email of the translator
        /// </summary>
        public string TranslatorEmail { get; set; } = string.Empty;
        /// <summary>
        /// Translating date
        /// </summary>
        public string TranslatingDate { get; set; } = string.Empty;

        /// <summary>
        /// Initializes empty localization entry
        /// </summary>
        public LocalizationListEntry() : base(PathNoLocalization)
        {

        }

        /// <summary>
        /// Initializes new instance of localization entry
        /// </summary>
        /// <param name="path"></param>
        public LocalizationListEntry(object path) : base(path)
        {
            // A null path never reaches this check, because the base constructor's
            // value.ToString() throws NullReferenceException first.
            if (!(path is string))
            { throw new ArgumentException(@"Parameter not of type string is unsupported", nameof(path)); }
        }

        /// <summary>
        /// Path
        /// </summary>
        public string Path
        {
            get
            {
                // For the parameterless constructor this is PathNoLocalization. It is null only if
                // Value is later set to a non-string.
                return Value as string;
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name
        {
            get
            {
                // Name is an alias for DisplayValue, so renaming changes what lists display.
                return DisplayValue;
            }
            set
            {
                DisplayValue = value;
            }
        }
    }
}
