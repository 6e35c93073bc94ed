/*
 * Builds an RSS 2.0 document of workflow counters for one user, each item being a count of
 * requests or actions with a link back into the application. GetCountersRss packs its filters into
 * a hashtable, GetSyndicationDataSet turns them into one single-table DataSet of TITLE, LINK,
 * DESCRIPTION and CATEGORY rows, and GetSyndicationRssFromDataSet writes those rows as channel
 * items. Each counter comes from a PortalsManager call, is dropped when zero or when the caller's
 * category filter excludes it, and gets a link made by BuildServiceLink. The supervision counters
 * are added only for administrators, process folder managers and process supervisors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Xml;
using System.Xml.Xsl;

using Selnotec.My.Data;
using Selnotec.My.Collections;
using Selnotec.My.Text;
using System.Web.UI.WebControls;
using Selnotec.Workflow.Engine;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// Stateless helper: every member is static and the only state is what passes between the calls
    /// of one GetCountersRss run.
    /// </summary>
    public class RssManager
    {
        #region Public static methods

        /// <summary>
        /// Returns the finished RSS document. Category, process and process-category lists may be
        /// separated by ';' or ','; an empty category list means every counter is wanted.
        /// </summary>
        public static XmlDocument GetCountersRss(  string applicationHostUrl,string categoriesList,string processesList,string processCategoryList,string xslForOutput,bool showNextRequest, Selnotec.Workflow.Security.WorkflowUserIdentity myUser, PortalsManager portalsManager, Settings settings)
        {
            // The keys here are the ones GetSyndicationDataSet reads back; a renamed key silently
            // falls back to that method's defaults.
            Hashtable colParam = new Hashtable() { { "CATEGORY", categoriesList}, { "PROCESS", processesList }, { "PROCESS_CATEGORY", processCategoryList }, { "SHOW_NEW_REQUEST", showNextRequest } };

            DataSet myDataSet = GetSyndicationDataSet(portalsManager,myUser,settings,colParam,applicationHostUrl);

            KeyedList cKey = new KeyedList();
            cKey.Add("title", "DalviVio");
            cKey.Add("description", "DalviVio");
            // The "R" format gives an RFC 1123 date, the form RSS expects for pubDate.
            cKey.Add("pubDate", DateTime.UtcNow.ToString("R"));
            // An empty language still yields an empty language element in the channel.
            cKey.Add("language", "");

            XmlDocument myXmlDocument = new XmlDocument();
            // The data set is fully read into the XML before it is disposed on the next line.
            GetSyndicationRssFromDataSet(myXmlDocument, myDataSet, cKey, xslForOutput);
            myDataSet.Dispose();
            return myXmlDocument;
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// Collects every counter row for the user into a data set whose first and only table is
        /// WFPROCESS_CATEGORY. It returns early with a table-less data set when a process filter
        /// matches nothing, and after the per-user counters when the user has no supervision role.
        /// </summary>
        private static DataSet GetSyndicationDataSet(PortalsManager portalsManager,Security.WorkflowUserIdentity myUser,Settings settings, Hashtable colParam, string applicationHostUrl)
        {
            string strListIdGroupToFilterId = null;

            DataSet myDataSet;

            // "-1" marks a user holding any of the three supervision roles; null means none, which
            // is tested again before the supervision section.
            string myUserInRole = ((myUser.IsAdministrator) || (myUser.IsProcessFolderManager) || (myUser.IsProcessSupervisor)) ? "-1" : null;

            string categoriesList = colParam.Contains("CATEGORY") ? colParam["CATEGORY"].ToString().Replace(";", ",") : string.Empty;

            List<string> lstCategories = colParam.Contains("CATEGORY") ? SplitToUpper(colParam["CATEGORY"].ToString()) : new List<string>();

            string processesList = colParam.Contains("PROCESS") ? colParam["PROCESS"].ToString().Replace(";", ",") : string.Empty;

            // Both a missing and an empty PROCESS_CATEGORY become "-1", the value the rest of the
            // method treats as no category filter.
            string processCategoryList = colParam.Contains("PROCESS_CATEGORY") ? ((!string.IsNullOrEmpty(colParam["PROCESS_CATEGORY"].ToString())) ? colParam["PROCESS_CATEGORY"].ToString().Replace(";", ",") : "-1") : "-1";

            // A bool true in the hashtable prints as "True", so lowercasing is what makes the
            // comparison match.
            bool showNextRequest = colParam.Contains("SHOW_NEW_REQUEST") ? colParam["SHOW_NEW_REQUEST"].ToString().ToLower() == "true" : false;

            string strIdForProcessFilter;

            // A process list that resolves to no ids gives a data set with no tables;
            // GetSyndicationRssFromDataSet then writes the channel header with no items.
            if (!string.IsNullOrEmpty(processesList))
            {
                strIdForProcessFilter = portalsManager.GetProcessIdToFilter(processesList);
                if (string.IsNullOrEmpty(strIdForProcessFilter))
                {
                    myDataSet = new DataSet();
                    return myDataSet;
                }
            }
            else
            {
                // "-1" is passed on to the counting calls and to BuildServiceLink, which leaves it
                // out of links.
                strIdForProcessFilter = "-1";
            }

            string strListForCategories;

            if (processCategoryList != "-1")
            {
                strListForCategories = portalsManager.GetProcessesIdsAttachToCategoriesNames(processCategoryList);
                // Only set here; without a category filter it stays null and BuildServiceLink adds
                // no ID_CATEGORY to the supervision links.
                strListIdGroupToFilterId = portalsManager.GetCategoryIdToFilter(processCategoryList);
            }
            else
            {
                strListForCategories = "-1";
            }
            myDataSet = new DataSet() { DataSetName = "NewDataSet" };
            DataTable rssTable = new DataTable("WFPROCESS_CATEGORY");

            rssTable.Columns.Add("TITLE", typeof(string));
            rssTable.Columns.Add("LINK", typeof(string));
            rssTable.Columns.Add("DESCRIPTION", typeof(string));
            rssTable.Columns.Add("CATEGORY", typeof(string));

            myDataSet.Tables.Add(rssTable);

            // A row is added and cleared at once, so the table starts with its schema and no rows.
            DataRow myDataRow = myDataSet.Tables["WFPROCESS_CATEGORY"].NewRow();   //Dummy datarow from scheme
            myDataSet.Tables["WFPROCESS_CATEGORY"].Rows.Add(myDataRow);
            myDataSet.Tables["WFPROCESS_CATEGORY"].Rows.Clear();       //Remove the dummy datarow to start with the good schema


            // Put here your code to add any process syndication you want
            string link;

            // The new-request items appear when asked for with no category filter, or when
            // NEW_REQUEST is named in the filter even if showNextRequest is false.
            if ((showNextRequest && !lstCategories.Any()) || lstCategories.Contains("NEW_REQUEST"))
            {
                //This filter process in selection by the user group  and process type identifier
                string userGroupList = myUser.ProcessesAsRequester.Count > 0 ? StringsHelper.Join(",", myUser.ProcessesAsRequester.Keys) : "-1";
                // The upper-cased names are quoted before lookup, e.g. "hr,it" becomes
                // "'HR','IT'".
                string separeListCategories = SeparateListName(processCategoryList.ToUpper());
                string groupCategoriesList = portalsManager.GetCategoryIdToFilter(separeListCategories);

                if (string.IsNullOrEmpty(groupCategoriesList))
                {
                    groupCategoriesList = "-1";
                }

                // Each returned process becomes an item titled with its NAME, described by its
                // DESCRIPTION and linked to start that process; a row without ID_PROCESS links
                // with P=-1.
                DataSet nextRequestDataSet = portalsManager.GetProcesses(
                    true, true, userGroupList, true, strIdForProcessFilter, groupCategoriesList);

                foreach (DataRow myRow in nextRequestDataSet.Tables["WFPROCESS_CATEGORY"].Rows)
                {
                    myDataSet = AddRowToRssDataSet(
                        myDataSet,
                        "NEW_REQUEST",
                        DataAccess.GetStringFieldValue(myRow, "DESCRIPTION"),
                        DataAccess.GetStringFieldValue(myRow, "NAME"),
                        applicationHostUrl + "?QUERY=START&P=" + DataAccess.GetInt32FieldValue(myRow, "ID_PROCESS", -1));
                }
            }

            #region Syndication

            // Each link below is shared by a pair of counters; within a pair the second call
            // differs only by its last flag and is filed under the OVERDUE category.
            link = BuildServiceLink(applicationHostUrl, "PROCESS_INSTANCE_REQUESTED_LIST", "", strIdForProcessFilter, "");
            int refCount = portalsManager.CountProcessInstances(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, false);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "REQUEST_RUNNING_NB", "OngoingRequests", link);

            refCount = portalsManager.CountProcessInstances(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, true);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "REQUEST_RUNNING_OVERDUE_NB", "OngoingRequestsOverdue", link);

           
            link = BuildServiceLink(applicationHostUrl, "ACTIVITY_INSTANCE_LIST", "", strIdForProcessFilter, "");
            refCount = portalsManager.CountActionsToDo(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, false);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "ACTION_TODO_NB", "ActionToDo", link);

            refCount = portalsManager.CountActionsToDo(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, true);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "ACTION_TODO_OVERDUE_NB", "ActionToDoOverdue", link);

            
            link = BuildServiceLink(applicationHostUrl, "ACTIVITY_INSTANCE_TEAM_LIST", "", strIdForProcessFilter, "");
            
            refCount = portalsManager.CountTeamActionToDo(false,strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, myUser.DirectoryId, false, settings.PortalDisplayAssignedTeamAction);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "ACTION_TEAM_NB", "ActionTeamToDo", link);

            refCount = portalsManager.CountTeamActionToDo(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, myUser.DirectoryId, true,settings.PortalDisplayAssignedTeamAction);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "ACTION_TEAM_OVERDUE_NB", "OverdueActionTeamToDo", link);


            link = BuildServiceLink(applicationHostUrl, "ACTIVITY_INSTANCE_ASSIGN_LIST", "", strIdForProcessFilter, "");

            // The coordinator check is evaluated again for the overdue call below.
            refCount = portalsManager.CountActionToAssign(false, strIdForProcessFilter, strListForCategories, portalsManager.IsCoordinator(myUser.UserId, -1), myUser.UserId, "-1", false);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "ACTION_TOASSIGN_NB", "ActionToAffect", link);


            refCount = portalsManager.CountActionToAssign(false, strIdForProcessFilter, strListForCategories, portalsManager.IsCoordinator(myUser.UserId, -1), myUser.UserId, "-1", true);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "ACTION_TOASSIGN_OVERDUE_NB", "ActionToAffectOverdue", link);

            
            link = BuildServiceLink(applicationHostUrl, "PROCESS_INSTANCE_REQUESTED_LIST", "ID_STATE=closed", strIdForProcessFilter, "");

            // When the condition holds, the closed-requests link also carries the user's last
            // visit date as DATE_DEBUT.
            if(myUser.LastVisitDate != DateTime.UtcNow)
            {
                link += "&DATE_DEBUT=" + myUser.LastVisitDate.ToString();
            }

            //count the request closed in a other session visit
            refCount = portalsManager.CountLastVisitRequest(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, myUser.LastVisitDate, false);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "REQUEST_CLOSED_NB", "RequestClosed", link);

            refCount = portalsManager.CountLastVisitRequest(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, myUser.LastVisitDate, true);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "REQUEST_CLOSED_OVERDUE_NB", "RequestClosedOverdue", link);
            


            //  NEXT PARTS ARE FOR ADMINISTRATOR, PROCESS FOLDER MANAGER OR PROCESS SUPERVISOR

            var isGroupSupervisor = myUserInRole != null || myUser.IsProcessSupervisor;


            // Users without a supervision role stop here, so the four follow-up counters below are
            // never counted for them.
            if (!isGroupSupervisor) return myDataSet;




            // These links also carry the category id from the PROCESS_CATEGORY filter, unlike the
            // per-user links above.
            link = BuildServiceLink(applicationHostUrl, "MANAGE_INSTANCE_LIST", "TYPE=1&ID_STATE=open", strIdForProcessFilter, strListIdGroupToFilterId);
            refCount = portalsManager.CountFollowUpProcessInstances(false, strIdForProcessFilter, strListForCategories, myUser.UserId,myUser.UserId, false, myUser, settings);

            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "REQUEST_TOFOLLOW_NB", "RequestToFollow", link);

            link = BuildServiceLink(applicationHostUrl, "MANAGE_INSTANCE_LIST", "TYPE=1&ID_STATE=open&LATE=on", strIdForProcessFilter, strListIdGroupToFilterId);
            refCount = portalsManager.CountFollowUpProcessInstances(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, true, myUser, settings);

            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "REQUEST_TOFOLLOW_OVERDUE_NB", "RequestToFollowOverdue", link);

            link = BuildServiceLink(applicationHostUrl, "MANAGE_INSTANCE_LIST", "TYPE=2&ID_STATE=open", strIdForProcessFilter, strListIdGroupToFilterId);
            refCount = portalsManager.CountFollowUpActionInstances(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, false, myUser, settings);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "ACTION_TOFOLLOW_NB", "ActionToFollow", link);


            link = BuildServiceLink(applicationHostUrl, "MANAGE_INSTANCE_LIST", "TYPE=2&ID_STATE=open&LATE=on", strIdForProcessFilter, strListIdGroupToFilterId);
            refCount = portalsManager.CountFollowUpActionInstances(false, strIdForProcessFilter, strListForCategories, myUser.UserId, myUser.UserId, true, myUser, settings);
            myDataSet = AddVerifiedRssChannelCategory(myDataSet, refCount, lstCategories, "ACTION_TOFOLLOW_OVERDUE_NB", "ActionToFollowOverdue", link);

            return myDataSet;
            #endregion
        }

        /// <summary>
        /// Turns a ';' or ',' separated list into trimmed upper-case entries, e.g. "new_request;
        /// action_todo_nb" gives ["NEW_REQUEST", "ACTION_TODO_NB"]. Empty entries such as the
        /// middle of "A,,B" are kept as empty strings.
        /// </summary>
        private static List<string> SplitToUpper(string textToSplit)
        {
            List<string> lstTexts = new List<string>();

            textToSplit = textToSplit.Replace(";", ",").ToUpper();

            // An empty input returns an empty list, which callers read as no filter.
            if (string.IsNullOrEmpty(textToSplit))
            {
                return lstTexts;
            }

            string[] splittedText = textToSplit.Split(',');

            for (int i = 0; i < splittedText.Length; i++)
            {
                splittedText[i] = splittedText[i].Trim();
            }

            lstTexts = new List<string>(splittedText);

            return lstTexts;
        }

        /// <summary>
        /// Builds a CONTEXT query link into the application. Process and category filters are added
        /// only when they hold a single id that is not "-1", e.g. base B with processes "12" gives
        /// "B?QUERY=CONTEXT&amp;REQUEST_QUERY=ACTIVITY_INSTANCE_LIST&amp;FILTER_PROCESSID=12",
        /// while "12,15" adds nothing.
        /// </summary>
        private static string BuildServiceLink(string scriptBaseUrl, string requestQuery, string restOfUrlParameters, string processesList, string categoriesList)
        {
            string completeLink = scriptBaseUrl + "?QUERY=CONTEXT&REQUEST_QUERY=" + requestQuery;

            // Extra parameters come without a leading '&', which is added here.
            if (restOfUrlParameters != "")
            {
                completeLink += "&" + restOfUrlParameters;
            }

            if (!string.IsNullOrEmpty(processesList) && ((processesList.IndexOf(',') == -1) && !processesList.Equals("-1")))
            {
                completeLink += "&FILTER_PROCESSID=" + processesList;
            }
            if (!string.IsNullOrEmpty(categoriesList) && ((categoriesList.IndexOf(',') == -1) && !categoriesList.Equals("-1")))
            {
                completeLink += "&ID_CATEGORY=" + categoriesList;
            }
            return completeLink;
        }


        /// <summary>
        /// Wraps each comma-separated name in single quotes and doubles any quote inside it, e.g.
        /// "A,O'B" becomes "'A','O''B'". Names are not trimmed, so "A, B" gives "'A',' B'".
        /// </summary>
        private static string SeparateListName(string listName)
        {
            string separateList = null;
            string[] arrayName = listName.Split(',');
            foreach (string name in arrayName)
            {
                // The first name gets no leading comma; separateList starts as null, so this test
                // is what detects the first pass.
                if (!string.IsNullOrEmpty(separateList))
                {
                    separateList += ",'" + name.Replace("'", "''") + "'";
                }
                else
                {
                    separateList += "'" + name.Replace("'", "''") + "'";
                }
            }
            return separateList;
        }

        /// <summary>
        /// Adds a counter only when no category filter was given or the filter names this category.
        /// The same title is passed as both title and alternate title.
        /// </summary>
        private static DataSet AddVerifiedRssChannelCategory(DataSet myDataSet, int nbrResult, List<string> categoryList, string category, string title, string link)
        {
            if ((categoryList.Count == 0) || (categoryList.Contains(category)))
            {
                myDataSet = AddRssChannelCategory(myDataSet, nbrResult,category, title, title, link);
            }
            return myDataSet;
        }

        /// <summary>
        /// Skips zero counts, so an item is only shown for a non-zero counter; the count itself
        /// becomes the item description. A count of 1 uses title, any other count uses
        /// alternateTitle unless it is empty.
        /// </summary>
        private static DataSet AddRssChannelCategory(DataSet myDataSet, int nbrResult, string category, string title, string alternateTitle, string link)
        {
            if (nbrResult != 0)
            {
                myDataSet = AddRowToRssDataSet(myDataSet, 
                    category, 
                    nbrResult.ToString(),
                    nbrResult == 1 ? title : (alternateTitle != string.Empty) ? alternateTitle : title, link);
            }
            return myDataSet;
        }


        /// <summary>
        /// Appends one row to the first table and returns the same data set, so callers may chain
        /// or reassign it. It relies on Tables[0] existing, which holds for the data set built with
        /// WFPROCESS_CATEGORY.
        /// </summary>
        private static DataSet AddRowToRssDataSet(DataSet myDataSet, string category, string description, string title, string link)
        {
            DataRow myDataRow = myDataSet.Tables[0].NewRow();

            myDataRow["CATEGORY"] = category;
            myDataRow["DESCRIPTION"] = description;
            myDataRow["TITLE"] = title;
            myDataRow["LINK"] = link;

            myDataSet.Tables[0].Rows.Add(myDataRow);

            return myDataSet;
        }

        /// <summary>
        /// Writes the rss root and channel into xmlDom, then the channel metadata, then one item
        /// per row of the first table, and finally the prolog and optional stylesheet instruction
        /// in front of the root.
        /// </summary>
        private static void GetSyndicationRssFromDataSet(XmlDocument xmlDom, DataSet myDataSet, KeyedList colChannel, string xslPath)
        {
            XmlNode myPi;
            KeyedList colAttributes = new KeyedList
            {
                ["version"] = "2.0"
            };
            // Passing the document itself as parent makes rss the document element, which
            // channelNode picks up next.
            XmlAppendNode(xmlDom, xmlDom, "rss", String.Empty, colAttributes);
            XmlNode channelNode = xmlDom.DocumentElement;
            XmlAppendNode(xmlDom, channelNode, "channel", String.Empty, null);

            if (myDataSet == null)
            {
                // A null data set leaves just an empty rss/channel with no prolog or metadata.
                return;
            }

            //Create XML Nodes for each key from hashtable
            foreach (var key in colChannel.Keys)
            {
                // Keys are lower-cased, so they become RSS element names such as title,
                // description and pubdate.
                xmlDom.SelectSingleNode("rss/channel").AppendChild(XmlCreateNode(
                            xmlDom,
                            key.ToString().ToLower(),
                            colChannel[key].ToString(),
                            null));
            }

            //For each row of the table, add a news node item...
            if (myDataSet.Tables.Count > 0)
            {
                // Each of the four fields is written only when non-empty, so an item may lack
                // title, link, description or category.
                for (int i = 0; i < myDataSet.Tables[0].Rows.Count; i++)
                {
                    XmlNode myNode = XmlCreateNode(xmlDom, "item", String.Empty, null);
                    if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[i], "TITLE")))
                        XmlAppendNode(xmlDom, myNode, "title", DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[i], "TITLE"), null);
                    if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[i], "LINK")))
                        XmlAppendNode(xmlDom, myNode, "link", DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[i], "LINK"), null);
                    if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[i], "DESCRIPTION")))
                        XmlAppendNode(xmlDom, myNode, "description", DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[i], "DESCRIPTION"), null);
                    if (!string.IsNullOrEmpty(DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[i], "CATEGORY")))
                        XmlAppendNode(xmlDom, myNode, "category", DataAccess.GetStringFieldValue(myDataSet.Tables[0].Rows[i], "CATEGORY"), null);

                    xmlDom.SelectSingleNode("rss/channel").AppendChild(myNode);
                }
            }

            //We add the XML prolog first
            myPi = xmlDom.CreateProcessingInstruction("xml", "version=\"1.0\" encoding=\"UTF-8\"");
            // At this point the rss element is the only child, so the prolog goes in front of it.
            xmlDom.InsertBefore(myPi, xmlDom.ChildNodes.Item(0));

            //Add a reference to the XSL for output presentation
            if (!string.IsNullOrEmpty(xslPath))
            {
                myPi = xmlDom.CreateProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"" + xslPath + "\"");
                // Index 1 is the rss element now that the prolog is at index 0, so the stylesheet
                // instruction lands between the prolog and the root.
                xmlDom.InsertBefore(myPi, xmlDom.ChildNodes.Item(1));
            }

            //Validate the XML using a schema if available
            if (xmlDom.Schemas.Count > 0)
            {
                // With a null handler, validation errors raise an exception instead of being
                // reported.
                xmlDom.Validate(null);
            }

        }

        /// <summary>
        /// Creates an element through XmlCreateNode and appends it as the last child of parentNode.
        /// </summary>
        private static void XmlAppendNode(XmlDocument xmlDom, XmlNode parentNode, string name,
            string text, KeyedList attributes)
        {
            XmlNode childNode;
            childNode = XmlCreateNode(xmlDom, name, text, attributes);
            parentNode.AppendChild(childNode);
        }

        private static XmlNode XmlCreateNode(XmlDocument xmlDom, string name, string text, KeyedList attributes)
        {
            // Elements are created with no namespace.
            XmlNode childNode = xmlDom.CreateNode(XmlNodeType.Element, name, String.Empty);
            // A null text becomes an empty string, so the element is written as empty.
            childNode.InnerText = string.IsNullOrEmpty(text) ? String.Empty : text;

            //if no attributes collection, return simple node
            if (attributes == null)
                return (childNode);

            //else add the attribute to the new node
            foreach (string colKeys in attributes.Keys)
            {
                // Each attribute value is converted with ToString, so a null value in the
                // collection would fail here.
                XmlCreateAttribute(xmlDom, childNode, colKeys, attributes[colKeys].ToString());
            }
            return childNode;
        }

        /// <summary>
        /// Sets the named attribute on xmlNode, replacing any attribute of the same name; with a
        /// null node the attribute is built but not attached.
        /// </summary>
        private static void XmlCreateAttribute(XmlDocument xmlDom, XmlNode xmlNode, string name, string value)
        {
            XmlNode xmlAttribute = xmlDom.CreateNode(XmlNodeType.Attribute, name, String.Empty);
            xmlAttribute.InnerText = string.IsNullOrEmpty(value) ? String.Empty : value;
            if (xmlNode != null)
                xmlNode.Attributes.SetNamedItem(xmlAttribute);
        }

        #endregion

    }

}
