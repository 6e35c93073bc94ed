using System.IO;

namespace DalviVio.My.Resources
{
    /// <summary>
    /// XSLT style sheets embedded in the assembly.
    /// </summary>
    public static class Xslt
    {
        /// <summary>
        /// Turns the XML of a data set (without schema) into &lt;ROOT&gt; holding one &lt;REC&gt; per row
        /// of the table named by the RootName parameter, each column as an attribute.
        /// </summary>
        public static string TansformWorkflowSchema2RecordSetSchema
        {
            get { return GetResource("TansformWorkflowSchema2RecordSetSchema.xslt"); }
        }

        private static string GetResource(string name)
        {
            using (var stream = typeof(Xslt).Assembly.GetManifestResourceStream("DalviVio.My.Resources." + name))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
