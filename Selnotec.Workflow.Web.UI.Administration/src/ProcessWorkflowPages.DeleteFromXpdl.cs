/*
 * Deletes one activity from the XPDL document stored for a process and writes the edited XML back
 * through the manager. The activity's XPDL Id is matched against the name the manager returns for
 * the numeric activity id, not against the id itself. Removing the activity also removes the
 * application its APPLICATION tool points to, and every transition whose From or To equals that
 * name. ToXPathLiteral quotes each value placed into the XPath queries.
 */
using Selnotec.My;
using Selnotec.Workflow.Processes.Design;
using System;
using System.Linq;
using System.Web.Services;
using System.Xml;

namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// This class represents the process workflow management.
    /// </summary>
    public partial class ProcessWorkflowPages
    {
        /// <summary>
        /// Permanently removes an object from a persistent xml specified by its Id.
        /// </summary>
        /// <param name="activityId">The activity Id to delete.</param>
        /// <param name="processId">The Process Id.</param>
        /// <param name="processWorkflowsManager">The Process Manager.</param>
        public static void DeleteFromXpdl(int activityId, int processId, ProcessWorkflowsManager processWorkflowsManager)
        {
            XmlDocument xpdl = new XmlDocument();
            XmlNamespaceManager xpdlNamespaceManager = new XmlNamespaceManager(xpdl.NameTable);
            // Every XPDL element is in this namespace, so the queries must use the xp prefix;
            // unprefixed names would match nothing.
            xpdlNamespaceManager.AddNamespace("xp", "http://www.wfmc.org/2002/XPDL1.0");
            string xpdlContent = processWorkflowsManager.GetXpdl(processId);
            string activityName = processWorkflowsManager.GetActivityName(processId, activityId);

            // With no stored XPDL the method returns before SetXpdl, so nothing is saved.
            if (string.IsNullOrEmpty(xpdlContent))
            {
                return;
            }

            xpdl.LoadXml(xpdlContent);
            // Only the first matching activity is taken; a duplicate Id in the document would
            // stay.
            XmlNode activityNode = xpdl.DocumentElement?.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Activities/xp:Activity[@Id=" + ToXPathLiteral(activityName) + "]", xpdlNamespaceManager);

            if (activityNode != null)
            {
                XmlNode toolNode = activityNode.SelectSingleNode("xp:Implementation/xp:Tool[@Type='APPLICATION']", xpdlNamespaceManager);
                // An activity without an APPLICATION tool, or whose tool has no Id, is removed
                // without touching any application.
                if (toolNode?.Attributes?["Id"] != null)
                {
                    XmlNode applicationNode = xpdl.DocumentElement.SelectSingleNode("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Applications/xp:Application[@Id=" + ToXPathLiteral(toolNode.Attributes["Id"].Value) + "]", xpdlNamespaceManager);
                    if (applicationNode != null)
                    {
                        applicationNode.ParentNode?.RemoveChild(applicationNode);
                    }
                }

                activityNode.ParentNode?.RemoveChild(activityNode);
            }

            // Transition cleanup runs even when no activity node was found, and the document is
            // still saved.
            XmlNodeList transitionFromNodes = xpdl.DocumentElement?.SelectNodes("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions/xp:Transition[@From=" + ToXPathLiteral(activityName) + "]", xpdlNamespaceManager);
            if (transitionFromNodes != null)
            {
                // The matched nodes are copied before removal, so removing inside the loop
                // skips nothing.
                foreach (XmlNode transitionNode in transitionFromNodes.Cast<XmlNode>().ToList())
                {
                    transitionNode.ParentNode?.RemoveChild(transitionNode);
                }
            }

            XmlNodeList transitionToNodes = xpdl.DocumentElement?.SelectNodes("xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions/xp:Transition[@To=" + ToXPathLiteral(activityName) + "]", xpdlNamespaceManager);
            if (transitionToNodes != null)
            {
                // A self-loop transition was already detached in the From pass, so this query no
                // longer returns it.
                foreach (XmlNode transitionNode in transitionToNodes.Cast<XmlNode>().ToList())
                {
                    transitionNode.ParentNode?.RemoveChild(transitionNode);
                }
            }

            // The whole stored document is replaced with the serialized result.
            processWorkflowsManager.SetXpdl(processId, xpdl.OuterXml);
        }

        /// <summary>
        /// Builds an XPath string literal that matches the given value exactly.
        /// </summary>
        /// <param name="value">The value to quote.</param>
        /// <returns>The quoted XPath literal.</returns>
        private static string ToXPathLiteral(string value)
        {
            // A null value becomes the empty literal ''.
            if (value == null)
            {
                value = string.Empty;
            }

            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }

            // Example: O'Brien contains an apostrophe but no double quote, so it is returned as
            // "O'Brien".
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }

            // XPath 1.0 literals have no escape, so each apostrophe becomes its own double-quoted
            // piece: a'b"c gives concat('a',"'",'b"c').
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }
    }
}
