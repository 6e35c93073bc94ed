/*
 * Works out, and on request creates, the storage folder for one workflow e-form. The folder sits
 * under a base folder, nested by UTC year, month and day, then the process instance id, the
 * activity instance id and an optional random GUID. EFormPath first has BuildPath make sure the
 * base folder exists, then adds the date and id segments. IsVirtualPath decides whether a path
 * must go through HttpServerUtility.MapPath before the disk is touched.
 */
using System;
using System.Collections;
using System.IO;
using System.Web;

namespace Selnotec.Workflow.Web.UI.Portal
{
    public class EFormAspxHelper
    {
        /// <summary>
        /// On Windows, a path starting with "/" is a virtual path of the site, mapped to disk;
        /// elsewhere such a path is physical.
        /// </summary>
        internal static bool IsVirtualPath(string path)
        {
            return path.StartsWith("/") && Path.DirectorySeparatorChar == '\\';
        }

        /// <summary>
        /// Same as the six-argument overload with secure mode off, so no GUID level is added.
        /// </summary>
        public static string EFormPath(HttpServerUtility server, int processInstId, int activityInstId, string filePath, bool isCreate)
        {
            return EFormPath(server, processInstId, activityInstId, filePath, isCreate, false);
        }

        public static string EFormPath(HttpServerUtility server, int processInstId, int activityInstId, string filePath, bool isCreate, bool isSecureMode)
        {
            // A virtual path is joined with '/' separators and mapped before touching disk. Anything
            // else is a file-system path joined with '\\'.
            char sperator = IsVirtualPath(filePath) ? '/' : '\\';
            // The base folder is created here even when isCreate is false, so just computing a
            // path can still write to disk.
            BuildPath(server, filePath);
            string path = filePath + sperator + DateTime.UtcNow.Year.ToString();
            // Month and day are zero-padded to two digits: month 3 gives "03", while 11 stays
            // "11".
            if (DateTime.UtcNow.Month < 10)
            {
                path += sperator + "0" + DateTime.UtcNow.Month.ToString();
            }
            else
            {
                path += sperator + DateTime.UtcNow.Month.ToString();
            }
            if (DateTime.UtcNow.Day < 10)
            {
                path += sperator + "0" + DateTime.UtcNow.Day.ToString();
            }
            else
            {
                path += sperator + DateTime.UtcNow.Day.ToString();
            }
            path += sperator + processInstId.ToString() + sperator + activityInstId.ToString();
            if (isSecureMode) {
                // A new GUID per call gives each call its own folder, even when the ids are the
                // same.
                path += sperator + Guid.NewGuid().ToString();
            }
            if (isCreate == false)
            {
                return path;
            }
            // Only the mapped physical form is created; the returned value keeps the form the
            // caller passed in, virtual or physical.
            Directory.CreateDirectory(IsVirtualPath(filePath) ? server.MapPath(path) : path);
            return path;
        }

        public static void BuildPath(HttpServerUtility server, string folderPath)
        {
            int iBeginIndex = 0;
            string sCurrentPath = null;
            string realPath = IsVirtualPath(folderPath) ? server.MapPath(folderPath) : folderPath;
            // After mapping, forward slashes become backslashes, so the split below sees a single
            // separator.
            realPath = realPath.Replace('/', '\\');
            DirectoryInfo currentFolderInfo = new DirectoryInfo(realPath);

            // An existing folder needs no work.
            if (currentFolderInfo.Exists)
                return;

            ArrayList folderArray = new ArrayList(realPath.Split('\\'));

            // A UNC path such as \\srv\share\a splits into "", "", "srv", "share", "a"; the two
            // empty leading segments mark it.
            if (folderArray.Count > 1 && Convert.ToString(folderArray[0]) == "" && Convert.ToString(folderArray[1]) == "")
            {
                sCurrentPath = "\\\\";
            }
            // For \\srv\d$\a the root becomes \\srv\d$\ and creation starts at "a". Otherwise only
            // the server is kept, so the share comes back as an already existing segment.
            if (folderArray.Count > 3 && Convert.ToString(folderArray[3]).EndsWith("$"))
            {
                sCurrentPath = sCurrentPath + folderArray[2] + "\\" + folderArray[3] + "\\";
                iBeginIndex = 4;
            }
            else if (folderArray.Count > 2)
            {
                sCurrentPath = sCurrentPath + folderArray[2] + "\\";
                iBeginIndex = 3;
            }
            // A drive letter such as "C:" (off Windows, the root of a path starting with "/")
            // replaces any root set above and creation starts at segment 1.
            if (folderArray.Count > 0 && (Convert.ToString(folderArray[0]).Contains(":") || Path.DirectorySeparatorChar != '\\'))
            {
                sCurrentPath = folderArray[0] + "\\";
                iBeginIndex = 1;
            }
            realPath = sCurrentPath;
            // Each prefix is extended one segment at a time and created if missing; for C:\a\b
            // that is C:\a\ and then C:\a\b\.
            for (int i = iBeginIndex; i < folderArray.Count; i++)
            {
                realPath = realPath + folderArray[i] + "\\";
                DirectoryInfo di = new DirectoryInfo(realPath);

                if (!di.Exists)
                    Directory.CreateDirectory(realPath);
            }
        }
    }
}
