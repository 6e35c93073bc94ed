/*
 * Builds XML elements and fills text templates from tag values. The XML methods create an element
 * in a given document and append it to a parent, optionally with a prefix, a namespace, attributes
 * from a KeyedList or a CDATA body. BuildContentFromTemplate finds opening tags shaped by a
 * caller's format pattern and replaces each with a scalar value, or repeats a tagged section once
 * per DataSet row or dictionary entry. BuildWsContentFromTemplate first cuts out a named list
 * block and renders it once per DataSet row through BuildContentFromTemplate, with that row's
 * columns added to the tags. It then handles the remaining tags with a narrower set of section
 * placeholders.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Globalization;
using Selnotec.My.Text;

namespace Selnotec.Workflow.Web.Services
{
    /// <summary>Helper class</summary>
    public class Helper
    {
        #region Methods:Xml

        /// <summary>
        /// Adds a XmlElement
        /// </summary>
        public static XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementText, KeyedList attributeList = null)
        {
            // A null prefix and namespace make CreateXmlElement take its unprefixed path.
            XmlNode xmlNode = CreateXmlElement(documentXml, null, elementName, null, elementText, attributeList);
            // AppendChild throws ArgumentException when parentNode belongs to a different
            // XmlDocument than documentXml, so both must come from the same document.
            parentNode.AppendChild(xmlNode);
            return xmlNode;
        }

        /// <summary>
        /// Adds an XmlNode
        /// </summary>
        public static XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, string prefix, string elementName, string elementNameSpace, string elementText, KeyedList attributeList = null)
        {
            // A null or empty prefix makes CreateXmlElement create the element from name and
            // namespace only.
            XmlNode xmlNode = CreateXmlElement(documentXml, prefix, elementName, elementNameSpace, elementText, attributeList);
            parentNode.AppendChild(xmlNode);
            return xmlNode;
        }

        /// <summary>
        /// Adds the XML cDATA element.
        /// </summary>
        /// <param name="documentXml">The document XML.</param>
        /// <param name="parentNode">The parent node.</param>
        /// <param name="prefix">The prefix.</param>
        /// <param name="elementName">Name of the element.</param>
        /// <param name="elementNameSpace">The element name space.</param>
        /// <param name="elementText">The element text.</param>
        /// <param name="attributeList">The attribute list.</param>
        public static XmlNode AddXmlCDataElement(XmlDocument documentXml, XmlNode parentNode, string prefix, string elementName, string elementNameSpace, string elementText, KeyedList attributeList = null)
        {
            XmlNode xmlNode;
            // The element is created with null text, which CreateXmlElement stores as an empty
            // string, so the CDATA node added below is its only content.
            xmlNode = AddXmlElement(documentXml, parentNode, prefix, elementName, elementNameSpace, null, attributeList);

            // Null or empty text leaves the element without a CDATA child.
            if (elementText == null)
            {
                return xmlNode;
            }

            if (elementText.Length <= 0)
            {
                return xmlNode;
            }


            // The type name "cdatasection" makes CreateNode return a CDATA section; its text is
            // written unescaped, so "a<b" stays "a<b" in the output.
            XmlNode elementTextCData = documentXml.CreateNode("cdatasection", "", "");
            elementTextCData.InnerText = elementText;
            xmlNode.AppendChild(elementTextCData);

            return xmlNode;
        }

        /// <summary>
        /// Creates the XmlNode
        /// </summary>
        private static XmlElement CreateXmlElement(XmlDocument documentXml, string prefix, string nodeName, string nodeNameSpace, string nodeText, KeyedList attributeList)
        {
            XmlElement xmlElement;

            // With a prefix the element is created as prefix:nodeName bound to nodeNameSpace.
            if (string.IsNullOrEmpty(prefix))
            {
                xmlElement = documentXml.CreateElement(nodeName, nodeNameSpace);
            }
            else
            {
                xmlElement = documentXml.CreateElement(prefix, nodeName, nodeNameSpace);
            }

            // Null text is stored as an empty string.
            xmlElement.InnerText = nodeText ?? "";

            // A null or empty attribute list returns the element without attributes.
            if (attributeList == null)
            {
                return xmlElement;
            }

            if (attributeList.Count <= 0)
            {
                return xmlElement;
            }

            // Keys and values pass through Convert.ToString, which turns null into an empty
            // string. Each attribute is created without a namespace, and appending a name that is
            // already present replaces the earlier attribute.
            foreach (object key in attributeList.Keys)
            {
                string value = Convert.ToString(attributeList[key]);

                // CreateXmlAttribute hands back the element it was given, so the reassignment
                // keeps the same element.
                xmlElement = CreateXmlAttribute(documentXml, xmlElement, Convert.ToString(key), value);
            }

            return xmlElement;
        }

        /// <summary>
        /// Creates the XmlAttribute
        /// </summary>
        private static XmlElement CreateXmlAttribute(XmlDocument documentXml, XmlElement newElement, string attributeName, string attributeValue)
        {
            XmlAttribute xmlAttribute = documentXml.CreateAttribute(attributeName);

            // A null value is written as an empty attribute.
            xmlAttribute.InnerText = attributeValue ?? string.Empty;
            newElement.Attributes.Append(xmlAttribute);

            return newElement;
        }

        #endregion

        #region Methods:ReadFile

        /// <summary>
        /// Loads the template text, replaces tags, and returns built content.
        /// </summary>
        public static string BuildContentFromTemplate(string templateContent, Hashtable tags, string openingTagPattern, string closingTagPattern)
        {
            // Delegates with isHtmlEncode false, so values are inserted unencoded.
            return BuildContentFromTemplate(templateContent, tags, openingTagPattern, closingTagPattern, false);
        }

        /// <summary>
        /// Loads the template text, replaces tags, and returns built content.
        /// </summary>
        public static string BuildContentFromTemplate(string templateContent, Hashtable tags, string openingTagPattern, string closingTagPattern, bool isHtmlEncode)
        {
            // A null or empty template returns null, not an empty string.
            if (string.IsNullOrEmpty(templateContent))
            {
                return null;
            }


            // loads template text
            string templateText = templateContent;

            // defines the generic opening tag pattern
            string genericOpeningTag = string.Format(openingTagPattern, @"(\w*)(\.\w*)?");

            // creates the opening tag pattern regex object
            Regex regexOpeningTagPattern = new Regex(genericOpeningTag);

            // finds the opening tags with attribute in the current template, and put them into a collection
            MatchCollection matchesTags = regexOpeningTagPattern.Matches(templateText);

            // number of opening tags with attribues found
            int matchesTagsCount = matchesTags.Count;
            // openingTagPattern is a format string with one {0} slot; it is used as a regex and
            // later as literal text, so its characters must mean themselves in both roles. With
            // "<WF_{0}>" the regex is "<WF_(\w*)(\.\w*)?>", matching "<WF_NAME>" and
            // "<WF_USER.NAME>". Matches are collected once from the starting text, so replaced
            // text is not rescanned. A tag appearing twice is replaced everywhere on its first
            // match, leaving nothing for the second.
            for (int t = 0; t < matchesTagsCount; t++)
            {
                // tag's fields
                string matchedFields;
                // When openingTagPattern adds no groups of its own, "<WF_USER.NAME>" gives group 1
                // "USER" and group 2 ".NAME", so matchedFields is "USER.NAME". A tag without a dot
                // leaves group 2 empty, giving just "NAME".
                if (matchesTags[t].Groups.Count > 2)
                {
                    matchedFields = matchesTags[t].Groups[1].Value + matchesTags[t].Groups[2].Value;
                }
                else
                {
                    matchedFields = matchesTags[t].Groups[1].Value;
                }

                // gets the opening tag
                string openingTag = string.Format(openingTagPattern, matchedFields);

                // gets the closing tag
                string closingTag = string.Format(closingTagPattern, matchedFields);

                //checks if the matched main field exists in the tags hashtable
                if (tags.Contains(matchedFields))
                {
                    // gets the value for the matched main field
                    object tagValue = tags[matchedFields];

                    // Tags absent from the hashtable stay in the output unchanged. The exact type
                    // test means a subclass of DataSet misses this branch and is inserted through
                    // Convert.ToString as a scalar.
                    if (tagValue.GetType() == typeof(DataSet))
                    {
                        // The section runs from the opening tag to the closing tag built from
                        // closingTagPattern, and group 1 is the body repeated per row. Both tags
                        // are inserted as regex text, so the same pattern rules apply.
                        string sectionPattern = openingTag + @"(" + RegexHelper.NegatePattern(closingTag) + @"*)" + closingTag;

                        // extracts all data afected by the tag
                        Match sectionMatch = Regex.Match(templateText, sectionPattern);

                        // creates thetags
                        string openingKeyTag = string.Format(openingTagPattern, "KEY");
                        string openingValueTag = string.Format(openingTagPattern, "VALUE");
                        string openingDataNameTag = string.Format(openingTagPattern, "DATA_NAME");
                        string openingDataDescriptionTag = string.Format(openingTagPattern, "DATA_DESCRIPTION");
                        string openingDataTypeTag = string.Format(openingTagPattern, "DATA_TYPE");
                        string openingFileNameTag = string.Format(openingTagPattern, "DATA_FILE_NAME");
                        string openingContentTypeTag = string.Format(openingTagPattern, "DATA_FILE_CONTENTTYPE");
                        string openingFileSizeTag = string.Format(openingTagPattern, "DATA_FILE_SIZE");

                        DataSet tempDS = (DataSet)tagValue;

                        string buildedValue = "";
                        string temporaryBuildedValue;
                        // When no section matched, Groups[1] is empty, so the rows build nothing
                        // and the Success check leaves the template as it was.
                        string contentToReplace = sectionMatch.Groups[1].ToString();

                        // Only the first table is read. Each row needs TEXT_VALUE, DESCRIPTION,
                        // DATA_NAME, DATA_DESCRIPTION, DATA_TYPE, DATA_FILE_NAME,
                        // DATA_FILE_CONTENTTYPE and DATA_FILE_SIZE columns, or the indexer throws
                        // ArgumentException.
                        foreach (DataRow tempDataRow in tempDS.Tables[0].Rows)
                        {
                            temporaryBuildedValue = contentToReplace;

                            // With encoding, the value is HTML-encoded but the key only has spaces
                            // turned into underscores, so "Due date" becomes "Due_date". DATA_TYPE
                            // and DATA_FILE_SIZE are never encoded.
                            if (isHtmlEncode)
                            {
                                temporaryBuildedValue = temporaryBuildedValue.Replace(openingValueTag, HttpUtility.HtmlEncode(tempDataRow["TEXT_VALUE"].ToString()));
                                temporaryBuildedValue = temporaryBuildedValue.Replace(openingKeyTag, tempDataRow["DESCRIPTION"].ToString().Replace(" ", "_"));
                            }
                            else
                            {
                                temporaryBuildedValue = temporaryBuildedValue.Replace(openingValueTag, tempDataRow["TEXT_VALUE"].ToString());
                                temporaryBuildedValue = temporaryBuildedValue.Replace(openingKeyTag, tempDataRow["DESCRIPTION"].ToString());
                            }

                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingDataNameTag, (isHtmlEncode) ? HttpUtility.HtmlEncode((tempDataRow["DATA_NAME"].ToString())) : tempDataRow["DATA_NAME"].ToString());
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingDataDescriptionTag, (isHtmlEncode) ? HttpUtility.HtmlEncode((tempDataRow["DATA_DESCRIPTION"].ToString())) : tempDataRow["DATA_DESCRIPTION"].ToString());
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingDataTypeTag, tempDataRow["DATA_TYPE"].ToString());
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingFileNameTag, (isHtmlEncode) ? HttpUtility.HtmlEncode((tempDataRow["DATA_FILE_NAME"].ToString())) : tempDataRow["DATA_FILE_NAME"].ToString());
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingContentTypeTag, (isHtmlEncode) ? HttpUtility.HtmlEncode((tempDataRow["DATA_FILE_CONTENTTYPE"].ToString())) : tempDataRow["DATA_FILE_CONTENTTYPE"].ToString());
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingFileSizeTag, tempDataRow["DATA_FILE_SIZE"].ToString());

                            // Rows are joined in table order with no separator, so an empty table
                            // replaces the section with nothing.
                            buildedValue += temporaryBuildedValue;
                        }

                        if (sectionMatch.Success)
                        {
                            // String.Replace swaps every identical copy of the matched section,
                            // not only the first.
                            templateText = templateText.Replace(sectionMatch.ToString(), buildedValue);
                        }
                    }
                    else if (tagValue.GetType().GetInterface("IDictionary") == null)
                    {
                        // Any value that is neither DataSet nor IDictionary, such as a string or
                        // number, replaces every copy of the opening tag through Convert.ToString;
                        // no closing tag is expected.
                        templateText = templateText.Replace(openingTag, Convert.ToString(tagValue));
                    }
                    else
                    {
                        // Same section extraction as the DataSet branch, repeating the body once
                        // per dictionary entry.
                        string sectionPattern = openingTag + @"(" + RegexHelper.NegatePattern(closingTag) + @"*)" + closingTag;

                        // extracts all data afected by the tag
                        Match sectionMatch = Regex.Match(templateText, sectionPattern);

                        // creates thetags
                        string openingKeyTag = string.Format(openingTagPattern, "KEY");
                        string openingValueTag = string.Format(openingTagPattern, "VALUE");
                        string openingDataNameTag = string.Format(openingTagPattern, "DATA_NAME");
                        string openingDataDescriptionTag = string.Format(openingTagPattern, "DATA_DESCRIPTION");
                        string openingDataTypeTag = string.Format(openingTagPattern, "DATA_TYPE");
                        string openingFileNameTag = string.Format(openingTagPattern, "DATA_FILE_NAME");
                        string openingContentTypeTag = string.Format(openingTagPattern, "DATA_FILE_CONTENTTYPE");
                        string openingFileSizeTag = string.Format(openingTagPattern, "DATA_FILE_SIZE");

                        IDictionary tempDic = (IDictionary)tagValue;

                        string buildedValue = "";
                        string temporaryBuildedValue;
                        string contentToReplace = sectionMatch.Groups[1].ToString();
                        // Keys must be strings, or the foreach cast throws InvalidCastException.
                        // An entry has only a key and a value, so every DATA_* tag is filled with
                        // the key, and entries follow the dictionary's enumeration order.
                        foreach (string key in tempDic.Keys)
                        {
                            temporaryBuildedValue = contentToReplace;
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingKeyTag, key);
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingValueTag, Convert.ToString(tempDic[key]));
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingDataNameTag, key);
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingDataDescriptionTag, key);
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingDataTypeTag, key);
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingFileNameTag, key);
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingContentTypeTag, key);
                            temporaryBuildedValue = temporaryBuildedValue.Replace(openingFileSizeTag, key);
                            buildedValue += temporaryBuildedValue;
                        }

                        if (sectionMatch.Success)
                        {
                            templateText = templateText.Replace(sectionMatch.ToString(), buildedValue);
                        }
                    }
                }
            }

            // returns the updated template
            return templateText;
        }

        #endregion

        #region Methods:WS Templates

        /// <summary>
        /// Reads the template file, replaces tags, and returns built content.
        /// </summary>
        public static string BuildWsContentFromTemplate(string templateFilePath, Encoding fileEncoding, Hashtable tags, string listKey, string openingTagPattern, string closingTagPattern, string currentLanguage, int currentTimeZoneId, bool isDateTimeUtcFormat)
        {
            // creates the reader
            StreamReader templateReader = new StreamReader(templateFilePath, fileEncoding, false);

            // gets the file content
            string templateText = templateReader.ReadToEnd();

            // close the reader
            templateReader.Close();

            // Reads the whole file with the given encoding, without detecting it from byte-order
            // marks, then renders the text with the overload below.
            return BuildWsContentFromTemplate(templateText, tags, listKey, openingTagPattern, closingTagPattern, currentLanguage, currentTimeZoneId, isDateTimeUtcFormat);
        }

        /// <summary>
        /// Loads the template text, replaces tags, and returns built content.
        /// </summary>
        /// <param name="templateContent">The template content</param>
        /// <param name="tags">The tags.</param>
        /// <param name="listKey">The list key.</param>
        /// <param name="openingTagPattern">The opening tag pattern.</param>
        /// <param name="closingTagPattern">The closing tag pattern.</param>
        /// <param name="currentLanguage">The current language.</param>
        /// <param name="currentTimeZoneId">The current time zone id.</param>
        /// <param name="isDateTimeUtcFormat">isDateTimeUtcFormat.</param>
        public static string BuildWsContentFromTemplate(string templateContent, Hashtable tags, string listKey, string openingTagPattern, string closingTagPattern, string currentLanguage, int currentTimeZoneId, bool isDateTimeUtcFormat)
        {
            // listKeyTag keeps the whole list block as found, markers included; listKeyTagValue is
            // its body without the markers and serves as the per-row template.
            string listKeyTag = null;
            string listKeyTagValue = null;

            var language = currentLanguage;
            var timeZoneId = currentTimeZoneId;

            CultureInfo cultureInfo = null;
            TimeZoneInformation tzInfo = null;

            // A null or empty template returns null before any culture or time zone lookup.
            if (string.IsNullOrEmpty(templateContent))
            {
                return null;
            }

            if (!string.IsNullOrEmpty(language))
            {
                // CreateSpecificCulture throws for unknown names; a neutral name such as "fr"
                // yields a specific culture such as "fr-FR".
                cultureInfo = CultureInfo.CreateSpecificCulture(language);
            }

            // Zero or negative ids leave tzInfo null, so DateTime columns get no time-zone
            // conversion.
            if (timeZoneId > 0)
            {
                tzInfo = TimeZoneInformation.GetTimeZone(timeZoneId);
            }


            // loads template text
            string templateText = templateContent;

            // defines the block of list
            var listPattern = @"\<WF_" + listKey.ToUpper() + @"\>[\n\f\r]*([\s\S]*)\<\/WF_" + listKey.ToUpper() + @"\>";

            // creates the opening tag pattern regex object
            Regex regexListTagPattern = new Regex(listPattern);

            // finds the opening tags with attribute in the current template, and put them into a collection
            MatchCollection matchesListTags = regexListTagPattern.Matches(templateText);

            // The block markers are fixed as <WF_KEY> and </WF_KEY> with listKey upper-cased and
            // inserted as regex text, so listKey must not be null. [\s\S]* is greedy: with two
            // blocks for one key the match runs from the first opening marker to the last closing
            // one. Only the first match is used.
            if (matchesListTags.Count > 0)
            {
                // The block is swapped for an empty marker pair so its body is not rendered by the
                // general tag pass; the pair is later replaced with the rendered rows.
                listKeyTag = matchesListTags[0].Groups[0].Value;
                // The markers are stripped using openingTagPattern and closingTagPattern, so they
                // must yield exactly the fixed marker text. With "<WF_{0}>" and "</WF_{0}>", the
                // block "<WF_ITEMS>row</WF_ITEMS>" gives the body "row".
                listKeyTagValue = listKeyTag.Replace(string.Format(openingTagPattern, listKey.ToUpper()), string.Empty);
                listKeyTagValue = listKeyTagValue.Replace(string.Format(closingTagPattern, listKey.ToUpper()), string.Empty);

                // clean blocks from template
                templateText = templateText.Replace(listKeyTag, string.Format(openingTagPattern, listKey.ToUpper()) + string.Format(closingTagPattern, listKey.ToUpper()));
            }

            // defines the generic opening tag pattern
            string genericOpeningTag = string.Format(openingTagPattern, @"(\w*)(\.\w*)?");

            // creates the opening tag pattern regex object
            Regex regexOpeningTagPattern = new Regex(genericOpeningTag);

            // finds the opening tags with attribute in the current template, and put them into a collection
            MatchCollection matchesTags = regexOpeningTagPattern.Matches(templateText);

            // number of opening tags with attribues found
            int matchesTagsCount = matchesTags.Count;
            // Same tag scan as BuildContentFromTemplate; the empty list marker pair left above is
            // matched here too.
            for (int t = 0; t < matchesTagsCount; t++)
            {
                // tag's fields
                string matchedFields;
                if (matchesTags[t].Groups.Count > 2)
                {
                    matchedFields = matchesTags[t].Groups[1].Value + matchesTags[t].Groups[2].Value;
                }
                else
                {
                    matchedFields = matchesTags[t].Groups[1].Value;
                }

                // gets the opening tag
                string openingTag = string.Format(openingTagPattern, matchedFields);

                // gets the closing tag
                string closingTag = string.Format(closingTagPattern, matchedFields);

                //checks if the matched main field exists in the tags hashtable
                if (tags.Contains(matchedFields))
                {
                    // gets the value for the matched main field
                    object tagValue = tags[matchedFields];

                    // The list tag is recognised by comparing with the upper-cased key, so the
                    // hashtable must hold that key in upper case. Otherwise this branch never runs
                    // and the empty marker pair stays in the output.
                    if (matchedFields == listKey.ToUpper())
                    {
                        // Rows are rendered only when the block had a body and the value is
                        // exactly a DataSet; otherwise the original block, markers included, is
                        // put back unchanged.
                        string buildedValue;

                        // check if has some data available
                        if (!string.IsNullOrEmpty(listKeyTagValue) && tagValue.GetType() == typeof(DataSet))
                        {
                            buildedValue = string.Empty;
                            var tempDS = (DataSet)tagValue;

                            // build each data row
                            foreach (DataRow tempDataRow in tempDS.Tables[0].Rows)
                            {
                                // Each row gets its own copy of the tags so its column values do
                                // not carry into the next row. Add throws ArgumentException if a
                                // column name already exists as a tag key.
                                Hashtable workHash = (Hashtable)tags.Clone();

                                foreach (DataColumn tempDataColumn in tempDS.Tables[0].Columns)
                                {
                                    // DBNull date cells take the plain branch, where
                                    // DBNull.ToString gives an empty string.
                                    if (tempDataColumn.DataType == typeof(DateTime) && tempDataRow[tempDataColumn.ColumnName] != DBNull.Value)
                                    {
                                        // Local formatting: with both zone and culture the value
                                        // is converted by the zone and formatted with the culture.
                                        // A zone alone formats with the invariant culture, a
                                        // culture alone formats without conversion, and neither
                                        // uses the current culture.
                                        if (!isDateTimeUtcFormat)
                                        {
                                            // clean values to replace
                                            if (tzInfo != null && cultureInfo != null)
                                            {
                                                workHash.Add(tempDataColumn.ColumnName, tzInfo.ToLocalTime(Convert.ToDateTime(tempDataRow[tempDataColumn.ColumnName])).ToString(cultureInfo));
                                            }
                                            else if (tzInfo != null)
                                            {
                                                workHash.Add(tempDataColumn.ColumnName, tzInfo.ToLocalTime(Convert.ToDateTime(tempDataRow[tempDataColumn.ColumnName])).ToString(CultureInfo.InvariantCulture));
                                            }
                                            else if (cultureInfo != null)
                                            {
                                                workHash.Add(tempDataColumn.ColumnName, Convert.ToDateTime(tempDataRow[tempDataColumn.ColumnName]).ToString(cultureInfo));
                                            }
                                            else
                                            {
                                                workHash.Add(tempDataColumn.ColumnName, tempDataRow[tempDataColumn.ColumnName].ToString());
                                            }
                                        }
                                        else
                                        {
                                            // The "u" format writes the stored value with Z
                                            // appended and no zone conversion; replacing the space
                                            // gives "yyyy-MM-ddTHH:mm:ssZ".
                                            workHash.Add(tempDataColumn.ColumnName, Convert.ToDateTime(tempDataRow[tempDataColumn.ColumnName]).ToString("u").Replace(" ", "T"));
                                        }
                                    }
                                    else
                                    {
                                        // clean values to replace
                                        workHash.Add(tempDataColumn.ColumnName, tempDataRow[tempDataColumn.ColumnName].ToString());
                                    }
                                }

                                // Each row is rendered with encoding off, and since the copy holds
                                // all outer tags too, the row body may use them as well as the
                                // columns.
                                buildedValue += BuildContentFromTemplate(listKeyTagValue, workHash, openingTagPattern, closingTagPattern);
                            }
                        }
                        else
                        {
                            buildedValue = listKeyTag;
                        }


                        // Replaces the empty marker pair left by the block extraction with the
                        // rendered rows.
                        templateText = templateText.Replace(string.Format(openingTagPattern, listKey.ToUpper()) + string.Format(closingTagPattern, listKey.ToUpper()), buildedValue);
                        // Skips the DataSet, scalar and dictionary handling below for the list
                        // key.
                        continue;
                    }

                    // Unlike BuildContentFromTemplate, a DataSet section here fills only KEY from
                    // DESCRIPTION and VALUE from TEXT_VALUE, without HTML encoding; other tags in
                    // the section stay as written.
                    if (tagValue.GetType() == typeof(DataSet))
                    {

                        string sectionPattern = openingTag + @"(" + RegexHelper.NegatePattern(closingTag) + @"*)" + closingTag;

                        // extracts all data afected by the tag
                        Match sectionMatch = Regex.Match(templateText, sectionPattern);

                        // With no matching section the tag is left untouched.
                        if (sectionMatch.Success)
                        {
                            DataSet tempDS = (DataSet)tagValue;

                            // creates thetags
                            string openingKeyTag = string.Format(openingTagPattern, "KEY");
                            string openingValueTag = string.Format(openingTagPattern, "VALUE");

                            string contentTemplate;
                            string contentToReplace = sectionMatch.Groups[1].ToString();

                            string buildedValue = "";
                            foreach (DataRow tempDataRow in tempDS.Tables[0].Rows)
                            {
                                contentTemplate = contentToReplace;
                                contentTemplate = contentTemplate.Replace(openingKeyTag, tempDataRow["DESCRIPTION"].ToString());
                                contentTemplate = contentTemplate.Replace(openingValueTag, Convert.ToString(tempDataRow["TEXT_VALUE"].ToString()));
                                buildedValue += contentTemplate;
                            }

                            templateText = templateText.Replace(sectionMatch.ToString(), buildedValue);
                        }
                    }
                    else if (tagValue.GetType().GetInterface("IDictionary") == null)
                    {
                        // Scalars replace every copy of the opening tag through Convert.ToString.
                        templateText = templateText.Replace(openingTag, Convert.ToString(tagValue));
                    }
                    else
                    {
                        string sectionPattern = openingTag + @"(" + RegexHelper.NegatePattern(closingTag) + @"*)" + closingTag;

                        // extracts all data afected by the tag
                        Match sectionMatch = Regex.Match(templateText, sectionPattern);

                        if (sectionMatch.Success)
                        {
                            // creates thetags
                            string openingKeyTag = string.Format(openingTagPattern, "KEY");
                            string openingValueTag = string.Format(openingTagPattern, "VALUE");

                            IDictionary tempDic = (IDictionary)tagValue;

                            string contentTemplate;
                            string contentToReplace = sectionMatch.Groups[1].ToString();

                            string buildedValue = "";
                            // Keys must be strings; entries are emitted in the dictionary's
                            // enumeration order.
                            foreach (string key in tempDic.Keys)
                            {
                                contentTemplate = contentToReplace;
                                contentTemplate = contentTemplate.Replace(openingKeyTag, key);
                                contentTemplate = contentTemplate.Replace(openingValueTag, Convert.ToString(tempDic[key]));
                                buildedValue += contentTemplate;
                            }

                            templateText = templateText.Replace(sectionMatch.ToString(), buildedValue);
                        }
                    }
                }
            }

            // returns the updated template
            return templateText;
        }

        /// <summary>
        /// Formats the date -time to SOAP compatible format.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        public static string FormatDateTimeToUtc(DateTime dateTime)
        {
            // The value is formatted as given with Z appended, in the shape
            // "yyyy-MM-ddTHH:mm:ssZ"; no conversion to UTC is made here.
            return dateTime.ToString("u").Replace(" ", "T");
        }

        #endregion
    }
}
