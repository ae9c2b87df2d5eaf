using System.Xml;

namespace Utilities
{
    /// <summary>
    /// XML helpers.
    /// </summary>
    public static class XmlUtilites
    {
        /// <summary>
        /// An empty XML document with a UTF-8 declaration.
        /// </summary>
        public static XmlDocument GenerateEmptyUTF8XmlDocument()
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
            return doc;
        }
    }
}
