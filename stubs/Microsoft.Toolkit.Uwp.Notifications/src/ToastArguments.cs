// Stand-in for Microsoft.Toolkit.Uwp.Notifications.ToastArguments: toast activation arguments in
// the toolkit's form "key=value;key2=value2;key3", where '%', ';' and '=' inside a key or value
// are written as %25, %3B and %3D. A key that appears twice keeps its last value.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    public sealed class ToastArguments
    {
        private readonly Dictionary<string, string> _arguments = new Dictionary<string, string>();

        /// <summary>
        /// The value of the key; null for a key given without a value. A missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public string this[string key] => _arguments[key];

        public bool Contains(string key) => _arguments.ContainsKey(key);

        internal ToastArguments Add(string key, string value = null)
        {
            _arguments[key] = value;
            return this;
        }

        public static ToastArguments Parse(string toastArgumentsStr)
        {
            var result = new ToastArguments();
            if (string.IsNullOrWhiteSpace(toastArgumentsStr))
            {
                return result;
            }

            foreach (string pair in toastArgumentsStr.Split(';'))
            {
                int indexOfEquals = pair.IndexOf('=');
                if (indexOfEquals == -1)
                {
                    result.Add(Decode(pair));
                }
                else
                {
                    result.Add(Decode(pair.Substring(0, indexOfEquals)), Decode(pair.Substring(indexOfEquals + 1)));
                }
            }

            return result;
        }

        public override string ToString()
        {
            return string.Join(";", _arguments.Select(pair => pair.Value == null ? Encode(pair.Key) : Encode(pair.Key) + "=" + Encode(pair.Value)));
        }

        private static string Encode(string text) => text.Replace("%", "%25").Replace(";", "%3B").Replace("=", "%3D");

        private static string Decode(string text) => text.Replace("%3D", "=").Replace("%3B", ";").Replace("%25", "%");
    }
}
