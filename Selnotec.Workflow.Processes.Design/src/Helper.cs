/*
 * Static helpers for the designer, with no shared state between them. GetAppVerInfo reads the
 * running assembly's file version into a string-keyed Hashtable. GetIndentedXmlString turns an
 * XmlDocument into indented text. EncodeName makes names fit for use as identifiers.
 * StreamToByteArray reads a stream into an exactly sized array. The file-system methods stand
 * alone, except that RenameDirectory and RenameFile fall back on CopyDirectory or File.Copy
 * followed by TryDeleteDirectory or TryDeleteFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using Selnotec.My.Collections;
using Selnotec.Workflow.Directories;

namespace Selnotec.Workflow.Processes.Design
{
    /// <summary>
    /// Selnotec Workflow Designer class helper.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Gets be Selnotec Workflow Suite version.
        /// </summary>
        /// <returns>Selnotec Workflow Suite version in a Hashtable.</returns>
        static public System.Collections.Hashtable GetAppVerInfo()
        {
            // Every value is stored as a string: a file version of 4.2.1100.7 gives majorVersion
            // "4", minorVersion "2", wfgBuild "1100" and wfgRelease "7".
            System.Collections.Hashtable htVerInfo = new System.Collections.Hashtable();

            System.Diagnostics.FileVersionInfo appVerInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);

            htVerInfo.Add("majorVersion", Convert.ToString(appVerInfo.FileMajorPart));
            htVerInfo.Add("minorVersion", Convert.ToString(appVerInfo.FileMinorPart));
            htVerInfo.Add("wfgBuild",     Convert.ToString(appVerInfo.FileBuildPart));
            htVerInfo.Add("wfgRelease",   Convert.ToString(appVerInfo.FilePrivatePart));
            // These three entries are fixed and do not depend on the file version.
            htVerInfo.Add("hotfix",       "");
            htVerInfo.Add("wfgType",      "3");
            htVerInfo.Add("wfgOption",    "");

            return htVerInfo;
        }
        /// <summary>
        /// Gets be XML document in an indented style.
        /// </summary>
        /// <param name="documentXml">XML document instance.</param>
        /// <returns>Indented XML document.</returns>
        static public string GetIndentedXmlString(XmlDocument documentXml)
        {
            // The writer encodes to UTF-8 in memory. The StreamReader detects the byte order mark
            // that Encoding.UTF8 writes, so the mark does not appear in the returned string.
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
            xmlTextWriter.Formatting = System.Xml.Formatting.Indented;
            documentXml.Save(xmlTextWriter);
            // Flush pushes buffered output into the stream, and the rewind lets ReadToEnd start
            // from the beginning; without the rewind it would return an empty string.
            xmlTextWriter.Flush();
            memoryStream.Position = 0;
            return new StreamReader(memoryStream).ReadToEnd();
        }

        /// <summary>
        /// There are two modes. Without the ANSI restriction, only tab, space, quotes, %, /, \, *,
        /// &lt; and &gt; become '_', and every other character, including non-ASCII, is kept. With
        /// it, only ASCII letters, digits, '-' and '_' pass, plus any character found as a
        /// one-character key in allowedCharacters. For example, "Ä b" with null allowedCharacters
        /// gives "__b". Upper-casing is applied last in either mode.
        /// </summary>
        static public string EncodeName(string textToEncode, bool upperCase, KeyedList allowedCharacters, bool administrationRestrictNamesToAnsi)
        {
            string returnText = String.Empty;

            if (!administrationRestrictNamesToAnsi)
            {
                returnText = textToEncode.Replace((char) 9, '_');
                returnText = returnText.Replace(' ', '_');
                returnText = returnText.Replace('\'', '_');
                returnText = returnText.Replace('"', '_');
                returnText = returnText.Replace('%', '_');
                returnText = returnText.Replace('/', '_');
                returnText = returnText.Replace('\\', '_');
                returnText = returnText.Replace('*', '_');
                returnText = returnText.Replace('<', '_');
                returnText = returnText.Replace('>', '_');
            }
            else
            {
                for (int i = 0; i < textToEncode.Length; i++)
                {
                    // Takes the UTF-16 code unit at position i, so a character outside the basic
                    // plane becomes two underscores in ANSI mode.
                    int CurrentChar = Convert.ToInt32(Convert.ToChar(textToEncode.Substring(i, 1)));

                    if (!(((CurrentChar >= 48) && (CurrentChar <= 57)) ||
                        ((CurrentChar >= 65) && (CurrentChar <= 90)) ||
                        ((CurrentChar >= 97) && (CurrentChar <= 122)) ||
                        ((CurrentChar == 45) || (CurrentChar == 95))
                       )
                       )
                    {
                        // A null list means nothing outside the fixed ASCII set is allowed.
                        if (allowedCharacters != null)
                        {
                            if (allowedCharacters.Contains(Convert.ToChar(CurrentChar).ToString()))
                            {
                                returnText += Convert.ToChar(CurrentChar).ToString();
                            }
                            else
                            {
                                returnText += "_";
                            }
                        }
                        else
                        {
                            returnText += "_";
                        }
                    }
                    else
                    {
                        returnText += Convert.ToChar(CurrentChar).ToString();
                    }
                }
            }

            if (upperCase)
            {
                returnText = returnText.ToUpper();
            }

            return returnText;
        }

        /// <summary>
        /// Reads from the stream's current position until Read returns 0 and does not close the
        /// stream. A bufferLength below 1 means 32768 bytes. For example, bufferLength 4 with a
        /// 6-byte stream: 4 bytes fill the buffer, the probe reads byte 5, the buffer grows to 8,
        /// one more byte is read, and a 6-byte copy is returned.
        /// </summary>
        static public byte[] StreamToByteArray(Stream stream, int bufferLength)
        {
            if (bufferLength < 1)
            {
                bufferLength = 32768;
            }

            byte[] buffer = new byte[bufferLength];
            int totalLength = 0;
            int currentLength;

            // Read chunks sequentially from the input stream

            while ((currentLength = stream.Read(buffer, totalLength, buffer.Length - totalLength)) > 0)
            {
                // Recalculate the total length.

                totalLength += currentLength;

                // When the buffer is full, check for more data; if any, double the array size and try reading again into the larger buffer.

                if (totalLength == buffer.Length)
                {
                    // The single-byte probe tells a stream that ends exactly at the buffer size
                    // from one with more data. This avoids doubling the buffer when it is not
                    // needed.
                    int nextByte = stream.ReadByte();

                    if (nextByte == -1)
                    {
                        // Here the buffer is exactly full, so it is returned without the trimming
                        // copy.
                        return buffer;
                    }

                    byte[] newBuffer = new byte[buffer.Length * 2];
                    Array.Copy(buffer, newBuffer, buffer.Length);
                    // Stores the probed byte, which would otherwise be lost because ReadByte
                    // already consumed it.
                    newBuffer[totalLength] = (byte) nextByte;
                    buffer = newBuffer;
                    totalLength++;
                }
            }

            // Return the final array.

            byte[] finalBuffer = new byte[totalLength];
            Array.Copy(buffer, finalBuffer, totalLength);
            return finalBuffer;
        }

        /// <summary>
        /// Files already in the destination are overwritten. The call throws if the source is
        /// missing, and it recurses only when copySubDirs is true.
        /// </summary>
        static public void CopyDirectory(string sourceDirName, string destDirName, bool copySubDirs)
        {
            DirectoryInfo directory = new DirectoryInfo(sourceDirName);

            if (!(directory.Exists))
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            // The subdirectory list is taken before the destination is created, so a destination
            // created inside the source is not part of this list.
            DirectoryInfo[] diSubDirs = directory.GetDirectories();

            // Check for an existing destination directory; if it doesn't exist, create it.

            if (!(Directory.Exists(destDirName)))
            {
                Directory.CreateDirectory(destDirName);
            }

            // Process all the files in the directory.

            foreach (FileInfo file in directory.GetFiles())
            {
                string filePath = System.IO.Path.Combine(destDirName, file.Name);
                file.CopyTo(filePath, true);
            }

            // If copySubDirs is true, go into subdirectories recursively.

            if (copySubDirs)
            {
                foreach (DirectoryInfo subDir in diSubDirs)
                {
                    string temppath = Path.Combine(destDirName, subDir.Name);
                    CopyDirectory(subDir.FullName, temppath, copySubDirs);
                }
            }
        }

        /// <summary>
        /// The do-while makes at least one attempt even when attempts is 0 or negative. Every
        /// exception is swallowed, with a 100 ms pause after each failure, so 3 attempts spend at
        /// most about 300 ms sleeping. It returns true on the first successful recursive delete. A
        /// missing directory makes Directory.Delete throw, so in that case the method returns
        /// false.
        /// </summary>
        public static bool TryDeleteDirectory(string dirName, int attempts)
        {
            bool result = false;
            int i = 0;

            do
            {
                try
                {
                    Directory.Delete(dirName, true);
                    result = true;
                }
                catch
                {
                    System.Threading.Thread.Sleep(100);
                }

                if (result)
                {
                    break;
                }

                i++;
            } while (i < attempts);
            return result;
        }

        /// <summary>
        /// Follows the same retry scheme as TryDeleteDirectory. File.Delete does not throw for a
        /// missing file, so a missing file counts as success.
        /// </summary>
        public static bool TryDeleteFile(string fileName, int attempts)
        {
            bool result = false;
            int i = 0;

            do
            {
                try
                {
                    File.Delete(fileName);
                    result = true;
                }
                catch
                {
                    System.Threading.Thread.Sleep(100);
                }

                if (result)
                {
                    break;
                }

                i++;
            } while (i < attempts);
            return result;
        }

        /// <summary>
        /// If Move fails for any reason, the whole tree is copied with overwrite and the source is
        /// deleted with up to three tries. Exceptions from the copy reach the caller; a failed
        /// delete does not, and its result is not returned.
        /// </summary>
        public static void RenameDirectory(string sourceDirName, string destDirName)
        {
            // Move both works. Copy/Delete is there just in case the IO permissions does change, but it still a risk exists)
            try
            {
                Directory.Move(sourceDirName, destDirName);
            }
            catch
            {
                CopyDirectory(sourceDirName, destDirName, true);
                TryDeleteDirectory(sourceDirName, 3);
            }
        }
        /// <summary>
        /// If Move fails, the file is copied with overwrite and the source is deleted with up to
        /// three tries. Exceptions from File.Copy reach the caller.
        /// </summary>
        public static void RenameFile(string sourceFileName, string destFileName)
        {
            // Move both works. Copy/Delete is there just in case the IO permissions does change, but it still a risk exists)
            try
            {
                File.Move(sourceFileName, destFileName);
            }
            catch
            {
                File.Copy(sourceFileName, destFileName, true);
                TryDeleteFile(sourceFileName, 3);
            }
        }
    }
}
