// Stand-in for Microsoft.Toolkit.Uwp.Notifications' toast content builder: the members this
// product calls. It writes the toast XML schema's generic template (texts, an app logo, buttons,
// the launch arguments) that ToastContent.GetContent returns.
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    /// <summary>
    /// This stub has only Foreground; the toolkit's enum also has Background and Protocol.
    /// </summary>
    public enum ToastActivationType
    {
        Foreground,
    }

    /// <summary>
    /// The toolkit's enum also has Circle, which this stub lacks.
    /// </summary>
    public enum ToastGenericAppLogoCrop
    {
        Default,
        None,
    }

    public sealed class ToastContent
    {
        private readonly XElement _toast;

        internal ToastContent(XElement toast)
        {
            _toast = toast;
        }

        public string GetContent() => _toast.ToString(SaveOptions.DisableFormatting);
    }

    public class ToastContentBuilder
    {
        private readonly ToastArguments _launchArguments = new ToastArguments();

        private readonly List<XElement> _bindingChildren = new List<XElement>();

        private readonly List<XElement> _actions = new List<XElement>();

        public ToastContentBuilder AddArgument(string key)
        {
            _launchArguments.Add(key);
            return this;
        }

        public ToastContentBuilder AddText(string text)
        {
            _bindingChildren.Add(new XElement("text", text));
            return this;
        }

        /// <summary>
        /// Unlike the toolkit's method, this one takes no alternate text or image-query arguments.
        /// </summary>
        public ToastContentBuilder AddAppLogoOverride(Uri uri, ToastGenericAppLogoCrop? hintCrop = null)
        {
            var image = new XElement("image", new XAttribute("placement", "appLogoOverride"), new XAttribute("src", uri.ToString()));
            if (hintCrop.HasValue && hintCrop.Value != ToastGenericAppLogoCrop.Default)
            {
                image.Add(new XAttribute("hint-crop", hintCrop.Value.ToString().ToLowerInvariant()));
            }
            _bindingChildren.Add(image);
            return this;
        }

        public ToastContentBuilder AddButton(string content, ToastActivationType activationType, string arguments)
        {
            _actions.Add(new XElement("action",
                new XAttribute("content", content ?? string.Empty),
                new XAttribute("arguments", arguments ?? string.Empty),
                new XAttribute("activationType", activationType.ToString().ToLowerInvariant())));
            return this;
        }

        public ToastContent GetToastContent()
        {
            var toast = new XElement("toast",
                new XElement("visual", new XElement("binding", new XAttribute("template", "ToastGeneric"), _bindingChildren)));
            string launch = _launchArguments.ToString();
            if (launch.Length > 0)
            {
                toast.Add(new XAttribute("launch", launch));
            }
            if (_actions.Count > 0)
            {
                toast.Add(new XElement("actions", _actions));
            }
            return new ToastContent(toast);
        }
    }
}
