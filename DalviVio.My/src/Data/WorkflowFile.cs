using System;
using System.Globalization;
using System.IO;
using System.Web;
using System.Xml;

namespace DalviVio.My.Data
{
    /// <summary>
    /// A file passed to or returned by a workflow application as one XML document:
    /// &lt;WorkflowFile&gt; with Name, Description, ContentType, OriginalPath, DateLastModified and
    /// the content in base64.
    /// </summary>
    public class WorkflowFile
    {
        private const string RootElementName = "WorkflowFile";

        private byte[] content = new byte[0];

        public WorkflowFile()
        {
        }

        /// <summary>
        /// Creates the file from the content of the file at that path.
        /// </summary>
        public WorkflowFile(string path)
        {
            Load(path);
        }

        /// <summary>
        /// Creates the file from its XML document.
        /// </summary>
        public WorkflowFile(XmlDocument document)
        {
            var root = document.DocumentElement;
            Name = root["Name"]?.InnerText;
            Description = root["Description"]?.InnerText;
            ContentType = root["ContentType"]?.InnerText;
            OriginalPath = root["OriginalPath"]?.InnerText;
            DateLastModified = root["DateLastModified"] == null ? DateTime.MinValue : XmlConvert.ToDateTime(root["DateLastModified"].InnerText, XmlDateTimeSerializationMode.RoundtripKind);
            content = root["Content"] == null ? new byte[0] : Convert.FromBase64String(root["Content"].InnerText);
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string ContentType { get; set; }

        public string OriginalPath { get; set; }

        public DateTime DateLastModified { get; set; }

        public static bool IsWorkflowFile(XmlDocument document)
        {
            return document?.DocumentElement != null && document.DocumentElement.Name == RootElementName && document.DocumentElement["Content"] != null;
        }

        /// <summary>
        /// Reads the content of the file at that path and takes its name, type, path and date.
        /// </summary>
        public void Load(string path)
        {
            var file = new FileInfo(path);
            content = File.ReadAllBytes(file.FullName);
            Name = file.Name;
            ContentType = MimeMapping.GetMimeMapping(file.Name);
            OriginalPath = file.FullName;
            DateLastModified = file.LastWriteTimeUtc;
        }

        /// <summary>
        /// Writes the content into that folder under the file's name.
        /// </summary>
        public void Save(string folderPath)
        {
            File.WriteAllBytes(Path.Combine(folderPath, Name), content);
        }

        public string GetContentBase64String()
        {
            return Convert.ToBase64String(content);
        }

        public XmlDocument GetXmlDoc()
        {
            var document = new XmlDocument();
            var root = document.AppendChild(document.CreateElement(RootElementName));
            root.AppendChild(document.CreateElement("Name")).InnerText = Name ?? string.Empty;
            root.AppendChild(document.CreateElement("Description")).InnerText = Description ?? string.Empty;
            root.AppendChild(document.CreateElement("ContentType")).InnerText = ContentType ?? string.Empty;
            root.AppendChild(document.CreateElement("OriginalPath")).InnerText = OriginalPath ?? string.Empty;
            root.AppendChild(document.CreateElement("DateLastModified")).InnerText = XmlConvert.ToString(DateLastModified, XmlDateTimeSerializationMode.RoundtripKind);
            root.AppendChild(document.CreateElement("Content")).InnerText = GetContentBase64String();
            return document;
        }
    }
}
