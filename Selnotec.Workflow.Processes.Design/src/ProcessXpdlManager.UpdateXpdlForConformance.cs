/*
 * Upgrades an XPDL 1.0 process document in place when its Vendor header carries a version below
 * 4.1, and leaves it untouched otherwise. Once the version check passes, it rewrites the Vendor
 * text and reloads the document from its own serialized XML. It then runs a fixed series of XPath
 * rewrites that turn attribute-style extended attributes into Name/Value ExtendedAttribute entries
 * through AddXmlElement. The steps share one namespace manager and the reused locals tmpNode and
 * parameters.
 */
using System;
using System.Xml;
using Selnotec.Workflow;
using Selnotec.Workflow.Processes.Design;
using Selnotec.My.Collections;
using System.Text.RegularExpressions;
using Microsoft.VisualBasic;
using System.Collections;
using System.Linq;
using Selnotec.My.Convertion;

namespace Selnotec.Workflow.Processes.Design
{
    public partial class ProcessXpdlManager
    {
        public void UpdateXpdlForConformance(XmlDocument xpdlXml)
        {
            KeyedList parameters;
            // Matches a word, whitespace, then two digit groups, so a Vendor text such as "Tool
            // 3.5" yields groups "3" and "5".
            Regex r = new Regex(@"\b\S+\b\s+(\d+)\.(\d+)",RegexOptions.IgnoreCase);
            XmlDocument document = xpdlXml;
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(document.NameTable);
            nsMgr.AddNamespace("xp",@"http://www.wfmc.org/2002/XPDL1.0");
            XmlNode tmpNode = document.SelectSingleNode(@"//xp:Package/xp:PackageHeader/xp:Vendor",nsMgr);
            // A Vendor text with no version pattern ends the method unchanged, but a document
            // without a Vendor node at all goes on to be upgraded.
            if (tmpNode != null && !r.IsMatch(tmpNode.InnerXml))
                return;

            if (tmpNode != null)
            {
                Match m = r.Match(tmpNode.InnerXml);
                string nMinor = m.Groups[1].Value;
                string dMinor = m.Groups[2].Value;
                if (ConvertHelper.IsInt32(nMinor) == false || ConvertHelper.IsInt32(dMinor) == false)
                    return;
                // The two digit groups are read as major.minor. For example, "4.0" gives
                // 4.0, which is upgraded, while "4.1" gives 4.1 and returns early.
                double ver = double.Parse(nMinor + "." + dMinor, System.Globalization.CultureInfo.InvariantCulture);

                // Parsing joins the groups as a decimal, so "4.12" gives 4.12 and returns, while
                // "4.05" gives 4.05 and is upgraded.
                if (ver >= 4.1)
                    return;
            }


            Hashtable appVerInfo = Helper.GetAppVerInfo();

            tmpNode = document.SelectSingleNode(@"//xp:Package/xp:PackageHeader/xp:Vendor",nsMgr);
            // A version key missing from the Hashtable indexes to null, and the ?. makes it
            // contribute an empty string rather than throwing.
            if (tmpNode != null)
            tmpNode.InnerText = "DALVIVIO " + 
                appVerInfo["majorVersion"]?.ToString() + "." +
                appVerInfo["minorVersion"]?.ToString() + "." +
                appVerInfo["wfgBuild"]?.ToString();

            string tmpstr = document.InnerXml;
            r = new Regex("xmlns(\\:\\w+)?\\=\\\"[^\\\"]*\\\"", RegexOptions.IgnoreCase);
            r.Replace(tmpstr, "");
            r = new Regex("xsi(\\:\\w+)?\\=\\\"[^\\\"]*\\\"", RegexOptions.IgnoreCase);
            r.Replace(tmpstr, "");

            // Reloading replaces the whole tree, so any node reference taken before this point no
            // longer belongs to the live document.
            document.LoadXml(tmpstr);
            // Sets the default namespace on the root element to the XPDL 1.0 package namespace.
            document.DocumentElement?.SetAttribute("xmlns","http://www.wfmc.org/2002/XPDL1.0");

            // Selects end-transition attributes that carry both a non-empty XPosEnd and a Name,
            // and re-adds each one as a plain Name/Value entry under the same ExtendedAttributes
            // parent. A missing Value attribute throws.
            XmlNodeList nodelist0 = document.SelectNodes("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions/xp:Transition[@To='_END']/xp:ExtendedAttributes/xp:ExtendedAttribute[@XPosEnd!='' and @Name!='']", nsMgr);
            // The result is copied to a list first so that removing nodes does not disturb the
            // enumeration.
            foreach (XmlNode tmpNode0 in nodelist0.Cast<XmlNode>().ToList())
            {
                tmpNode = tmpNode0.ParentNode;

                parameters = new KeyedList { { "Name", tmpNode0.Attributes["Name"].Value }, { "Value", tmpNode0.Attributes["Value"].Value } };

                AddXmlElement(document, tmpNode, "ExtendedAttribute", "", "", parameters);
                if (tmpNode != null) tmpNode.RemoveChild(tmpNode0);
            }

            // For each end transition, XPosEnd and YPosEnd are collected from its attribute-style
            // entries and removed. They are then re-added as separate entries, so XPosEnd="120"
            // YPosEnd="40" becomes Name="XPosEnd" Value="120" and Name="YPosEnd" Value="40".
            nodelist0 = document.SelectNodes("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions/xp:Transition[@To='_END']", nsMgr);
            foreach (XmlNode tmpNode0 in nodelist0)
            {
                KeyedList k=new KeyedList();

                XmlNodeList nodelist1 = tmpNode0.SelectNodes("xp:ExtendedAttributes/xp:ExtendedAttribute[@XPosEnd!='']", nsMgr);
                foreach (XmlNode tmpNode1 in nodelist1.Cast<XmlNode>().ToList())
                {
                    tmpNode = tmpNode1.ParentNode;
                    k.Add("XPosEnd", tmpNode1.Attributes["XPosEnd"].Value);
                    k.Add("YPosEnd", tmpNode1.Attributes["YPosEnd"].Value);
                    if (tmpNode != null) tmpNode.RemoveChild(tmpNode1);
                }

                foreach (string key in k.Keys)
                {
                    parameters = new KeyedList { { "Name", key }, { "Value", k[key] } };
                    // tmpNode here is whichever parent the inner loop visited last.
                    AddXmlElement(document, tmpNode, "ExtendedAttribute", "", "", parameters);
                }
            }

            nodelist0 = document.SelectNodes("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:Transitions/xp:Transition/xp:Condition", nsMgr);
            foreach (XmlNode tmpNode0 in nodelist0)
            {
                string conditionText = tmpNode0.InnerText.Trim().ToUpper();
                // The trimmed, upper-cased text is searched for inside the comma-separated list.
                // For example, " Timeout " becomes "TIMEOUT", is found, and gets Type EXCEPTION
                // with its text kept.
                if (conditionText.Length > 0 && "DEFAULTEXCEPTION,ASSIGNMENT_ERROR,CANCEL,TIMEOUT,ERROR".IndexOf(conditionText, StringComparison.Ordinal) >= 0)
                {
                    // DEFAULTEXCEPTION moves entirely into the Type attribute and the condition
                    // text is cleared. A Condition without a Type attribute throws here.
                    if (tmpNode0.InnerText.ToUpper() == "DEFAULTEXCEPTION")
                    {
                        if (tmpNode0.Attributes != null) tmpNode0.Attributes["Type"].InnerXml = "DEFAULTEXCEPTION";
                        tmpNode0.InnerText = string.Empty;
                    }
                    else
                    {
                        if (tmpNode0.Attributes != null) tmpNode0.Attributes["Type"].InnerXml = "EXCEPTION";
                    }
                }
            }
            // SelectSingleNode returns only the first match in document order, so only one
            // process's begin point is converted. Its xPos and yPos become separate _X and _Y
            // entries before the original is removed.
            tmpNode = document.SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_BEGIN_POINT']", nsMgr);
            if (tmpNode != null)
            {
                XmlNode tmpNodeParent = tmpNode.ParentNode;

                parameters = new KeyedList { { "Name", "GRAPH_BEGIN_POINT_X" }, { "Value", tmpNode.Attributes["xPos"].Value } };
                AddXmlElement(document, tmpNodeParent, "ExtendedAttribute", "", "", parameters);

                parameters = new KeyedList { { "Name", "GRAPH_BEGIN_POINT_Y" }, { "Value", tmpNode.Attributes["yPos"].Value } };
                AddXmlElement(document, tmpNodeParent, "ExtendedAttribute", "", "", parameters);
                if (tmpNodeParent != null) tmpNodeParent.RemoveChild(tmpNode);
            }

            // Follows the same split as the begin point, using the scroll position's xPos and
            // yPos.
            tmpNode = document.SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_SCROLL_POS']", nsMgr);
            if (tmpNode != null)
            {
                XmlNode tmpNodeParent = tmpNode.ParentNode;

                parameters = new KeyedList { { "Name", "GRAPH_SCROLL_POS_X" }, { "Value", tmpNode.Attributes["xPos"].Value } };
                AddXmlElement(document, tmpNodeParent, "ExtendedAttribute", "", "", parameters);

                parameters = new KeyedList { { "Name", "GRAPH_SCROLL_POS_Y" }, { "Value", tmpNode.Attributes["yPos"].Value } };
                AddXmlElement(document, tmpNodeParent, "ExtendedAttribute", "", "", parameters);
                if (tmpNodeParent != null) tmpNodeParent.RemoveChild(tmpNode);
            }

            // The zoom entry takes its X and Y values from xScale and yScale instead of xPos and
            // yPos.
            tmpNode = document.SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_ZOOM']", nsMgr);
            if (tmpNode != null)
            {
                XmlNode tmpNodeParent = tmpNode.ParentNode;

                parameters = new KeyedList { { "Name", "GRAPH_ZOOM_X" }, { "Value", tmpNode.Attributes["xScale"].Value } };
                AddXmlElement(document, tmpNodeParent, "ExtendedAttribute", "", "", parameters);

                parameters = new KeyedList { { "Name", "GRAPH_ZOOM_Y" }, { "Value", tmpNode.Attributes["yScale"].Value } };
                AddXmlElement(document, tmpNodeParent, "ExtendedAttribute", "", "", parameters);
                if (tmpNodeParent != null) tmpNodeParent.RemoveChild(tmpNode);
            }

            // Only an entry whose type attribute is non-empty is converted, and its type value
            // moves into Value under the same Name.
            tmpNode = document.SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPHIC_MODE' and @type!='']", nsMgr);
            if (tmpNode != null)
            {
                XmlNode tmpNodeParent = tmpNode.ParentNode;

                parameters = new KeyedList { { "Name", "GRAPHIC_MODE" }, { "Value", tmpNode.Attributes["type"].Value } };
                AddXmlElement(document, tmpNodeParent, "ExtendedAttribute", "", "", parameters);
                if (tmpNodeParent != null) tmpNodeParent.RemoveChild(tmpNode);
            }

            tmpNode = document.SelectSingleNode("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_COMMENT' and @Id!='']", nsMgr);
            // Comment conversion is the final step, so returning here skips only that step.
            if (tmpNode == null)
                return;

            parameters = new KeyedList { { "Name", "GRAPH_COMMENT" } };
            // A single GRAPH_COMMENT container is created under the first match's parent. It has
            // no Id attribute, so the @Id!='' query below does not pick it up again.
            XmlNode tmpNodedest = AddXmlElement(document, tmpNode.ParentNode, "ExtendedAttribute", "", "", parameters);

            // This query spans every process, so comments from all matching entries are gathered
            // into the one container created above.
            XmlNodeList nodelist2 = document.SelectNodes("//xp:Package/xp:WorkflowProcesses/xp:WorkflowProcess/xp:ExtendedAttributes/xp:ExtendedAttribute[@Name='GRAPH_COMMENT' and @Id!='']", nsMgr);
            foreach (XmlNode tmpNode2 in nodelist2.Cast<XmlNode>().ToList())
            {
                XmlNodeList nodelist3 = tmpNode2.SelectNodes("xp:GRAPH_COMMENT", nsMgr);
                foreach (XmlNode tmpNode3 in nodelist3.Cast<XmlNode>().ToList())
                {
                    // Id and Border come from the enclosing entry and the rest from each child. An
                    // entry Id="c1" Border="1" with two children therefore yields two Comment
                    // elements that both carry Id c1.
                    parameters = new KeyedList
                    {
                        { "Id", tmpNode2.Attributes["Id"].Value },
                        { "Border", tmpNode2.Attributes["Border"].Value },
                        { "Text", tmpNode3.Attributes["Text"].Value },
                        { "XPos", tmpNode3.Attributes["XPos"].Value },
                        { "YPos", tmpNode3.Attributes["YPos"].Value }
                    };
                    AddXmlElement(document, tmpNodedest, "Comment", "", "", parameters);

                    tmpNode2.RemoveChild(tmpNode3);
                }
                // The old entry is removed only after all of its children have been moved.
                if (tmpNode2.ParentNode != null) tmpNode2.ParentNode.RemoveChild(tmpNode2);
            }
        }
    }
}
