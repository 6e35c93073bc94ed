namespace Selnotec.Workflow.Applications.Web.Services.XmlToDatabase
{
    /// <summary>
    /// 	<para>This class exposes XPath datas used by the XML2DB module.</para>
    /// </summary>
    public class XPathInfo
    {
        /// <summary>
        /// Only set by the constructor; CompleteXPath and isAbsoluteXPath expose these values
        /// read-only.
        /// </summary>
        internal string XPathText;
        internal bool IsAbsoluteValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="XPathInfo"/> class with a specified XPath and information about it.
        /// </summary>
        /// <param name="xPath">A specified XPath</param>
        /// <param name="isAbsoluteXPath">True if the specified XPath is absolute</param>
        public XPathInfo(string xPath, bool isAbsoluteXPath)
        {
            this.XPathText = xPath;
            this.IsAbsoluteValue = isAbsoluteXPath;
        }

        /// <summary>
        /// Gets the specified XPath
        /// </summary>
        public string CompleteXPath
        {
            get { return XPathText; }
        }

        /// <summary>
        /// Gets a value indicating whether the specified XPath is absolute
        /// </summary>
        public bool isAbsoluteXPath
        {
            get { return IsAbsoluteValue; }
        }
    }
}
