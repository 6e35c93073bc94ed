/*
 * Builds XPDL XML by appending elements, attributes, CDATA sections and base64-encoded file
 * contents to a parent node, and exports a stored process definition as XPDL text. The element
 * helpers pass through CreateXmlElement, which supplies the XPDL 1.0 namespace when none is given
 * and adds one attribute per KeyedList entry. ExportProcessCore finds a process id from the
 * property table when none is given, loads the process row through ProcessDefinitionsManager and
 * checks the user's rights. It then returns the process name and the XPDL text in a Hashtable.
 */
namespace Selnotec.Workflow.Processes.Design;

using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Security;
using System.Web;
using System.Xml;
using Selnotec.My;
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.Security;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Processes.Runtime;
using Selnotec.Workflow.Security;

public partial class ProcessXpdlManager
{
    /// <summary>
    /// Passed to the ProcessDefinitionsManager that each export call creates.
    /// </summary>
    private readonly DataAccess myDataAccess;

    public XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementNameSpace, string elementText, KeyedList attributeList)
    {
        var node = this.CreateXmlElement(documentXml, elementName, elementNameSpace, elementText, attributeList);
        parentNode.AppendChild(node);
        return node;
    }

    public XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementNameSpace, KeyedList attributeList, string elementFilePath)
    {
        // Reads the whole file into memory, so a bad path throws here before anything is appended
        // to the parent.
        var bytes = File.ReadAllBytes(elementFilePath);
        return this.AddXmlElement(documentXml, parentNode, elementName, elementNameSpace, attributeList, bytes);
    }

    public XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementNameSpace, KeyedList attributeList, byte[] elementFileContent)
    {
        var node = this.CreateXmlElement(documentXml, elementName, elementNameSpace, null, attributeList);
        // Adds a dt attribute in the Microsoft datatypes namespace whose value bin.base64 tells
        // readers the element text is base64-encoded binary.
        var dataTypeAttribute = documentXml.CreateAttribute("dt", "dt", "urn:schemas-microsoft-com:datatypes");
        dataTypeAttribute.InnerText = "bin.base64";
        node.Attributes?.Append(dataTypeAttribute);
        // For example, the bytes 0x41 0x42 become the text "QUI=", and an empty array gives empty
        // text.
        node.InnerText = System.Convert.ToBase64String(elementFileContent, 0, elementFileContent.Length);
        parentNode.AppendChild(node);
        return node;
    }

    public XmlNode AddXmlElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementText = null, KeyedList attributeList = null)
    {
        // Passing null as the namespace makes CreateXmlElement place the element in the XPDL 1.0
        // namespace.
        var node = this.CreateXmlElement(documentXml, elementName, null, elementText, attributeList);
        parentNode.AppendChild(node);
        return node;
    }

    public XmlNode AddXmlCDataElement(XmlDocument documentXml, XmlNode parentNode, string elementName, string elementText, KeyedList attributeList)
    {
        // The element is created and appended before the text checks, so null or empty text still
        // leaves an empty element in the tree.
        var node = this.AddXmlElement(documentXml, parentNode, elementName, null, attributeList);
        if (elementText == null)
        {
            return node;
        }

        if (elementText.Length <= 0)
        {
            return node;
        }

        // A CDATA node keeps markup characters in the text literal instead of escaping them as
        // entities.
        var cDataNode = documentXml.CreateNode(XmlNodeType.CDATA,"","");
        cDataNode.InnerText = elementText;
        node.AppendChild(cDataNode);

        return node;
    }

    public XmlElement CreateXmlElement(
        XmlDocument documentXml,
        string nodeName,
        string nodeNameSpace,
        string nodeText,
        KeyedList attributeList)
    {
        // A null or empty namespace puts the element in the XPDL 1.0 namespace, so elements created
        // without one are still in the XPDL vocabulary.
        nodeNameSpace = string.IsNullOrEmpty(nodeNameSpace) ? "http://www.wfmc.org/2002/XPDL1.0" : nodeNameSpace;
        var newElement = documentXml.CreateElement(nodeName, nodeNameSpace);
        // Null text becomes an empty string; setting InnerText escapes any markup in the text.
        newElement.InnerText = nodeText ?? "";
        if (attributeList == null)
        {
            return newElement;
        }

        // A null or empty attribute list returns the element with no attributes.
        if (attributeList.Count <= 0)
        {
            return newElement;
        }

        foreach (var attributeKey in attributeList.Keys)
        {
            // Each key and value is turned into a string, and attributes are added in the order
            // the list enumerates its keys.
            var attributeValue = System.Convert.ToString(attributeList[attributeKey]);
            newElement = this.CreateXmlAttribute(documentXml, newElement, System.Convert.ToString(attributeKey), attributeValue, nodeNameSpace);
        }

        return newElement;
    }

    public XmlElement CreateXmlAttribute(XmlDocument documentXml, XmlElement newElement, string attributeName, string attributeValue, string nodeNameSpace)
    {
        // The attribute has no prefix or namespace, and a null value is written as an empty
        // string.
        var newAttribute = documentXml.CreateAttribute(attributeName);
        newAttribute.InnerText = attributeValue ?? string.Empty;
        newElement.Attributes.Append(newAttribute);
        return newElement;
    }

    private static string EncodeText(string textToEncode, bool haveToEncode)
    {
        // Text is encoded only when haveToEncode is true and the text is not null; encoding goes
        // through HttpContext.Current, so it needs an active web request.
        return textToEncode != null && haveToEncode ? HttpContext.Current.Server.HtmlEncode(textToEncode) : textToEncode;
    }

    public Hashtable ExportProcessCore(Hashtable processProperties, Settings settings)
    {
        var returnValues = new Hashtable();
        // Values are read from the property table by key, and a processId or processVersion of -1
        // means that value was not given.
        var includeAssociatedFiles = Convert.ToBoolean(processProperties["includeAssociatedFiles"]);
        var processId = Convert.ToInt32(processProperties["processId"]);
        var processVersion = Convert.ToInt32(processProperties["processVersion"]);
        var processName = Convert.ToString(processProperties["processName"]);
        var processStatus = Convert.ToString(processProperties["processStatus"]);
        var schemaUrl = Convert.ToString(processProperties["EngineXpdlSchemaUrl"]);
        var workflowUserIdentity = (WorkflowUserIdentity)processProperties["currentUserIdentity"];
        var processManager = new ProcessDefinitionsManager(this.myDataAccess);

        // With id -1, a name and version -1, the lookup is by name and status when a status is
        // given, or by name alone when it is not; with version 3 the lookup is by name and version
        // 3. A lookup result of -1 raises "Cannot find the process."
        if (processId == -1)
        {
            if (!string.IsNullOrEmpty(processName))
            {
                if (processVersion == -1)
                {
                    processId = !string.IsNullOrEmpty(processStatus) ? processManager.GetProcessIdFromNameAndStatus(processName, processStatus) : processManager.GetProcessIdFromName(processName);
                }
                else
                {
                    processId = processManager.GetProcessIdFromNameAndVersion(processName, processVersion);
                }

                if (processId == -1)
                {
                    throw new Exception("Cannot find the process.");
                }
            }
            else
            {
                throw new Exception("Process id or process name is missing.");
            }
        }

        // Only the NAME, DATE_UPDATE and ID_FOLDER columns are requested, for the user's language
        // code in upper case.
        var dataSet = processManager.GetProcess(new[] { "NAME", "DATE_UPDATE", "ID_FOLDER" }, processId, workflowUserIdentity.LanguageCode.ToUpper());

        DataRow dataRow;
        try
        {
            // A missing WFPROCESS table or an empty result throws, and the catch replaces that
            // error with the same not-found message.
            dataRow = dataSet.Tables["WFPROCESS"].Rows[0];
        }
        catch
        {
            throw new Exception("Cannot find the process.");
        }

        if (string.IsNullOrEmpty(processName))
        {
            processName = DataAccess.GetStringFieldValue(dataRow, "NAME", null);
        }
        
        // A null update date becomes DateTime.MinValue, and a null folder becomes -1.
        var updateDate = DataAccess.GetDateTimeFieldValue(dataRow, "DATE_UPDATE", DateTime.MinValue);
        var folderId = DataAccess.GetInt32FieldValue(dataRow, "ID_FOLDER", -1);

        string processXpdlContent;
        
        // Export is allowed for administrators, or for process folder managers who are members of
        // this folder's managers; anyone else gets the privilege error.
        if (workflowUserIdentity.IsAdministrator || (workflowUserIdentity.IsProcessFolderManager && workflowUserIdentity.IsMemberOfProcessFolderManager(folderId)))
        {
            // The update date uses the "g" pattern with en-US culture, so its text is the same on
            // any server culture.
            processXpdlContent = this.ExportProcessToXpdl(processId, workflowUserIdentity.LanguageCode.ToUpper(), updateDate.ToString("g", new CultureInfo("en-US")), schemaUrl, false, includeAssociatedFiles, settings);
        }
        else
        {
            throw new Exception("Security error: User does not have the required privileges.");
        }
            
        // The name comes from the caller when given, otherwise from the database row.
        returnValues["processName"] = processName;
        returnValues["processDefinition"] = processXpdlContent;
                    
        return returnValues;
    }
}
