using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.Xml;
using Infragistics.WebUI;
using Infragistics.WebUI.UltraWebChart;

namespace Selnotec.Web.UI.Charting {
    #region The Helper Class
    public partial class Helper {
        #region Member Variables
        /// This field is used for comparing the public key token
        internal static byte[] UltraWebNamespaceToken;

        /// The object that is maintained by this class.
        internal UltraChart target;
        internal static System.Collections.ArrayList deb_FlowNames;
        #endregion

        #region Constructor & Static Constructor
        /// <summary>
        /// The token is captured once per AppDomain and compared later in
        /// isUltraWebControlAssemblyName.
        /// </summary>
        static Helper() {
            h.n.eg();
            h.p.ei();
            h.i.eb();
            h.k.ed();
            h.o.eh();
            h.j.ec();

            // public key token of this assembly
            UltraWebNamespaceToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
        }

        /// This is the main constructor for the Helper class.
        /// Instantiates the Helper for the passed object.
        /// Default constructor not used
        internal Helper(UltraChart target) {
            this.target = target;
        }
        #endregion

        #region Properties
        internal PresetType presetType = PresetType.NONE;
        #endregion

        /// The Preset Type the helper was initialized with.
        private PresetType M_PresetType {
            get {
                return this.presetType;
            }
            set {
                this.presetType = value;
            }
        }

        private string _LocalAppDataDirOfUltraWebStyle => @g.ea(188);

        /// The object encapsulated by the Helper.
        private UltraChart M_Target {
            get {
                return this.target;
            }
            set {
                this.target = value;
            }
        }
        #region Static Methods

        /// This method returns a document that represents the
        /// xml file at the passed path. If there is a
        /// problem loading the document, it returns null.
        public static XmlDocument GetXmlDocument(UltraChart target, string fullPathName) {
            // create a new Helper
            Helper inf = new Helper(target);

            // initialize xml document
            XmlDocument xmlDoc = null;

            // initialize xml reader
            XmlTextReader reader = null;

            // initialize context
            XmlParserContext context = null;

            // if the path is not null or empty
            if (!string.IsNullOrEmpty(fullPathName)) {
                // put the document load code inside a try / catch block
                // just in case the xml file is malformed
                try {
                    // create the context for reading the xml file
                    context = new XmlParserContext(null, inf.CreateNamespaceManager(), null, System.Xml.XmlSpace.None);

                    // create the reader on the file
                    reader = new XmlTextReader(System.IO.File.ReadAllText(fullPathName), XmlNodeType.Element, context);

                    // do not resolve external resources
                    reader.XmlResolver = null;

                    // create the xml document
                    xmlDoc = new XmlDocument();

                    // load the reader
                    xmlDoc.Load(reader);
                } catch (Exception ex) when (ex is XmlException || ex is System.IO.IOException || ex is UnauthorizedAccessException) {
                    // if there is any problem at all during
                    // load, do nothing. this means that
                    // xmlDoc is null when returned.
                }
            }

            // return the established document
            return xmlDoc;
        }

        /// This method applies the xmlDocument to the target proerty on target.
        public static void ApplyTemplate(UltraChart target, XmlDocument xmlDocument, bool reset) {
            // make sure the passed target and xmlDocument objects are not null
            if (target != null && xmlDocument != null) {
                // create the helper internally
                Helper inf = new Helper(target);

                // find the property node
                XmlNode childNode = inf.FindNode((XmlNode)xmlDocument.DocumentElement, inf.GetPrefix(target.GetType()) + g.ea(53) + target.GetType().Name);

                // apply template
                inf.ApplyMergedTemplateXmlNode((WebControl)target, childNode, (object)target, false, reset, null);
            }
        }

        #region [helper methods]

        #region [search xml method]
        // finding the specific node
        private XmlNode FindNode(XmlNode rootNode, string targetNodeName) {
            // if the current node is null, return null
            if (rootNode == null) {
                // A null root ends the search, which also guards the recursive calls.
                return null;
            }

            // initialize the child node
            XmlNode childNode = null;

            // if there is no child node and the current node is not
            //  the target node name, return null.
            if (string.Compare(rootNode.Name, targetNodeName, true) != 0) {
                // The name compare ignores case. The search is depth-first in document order and
                // stops at the first match, so a shallower node that comes later loses to a deeper
                // node that comes earlier.
                if (!rootNode.HasChildNodes) {
                    return null;
                }

                // otherwise, iterate through all of the child nodes to
                // locate the specified node with the target node name
                foreach (XmlNode node in rootNode.ChildNodes) {
                    // recursively call this function
                    childNode = this.FindNode(node, targetNodeName);

                    // if the child node is not null
                    if (childNode != null) {
                        // return the child node
                        return childNode;
                    }
                }

                // return the child node (this will be null if there
                // was not name match)
                return childNode;
            }

            // if the names match, return the current node
            return rootNode;
        }
        #endregion

        #region [preset methods]

        // Summary: Returns the tag prefix registered for the assembly.
        //
        // Parameters:
        //   a: The assembly to retrieve the tag prefix for.
        //
        // Returns: The tag prefix, or null if none is registered for the assembly.
        private string[] GetPrefix(Assembly a) {
            // The result has one prefix per TagPrefixAttribute, in the order reflection returns
            // them. It is null when the assembly is null or has none.
            string[] sTagPrefixes = null;
            if (a != null) {
                Attribute[] attrs = a.GetCustomAttributes(typeof(TagPrefixAttribute), true) as Attribute[];
                TagPrefixAttribute tp = null;
                if (attrs == null || attrs.Length == 0) {
                    return sTagPrefixes;
                }


                sTagPrefixes = new string[attrs.Length];
                for (int i = 0; i < attrs.Length; i++) {
                    tp = attrs[i] as TagPrefixAttribute;
                    sTagPrefixes[i] = tp.TagPrefix;
                }
            }

            return sTagPrefixes;
        }

        // Summary: Returns the Resulting PropertyDescriptorCollection to be processed
        //          for creation of the XmlTemplate based upon the PresetType
        //
        // Parameters: obj: the object of which the PropertyDescriptorCollection are
        //                  taken from
        //             xmlNode: the xmlNode that has the attribute defining the list of
        //                      PropertyDescriptors used to process the resulting
        //                      PropertyDescriptorCollection.
        //
        // Returns: Resulting PropertyDescriptorCollection to be processed.
        private PropertyDescriptorCollection GetPropertyDescriptorCollection(object obj, XmlNode xmlNode) {
            // Get the all the property descriptors for the object
            if (obj == null) {
                // A null object gives null, not an empty collection.
                return null;
            }

            // initialize arrays and array of string arrays
            string[] HiddenPropertyNames = null;
            string[] IncludedPropertyNames = null;
            string[] ExcludedPropertyNames = null;

            // get the all the property descriptors for the object
            PropertyDescriptorCollection allProperties = TypeDescriptor.GetProperties(obj);
            ArrayList resultingProperties = new ArrayList(allProperties);

            // initialize included and excluded property lists
            ArrayList includedList = null;
            ArrayList excludedList = null;

            // if node is null, return all property descriptors
            if (xmlNode == null) {
                // A null node returns every property for all presets, and hidden names are not
                // applied.
                return allProperties;
            }

            // if the node has attributes...
            XmlAttribute propertyNameAttribute;
            // Each attribute is a list split on single spaces. Repeated spaces produce empty
            // names, and looking up an empty name finds no descriptor.
            if (xmlNode.Attributes != null && xmlNode.Attributes.Count > 0) {
                // hidden properties are always Disabled
                propertyNameAttribute = xmlNode.Attributes[g.ea(54)];

                // if the attribute exists
                if (propertyNameAttribute != null) {
                    // get the values as an array
                    HiddenPropertyNames = propertyNameAttribute.Value.Split(new char[] { ' ' });
                }

                // disabled properties in this context are specifically removed
                propertyNameAttribute = xmlNode.Attributes[g.ea(55)];

                // if the attribute exists
                if (propertyNameAttribute != null) {
                    // get the values as an array
                    ExcludedPropertyNames = propertyNameAttribute.Value.Split(new char[] { ' ' });
                }

                // enabled properties in this comtext are the properties specifically included
                propertyNameAttribute = xmlNode.Attributes[g.ea(56)];

                // if the attribute exists
                if (propertyNameAttribute != null) {
                    // get the values as an array
                    IncludedPropertyNames = propertyNameAttribute.Value.Split(new char[] { ' ' });
                }
            }

            // if the included properties list is not null
            PropertyDescriptor p;
            // A list whose first entry is the g.ea(57) marker counts as not given. Names that
            // match no property are skipped.
            if (IncludedPropertyNames != null && IncludedPropertyNames.Length > 0 && IncludedPropertyNames[0] != g.ea(57)) {
                // initialize the array list
                includedList = new ArrayList();

                // iterate through the included property names.
                for (int i = 0; i < IncludedPropertyNames.Length; i++) {
                    // store the property
                    p = allProperties[IncludedPropertyNames[i]];

                    // if it exists, add it
                    if (p != null) {
                        includedList.Add(p);
                    }
                }
            }

            // if the excluded properties list is not null
            PropertyDescriptor p1;
            // Unlike the included list, names that match no property are added as null entries.
            if (ExcludedPropertyNames != null && ExcludedPropertyNames.Length > 0 && ExcludedPropertyNames[0] != g.ea(57)) {
                // initialize the array list
                excludedList = new ArrayList();

                // iterate through the excluded property names.
                for (int i = 0; i < ExcludedPropertyNames.Length; i++) {
                    // store the property
                    p1 = allProperties[ExcludedPropertyNames[i]];

                    // add it to the list
                    excludedList.Add(p1);
                }
            }

            // depending on the preset type...
            switch (presetType) {
                // NONE gives the included properties first, then any excluded ones not already
                // listed. Without an included list, all properties stay.
                case PresetType.NONE:

                    // if there are included properties
                    if (includedList != null) {
                        // set resulting list to included properties list
                        resultingProperties = includedList;

                        // if there are excluded properties
                        if (excludedList != null) {
                            // add excluded properties to include properties list
                            foreach (PropertyDescriptor p2 in excludedList) {
                                // if not already in the list
                                if (!resultingProperties.Contains(p2)) {
                                    // add it to the list
                                    resultingProperties.Add(p2);
                                }
                            }
                        }
                    }
                    break;
                // MIN keeps every property. Only the hidden-name pass below removes any.
                case PresetType.MIN:

                    // do nothing, minimal behavior is to include all of
                    // the properties to be hidden in the template.
                    break;
                // CLEAN narrows to the included list when one is given. Excluded names are removed
                // only when no real included list was supplied.
                case PresetType.CLEAN:

                    // if there are included properties
                    if (includedList != null) {
                        // set resulting list to included properties
                        resultingProperties = includedList;
                    }

                    // if no included properties were specified
                    if (IncludedPropertyNames == null || (IncludedPropertyNames.Length <= 1 && IncludedPropertyNames[0] == g.ea(57))) {
                        // Split never returns an empty array, so index 0 in the check above is
                        // always valid when the array is not null.
                        if (excludedList != null && excludedList.Count > 0) {
                            // remove the excluded properties
                            for (int i = 0; i < excludedList.Count; i++) {
                                resultingProperties.Remove(excludedList[i]);
                            }
                        } else {
                            // otherwise, there are no included or
                            // excluded properties specified, leave the defaults
                        }
                    }
                    break;
                // CUSTOM makes the result the excluded list itself, including its null entries.
                // Without that list, all properties stay.
                case PresetType.CUSTOM:

                    // if excluded properties were specified
                    if (excludedList != null) {
                        // resulting properties is the list
                        resultingProperties = excludedList;
                    }
                    break;
            }

            // handle hidden properties
            // if there are hidden property names
            if (HiddenPropertyNames != null && HiddenPropertyNames.Length > 0) {
                // iterate through the hidden property names
                for (int i = 0; i < HiddenPropertyNames.Length; i++) {
                    // remove the disabled properties
                    resultingProperties.Remove(allProperties[HiddenPropertyNames[i]]);
                }
            }

            // return the actually array as a descriptor collection
            return new PropertyDescriptorCollection(
                resultingProperties.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
        }
        #endregion
        #endregion

        // Summary: Returns the TagPrefixAttribute defined for the specified assembly.
        //
        // Parameters: a: the assembly to check for the TagPrefixAttribute
        //
        // Returns:    TagPrefixAttribute attribute defined for the specified assembly.
        private TagPrefixAttribute GetIgniteUITagPrefix(Assembly a) {
            // Only the first TagPrefixAttribute is returned, even when the assembly has several.
            if (a != null) {
                Attribute[] attrs = a.GetCustomAttributes(typeof(TagPrefixAttribute), true) as Attribute[];
                if (attrs != null && attrs.Length > 0) {
                    return attrs[0] as TagPrefixAttribute;
                }
            }

            return null;
        }

        // Summary: Returns the tag prefix for the type based on the site.
        //
        // Parameters:
        //   site: The ISite that the type has as part of the surrounding document.
        //   t:    The type to find the tag prefix for.
        //
        // Returns: The tag prefix for the type in the specified site.
        private string GetPrefix(ISite site, Type t) {
            // The site must not be null. Outside a designer host the service is missing and the
            // result is null.
            WebFormsReferenceManager refMan = site.GetService(typeof(WebFormsReferenceManager)) as WebFormsReferenceManager;
            if (refMan != null) {
                return refMan.GetTagPrefix(t);
            }


            return null;

        }

        // Summary: Returns the Namespace for the type.
        //
        // Parameters:
        //   t: The type to find the namespace for.
        //
        // Returns: The namespace for the type.
        private string GetNameSpace(Type t) {
            return t.Namespace;
        }

        // Summary: Returns the type for the specified tag prefix and tag name out of
        //          the site.
        //
        // Parameters:
        //   tagPrefix:  The tag prefix to the type.
        //   tagName:    The tag name of the type.
        //   domSite:    The site to resolve the type from.
        //
        // Returns: The type for the tag prefix and tag name.
        private Type GetTypeFromPrefix(string tagPrefix, string tagName, ISite domSite) {
            // This returns null when the site offers no WebFormsReferenceManager.
            WebFormsReferenceManager refMan = domSite.GetService(typeof(WebFormsReferenceManager)) as WebFormsReferenceManager;
            if (refMan != null) {
                return refMan.GetType(tagPrefix, tagName);
            }

            return null;
        }

        // Summary: Returns a boolean signifying whether the specified assembly's signature
        //          (public key token) matches the public key token of this assembly.
        //
        // Parameters:
        //   a: the current assembly to check.
        //
        // Returns: whether the assembly has the same public key token.
        private bool isUltraWebControlAssembly(Assembly a) {
            if (a != (Assembly)null) {
                return isUltraWebControlAssemblyName(a.GetName());
            }
            return false;
        }

        // Summary: Returns a boolean signifying whether the specified assemblyName's signature
        //          (public key token) matches the public key token of this assembly.
        //
        // Parameters:
        //   a: the current assembly name to check.
        //
        // Returns: whether the assembly name has the same public key token.
        private bool isUltraWebControlAssemblyName(AssemblyName a) {
            if (a != null) {
                // handle old .NET versions gracefully
                byte[] IgniteUIPublicKeyToken = null;
                // An exception while reading the token leaves it null, and a null token makes the
                // result false.
                try {
                    IgniteUIPublicKeyToken = a.GetPublicKeyToken();
                } catch (Exception) {
                }

                // make sure it is a token
                string PublicKeyToken = string.Empty;
                // An empty or missing token gives false, so unsigned assemblies never match.
                if (IgniteUIPublicKeyToken != null && IgniteUIPublicKeyToken.Length > 0) {
                    PublicKeyToken = System.Text.Encoding.ASCII.GetString(IgniteUIPublicKeyToken);
                }

                // perform final check against the token of this assembly
                if (PublicKeyToken != null && PublicKeyToken.Length > 0) {
                    return PublicKeyToken.Equals(System.Text.Encoding.ASCII.GetString(UltraWebNamespaceToken));
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// This overwrites the debug file with a single header line and clears the set of flows
        /// already logged.
        /// </summary>
        public static void DEBUG() {
            deb_FlowNames = new System.Collections.ArrayList();
            System.IO.StreamWriter sw = new System.IO.StreamWriter(@g.ea(67), false, System.Text.Encoding.UTF8);
            sw.WriteLine(g.ea(68) + System.DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture));
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// Each flow name is written once per AppDomain until DEBUG() resets the set. The static
        /// list has no locking around it.
        /// </summary>
        public static void DEBUGONCE(string flowName) {
            if (deb_FlowNames == null) {
                deb_FlowNames = new System.Collections.ArrayList();
            }
            if (!deb_FlowNames.Contains(flowName)) {
                deb_FlowNames.Add(flowName);
                DEBUG(flowName);
            }
        }

        /// <summary>
        /// A null argument truncates the file and writes the header. Any other value is appended as
        /// one line.
        /// </summary>
        public static void DEBUG(string strToWrite) {
            System.IO.StreamWriter sw;
            if (strToWrite == null) {
                sw = new System.IO.StreamWriter(@g.ea(67), false, System.Text.Encoding.UTF8);
                sw.WriteLine(g.ea(68) + System.DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture));
            } else {
                sw = new System.IO.StreamWriter(@g.ea(67), true, System.Text.Encoding.UTF8);
                sw.WriteLine(strToWrite);
            }
            sw.Flush();
            sw.Close();
            sw = null;
        }

        /// <summary>
        /// Each entry is appended with its own open and close of the file. A null value makes
        /// ToString throw.
        /// </summary>
        public static void DEBUG(System.Collections.Hashtable hashtable) {
            foreach (object key in hashtable.Keys) {
                DEBUG(g.ea(69) + key.ToString() + g.ea(70) + hashtable[key].ToString());
            }
        }

        /// <summary>
        /// This writes every match and every group of each match. Group 0 is always the whole
        /// match.
        /// </summary>
        public static void DEBUG(System.Text.RegularExpressions.Regex oRegExp, string expression) {
            System.IO.StreamWriter sw = new System.IO.StreamWriter(@g.ea(67), true, System.Text.Encoding.UTF8);
            sw.WriteLine("");
            sw.WriteLine(g.ea(71) + oRegExp.ToString());
            System.Text.RegularExpressions.MatchCollection match = oRegExp.Matches(expression);
            sw.WriteLine(g.ea(72) + match.Count);
            int mi = 0;
            foreach (System.Text.RegularExpressions.Match m in match) {
                sw.WriteLine(g.ea(73) + mi++ + g.ea(74) + m.Value);
                sw.WriteLine(g.ea(75) + m.Groups.Count);

                int gi = 0;
                foreach (System.Text.RegularExpressions.Group group in m.Groups) {
                    sw.WriteLine(g.ea(76) + gi++ + g.ea(77) + group.Value);
                }
            }
            sw.WriteLine("");
            sw.Flush();
            sw.Close();
            sw = null;
        }

        public static void DEBUG(System.Text.RegularExpressions.Match match) {
            System.IO.StreamWriter sw = new System.IO.StreamWriter(@g.ea(67), true, System.Text.Encoding.UTF8);
            sw.WriteLine("");
            sw.WriteLine(g.ea(78) + match.Value);
            sw.WriteLine(g.ea(75) + match.Groups.Count);

            int gi = 0;
            foreach (System.Text.RegularExpressions.Group group in match.Groups) {
                sw.WriteLine(g.ea(76) + gi++ + g.ea(77) + group.Value);
            }

            sw.WriteLine("");
            sw.Flush();
            sw.Close();
            sw = null;
        }

        /// <summary>
        /// This overwrites the dataset dump file rather than appending to it.
        /// </summary>
        public static void DEBUG(System.Data.DataSet dataSet) {
            DEBUG(dataSet, false);
        }

        /// <summary>
        /// The append flag both keeps the existing file and chooses which header is written. The
        /// dump goes to a different file from the other DEBUG overloads.
        /// </summary>
        public static void DEBUG(System.Data.DataSet dataSet, bool append) {
            System.IO.StreamWriter sw = new System.IO.StreamWriter(@g.ea(79), append, System.Text.Encoding.UTF8);

            if (append) {
                sw.WriteLine(g.ea(80) + System.DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture) + g.ea(81));
            } else {
                sw.WriteLine(g.ea(82) + System.DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture) + g.ea(81));
            }
            foreach (System.Data.DataTable table in dataSet.Tables) {
                sw.WriteLine(g.ea(83) + table.TableName + g.ea(84) + table.Rows.Count + g.ea(85));

                foreach (System.Data.DataColumn col in table.Columns) {
                    sw.WriteLine(g.ea(86) + col.ColumnName + g.ea(87));
                }
                sw.WriteLine(g.ea(88));

                foreach (System.Data.DataRow row in table.Rows) {
                    sw.WriteLine(g.ea(89));
                    for (int i = 0; i < table.Columns.Count; i++) {
                        // A DBNull cell is written as an empty string.
                        sw.WriteLine(g.ea(86) + row[i].ToString() + g.ea(87));
                    }
                    sw.WriteLine(g.ea(88));
                }
                sw.WriteLine(g.ea(90));
            }

            sw.Flush();
            sw.Close();
            sw = null;
        }
    }
    #endregion
}
