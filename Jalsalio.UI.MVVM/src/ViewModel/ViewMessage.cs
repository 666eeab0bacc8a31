/*
 * Describes a message for the GUI and converts it to and from JSON. The kind is stored as the
 * integer JsonKind under the "kind" key, and the Kind property maps it back to the enum. The
 * constructor used by MainViewModelBase's message helpers always sets DelayMs and leaves Copiable
 * null unless it is true. ToString writes only the optional fields that are set, and FromString
 * reads the keys named in the JsonProperty attributes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace Jalsalio.UI.MVVM.ViewModel
{
    /// <summary>
    /// Class <c>ViewMessage</c> represents a descriptor of a message to be shown via GUI.
    /// </summary>
    public class ViewMessage
    {
        public enum MessageKind
        {
            Info = 0,
            Warning = 1,
            Error = 2,
            Default = 100
        }

        #region Public Properties
        [JsonProperty(PropertyName = "caption")]
        public virtual string Caption { get; set; }

        [JsonProperty(PropertyName = "kind"), System.Obsolete("A low level JSON serialization code, should not be called directly")]
        public virtual int JsonKind { get; set; }

        [JsonProperty(PropertyName = "delayMs")]
        public virtual int? DelayMs { get; set; }

        [JsonProperty(PropertyName = "topmost")]
        public virtual bool? Topmost { get; set; }

        [JsonProperty(PropertyName = "copiable")]
        public virtual bool? Copiable { get; set; }

        [JsonIgnore]
        public MessageKind Kind
        {
            get
            {
                int k = JsonKind;
                switch (k)
                {
                    case (int)MessageKind.Info:
                    case (int)MessageKind.Warning:
                    case (int)MessageKind.Error:
                        return (MessageKind)k;
                    // Only 0, 1 and 2 survive this mapping. Any other stored value, such as 100
                    // from Kind = Default or 7 from incoming JSON, reads back as Info.
                    default:
                        return MessageKind.Info;
                }
            }
            set
            {
                JsonKind = (int)value;
            }
        }

        [JsonIgnore]
        public bool IsCopiable
        {
            get
            {
                // A null Copiable counts as not copiable.
                if (Copiable != null)
                {
                    return (bool)Copiable;
                }
                return false;
            }
        }

        [JsonProperty(PropertyName = "text")]
        public virtual string Text { get; set; } = string.Empty;

        #endregion Public Properties

        #region Public Constructors

        public ViewMessage() { }

        public ViewMessage(string text, MessageKind kind, string caption = null, int delayMs = 0, bool copiable = false) : this()
        {
            Text = text;
            Kind = kind;
            if (caption != null) 
            {
                Caption = caption;
            }
            DelayMs = delayMs;
            // False is stored as null rather than false, so ToString leaves out the copiable key
            // for messages that can't be copied.
            if (copiable)
            {
                Copiable = true;
            }
            else
            {
                Copiable = null;
            }
        }

        #endregion Public Constructors

        #region Public Methods

        public override string ToString()
        {
            // The caption is quoted and escaped as a JSON string, then each doubled backslash
            // becomes one again. Example: a caption of a\b is escaped to a\\b inside double
            // quotes, then returns to a\b with the quotes still in place.
            var message = JsonConvert.ToString(Caption, '"').Replace(@"\\", @"\");
            // Backslash and control-character escapes are undone in one pass, so the text reads as
            // typed and a backslash followed by n, r or t stays as it is.
            var text = Regex.Replace(JsonConvert.ToString(Text, '"'), @"\\[\\rnt]", m => Regex.Unescape(m.Value));

            JObject j = new JObject();
            if (message != null) j.Add(new JProperty(@"""caption""", message));
            if (text != null) j.Add(new JProperty(@"""text""", text));
            // kind is written every time. delayMs and copiable are written only when set, and
            // Topmost is never written here.
            j.Add(new JProperty(@"""kind""", JsonKind));
            if (DelayMs != null) j.Add(new JProperty(@"""delayMs""", DelayMs));
            if (Copiable != null) j.Add(new JProperty(@"""copiable""", Copiable));
            return j.ToString(Formatting.None);
        }

        public static ViewMessage FromString(string json)
        {
            // Keys map through the JsonProperty attributes; a "kind" value lands in JsonKind and
            // is read through the Kind getter.
            return JsonConvert.DeserializeObject<ViewMessage>(json);
        }

        #endregion Public Methods
    }
}
