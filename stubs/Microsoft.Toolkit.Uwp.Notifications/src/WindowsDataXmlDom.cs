// Stand-in for WinRT Windows.Data.Xml.Dom.XmlDocument, the form a toast's content takes: it
// parses the toast XML with System.Xml.
namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private readonly System.Xml.XmlDocument _document = new System.Xml.XmlDocument();

        public void LoadXml(string xml)
        {
            _document.LoadXml(xml);
        }
    }
}
