/*
 * Turns an array of dynamic parameter objects into a context DataSet with one "parameter" row per
 * item. Each row is typed TEXT, NUMERIC, DATETIME or FILE, taken from the first value property
 * found. A file parameter is resolved to a local path in one of three ways: a file URI used in
 * place, an http URL downloaded into a temp folder for this call, or Base64 content written into
 * that folder. Supplied file metadata is then merged with values read from disk. GetTempFilePath
 * keeps written files inside the temp folder.
 */
using System;
using System.Text;
using System.Data;
using DalviVio.My.Data;
using System.Web;

namespace Selnotec.Workflow
{
    public partial class ServiceFacade
    {
        /// <summary>
        /// Returns an empty context when the array is null; otherwise each element adds exactly one
        /// row, in array order.
        /// </summary>
        private DataSet CreateContextFromParameters(Array parameters)
        {
            DataSet parameterContext = ContextHelper.GetEmptyContext();
            if (parameters == null) { return parameterContext; }
            // One GUID-named folder per call is shared by every file parameter in this call. It is
            // created only when a download or Base64 write needs it.
            string tempFolderPath = settings.ApplicationTempApiFilesPath + @"\" + Guid.NewGuid();
            // The configured limits are in kilobytes; for example, a setting of 2048 gives
            // 2,097,152 bytes.
            int maxFileSize = maxInputFileSize * 1024;
            int maxFileContentSize = maxInputFileContentSize * 1024;
            foreach (dynamic parameter in parameters)
            {
                DataRow parameterRow = parameterContext.Tables["parameter"].NewRow();
                parameterRow["name"] = parameter.name;
                // The text branch only checks that the property exists, so a null textValue still
                // yields a TEXT row. The other branches also need a non-null value. If none match,
                // the row keeps only its name.
                if (HasProperty(parameter, "textValue"))
                {
                    parameterRow["dataType"] = "TEXT";
                    parameterRow["textValue"] = parameter.textValue;
                }
                else if (HasProperty(parameter, "numericValue") && parameter.numericValue != null)
                {
                    parameterRow["dataType"] = "NUMERIC";
                    parameterRow["numericValue"] = parameter.numericValue;
                }
                else if (HasProperty(parameter, "dateTimeValue") && parameter.dateTimeValue != null)
                {
                    parameterRow["dataType"] = "DATETIME";
                    parameterRow["dateTimeValue"] = Convert.ToDateTime(parameter.dateTimeValue);
                }
                else if (HasProperty(parameter, "fileValue") && parameter.fileValue != null)
                {
                    parameterRow["dataType"] = "FILE";
                    string fileUrl = HasProperty(parameter, "fileValue.url") ? parameter.fileValue.url : string.Empty;
                    // A missing size becomes 0, which passes the declared-size check below. The
                    // real size on disk is checked again once the file is located.
                    int fileSize = HasProperty(parameter, "fileValue.size") ? parameter.fileValue.size : 0;
                    string fileName = HasProperty(parameter, "fileValue.name") ? parameter.fileValue.name : string.Empty;
                    string fileContentType = HasProperty(parameter, "fileValue.contentType") ? parameter.fileValue.contentType : string.Empty;
                    string fileDescription = HasProperty(parameter, "fileValue.description") ? parameter.fileValue.description : string.Empty;
                    // DateTime.MinValue stands for "not supplied" and is later replaced by the
                    // file's last write time.
                    DateTime fileDateLastModified = HasProperty(parameter, "fileValue.updatedAt") ? Convert.ToDateTime(parameter.fileValue.updatedAt) : DateTime.MinValue;
                    string fileContent = HasProperty(parameter, "fileValue.content") ? parameter.fileValue.content : string.Empty;
                    string filePath = null;

                    // Rejects an oversized declared size before any disk or network access
                    // happens.
                    if (fileSize > maxFileSize)
                    {
                        throw new InvalidOperationException("The specified file size has exceeded the maximum input file size limit.");
                    }

                    // When both url and content are given, url wins and content is ignored.
                    if (!string.IsNullOrEmpty(fileUrl))
                    {
                        if (fileUrl.StartsWith("file", StringComparison.OrdinalIgnoreCase))
                        {
                            Uri uriResult;
                            try
                            {
                                uriResult = new Uri(fileUrl);
                            }
                            catch (Exception ex)
                            {
                                // A Uri parse failure is rethrown as ArgumentException, with the
                                // parser's message appended.
                                throw new ArgumentException("The file URI scheme is invalid. " + ex.Message);
                            }

                            if (uriResult.IsFile)
                            {
                                if (!System.IO.File.Exists(uriResult.LocalPath))
                                {
                                    throw new System.IO.FileNotFoundException("The specified file does not exist.");
                                }

                                // A local file is used where it is, not copied. Its parent folder
                                // must pass the inputFileAllowedFolders check.
                                filePath = uriResult.LocalPath;
                                System.IO.DirectoryInfo fileParentFolder = (new System.IO.FileInfo(filePath)).Directory;
                                if (fileParentFolder != null && !IsInputHttpUrlOrFolderAllowed(fileParentFolder.FullName, inputFileAllowedFolders))
                                {
                                    throw new ArgumentException("Access to the specified folder is not allowed.");
                                }
                            }
                            else
                            {
                                throw new ArgumentException("The specified file URI scheme is not supported.");
                            }
                        }
                        else if (fileUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        {
                            // An empty allow list rejects every http URL before any matching is
                            // tried.
                            if (string.IsNullOrEmpty(inputFileAllowedHttpUrls))
                            {
                                throw new ArgumentException("Access to the specified file URL is not allowed.");
                            }

                            if (IsInputHttpUrlOrFolderAllowed(fileUrl, inputFileAllowedHttpUrls))
                            {
                                if (!System.IO.Directory.Exists(tempFolderPath))
                                {
                                    System.IO.Directory.CreateDirectory(tempFolderPath);
                                }

                                // The target path is built before any network call, so an invalid
                                // file name fails without downloading.
                                filePath = GetTempFilePath(tempFolderPath, fileName);

                                try
                                {
                                    System.Net.HttpWebRequest webRequest = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(fileUrl);
                                    // The HEAD request reads Content-Length so an oversized file
                                    // can be refused before downloading. A missing header gives
                                    // -1, which passes here but is still caught by the on-disk
                                    // size check.
                                    webRequest.Method = "HEAD";
                                    using (System.Net.HttpWebResponse webResponse = (System.Net.HttpWebResponse)webRequest.GetResponse())
                                    {
                                        if (webResponse.ContentLength > maxFileSize)
                                        {
                                            throw new InvalidOperationException("The actual file size has exceeded the maximum input file size limit.");
                                        }
                                    }

                                    // file URL downloaded start
                                    using (System.Net.WebClient client = new System.Net.WebClient())
                                    {
                                        // ServicePointManager.SecurityProtocol is process-wide, so
                                        // this setting also affects other outgoing requests in the
                                        // process.
                                        System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                                        client.Encoding = System.Text.Encoding.UTF8;
                                        client.DownloadFile(fileUrl, filePath);
                                    }
                                    // file URL downloaded end
                                }
                                catch (Exception ex)
                                {
                                    // Any failure in the HEAD or download step is rewrapped here,
                                    // including the size exception thrown just above. The inner
                                    // message is appended.
                                    throw new InvalidOperationException("Unexpected error when downloading the file URL. " + ex.Message);
                                }
                            }
                            else
                            {
                                throw new ArgumentException("Access to the specified file URL is not allowed.");
                            }
                        }
                        else
                        {
                            throw new ArgumentException("The specified file URL is not supported.");
                        }
                    }
                    else if (!string.IsNullOrEmpty(fileContent))
                    {
                        // A name is required here because it is the only way to build the temp
                        // path for decoded content.
                        if (string.IsNullOrEmpty(fileName))
                        {
                            throw new ArgumentException("The file name is not specified.");
                        }

                        byte[] fileContentInBytes;
                        try
                        {
                            // Base64 decodes every 4 characters to at most 3 bytes, so the limit
                            // is checked on the decoded length.
                            fileContentInBytes = Convert.FromBase64String(fileContent);
                        }
                        catch
                        {
                            throw new ArgumentException("The file content in Base64 is invalid.");
                        }

                        // The decoded bytes have their own limit (maxInputFileContentSize),
                        // separate from the general file limit.
                        if (fileContentInBytes.Length > maxFileContentSize)
                        {
                            throw new InvalidOperationException("The file content size has exceeded the maximum input file content size limit.");
                        }

                        if (!System.IO.Directory.Exists(tempFolderPath))
                        {
                            System.IO.Directory.CreateDirectory(tempFolderPath);
                        }

                        filePath = GetTempFilePath(tempFolderPath, fileName);
                        System.IO.File.WriteAllBytes(filePath, fileContentInBytes);
                    }

                    // file content processing start
                    if (!string.IsNullOrEmpty(filePath))
                    {
                        System.IO.FileInfo fileObj = new System.IO.FileInfo(filePath);

                        // This check applies to all three sources and catches a declared size that
                        // was missing or too small.
                        if (fileObj.Length > maxFileSize)
                        {
                            throw new InvalidOperationException("The actual file size has exceeded the maximum input file size limit.");
                        }
                        // For each field, a supplied value wins; otherwise the name,
                        // extension-based MIME type or last write time comes from disk.
                        parameterRow["fileName"] = (!string.IsNullOrEmpty(fileName) ? fileName : fileObj.Name);
                        parameterRow["fileSize"] = fileObj.Length;
                        parameterRow["fileContentType"] = (!string.IsNullOrEmpty(fileContentType) ? fileContentType : MimeMapping.GetMimeMapping(fileObj.Name));
                        parameterRow["fileDescription"] = (!string.IsNullOrEmpty(fileDescription) ? fileDescription : fileObj.Name);
                        // Both columns hold the same full path, which is either the local file or
                        // the temp copy.
                        parameterRow["fileOriginalPath"] = fileObj.FullName;
                        parameterRow["filePath"] = fileObj.FullName;
                        parameterRow["fileDateLastModified"] = (fileDateLastModified != DateTime.MinValue ? fileDateLastModified : fileObj.LastWriteTime);
                    }
                    // file content processing end
                }
                parameterContext.Tables["parameter"].Rows.Add(parameterRow);
            }
            return parameterContext;
        }

        /// <summary>
        /// Appends fileName to the temp folder and rejects names that resolve outside it. For
        /// example, folder C:\t\g with name "..\x.txt" resolves to C:\t\x.txt, which does not start
        /// with "C:\t\g\", so the method throws.
        /// </summary>
        private static string GetTempFilePath(string tempFolderPath, string fileName)
        {
            string filePath = tempFolderPath + @"\" + fileName;
            // The trailing separator stops a sibling folder such as C:\t\g2 from passing the
            // prefix test.
            string folderFullPath = System.IO.Path.GetFullPath(tempFolderPath).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string fileFullPath = System.IO.Path.GetFullPath(filePath);
            if (!fileFullPath.StartsWith(folderFullPath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The specified file name is invalid.");
            }
            // Returns the joined path as built, not its normalized full form.
            return filePath;
        }
    }
}
