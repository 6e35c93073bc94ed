namespace Selnotec.Workflow.Applications.Web.Services.XmlToDatabase
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Web;

    /// <summary>
    /// This class exposes methods used to manages juste files and create and delete folders.
    /// <title>Description of helper&quot;s mehtods</title>
    /// <para>
    /// Methods of this class are especially used to create, remove or read files
    ///  or to get a name for files to be created. 
    /// </para>
    /// </summary>
    public class IOFileHelper
    {
        /// <summary>
        /// Create and return a full path name based on the current date and subfolders specified
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="rootPath">Root path</param>
        /// <param name="additionalSubFolders">Subfolders to add</param>
        /// <param name="returnRelativePath">True to get the relative path of the created folder</param>
        /// <returns>Relative path to the new folder created if required</returns>
        public static string CreatePathFromCurrentDate(HttpServerUtility server, string rootPath,
                string[] additionalSubFolders, bool returnRelativePath) {
            int i = 0;
            string f = null;
            string absoluteFilePath = null;
            string separatorChar = null;
            // Date folders follow the UTC date, as in Helper.BuildPathFromCurrentDate.
            DateTime date = System.DateTime.Now.ToUniversalTime();

            f = rootPath;
            absoluteFilePath = (rootPath.StartsWith("/")) ? server.MapPath(rootPath) : rootPath;
            separatorChar = (rootPath.StartsWith("/")) ? "/" : @"\";

            // The relative path uses the root's own separator, while the physical path always uses
            // backslashes: "/data" gives "/data/2024/03/05".
            f = f + separatorChar + date.Year;
            absoluteFilePath = absoluteFilePath + @"\" + date.Year;
            f = f + separatorChar + ((date.Month < 10) ? "0" : "") + date.Month;
            absoluteFilePath = absoluteFilePath +
                                ((date.Month < 10) ? @"\0" : @"\") + date.Month;
            f = f + separatorChar + ((date.Day < 10) ? "0" : "") + date.Day;
            absoluteFilePath = absoluteFilePath +
                                ((date.Day < 10) ? @"\0" : @"\") + date.Day;
            if (additionalSubFolders != null) {
                for (i = 0; i < additionalSubFolders.Length; i++) {
                    f = f + separatorChar + additionalSubFolders[i];
                    absoluteFilePath = absoluteFilePath + @"\" + additionalSubFolders[i];
                }
            }

            // Unlike the Helper version, this method always creates the folder.
            Directory.CreateDirectory(absoluteFilePath);

            if (returnRelativePath) {
                return (f);
            } else {
                return (absoluteFilePath);
            }
        }

        /// <summary>
        /// Create a path with the specified folder structure. 
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="folderPath">The folder path</param>
        public static void BuildPath(HttpServerUtility server, string folderPath) {
            string partialFilePath = null;
            string completePath = null;
            ArrayList folders = null;
            int index = 0;

            if (folderPath.StartsWith("/")) {
                partialFilePath = server.MapPath(folderPath);
            } else {
                partialFilePath = folderPath;
            }
            // Any "/" left in a physical path is turned into a backslash.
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
            // root.
            if ((folders.Count > 3) && (System.Convert.ToString(folders[3]).EndsWith("$"))) {
                completePath = completePath + folders[2] + "\\" + folders[3] + "\\";
                index = 4;
            } else if (folders.Count > 2) {
                completePath = completePath + folders[2] + "\\";
                index = 3;
            }
            // A drive letter replaces any root built above, starting again at index 1.
            if ((folders.Count > 0) && (System.Convert.ToString(folders[0]).Contains(":"))) {
                completePath = folders[0] + "\\";
                index = 1;
            }

            partialFilePath = completePath;
            for (int i = index; i < folders.Count; i++) {
                partialFilePath = partialFilePath + folders[i] + "\\";
                if (!new DirectoryInfo(partialFilePath).Exists) {
                    Directory.CreateDirectory(partialFilePath);
                }
            }
        }

        /// <summary>
        /// Create an empty file
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="rootPath">The path-root where the file will be create</param>
        /// <param name="fileName">The path and the file to create </param>
        public static void CreateEmptyFile(HttpServerUtility server, string rootPath,
            string fileName
        ) {
            string f = null;

            f = (rootPath.StartsWith("/")) ? server.MapPath(rootPath) : rootPath;
            // An existing file is kept as it is; a missing folder makes CreateText throw.
            if (!File.Exists(f + @"\" + fileName)) {
                File.CreateText(f + @"\" + fileName).Close();
            }
        }

        /// <summary>
        /// Delete date folder wich are older than the specified date. 
        /// </summary>
        /// <param name="server">Server</param>
        /// <param name="rootPath">The path wich contains folders to delete</param>
        /// <param name="date">The date to compare with</param>
        public static void DeleteOldFiles(
            HttpServerUtility server, string rootPath, DateTime date
        ) {
            string f = null;

            f = (rootPath.StartsWith("/")) ? server.MapPath(rootPath) : rootPath;

            // Browses years, then month and then days
            IOFileHelper.DeleteOldFilesRec(f, new int[] {date.Year, date.Month, date.Day}, 3);
        }

        /// <summary>
        /// Returns the extension of the specified file, without the leading dot
        /// </summary>
        /// <param name="filePathName">File path name</param>
        /// <returns>The file extension, or null if the file has none</returns>
        public static string GetFileExtension(string filePathName) {
            string r = null;
            if (Path.HasExtension(filePathName)) {
                r = Path.GetExtension(filePathName);
                r = r.Substring(1, r.Length - 1);
            }
            return (r);
        }

        private static void DeleteOldFilesRec(string path, int[] comparableDate,
            int depth
        ) {
            int i = 0;
            int minFolder = 0;
            DirectoryInfo[] folders = null;

            if ((depth == 0) || (!Directory.Exists(path)))
                return;

            // Depth 3, 2 and 1 compare year, month and day in that order.
            minFolder = comparableDate[comparableDate.Length - depth];

            DirectoryInfo d = new DirectoryInfo(path);
            folders = d.GetDirectories();
            for (i = 0; i < folders.Length; i++) {
                // A folder whose name is not a number makes Convert.ToInt32 throw and stops the
                // cleanup; deletion errors are not caught either.
                if (Convert.ToInt32(folders[i].Name) < minFolder) {
                    folders[i].Delete(true);
                } else if (Convert.ToInt32(folders[i].Name) == minFolder) {
                    IOFileHelper.DeleteOldFilesRec(
                        path + @"\" + folders[i].Name, comparableDate, depth - 1
                    );
                }
            }
        }
    }
}
