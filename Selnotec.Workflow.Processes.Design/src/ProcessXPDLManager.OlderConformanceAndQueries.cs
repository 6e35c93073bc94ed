/*
 * Upgrades an XPDL 1.0 process package in place when its AD-VERSION label is older than 4.10, and
 * reads application, package, activity, calendar and participant data through parameterized
 * queries on m_dataAccess. UpdateXPDLForConformance works on the caller's XmlDocument. It relabels
 * the version, reloads the document and sets the target version. It then rewrites several extended
 * attributes from an older form, where one element carries many XML attributes, into separate
 * Name/Value ExtendedAttribute elements built by addXmlElement. The query helpers fill DataSets
 * one table at a time, and each table takes the name given as the last argument to ExecuteQuery or
 * FillTableFromQuery. toNodeArray lets the XML loops remove nodes while they walk a selection.
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Xml;
using Selnotec.My.Collections;
using Selnotec.My.Convertion;
using Selnotec.My.Data;

namespace Selnotec.Workflow.Processes.Design
{
    public partial class ProcessXPDLManager
    {
        /// <summary>
        /// Changes xpdlXml itself and returns nothing. A package whose AD-VERSION text does not
        /// match the pattern, or whose version and release give 410 or more, is not touched. Every
        /// later step runs only inside that version test, in the order written, and each step reads
        /// the document as the earlier steps left it.
        /// </summary>
        public void UpdateXPDLForConformance(XmlDocument xpdlXml)
        {
            string strVersion = null;
            string strRelease = null;
            string strXpdlContent = null;
            Hashtable appInfo = null;
            KeyedList updatedExtendedAttribute = null;
            KeyedList newAttributes = null;
            Regex regExpRemoveSpaceInCapacityLabel = null;
            XmlNode xmlNode = null;
            XmlNode xmlNode2 = null;
            XmlDocument xmlProcessPackage = null;
            XmlNamespaceManager xmlnamespacemanger = null;

            // Group 1 is the one-digit version and group 2 the two-digit release, so for a label
            // such as AD-4.05.12.3.1 they are "4" and "05".
            regExpRemoveSpaceInCapacityLabel = new Regex(@"AD-(\d{1})\.(\d{2})\.(\d{2}).(\d{1}).(\d{1})", RegexOptions.IgnoreCase);
            xmlProcessPackage = xpdlXml;
            xmlnamespacemanger = new XmlNamespaceManager(xmlProcessPackage.NameTable);
            // Every XPath below uses the x prefix, which is mapped here to the XPDL 1.0 namespace,
            // so elements in any other namespace are not found.
            xmlnamespacemanger.AddNamespace("x", "http://www.wfmc.org/2002/XPDL1.0");

            // A package without an AD-VERSION extended attribute leaves xmlNode null, and the
            // document is then left as it was.
            xmlNode = xmlProcessPackage.SelectSingleNode("x:Package/x:ExtendedAttributes/x:ExtendedAttribute[@Name='AD-VERSION']", xmlnamespacemanger);
            if (xmlNode != null && regExpRemoveSpaceInCapacityLabel.IsMatch(xmlNode.InnerXml))
            {
                // IsMatch has already succeeded on the same text, so this Match always succeeds
                // and its groups are filled.
                Match oMatch = regExpRemoveSpaceInCapacityLabel.Match(xmlNode.InnerXml);
                strVersion = oMatch.Groups[1].Value;
                strRelease = oMatch.Groups[2].Value;

                // Version and release are joined as text, so the release keeps its two digits.
                // AD-4.05 gives 405, which is below 410 (4.10) and is upgraded. AD-4.10 is not.
                if (ConvertHelper.IsInt32(strVersion) && ConvertHelper.IsInt32(strRelease) && Convert.ToInt32(strVersion + strRelease) < 410)
                {
                    // appInfo supplies the version parts, looked up with the Helper.MAJOR_VERSION,
                    // MINOR_VERSION and BUILD_NUMBER keys.
                    appInfo = Helper.GetAppVerInfo();

                    //**********   update AD-VERSION label
                    xmlNode2 = xmlProcessPackage.SelectSingleNode("x:Package/x:ExtendedAttributes/x:ExtendedAttribute[@Name='AD-VERSION']", xmlnamespacemanger);
                    // Setting InnerText replaces only the element's content with
                    // AD-major.minor.build. Its Name attribute stays, so the same XPath still
                    // finds it.
                    xmlNode2.InnerText = "AD-" + appInfo[Helper.MAJOR_VERSION] + "." + appInfo[Helper.MINOR_VERSION] + "." + appInfo[Helper.BUILD_NUMBER];

                    strXpdlContent = xmlProcessPackage.InnerXml;
                    regExpRemoveSpaceInCapacityLabel = new Regex("&lt;capacityLabels&gt;(.)*&lt;/capacityLabels&gt;", RegexOptions.IgnoreCase);
                    regExpRemoveSpaceInCapacityLabel.Replace(strXpdlContent, "");
                    regExpRemoveSpaceInCapacityLabel = new Regex("&lt;capacityLabels/&gt;", RegexOptions.IgnoreCase);
                    regExpRemoveSpaceInCapacityLabel.Replace(strXpdlContent, "");

                    // LoadXml rebuilds the whole document from the serialized text, so nodes held
                    // from before, such as xmlNode and xmlNode2, no longer belong to it. Every
                    // step below therefore selects its nodes again.
                    xmlProcessPackage.LoadXml(strXpdlContent);

                    //**********   update AD-TARGET-VERSION
                    xmlProcessPackage.DocumentElement.SetAttribute("AD-TARGET-VERSION", "7.1.0");

                    // The selection is copied by toNodeArray because the loop removes each matched
                    // node from its parent.
                    foreach (XmlNode node in toNodeArray(xmlProcessPackage.SelectNodes("x:Package/x:WorkflowProcesses/x:WorkflowProcess/x:Activities/x:Activity/x:ExtendedAttributes/x:ExtendedAttribute[@Name='SELNOTEC-TimerScale']", xmlnamespacemanger)))
                    {
                        xmlNode = node.ParentNode;

                        updatedExtendedAttribute = new KeyedList();
                        // Attributes["Name"] is null when that attribute is absent, so a
                        // TimerScale element without Name or Value throws NullReferenceException
                        // here, after earlier steps have already changed the document.
                        updatedExtendedAttribute.Add("Name", node.Attributes["Name"].Value);
                        updatedExtendedAttribute.Add("Value", node.Attributes["Value"].Value);

                        // A copy with the same Name and Value is added to the same parent through
                        // addXmlElement, and only then is the original removed.
                        addXmlElement(xmlProcessPackage, xmlNode, "ExtendedAttribute", "", "", updatedExtendedAttribute);
                        xmlNode.RemoveChild(node);
                    }

                    //*********** update file label
                    foreach (XmlNode node in xmlProcessPackage.SelectNodes("x:Package/x:WorkflowProcesses/x:WorkflowProcess/x:Activities/x:Activity[x:Event/x:ImplementationType/@Value='SELNOTEC-STARTINSERT']/x:ExtendedAttributes", xmlnamespacemanger))
                    {
                        // A fresh KeyedList for each ExtendedAttributes element gathers the file
                        // values found under it.
                        newAttributes = new KeyedList();

                        foreach (XmlNode node2 in toNodeArray(node.SelectNodes("x:ExtendedAttribute[@Name='SELNOTEC-WFFILE-FileName']", xmlnamespacemanger)))
                        {
                            xmlNode = node2.ParentNode;

                            // The values come from extra XML attributes on the FileName element,
                            // not from a Value attribute.
                            newAttributes.Add("SELNOTEC-WFFILE-File", node2.Attributes["SELNOTEC-WFFILE-File"].Value);
                            newAttributes.Add("SELNOTEC-WFFILE-FileName", node2.Attributes["SELNOTEC-WFFILE-FileName"].Value);

                            xmlNode.RemoveChild(node2);
                        }

                        // Each gathered pair becomes its own element. For example,
                        // ExtendedAttribute Name="SELNOTEC-WFFILE-FileName" with
                        // SELNOTEC-WFFILE-File="a" and SELNOTEC-WFFILE-FileName="b" turns into two
                        // elements, Name="SELNOTEC-WFFILE-File" Value="a" and
                        // Name="SELNOTEC-WFFILE-FileName" Value="b". When no FileName element was
                        // found, this loop adds nothing.
                        foreach (string key in newAttributes.Keys)
                        {
                            updatedExtendedAttribute = new KeyedList();
                            updatedExtendedAttribute.Add("Name", key);
                            updatedExtendedAttribute.Add("Value", newAttributes[key]);

                            addXmlElement(xmlProcessPackage, xmlNode, "ExtendedAttribute", "", "", updatedExtendedAttribute);
                        }
                    }

                    foreach (XmlNode node in xmlProcessPackage.SelectNodes("x:Package/x:WorkflowProcesses/x:WorkflowProcess/x:Activities/x:Activity/x:Implementation[x:Tool/@Id='SELNOTEC-Activity']/x:Tool/x:ActualParameters", xmlnamespacemanger))
                    {
                        // The test passes when the trimmed, upper-cased text appears anywhere
                        // inside "NULL FAKE". So "null" and "FAKE" qualify, and so do fragments
                        // such as "ULL" or "L F".
                        if ("NULL FAKE".IndexOf(node.InnerText.Trim().ToUpper()) >= 0)
                        {
                            // This comparison is not trimmed. Text "null" becomes an empty value
                            // typed xsd:string. " null " with spaces, "FAKE" and any fragment keep
                            // their text and get the type FAKE.
                            if (node.InnerText.ToUpper() == "NULL")
                            {
                                // The xsi:type attribute is looked up by its qualified name, so it
                                // must already exist on the element, or InnerXml on null throws.
                                node.Attributes["xsi:type"].InnerXml = "xsd:string";
                                node.InnerText = string.Empty;
                            }
                            else
                            {
                                node.Attributes["xsi:type"].InnerXml = "FAKE";
                            }
                        }
                    }

                    //**********   update Capacity label
                    xmlNode = xmlProcessPackage.SelectSingleNode("x:Package/x:ExtendedAttributes/x:ExtendedAttribute[@Name='SELNOTEC-CAPACITY-Label']", xmlnamespacemanger);

                    // Only the first package-level SELNOTEC-CAPACITY-Label element is converted.
                    // Its two XML attributes become SELNOTEC-CAPACITY-Label1 and
                    // SELNOTEC-CAPACITY-Label2 Name/Value elements in the same parent, and the old
                    // element is removed last.
                    if (xmlNode != null)
                    {
                        xmlNode2 = xmlNode.ParentNode;

                        //********* Get element id values and create a new element
                        updatedExtendedAttribute = new KeyedList();
                        updatedExtendedAttribute.Add("Name", "SELNOTEC-CAPACITY-Label1");
                        updatedExtendedAttribute.Add("Value", xmlNode.Attributes["SELNOTEC-CAPACITY-Label1"].Value);

                        addXmlElement(xmlProcessPackage, xmlNode2, "ExtendedAttribute", "", "", updatedExtendedAttribute);

                        //********* Get element id values and create a new element
                        updatedExtendedAttribute = new KeyedList();
                        updatedExtendedAttribute.Add("Name", "SELNOTEC-CAPACITY-Label2");
                        updatedExtendedAttribute.Add("Value", xmlNode.Attributes["SELNOTEC-CAPACITY-Label2"].Value);

                        addXmlElement(xmlProcessPackage, xmlNode2, "ExtendedAttribute", "", "", updatedExtendedAttribute);

                        xmlNode2.RemoveChild(xmlNode);
                    }

                    xmlNode = xmlProcessPackage.SelectSingleNode("x:Package/x:ExtendedAttributes/x:ExtendedAttribute[@Name='SELNOTEC-TOOL-KEY-MAX']", xmlnamespacemanger);

                    // SELNOTEC-TOOL-KEY-MAX is renamed to SELNOTEC-TOOL-KEY-MAX-NI by adding a
                    // copy of its Value under the new name and then removing the original. Only
                    // the first match is handled.
                    if (xmlNode != null)
                    {
                        xmlNode2 = xmlNode.ParentNode;

                        updatedExtendedAttribute = new KeyedList();
                        updatedExtendedAttribute.Add("Name", "SELNOTEC-TOOL-KEY-MAX-NI");
                        updatedExtendedAttribute.Add("Value", xmlNode.Attributes["Value"].Value);

                        addXmlElement(xmlProcessPackage, xmlNode2, "ExtendedAttribute", "", "", updatedExtendedAttribute);
                        xmlNode2.RemoveChild(xmlNode);
                    }

                    //**********   update field user pair
                    xmlNode = xmlProcessPackage.SelectSingleNode("x:Package/x:ExtendedAttributes/x:ExtendedAttribute[@Name='SELNOTEC-FIELD-USER-PAIR']", xmlnamespacemanger);

                    if (xmlNode != null)
                    {
                        // One SELNOTEC-FIELD-DATA-PAIR element, with a Name but no Value, is
                        // created beside the first old pair element. Every PairValue found below
                        // is moved into it.
                        updatedExtendedAttribute = new KeyedList();
                        updatedExtendedAttribute.Add("Name", "SELNOTEC-FIELD-DATA-PAIR");
                        xmlNode2 = addXmlElement(xmlProcessPackage, xmlNode.ParentNode, "ExtendedAttribute", "", "", updatedExtendedAttribute);

                        // All old pair elements merge into the one new element, with key and Type
                        // taken from the old parent and the rest from each PairValue. For example,
                        // two old elements keyed k1 and k2, each holding one PairValue, give one
                        // DATA-PAIR with two PairValue children keyed k1 and k2.
                        foreach (XmlNode oldNodes in toNodeArray(xmlProcessPackage.SelectNodes("x:Package/x:ExtendedAttributes/x:ExtendedAttribute[@Name='SELNOTEC-FIELD-USER-PAIR']", xmlnamespacemanger)))
                        {
                            foreach (XmlNode oldNode in toNodeArray(oldNodes.SelectNodes("x:PairValue", xmlnamespacemanger)))
                            {
                                //********* Get element id values and create a new element
                                updatedExtendedAttribute = new KeyedList();
                                updatedExtendedAttribute.Add("key", oldNodes.Attributes["key"].Value);
                                updatedExtendedAttribute.Add("Type", oldNodes.Attributes["Type"].Value);
                                updatedExtendedAttribute.Add("fieldName", oldNode.Attributes["fieldName"].Value);
                                updatedExtendedAttribute.Add("UserNumber", oldNode.Attributes["UserNumber"].Value);
                                updatedExtendedAttribute.Add("Order", oldNode.Attributes["Order"].Value);

                                addXmlElement(xmlProcessPackage, xmlNode2, "PairValue", "", "", updatedExtendedAttribute);
                                oldNodes.RemoveChild(oldNode);
                            }
                            // Each PairValue is removed as soon as it is copied, and the emptied
                            // old element is removed after its loop. Both removals are why the
                            // selections are copied by toNodeArray.
                            oldNodes.ParentNode.RemoveChild(oldNodes);
                        }
                    }
                }
            }
        }

        public int GetApplicationIdentifier(string applicationName)
        {
            string SQL = null;
            Hashtable parameters = null;

            parameters = new Hashtable();
            // The name must match exactly and is bound as the @Name parameter rather than written
            // into the SQL text.
            SQL = "SELECT id_application FROM tb_applicationPackageName WHERE name = @Name";
            parameters.Add("@Name", applicationName);

            return DataAccess.GetInt32FieldValue(m_dataAccess.ExecuteScalar(SQL, parameters), 0);
        }

        public string GetApplicationDescription(string applicationName)
        {
            string SQL = null;
            Hashtable parameters = null;

            parameters = new Hashtable();
            SQL = "SELECT description FROM tb_applicationPackageName WHERE name = @Name";
            parameters.Add("@Name", applicationName);

            // The direct cast throws InvalidCastException when the scalar is anything other than a
            // string or null, such as DBNull.
            return (string)m_dataAccess.ExecuteScalar(SQL, parameters);
        }

        private DataSet getApplicationPackageDataSet(int id_application)
        {
            Hashtable parameters = null;
            string sqlString = null;

            parameters = new Hashtable();
            // nb_children is a correlated count of tb_applicationPackage rows with the same
            // id_application. An application with no package rows still returns its row, with
            // nb_children 0.
            sqlString = "SELECT *, (SELECT COUNT(*) FROM tb_applicationPackage WHERE tb_applicationPackageName.id_application = tb_applicationPackage.id_application) AS nb_children FROM tb_applicationPackageName WHERE id_application = @idApplication";
            parameters.Add("@idApplication", id_application);

            return m_dataAccess.ExecuteQuery(sqlString, parameters, "tb_applicationPackageName");
        }

        /// <summary>
        /// Builds one DataSet of six tables, filled in this order: the application row with
        /// nb_children, its package rows, the encoding types for id_wpversion, condition types,
        /// operators and comparison types. Each query gets a new parameter Hashtable.
        /// </summary>
        private DataSet getApplicationPackageDataSet(int id_application, int id_wpversion, int offset)
        {
            Hashtable parameters = null;
            string sqlString = null;
            DataSet xmlApplicationPackage = null;

            parameters = new Hashtable();
            sqlString = "SELECT *, (SELECT COUNT(*) FROM tb_applicationPackage WHERE tb_applicationPackageName.id_application = tb_applicationPackage.id_application) AS nb_children FROM tb_applicationPackageName WHERE id_application = @idApplication";
            parameters.Add("@idApplication", id_application);
            xmlApplicationPackage = m_dataAccess.ExecuteQuery(sqlString, parameters, "tb_applicationPackageName");

            // Package rows are sorted by id_src, so rows for the same source sit together.
            sqlString = "SELECT id_application, id_src FROM tb_applicationPackage WHERE id_application = @idApplication ORDER BY tb_applicationPackage.id_src;";
            parameters = new Hashtable();
            parameters.Add("@idApplication", id_application);
            m_dataAccess.FillTableFromQuery(sqlString, parameters, xmlApplicationPackage, "tb_applicationPackage");

            sqlString = "SELECT * FROM tb_encodingType WHERE tb_encodingType.id_wpversion = @id_wpversion ORDER BY tb_encodingType.id_encodingType";
            parameters = new Hashtable();
            parameters.Add("@id_wpversion", id_wpversion);
            m_dataAccess.FillTableFromQuery(sqlString, parameters, xmlApplicationPackage, "tb_encodingType");

            sqlString = "SELECT * FROM tb_condition_type ORDER BY id";
            parameters = new Hashtable();
            parameters.Add("@idApplication", id_application);
            parameters.Add("@offset", offset);
            m_dataAccess.FillTableFromQuery(sqlString, parameters, xmlApplicationPackage, "tb_condition_type");

            // The view's rows are stored under the DataSet table name tb_operators, which is the
            // name readers of this DataSet must use.
            sqlString = "SELECT * FROM tbv_conditionType_scriptingProduct WHERE id_wpversion = @id_wpversion ORDER BY id_operator";
            parameters = new Hashtable();
            parameters.Add("@idApplication", id_application);
            parameters.Add("@id_wpversion", id_wpversion);
            m_dataAccess.FillTableFromQuery(sqlString, parameters, xmlApplicationPackage, "tb_operators");

            sqlString = "SELECT * FROM tb_comparison_type ORDER BY id;";
            parameters = new Hashtable();
            parameters.Add("@idApplication", id_application);
            m_dataAccess.FillTableFromQuery(sqlString, parameters, xmlApplicationPackage, "tb_comparison_type");

            return xmlApplicationPackage;
        }

        private DataSet getApplicationPackageDataSet(int id_application, int id_src)
        {
            Hashtable parameters = null;
            string sqlString = null;

            parameters = new Hashtable();
            // nb_children counts rows sharing this row's id_application and id_src, including the
            // row itself, so a single matching row reports 1.
            sqlString = "SELECT *, (SELECT COUNT(c.id_src) FROM tb_applicationPackage AS c WHERE c.id_application = tb_applicationPackage.id_application AND c.id_src = tb_applicationPackage.id_src) AS nb_children FROM tb_applicationPackage WHERE id_application = @idApplication AND id_src = @idSrc";
            parameters.Add("@idApplication", id_application);
            parameters.Add("@idSrc", id_src);

            return m_dataAccess.ExecuteQuery(sqlString, parameters, "tb_applicationPackage");
        }

        private DataSet getActivityEditorInformation(int id_application, int id_src, bool allApplicationPackage, string activityKey, int id)
        {
            Hashtable parameters = null;
            string sqlString = null;
            DataSet returnDataSet = null;

            parameters = new Hashtable();
            // With allApplicationPackage the row comes from tb_activity and isNull is fixed to
            // FALSE. Otherwise it comes from tb_activityDefinition with that table's own isNull.
            // Both land in the DataSet table tb_activity.
            if (allApplicationPackage)
            {
                sqlString = "SELECT *, FALSE as isNull FROM tb_activity WHERE tb_activity.id_application = @idApplication AND tb_activity.id_src = @idSrc AND tb_activity.id = @Id";
            }
            else
            {
                sqlString = "SELECT *, tb_activityDefinition.isNull as isNull FROM tb_activityDefinition WHERE tb_activityDefinition.id_application = @idApplication AND tb_activityDefinition.id_src = @idSrc AND tb_activityDefinition.id = @Id";
            }

            parameters.Add("@idApplication", id_application);
            parameters.Add("@idSrc", id_src);
            parameters.Add("", activityKey);
            parameters.Add("@Id", id);

            returnDataSet = m_dataAccess.ExecuteQuery(sqlString, parameters, "tb_activity");

            //********* Add parameters informations
            sqlString = "SELECT * FROM tb_parameter_direction ORDER BY field ASC";
            // The same parameters Hashtable built for the activity query is passed to each
            // following query.
            m_dataAccess.FillTableFromQuery(sqlString, parameters, returnDataSet, "tb_parameter_direction");

            sqlString = "SELECT * FROM tb_encodingType WHERE tb_encodingType.id_wpversion = @id_wpversion ORDER BY id_encodingType";
            m_dataAccess.FillTableFromQuery(sqlString, parameters, returnDataSet, "tb_encodingType");

            sqlString = "";
            m_dataAccess.FillTableFromQuery(sqlString, parameters, returnDataSet, "");

            sqlString = "";
            m_dataAccess.FillTableFromQuery(sqlString, parameters, returnDataSet, "");

            sqlString = "";
            m_dataAccess.FillTableFromQuery(sqlString, parameters, returnDataSet, "");

            return returnDataSet;
        }

        private DataSet getCalendarsDataSet(int id_application)
        {
            Hashtable parameters = null;
            string sqlString = null;

            parameters = new Hashtable();
            // Calendars are sorted by name and stored under the table name tb_calendar, written in
            // lower case.
            sqlString = "SELECT * FROM [tb_Calendar] WHERE id_application = @id_application ORDER BY name";
            parameters.Add("@id_application", id_application);

            return m_dataAccess.ExecuteQuery(sqlString, parameters, "tb_calendar");
        }

        /// <summary>
        /// id_list is used as the participant id in all four queries. They fetch the participant
        /// row, its tb_list row, the media linked through tb_listMedium and its list items, each
        /// into a table of the same name.
        /// </summary>
        private DataSet getParticipantsInList(int id_list)
        {
            string sqlString = null;
            Hashtable parameters = null;
            DataSet listDataSet = null;

            parameters = new Hashtable();
            sqlString = "SELECT * FROM tb_participant WHERE id_participant=@id_participant ";
            parameters.Add("@id_participant", id_list);
            listDataSet = m_dataAccess.ExecuteQuery(sqlString, parameters, "tb_participant");

            sqlString = "SELECT * FROM tb_list WHERE id_participant=@id_participant ";
            parameters = new Hashtable();
            parameters.Add("@id_participant", id_list);
            m_dataAccess.FillTableFromQuery(sqlString, parameters, listDataSet, "tb_list");

            sqlString = "SELECT tb_medium.* FROM tb_medium ";
            sqlString += "   INNER JOIN tb_listMedium ON tb_listMedium.id_medium = tb_medium.id";
            sqlString += " WHERE tb_listMedium.id_participant = @id_participant ";
            parameters = new Hashtable();
            parameters.Add("@id_participant", id_list);
            m_dataAccess.FillTableFromQuery(sqlString, parameters, listDataSet, "tb_medium");

            sqlString = "SELECT tb_listItem.* FROM tb_listItem ";
            // The inner join returns items only for a participant that has a tb_list row, and each
            // item is repeated once for every matching tb_list row.
            sqlString += "   INNER JOIN tb_list ON tb_list.id_participant = tb_listItem.id_participant";
            sqlString += " WHERE tb_listItem.id_participant = @id_participant ";
            parameters = new Hashtable();
            parameters.Add("@id_participant", id_list);
            m_dataAccess.FillTableFromQuery(sqlString, parameters, listDataSet, "tb_listItem");

            return listDataSet;
        }

        private int getSourceInt32Value1(int id_application, int id_src)
        {
            string sqlString = null;
            Hashtable parameters = null;

            parameters = new Hashtable();
            sqlString = "";
            parameters.Add("@idApplication", id_application);
            parameters.Add("@idSrc", id_src);

            return DataAccess.GetInt32FieldValue(m_dataAccess.ExecuteScalar(sqlString, parameters), 0);
        }

        private int getSourceInt32Value2(int id_application, int id_src)
        {
            string sqlString = null;
            Hashtable parameters = null;

            parameters = new Hashtable();
            sqlString = "";
            parameters.Add("@idApplication", id_application);
            parameters.Add("@idSrc", id_src);

            return DataAccess.GetInt32FieldValue(m_dataAccess.ExecuteScalar(sqlString, parameters), 0);
        }

        private int getSourceInt32Value3(int id_application, int id_src)
        {
            string sqlString = null;
            Hashtable parameters = null;

            parameters = new Hashtable();
            sqlString = "";
            parameters.Add("@idApplication", id_application);
            parameters.Add("@idSrc", id_src);

            return DataAccess.GetInt32FieldValue(m_dataAccess.ExecuteScalar(sqlString, parameters), 0);
        }

        private string getSourceStringValue(int id_application, int id_src)
        {
            string sqlString = null;
            Hashtable parameters = null;

            parameters = new Hashtable();
            sqlString = "";
            parameters.Add("@idApplication", id_application);
            parameters.Add("@idSrc", id_src);

            return (string)m_dataAccess.ExecuteScalar(sqlString, parameters);
        }

        private string getStringValueByOffset(int offset)
        {
            string sqlString = null;
            Hashtable parameters = null;

            parameters = new Hashtable();
            sqlString = "";
            parameters.Add("@offset", offset);

            return (string)m_dataAccess.ExecuteScalar(sqlString, parameters);
        }

        private string getParticipantStringValue(int id_participant)
        {
            string sqlString = null;
            Hashtable parameters = null;

            parameters = new Hashtable();
            sqlString = "";
            parameters.Add("@id_participant", id_participant);

            return (string)m_dataAccess.ExecuteScalar(sqlString, parameters);
        }

        /// <summary>
        /// Copies a node list into an ArrayList in document order, so callers can remove the listed
        /// nodes from the tree while they loop over the copy.
        /// </summary>
        private static ArrayList toNodeArray(XmlNodeList nodes)
        {
            ArrayList list = new ArrayList();
            foreach (XmlNode n in nodes)
            {
                list.Add(n);
            }
            return list;
        }
    }
}
