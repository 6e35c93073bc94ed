namespace Selnotec.Workflow.Applications.Web.Services.XmlToDatabase
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Configuration;
    using System.Xml;
    using Selnotec.My.Collections;

    /// <summary>
    /// 	<para>Exposes some useful methods for the XmlToDatabase feature.</para>
    ///  <para>  Methods of this class are used to append, read or extract from XML, to manage files and folders, and for basic String management. </para>
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Chunk size for MergeFiles, 64 KiB.
        /// </summary>
        internal const int BufferSize = 65536;

        /// <summary>
        /// Converts a string containing a number into a XMLShema Double { -INF, INF }
        /// </summary>
        /// <param name="numericValue">String containing a number</param>
        /// <returns>XmlSchemaDouble</returns>
        public static double HelperCXsNumeric(string numericValue)
        {
            // Null or empty input gives 0 rather than an exception.
            if (String.IsNullOrEmpty(numericValue))
                return 0;
            else
                return Convert.ToDouble(
                    numericValue.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
                );
        }

        /// <summary>
        /// Converts DateTime to a string with timezone
        /// </summary>
        /// <param name="dateValue">DateTime</param>
        /// <param name="offset">Timezone</param>
        /// <returns>String</returns>
        public static string HelperFormatXsDateTimeZ(DateTime dateValue, string offset)
        {
            // The offset is added to the format string, so any letters in it are read as format
            // codes unless they are quoted.
            return dateValue.ToString("yyyy-MM-ddTHH:mm:ss" + offset);
        }

        /// <summary>
        /// Returns true if the field matches the regEx or false if it doesn&#39;t
        /// </summary>
        /// <param name="fieldName">Fieldname</param>
        /// <param name="regEx">Regular Expression</param>
        /// <returns>Bool</returns>
        public static bool CheckFieldExistsInRegEx(string fieldName, string regEx)
        {
            // The list is a comma-separated set of patterns checked in order; the first one that
            // matches decides the result.
            string regExcurrent = null;
            string regExcurrent2 = null;
            bool not = false;

            // Browse the new regEx (wich is specified in the regEx)
            foreach (string regExText in
                new ArrayList(regEx.Split(','))
            ) {
                // check if the two format are the same
                if (fieldName == regExText) {
                    return (true);
                }

                // Check if the regEx is a negative one
                regExcurrent2 = regExText;
                // A leading "^" makes a negative pattern: a match on it returns false right away.
                not = ((regExText != "") && (regExText.Substring(0, 1) == @"^"));
                if (not) {
                    regExcurrent2 = (regExText.Length > 1 ? regExText.Substring(1) : "");
                }

                // create the recular expression to check
                regExcurrent = @"^" + regExcurrent2.Replace(@"*", @"[\w]*") + @"$";

                // check the regular expression
                if (Regex.IsMatch(fieldName, regExcurrent)) {
                    return (!not);
                }
            }

            // A field that no pattern matches is not accepted.
            return (false);
        }


        /// <summary>
        /// Build a new folder path, creating if new directories if required.
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="folderPath">Folder path</param>
        public static void BuildPath(HttpServerUtility server, string folderPath) {
            int index = 0;
            string partialFilePath = null;
            string completePath = null;
            ArrayList folders = null;

            // Paths that start with "/" are virtual and get mapped; all other paths are taken as
            // physical.
            partialFilePath =
                (folderPath.StartsWith("/")) ? server.MapPath(folderPath) : folderPath;
            // Any "/" left in a physical path is turned into "\" before the path is split.
            partialFilePath = partialFilePath.Replace('/', '\\');
            if (new DirectoryInfo(partialFilePath).Exists) return;

            folders = new ArrayList(partialFilePath.Split('\\'));
            // An empty first and second segment marks a UNC path "\\server\share".
            if ((folders.Count > 1) &&
                (System.Convert.ToString(folders[0]) == "") &&
                (System.Convert.ToString(folders[1]) == "")
            ) {
                completePath = "\\\\";
            }
            // A fourth segment ending in "$" is an administrative share and becomes part of the
            // root: "\\srv\c$\a" starts from "\\srv\c$\".
            if ((folders.Count > 3) && (System.Convert.ToString(folders[3]).EndsWith("$"))) {
                completePath = completePath + folders[2] + "\\" + folders[3] + "\\";
                index = 4;
            } else if (folders.Count > 2) {
                completePath = completePath + folders[2] + "\\";
                index = 3;
            }
            // A drive letter replaces any root built above: "C:\a\b" starts from "C:\" at index 1.
            if ((folders.Count > 0) && (System.Convert.ToString(folders[0]).Contains(":"))) {
                completePath = folders[0] + "\\";
                index = 1;
            }

            partialFilePath = completePath;
            // Each folder is created one level at a time, each level only if it is missing.
            for (int i = index; i < folders.Count; i++) {
                partialFilePath = partialFilePath + folders[i] + "\\";
                if (!new DirectoryInfo(partialFilePath).Exists) {
                    Directory.CreateDirectory(partialFilePath);
                }
            }
        }

        /// <summary>
        /// Return new path folder path&#39;s based on the current date. Create it if required.
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="rootPath">Root path</param>
        /// <param name="additionalSubFolders">
        /// String[] of subfolders to add to the current date path
        /// </param>
        /// <param name="returnRelativePath">bool, return relative or physical path</param>
        /// <param name="createPath">bool, true: create path if needed</param>
        /// <returns>Folder path</returns>
        public static string BuildPathFromCurrentDate(HttpServerUtility server, string rootPath,
                string[] additionalSubFolders, bool returnRelativePath, bool createPath) {
            int i = 0;
            string relativeFilePath = null;
            string absoluteFilePath = null;
            string separatorChar = null;
            // The folders are named after the UTC date, so around midnight they can differ from
            // the local date.
            DateTime date = System.DateTime.Now.ToUniversalTime();

            relativeFilePath = rootPath;
            absoluteFilePath = (rootPath.StartsWith("/")) ? server.MapPath(rootPath) : rootPath;
            separatorChar = (rootPath.StartsWith("/")) ? "/" : @"\";

            // The result is root\yyyy\MM\dd, with month and day padded to two digits: 5 March 2024
            // gives root\2024\03\05.
            relativeFilePath = relativeFilePath + separatorChar + date.Year;
            absoluteFilePath = absoluteFilePath + @"\" + date.Year;
            relativeFilePath = relativeFilePath + separatorChar + ((date.Month < 10) ? "0" : "") + date.Month;
            absoluteFilePath = absoluteFilePath +
                                ((date.Month < 10) ? @"\0" : @"\") + date.Month;
            relativeFilePath = relativeFilePath + separatorChar + ((date.Day < 10) ? "0" : "") + date.Day;
            absoluteFilePath = absoluteFilePath +
                                ((date.Day < 10) ? @"\0" : @"\") + date.Day;
            if (additionalSubFolders != null) {
                for (i = 0; i < additionalSubFolders.Length; i++) {
                    relativeFilePath = relativeFilePath + separatorChar + additionalSubFolders[i];
                    absoluteFilePath = absoluteFilePath + @"\" + additionalSubFolders[i];
                }
            }

            if (createPath) {
                // CreateDirectory also creates every missing parent folder and does nothing when
                // the folder already exists.
                Directory.CreateDirectory(absoluteFilePath);
            }

            if (returnRelativePath) {
                return (relativeFilePath);
            } else {
                return (absoluteFilePath);
            }
        }

        /// <summary>
        /// Creates an empty file into the specified directory.
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="rootPath">Root directory</param>
        /// <param name="fileName">File&#39;s name</param>
        /// <param name="overwrite">bool, true to overwrite an existing file</param>
        public static void CreateEmptyFile(
            HttpServerUtility server, string rootPath, string fileName, bool overwrite
        ) {
            string filePath = null;

            filePath = (rootPath.StartsWith("/")) ? server.MapPath(rootPath) : rootPath;
            // Adds a trailing backslash only when the path does not already end with one.
            filePath += (filePath.EndsWith(@"\")) ? "" : @"\";
            Helper.CreateEmptyFile(server, filePath + fileName, overwrite);
        }

        /// <summary>
        /// Creates an empty file into the specified directory.
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="filePath">Complete path, including file name</param>
        /// <param name="overwrite">bool, true to overwrite an existing file</param>
        public static void CreateEmptyFile(HttpServerUtility server, string filePath, bool overwrite) {
            string f = null;

            f = (filePath.StartsWith("/")) ? server.MapPath(filePath) : filePath;

            // Deleting first lets the existence check below create a fresh empty file.
            if (overwrite) {
                Helper.DeleteFile(server, f);
            }

            if (!File.Exists(f)) {
                try {
                    // Creation errors are ignored, so the file may still be missing after this
                    // call returns.
                    File.CreateText(f).Close();
                } catch{}
            }
        }

        /// <summary>
        /// Delete a file,
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="filePath">File path</param>
        public static void DeleteFile(HttpServerUtility server, string filePath
        ) {
            string f = null;

            f = (filePath.StartsWith("/")) ? server.MapPath(filePath) : filePath;

            // Delete errors are ignored, so the file may still exist after this call returns.
            if (File.Exists(f)) {
                try {
                    File.Delete(f);
                } catch {}
            }
        }

        /// <summary>
        /// Delete date folder wich are older than a specified date. 
        ///</summary>
        /// <param name="server">Server</param>
        /// <param name="rootPath">Path wich contains folders to delete</param>
        /// <param name="date">Date to compare with</param>
        public static void DeleteOldFiles(HttpServerUtility server, string rootPath, DateTime date) {
            string f = null;
            // Going back one day keeps the folder for the given date: for 2024-03-05, 2024\03\04
            // is kept and older folders are removed.
            DateTime d = date.AddDays(-1);

            f = (rootPath.StartsWith("/")) ? server.MapPath(rootPath) : rootPath;

            // Browses years, then month and then days
            Helper.DeleteOldFilesRec(f, new int[] {d.Year, d.Month, d.Day}, 3);
        }

        private static void DeleteOldFilesRec(string path, int[] comparableDate, int depth) {
            int i = 0;
            int itmp = 0;
            int minFolder = 0;
            DirectoryInfo[] folders = null;

            if ((depth == 0) || (!Directory.Exists(path)))
                return;

            // Depth 3, 2 and 1 compare year, month and day in that order.
            minFolder = comparableDate[comparableDate.Length - depth];

            DirectoryInfo d = new DirectoryInfo(path);
            folders = d.GetDirectories();
            for (i = 0; i < folders.Length; i++) {
                // Folder names that are not numbers are left untouched.
                if (Int32.TryParse(folders[i].Name, out itmp)) {
                    // A lower number means the whole subtree is older, so it is deleted without
                    // looking further down.
                    if (itmp < minFolder) {
                        try {
                            folders[i].Delete(true);
                        } catch {}
                    } else if (itmp == minFolder) {
                        // Only the boundary folder is walked into, to compare the next date part.
                        Helper.DeleteOldFilesRec(
                            path + @"\" + folders[i].Name, comparableDate, depth - 1
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Returns the extension of the specified file, without the leading dot
        /// </summary>
        /// <param name="filePathName">File path name</param>
        /// <returns>
        /// The file extension, or null if the file has none
        /// </returns>
        public static string GetFileExtension(string filePathName) {
            string r = null;
            if (Path.HasExtension(filePathName)) {
                r = Path.GetExtension(filePathName);
                // Removes the leading dot: "a.xml" gives "xml".
                r = r.Substring(1, r.Length - 1);
            }
            return (r);
        }

        /// <summary>
        /// Merges 2 XML file into one XML file
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="baseFilePath">Main file (the process file)</param>
        /// <param name="addedFilePath">
        /// File to be added into de main file (the file sent by the 3rd party application)
        /// </param>
        /// <param name="destinationFilePath">Destination file path</param>
        public static void MergeFiles(
            HttpServerUtility server, string baseFilePath, string addedFilePath,
            string destinationFilePath
        ) {
            int i = 0;
            int count = 0;
            int read = 0;
            string addedFile = null;
            string baseFile = null;
            string destinationFile = null;
            long fileSize = 0;
            byte[] buffer = null;
            FileStream fileStreamIn = null;
            FileStream fileStreamOut = null;

            addedFile = (addedFilePath.StartsWith("/")) ?
                            server.MapPath(addedFilePath) :
                            addedFilePath;
            baseFile = (baseFilePath.StartsWith("/")) ? server.MapPath(baseFilePath) : baseFilePath;
            destinationFile =
                (destinationFilePath.StartsWith("/")) ?
                    server.MapPath(destinationFilePath) :
                    destinationFilePath;

            // The base file is copied first and the added file is then appended as raw bytes, so
            // the result is not a well-formed XML document merged at node level.
            if (File.Exists(baseFile)) {
                File.Copy(baseFile, destinationFile, true);
                if (File.Exists(addedFile)) {
                    fileStreamIn = new FileStream(addedFile, FileMode.Open);
                    fileSize = fileStreamIn.Length;
                    if (fileSize > 0) {
                        fileStreamOut = new FileStream(destinationFile, FileMode.Append);
                        // Number of chunks, rounded up: 150000 bytes gives 2 full chunks of 65536
                        // and a last one of 18928, so 3 in all.
                        count = Convert.ToInt32(fileSize / Helper.BufferSize) +
                            (fileSize % Helper.BufferSize > 0 ? 1 : 0);
                        for (i = 0; i < count; i++) {
                            read = ((i == count - 1) && (fileSize % Helper.BufferSize > 0) ?
                                      Convert.ToInt32(fileSize % Helper.BufferSize) :
                                      Helper.
                                          BufferSize);
                            buffer = new byte[read];
                            // The number of bytes actually read is not checked; a short read would
                            // write zero bytes into the output.
                            fileStreamIn.Read(buffer, 0, read);
                            fileStreamOut.Write(buffer, 0, read);
                            fileStreamOut.Flush();
                        }
                    }
                    fileStreamIn.Close();
                    if (fileStreamOut != null) {
                        fileStreamOut.Close();
                    }
                }
            } else {
                if (File.Exists(addedFile)) {
                    File.Copy(addedFile, destinationFile, true);
                } else {
                    // Neither file exists, so an empty destination file is created.
                    Helper.CreateEmptyFile(server, destinationFile, true);
                }
            }
        }

        #region XML Helper methods

        /// <summary>
        /// Create an XmlNode and all intermediate inexistent nodes in the specified path
        /// </summary>
        /// <param name="xmlDom">Xml parent</param>
        /// <param name="xPath">The complete XPath</param>
        /// <param name="text">The text of the node</param>
        /// <returns>Created node</returns>
        public static XmlNode XMLAppendNodeXPath(XmlDocument xmlDom, string xPath, string text,
            Hashtable attributes, XmlNamespaceManager xmlNamespace
        ) {
            string sXPath = null;
            string curXPath = null;
            XmlNode newNode = null;
            XmlNode curNode = null;
            // Element names are split on "/", so a "/" inside a predicate would split the path in
            // the wrong place.
            string[] normalizedXPath = xPath.Split('/');

            // Normalize the path and create missing element nodes
            curXPath = normalizedXPath[0];
            for (int i = 1; i < normalizedXPath.Length; i++) {
                sXPath = normalizedXPath[i];
                // Existing steps are reused; only missing elements are created, with no namespace.
                if (xmlDom.SelectSingleNode(curXPath + "/" + sXPath, xmlNamespace) == null) {
                    newNode = xmlDom.CreateNode(XmlNodeType.Element, sXPath, "");
                    curNode = xmlDom.SelectSingleNode(curXPath, xmlNamespace);
                    curNode.AppendChild(newNode);
                }
                curXPath = curXPath + "/" + sXPath;
            }
            // newNode is set only when at least one step was created, so a path that already
            // exists fully uses the existing node instead.
            if (newNode == null) {
                newNode = xmlDom.SelectSingleNode(curXPath, xmlNamespace);
            }
            if (text != null) {
                newNode.InnerText = (String.IsNullOrEmpty(text)) ? string.Empty : text;
            }
            if (attributes != null) {
                foreach (string name in attributes.Keys) {
                    Helper.XMLCreateAttribute(xmlDom, newNode, name, attributes[name].ToString());
                }
            }
            // Appending again moves the node to the end of curNode's children. curNode is set only
            // when a step was created.
            if (curNode != null) {
                curNode.AppendChild(newNode);
            }
            return (newNode);
        }

        /// <summary>
        /// Create an XmlNode and append it to the specified parent
        /// </summary>
        /// <param name="xmlDom">Xml parent</param>
        /// <param name="parentNode"> Xml node parent</param>
        /// <param name="name">The name of the node</param>
        /// <param name="text">The text of the node</param>
        /// <param name="attributes">Keyed list of the node attributes</param>
        public static void XMLAppendNode(XmlDocument xmlDom, XmlNode parentNode, string name,
            string text, KeyedList attributes
        ) {
            XmlNode newNode = null;
            newNode = Helper.XMLCreateNode(xmlDom, name, text, attributes);
            parentNode.AppendChild(newNode);
        }

        /// <summary>
        /// Create an XmlNode
        /// </summary>
        /// <param name="xmlDom">Xml parent</param>
        /// <param name="name">The name of the node</param>
        /// <param name="text">The text of the node</param>
        /// <param name="attributes">Keyed list of the node attributes</param>
        /// <returns>Created node</returns>
        public static XmlNode XMLCreateNode(
            XmlDocument xmlDom, string name, string text, KeyedList attributes
        ) {
            XmlNode xmlNode = null;
            xmlNode = xmlDom.CreateNode(XmlNodeType.Element, name, string.Empty);
            // Null text becomes an empty string, so the element is always written with a body.
            xmlNode.InnerText = (String.IsNullOrEmpty(text)) ? string.Empty : text;
            if (attributes != null) {
                foreach (String attributeName in attributes.Keys) {
                    Helper.XMLCreateAttribute(
                        xmlDom, xmlNode, attributeName, attributes[attributeName].ToString()
                    );
                }
            }
            return (xmlNode);
        }

        /// <summary>
        /// Create and append an Attribute to the specified node
        /// </summary>
        /// <param name="xmlDom">Xml parent</param>
        /// <param name="xmlNode">Node parent</param>
        /// <param name="name">Attribute name</param>
        /// <param name="value">Attribute value</param>
        public static void XMLCreateAttribute(XmlDocument xmlDom, XmlNode xmlNode, string name,
            string value
        ) {
            XmlNode xmlAttributeStatus = null;
            xmlAttributeStatus = xmlDom.CreateNode(
                XmlNodeType.Attribute, name, string.Empty
            );
            xmlAttributeStatus.InnerText = (String.IsNullOrEmpty(value)) ? string.Empty : value;
            // Without a node the attribute is created but not attached anywhere.
            if (xmlNode != null) {
                // SetNamedItem replaces an attribute of the same name rather than adding a second
                // one.
                xmlNode.Attributes.SetNamedItem(xmlAttributeStatus);
            }
        }

        #endregion
    }
}
