/*
 * Loads an XML template and copies its values onto an UltraChart and the objects nested under it,
 * using TypeDescriptor property descriptors. GetXmlDocument parses the file as an element fragment
 * with a namespace manager built from the tag prefixes of the chart's assembly and of loaded
 * referenced assemblies, so prefixed tags need no xmlns declarations. ApplyTemplate finds the
 * prefix:TypeName element for the chart and passes it to ProcessXmlData. That method walks
 * elements and properties together: attributes set properties, child elements recurse into
 * property values, and lists or arrays are filled by position.
 */
namespace Selnotec.Web.UI.Charting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Reflection;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Text;
    using System.Web.UI.Design;
    using System.Xml;
    using System.Drawing.Design;
    using Infragistics.WebUI.UltraWebChart;
    using System.Xml.XPath;
    using System.Data;
    using System.Drawing;
    using Infragistics.WebUI;


    /// <summary>
    /// Helper class implementing template apply/save functionality
    /// </summary>
    public class Helper
    {
        #region Members
        /// <summary>
        /// Public key token of the executing assembly.
        /// </summary>
        private static readonly byte[] InfragisticsPublicKeyBytes = System.Reflection.Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
        #endregion //Members

        #region Constructor

        static Helper()
        {
        }

        /// <summary>
        /// Creates a new Helper instance for the specified target.
        /// </summary>
        /// <param name="target"></param>
        internal Helper(UltraChart target)
        {
            // Every instance method reads this through Target, for its designer site, its assembly
            // and its type; each public static call builds a new Helper, so no state outlives one
            // call.
            this.target = target;
        }

        #endregion //Constructor

        #region Properties

        #region PresetType

        /// <summary>
        /// Fixed at Behavior, so GetFilteredProperties always takes its Behavior branch.
        /// </summary>
        private PresetType PresetType
        {
            get
            {

                return Infragistics.WebUI.PresetType.Behavior;
            }
        }

        #endregion //PresetType

        #region TagPrefix

        /// <summary>
        /// Gets the registered tag prefix for the specified component.
        /// </summary>
        private string TagPrefix
        {
            get
            {
                // With no target there is no type or site to ask, so the prefix falls back to an
                // empty string.
                if (this.target != null)
                    return this.GetTagPrefixForType(this.target.GetType());
                return string.Empty;
            }
        }

        #endregion //TagPrefix

        #region Target

        /// <summary>
        /// Assigned only by the constructor and never changed afterwards.
        /// </summary>
        private UltraChart target;

        private UltraChart Target
        {
            get
            {
                return this.target;
            }
        }

        #endregion //Target

        #endregion //Properties

        #region Methods

        #region Public

        #region GetXmlDocument

        /// <summary>
        /// Returns the XmlDocument for the specified template file.
        /// </summary>
        /// <param name="target">The target (grid or Chart) for which the template is being obtained.</param>
        /// <param name="fullPathName">The template file's full path.</param>
        /// <returns></returns>
        public static XmlDocument GetXmlDocument( UltraChart target, string fullPathName )
        {
            // The helper is needed before parsing because the namespace manager depends on the
            // target's assembly and site.
            Helper helper = new Helper( target );
            XmlDocument xmlDocument = null;

            // A null or empty path yields null rather than an exception, the same result as an
            // unreadable file.
            if ( string.IsNullOrEmpty( fullPathName ) )
                return xmlDocument;

            try
            {
                // The context supplies prefix-to-namespace mappings, so a root tag such as
                // "pre:UltraChart" parses even though the file never declares "pre".
                XmlParserContext context = new XmlParserContext( null, helper.GetNamespaceManager(), null, XmlSpace.None );
                // The whole file text is parsed as element content rather than as a full document,
                // so it may be a fragment without an XML declaration.
                XmlTextReader reader = new XmlTextReader( System.IO.File.ReadAllText( fullPathName ), XmlNodeType.Element, context );
                // With no resolver, external DTDs and entities are not fetched while reading.
                reader.XmlResolver = null;
                xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.Load( reader );
            }
            catch (Exception ex) when (ex is XmlException || ex is System.IO.IOException || ex is UnauthorizedAccessException) { }

            // Malformed XML, IO errors and access denials are swallowed and yield null; any other
            // exception propagates to the caller.
            return xmlDocument;
        }

        #endregion //GetXmlDocument

        #region ApplyTemplate

        /// <summary>
        /// Applies the template having the specified prefix (if any) to the target.
        /// </summary>
        /// <param name="target">The target (grid or Chart) being initialized.</param>
        /// <param name="xmlDocument">Xml Document containining the template data.</param>
        /// <param name="reset"></param>
        public static void ApplyTemplate( UltraChart target, XmlDocument xmlDocument, bool reset )
        {
            // Either argument being null makes the call a no-op, matching GetXmlDocument's null
            // result for a bad file.
            if ( target == null || xmlDocument == null )
                return;
            Helper helper = new Helper( target );

            // The element is found by its qualified name, for example "pre:UltraChart" when the
            // resolved prefix is "pre"; if nothing matches, node is null and ProcessXmlData
            // returns at once.
            XmlNode node = Helper.FindControlNode( xmlDocument.DocumentElement, helper.GetTagPrefixForType( target.GetType() ) + ":" + target.GetType().Name );
            // The filter node is null here, so ProcessXmlData skips its reset step at this level
            // and no filter nodes are created further down.
            helper.ProcessXmlData( target, node, target, false, reset, null );
        }

        #endregion //ApplyTemplate

        #endregion //Public

        #region Private

        #region FindControlNode
        // Recursively iterates through the document to return the node
        // for the root control to which the template is to be applied.
        //
        private static XmlNode FindControlNode(XmlNode node, string componentName)
        {
            if (null == node)
                return null;
            // Names compare ordinally and ignore case, so "PRE:ultrachart" also matches
            // "pre:UltraChart".
            if (0 == String.Compare(node.Name, componentName, StringComparison.OrdinalIgnoreCase))
            {
                return node;
            }

            if (!node.HasChildNodes)
                return null;

            // Depth-first search in document order: the first match found at any depth wins, even
            // if a later sibling subtree matches too.
            foreach (XmlNode child in node.ChildNodes)
            {
                XmlNode xmlnode = FindControlNode(child, componentName);
                if (null != xmlnode)
                {
                    return xmlnode;
                }
            }
            return null;
        }

        #endregion //FindControlNode

        #region GetAllAssemblyPrefixes

        private static string[] GetAllAssemblyPrefixes(Assembly assembly)
        {
            if (assembly == null)
                return null;

            // Inherited attributes are included, and the result holds only TagPrefixAttribute
            // instances because of the type filter.
            Attribute[] attributes = assembly.GetCustomAttributes(typeof(System.Web.UI.TagPrefixAttribute), true) as Attribute[];
            // Null rather than an empty array is returned when the assembly declares no prefixes,
            // and callers check for null.
            if (null == attributes || 0 == attributes.Length)
                return null;

            // The result has one slot per attribute, in the same order as the attributes.
            string[] prefixes = new string[attributes.Length];
            for (int i = 0; i < attributes.Length; i++)
            {
                TagPrefixAttribute tagPrefixAttribute = attributes[i] as TagPrefixAttribute;
                if (null != tagPrefixAttribute)
                {
                    prefixes[ i ] = tagPrefixAttribute.TagPrefix;
                }
            }
            return prefixes;
        }

        #endregion //GetAllAssemblyPrefixes

        #region GetFilteredProperties

        /// <summary>
        /// Chooses which properties of component the reset step in ProcessXmlData restores, based
        /// on the space-separated lists in the filter node's Exclusions, BehaviorProperties and
        /// AppearanceProperties attributes.
        /// </summary>
        private PropertyDescriptorCollection GetFilteredProperties(object component, XmlNode filterNode)
        {
            if (null == component)
                return null;

            string[] exclusions = null;
            string[] behaviorProperties = null;
            string[] appearanceProperties = null;

            // All properties are read first, because each named entry in the lists is looked up in
            // this collection and unknown names are dropped.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
            ArrayList retVal = new ArrayList(properties);
            ArrayList filteredList = null;
            ArrayList behaviorList = null;

            // Without a filter node every property is returned, so a reset with no filter covers
            // the whole object.
            if (null == filterNode)
                return properties;

            if (null != filterNode.Attributes && filterNode.Attributes.Count > 0)
            {
                XmlAttribute filterAttribute;
                filterAttribute = filterNode.Attributes["Exclusions"];
                if (null != filterAttribute)
                {
                    exclusions = filterAttribute.Value.Split(' ');
                }
                filterAttribute = filterNode.Attributes["BehaviorProperties"];
                if (null != filterAttribute)
                {
                    behaviorProperties = filterAttribute.Value.Split(' ');
                }
                filterAttribute = filterNode.Attributes["AppearanceProperties"];
                if (null != filterAttribute)
                {
                    appearanceProperties = filterAttribute.Value.Split(' ');
                }
            }

            // A list whose first entry is "*" means all properties, and no explicit list is built
            // for it.
            if (null != appearanceProperties && appearanceProperties.Length > 0 && appearanceProperties[0] != "*")
            {
                filteredList = new ArrayList();
                foreach (string s in appearanceProperties)
                {
                    PropertyDescriptor property = properties[s];
                    if (null != property)
                    {
                        filteredList.Add(property);
                    }
                }
            }

            if (null != behaviorProperties && behaviorProperties.Length > 0 && behaviorProperties[0] != "*")
            {
                behaviorList = new ArrayList();
                foreach (string s in behaviorProperties)
                {
                    PropertyDescriptor property = properties[s];
                    // Unknown behavior names are skipped, as in the appearance list.
                    if (null != property)
                    {
                        behaviorList.Add(property);
                    }
                }
            }

            switch (this.PresetType)
            {
                // Example: AppearanceProperties "BackColor Width", BehaviorProperties "Enabled"
                // and Exclusions "Width" give [BackColor, Width], then [BackColor, Width,
                // Enabled], and after exclusions [BackColor, Enabled].
                case PresetType.Behavior:
                    {
                        // With no explicit appearance list, retVal keeps every property, so the
                        // behavior list adds nothing.
                        if (null != filteredList)
                        {
                            retVal = filteredList;
                            if (null != behaviorList)
                            {
                                foreach (PropertyDescriptor p in behaviorList)
                                {
                                    // Contains stops a property named in both lists from appearing
                                    // twice.
                                    if (!retVal.Contains(p))
                                        retVal.Add(p);
                                }
                            }
                        }
                        break;
                    }
                case PresetType.Preset:
                    {
                        break;
                    }
                case PresetType.Appearance:
                    {
                        if (null != filteredList)
                        {
                            retVal = filteredList;
                        }
                        if (null == appearanceProperties || (appearanceProperties.Length <= 1 && appearanceProperties[0] == "*"))
                        {
                            if (null != behaviorList && behaviorList.Count > 0)
                            {
                                foreach (object behavior in behaviorList)
                                {
                                    retVal.Remove(behavior);
                                }
                            }
                        }
                        break;
                    }
                case PresetType.Default:
                    {
                        if (null != behaviorList)
                        {
                            retVal = behaviorList;
                        }
                        break;
                    }
            }

            // Results are always rebuilt as a new PropertyDescriptorCollection, even when nothing
            // is excluded.
            if (null == exclusions || exclusions.Length == 0)
            {
                return new PropertyDescriptorCollection(retVal.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
            }

            foreach (string s in exclusions)
            {
                // An unknown excluded name gives a null descriptor, and removing null from the
                // list changes nothing.
                retVal.Remove(properties[s]);
            }
            return new PropertyDescriptorCollection(retVal.ToArray(typeof(PropertyDescriptor)) as PropertyDescriptor[]);
        }



        #endregion //GetFilteredProperties

        #region GetTagPrefixAttribute

        /// <summary>
        /// Only the first TagPrefixAttribute is returned, so when an assembly declares several
        /// prefixes the rest are ignored here.
        /// </summary>
        private static TagPrefixAttribute GetTagPrefixAttribute(Assembly assembly)
        {
            if (assembly == null)
                return null;

            Attribute[] attributes = assembly.GetCustomAttributes(typeof(System.Web.UI.TagPrefixAttribute), true) as Attribute[];
            if (null != attributes && attributes.Length > 0)
            {
                return attributes[0] as TagPrefixAttribute;
            }
            return null;
        }

        #endregion //GetTagPrefixAttribute

        #region GetTagPrefixForType

        /// <summary>
        /// Prefix resolution order: the designer's reference manager through the target's site,
        /// then the TagPrefixAttribute entries of the assembly that defines objectType; an empty
        /// string comes back when neither gives an answer.
        /// </summary>
        private string GetTagPrefixForType(Type objectType)
        {
            string prefix = "";

            // The site is taken from this.Target, not from objectType, so every lookup goes
            // through the chart's own designer context.
            if (null != ( this.Target as IComponent) && null != (this.Target as IComponent).Site)
                prefix = Helper.GetTagPrefixForTypeAndSite((this.Target as IComponent).Site, objectType);
            if (!string.IsNullOrEmpty(prefix))
                return prefix;

            Assembly assembly = Assembly.GetAssembly(objectType);
            if (assembly == null)
                return prefix;

            Attribute[] attributes = assembly.GetCustomAttributes(typeof(System.Web.UI.TagPrefixAttribute), true) as Attribute[];

            TagPrefixAttribute tagPrefixAttribute = null;

            if (null == attributes || 0 == attributes.Length)
                return prefix;

            // With several prefixes, the one whose NamespaceName equals objectType's namespace is
            // used; if none matches, the loop ends holding the last attribute, and that prefix is
            // returned.
            if (attributes.Length > 1)
            {
                foreach (Attribute attribute in attributes)
                {
                    tagPrefixAttribute = attribute as TagPrefixAttribute;
                    if (null != tagPrefixAttribute && tagPrefixAttribute.NamespaceName == objectType.Namespace)
                        break;
                }
            }
            else
            {
                tagPrefixAttribute = attributes[0] as TagPrefixAttribute;
            }

            if (null != tagPrefixAttribute)
            {
                prefix = tagPrefixAttribute.TagPrefix;
            }
            return prefix;
        }

        #endregion //GetTagPrefixForType

        #region GetTagPrefixForTypeAndSite

        private static string GetTagPrefixForTypeAndSite(ISite site, Type objectType)
        {
            // The reference manager exists only while a designer hosts the control; otherwise null
            // is returned and callers fall back to reflection.
            WebFormsReferenceManager referenceManager = site.GetService(typeof(WebFormsReferenceManager)) as WebFormsReferenceManager;

            if (referenceManager == null)
                return null;
            return referenceManager.GetTagPrefix(objectType);
        }

        #endregion //GetTagPrefixForTypeAndSite

        #region GetTargetNamespaceForType

        private static string GetTargetNamespaceForType(Type objectType)
        {
            return objectType.Namespace;
        }

        #endregion //GetTargetNamespaceForType

        #region GetTypeFromPrefix

        /// <summary>
        /// Maps a prefix and a local tag name to a Type so ProcessXmlData can create list items;
        /// the search stops at the first of these that finds a type: designer site, target
        /// assembly's first prefix, loaded referenced assemblies, all target assembly prefixes.
        /// </summary>
        private Type GetTypeFromPrefix(string prefix, string objectName)
        {
            Type objectType = null;
            
            if (null != (this.Target as IComponent) && null != (this.Target as IComponent).Site)
                objectType = Helper.GetTypeFromPrefixAndSite(prefix, objectName, (this.Target as IComponent).Site);
            // Reaching past this line requires a target, because every later step reads its
            // assembly.
            if (objectType != null || this.Target as IComponent == null)
                return objectType;

            TagPrefixAttribute tagPrefixAttribute = GetTagPrefixAttribute(this.Target.GetType().Assembly);
            if (tagPrefixAttribute != null && tagPrefixAttribute.TagPrefix == prefix)
            {
                // The type name is formed as NamespaceName + "." + objectName, so "Box" under
                // namespace "A.B" becomes "A.B.Box".
                objectType = this.Target.GetType().Assembly.GetType(tagPrefixAttribute.NamespaceName + "." + objectName);
            }

            if (objectType != null)
                return objectType;

            Assembly assembly = this.Target.GetType().Assembly;
            AssemblyName[] assemblies = assembly.GetReferencedAssemblies();
            Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Only referenced assemblies whose token matches the executing assembly's and that are
            // already loaded in the AppDomain are searched; assemblies not yet loaded are never
            // found.
            foreach (AssemblyName assemblyName in assemblies)
            {
                if ( Helper.IsSignedByInfragistics(assemblyName) )
                {

                    foreach (Assembly partialAssembly in allAssemblies)
                    {
                        // Loaded assemblies are matched by their exact full name, including
                        // version, culture and token.
                        if (0 == string.Compare(partialAssembly.FullName, assemblyName.FullName, StringComparison.Ordinal))
                        {
                            tagPrefixAttribute = GetTagPrefixAttribute(partialAssembly);

                            if (null != tagPrefixAttribute)
                            { 
                                if ( 0 == string.Compare(tagPrefixAttribute.TagPrefix, prefix, StringComparison.Ordinal) )
                                {
                                    objectType = partialAssembly.GetType(tagPrefixAttribute.NamespaceName + "." + objectName);
                                    // The break leaves only the inner loop; the check below ends
                                    // the outer loop once a type is found.
                                    break;
                                }
                             
                            }
                        }
                    }

                    if (objectType != null)
                        break;
                }
            }

            if (objectType != null)
                return objectType;

            Attribute[] attributes = assembly.GetCustomAttributes(typeof(System.Web.UI.TagPrefixAttribute), true) as Attribute[];
            if (null == attributes || 0 == attributes.Length)
                return null;

            // Unlike the earlier lookup, which checks only the first attribute, this pass checks
            // every prefix the target assembly declares.
            foreach (Attribute attribute in attributes)
            {
                tagPrefixAttribute = attribute as TagPrefixAttribute;
                if (null != tagPrefixAttribute && tagPrefixAttribute.TagPrefix == prefix)
                {
                    return assembly.GetType(tagPrefixAttribute.NamespaceName + "." + objectName);
                }
            }
            return null;
        }

        private static Type GetTypeFromPrefixAndSite(string prefix, string objectName, ISite site)
        {
            WebFormsReferenceManager referenceManager = site.GetService(typeof(WebFormsReferenceManager)) as WebFormsReferenceManager;

            if (referenceManager == null)
                return null;
            // The reference manager resolves the type from the page's own registered prefixes.
            return referenceManager.GetType(prefix, objectName);
        }

        #endregion //GetTypeFromPrefix

        #region GetNamespaceManager

        /// <summary>
        /// Builds the prefix table for GetXmlDocument. Prefixes of the target's own assembly map to
        /// the empty namespace; each loaded referenced assembly adds the prefix of its first
        /// exported type under "urn:" plus that type's namespace, then its declared prefixes not
        /// yet mapped.
        /// </summary>
        private XmlNamespaceManager GetNamespaceManager()
        {
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(new NameTable());
            string[] assemblyPrefixes = Helper.GetAllAssemblyPrefixes(this.Target.GetType().Assembly);
            if (null != assemblyPrefixes)
            {
                foreach (string prefix in assemblyPrefixes)
                {
                    namespaceManager.AddNamespace(prefix, string.Empty);
                }
            }
            AssemblyName[] assemblies = this.Target.GetType().Assembly.GetReferencedAssemblies();
            Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Public key tokens are compared as ASCII-decoded strings, both here and in
            // IsSignedByInfragistics.
            string infragisticsPublicKeyString = ASCIIEncoding.ASCII.GetString(Helper.InfragisticsPublicKeyBytes);
            foreach (AssemblyName assemblyName in assemblies)
            {
                try
                {
                	byte[] assemblyPublicKeyToken = assemblyName.GetPublicKeyToken();
                	string publicKeyString = String.Empty;
                	// get the value of public key token from bytes
                	if (null != assemblyPublicKeyToken && assemblyPublicKeyToken.Length > 0)
                	{
                		publicKeyString = ASCIIEncoding.ASCII.GetString(assemblyPublicKeyToken);
                	}
                	// An assembly is skipped only when both token strings are non-empty and
                	// differ, so referenced assemblies without a token are still scanned.
                	if (!String.IsNullOrEmpty(publicKeyString) &&
                		!String.IsNullOrEmpty(infragisticsPublicKeyString) &&
                		!infragisticsPublicKeyString.Equals(publicKeyString))
                	{
                		continue;
                	}
                    foreach (Assembly partialAssembly in allAssemblies)
                    {
                        if (0 == string.Compare(partialAssembly.FullName, assemblyName.FullName, StringComparison.Ordinal))
                        {
                            Type[] types = partialAssembly.GetExportedTypes();
                            if (null != types && types.Length > 0)
                            {
                                // If GetTagPrefixForType returns an empty string, this mapping
                                // becomes the default namespace instead of a prefix.
                                namespaceManager.AddNamespace(this.GetTagPrefixForType(types[0]), "urn:" + Helper.GetTargetNamespaceForType(types[0]));
                            }
                            string[] partialPrefixes = Helper.GetAllAssemblyPrefixes(partialAssembly);
                            if (null != partialPrefixes && partialPrefixes.Length > 0)
                            {
                                foreach (string prefix in partialPrefixes)
                                {
                                    // Prefixes that already resolve to a namespace keep their
                                    // first mapping; only unmapped ones get the shared urn.
                                    if (string.IsNullOrEmpty(namespaceManager.LookupNamespace(prefix)))
                                    {
                                        namespaceManager.AddNamespace(prefix, "urn:infragistics.com");
                                    }
                                }
                            }

                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Any exception for one referenced assembly is swallowed inside the loop, so the
            // remaining assemblies are still processed.
            return namespaceManager;
        }

        #endregion //GetNamespaceManager

        #region IsSignedByInfragistics

        /// <summary>
        /// True only when the assembly has a non-empty token whose ASCII string equals that of the
        /// executing assembly's token; a null name or a token read that throws counts as no token.
        /// </summary>
        private static bool IsSignedByInfragistics( AssemblyName assembly )
        {
            if ( null == assembly )
                return false;

            byte [] assemblyPublicKeyToken = null;
            try
            {
                assemblyPublicKeyToken = assembly.GetPublicKeyToken();
            }
            catch ( Exception )
            {
            }

            string publicKeyString = string.Empty;
            // get the value of public key token from bytes
            if (null != assemblyPublicKeyToken && assemblyPublicKeyToken.Length > 0)
            {
                publicKeyString = ASCIIEncoding.ASCII.GetString(assemblyPublicKeyToken);
            }
            return ( publicKeyString.Length > 0 && publicKeyString.Equals(ASCIIEncoding.ASCII.GetString(InfragisticsPublicKeyBytes)) );
        }

        #endregion // IsSignedByInfragistics

        #region ProcessXmlData

        /// <summary>
        /// Applies node to currentObj, recursing through nested properties. With reset and a filter
        /// node, the filtered properties are reset first. Arrays and lists are then filled from
        /// child elements by position; other objects take attributes as property values and child
        /// elements as nested properties.
        /// </summary>
        private void ProcessXmlData(WebControl control, XmlNode node, object currentObj, bool ignoreCase, bool reset, XmlNode filterNode)
        {
            if (null == control || null == node || null == currentObj)
                return;
			
            PropertyDescriptorCollection descriptors = null;

            // Resetting first means a property the template leaves out goes back to its default
            // instead of keeping an earlier value.
            if (reset && null != filterNode)
            {
                descriptors = GetFilteredProperties(currentObj, filterNode);

                if (null != descriptors)
                {
                    foreach (PropertyDescriptor descriptor in descriptors)
                    {
                        // Each property is reset in its own try, so one failing reset does not
                        // stop the others.
                        try
                        {
                            if (descriptor.CanResetValue(currentObj))
                            {
                                descriptor.ResetValue(currentObj);
                            }
                            else
                            {
                                // Resetting Style objects does not work for sub properties like BorderColor.
                                // The owner's Reset method for the style is used instead.
                                if (typeof(System.Web.UI.WebControls.Style).IsAssignableFrom(descriptor.PropertyType))
                                {
                                    // The owner's parameterless method named "Reset" + property
                                    // name, e.g. ResetBorderStyle for BorderStyle, is called if it
                                    // exists; otherwise the style is left alone.
                                    MethodInfo styleReset = currentObj.GetType().GetMethod("Reset" + descriptor.Name, System.Type.EmptyTypes);
                                    if (styleReset != null)
                                    {
                                        styleReset.Invoke(currentObj, null);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            // Arrays keep their length; each child such as Index="2" Value="5" on an int[]
            // converts "5" with the Int32 converter and stores 5 at position 2.
            if ( currentObj is System.Array )
            {
                System.Array arr = (System.Array) currentObj;
                foreach ( XmlNode childNode in node.ChildNodes )
                {
                    if ( childNode != null 
                        && childNode.Attributes != null 
                        && childNode.Attributes[ "Index" ] != null
                        && childNode.Attributes[ "Value" ] != null )
                    {
                        // A non-numeric Index throws from Convert.ToInt32 and an index past the
                        // end throws from SetValue; neither is caught here.
                        int index = Convert.ToInt32( childNode.Attributes[ "Index" ].Value );
                        object val = childNode.Attributes[ "Value" ].Value;
                        TypeConverter converter = TypeDescriptor.GetConverter( arr.GetType().GetElementType()
                            ?? throw new InvalidOperationException());
                        if ( converter.CanConvertFrom( typeof( string ) ) )
                            val = converter.ConvertFromInvariantString( (string) val );
                        arr.SetValue( val, index );
                    }
                }
                return;
            }

            // List items are matched to child elements by position, and the filter node's children
            // are matched by the same position.
            if ( currentObj is IList )
            {
                IList list = (IList) currentObj;
                int count = 0;
                foreach ( XmlNode childNode in node.ChildNodes )
                {
                    if ( childNode != null )
                    {
                        object childValue = null;
                        // Example: a list holding 2 items and a node with 3 children reuses items
                        // 0 and 1 and creates item 2 from the third child's tag.
                        if ( list.Count < count + 1 )
                        {
                            // The collection contains less items than existing in the node
                            // so add childs and intialize them from the template. Initialize the
                            // childs atleast with the types from the template specified by the
                            // node xml tag.
                            //
                            string fullname = childNode.Name;
                            // This default is replaced only when the node name contains a colon.
                            string[] nodeNames = new string[] { this.TagPrefix, childNode.LocalName };
                            // Split on the colon gives prefix and type name, so "pre:Box" yields
                            // ["pre", "Box"]; a tag without a colon uses the target's own prefix.
                            if ( fullname.Length > 0 && fullname.IndexOf( ':' ) > -1 )
                                nodeNames = fullname.Split( new char[] { ':' } );

                            Type childType = this.GetTypeFromPrefix( nodeNames[ 0 ], nodeNames[ 1 ] );
                            if ( childType != null )
                            {
                                // Only types with a public parameterless constructor can be
                                // created; otherwise childValue stays null and the recursive call
                                // below returns at once.
                                ConstructorInfo ci = childType.GetConstructor( Type.EmptyTypes );
                                if ( ci != null )
                                    childValue = ci.Invoke( new object[] { } );

                                if ( childValue != null )
                                {
                                    // A typed Add(childType) overload is preferred over IList.Add,
                                    // so collections with a strongly typed Add method receive the
                                    // item through it.
                                    MethodInfo mi = list.GetType().GetMethod( "Add", new Type[] { childType } );
                                    if ( mi != null )
                                        mi.Invoke( list, new object[] { childValue } );                                    
                                    else
                                        list.Add( childValue );
                                }

                            }
                        }
                        else
                        {
                            childValue = list[ count ];
                        }

                        this.ProcessXmlData( control, childNode, childValue, ignoreCase, reset,
                                ( null != filterNode && filterNode.ChildNodes.Count > count ) ? filterNode.ChildNodes[ count ] : null
                            );
                    }
                    // The counter advances for every child, so list index and filter index stay
                    // aligned with the element positions.
                    count++;
                }
                return;
            }

			// Objects that are neither arrays nor lists are set from attributes.
			if (null == node.Attributes)
				return;

			foreach (XmlAttribute attribute in node.Attributes)
			{
				object propertyOwner = currentObj;
				PropertyDescriptor descriptor = null;

				// A hyphenated name such as "Border-Color" sets Color on the value of currentObj's
				// Border property; names with more than one hyphen are ignored.
				if (attribute.Name.IndexOf('-') > -1)
				{
					string[] descriptorList = attribute.Name.Split('-');
					if (null != descriptorList && descriptorList.Length == 2)
					{
						descriptor = TypeDescriptor.GetProperties(currentObj).Find(descriptorList[0], ignoreCase);
						if (null != descriptor)
						{
							propertyOwner = descriptor.GetValue(currentObj);
							descriptor = TypeDescriptor.GetProperties(propertyOwner).Find(descriptorList[1], ignoreCase);
						}
					}
				}
				else
				{
					descriptor = TypeDescriptor.GetProperties(propertyOwner).Find(attribute.Name, ignoreCase);
				}

				if (null != descriptor)
				{
					// Default values are not applied to the ID of a Control.
					if (!(currentObj is Control) || string.CompareOrdinal(descriptor.Name, "ID") != 0)
					{
						// Skip readonly properties.
						if (!descriptor.IsReadOnly)
						{
							// Values reach properties only when their converter accepts a string
							// or the property is typed object; other attributes are ignored.
							object value = attribute.Value;

							Type descriptorType = descriptor.PropertyType;
							// Properties typed as object take the raw string value.

							if (descriptor.Converter.CanConvertFrom(typeof(string)) || descriptorType == typeof(object))
							{
								if (descriptorType != typeof(object))
								{
									// Invariant-culture conversion keeps numbers and colors
									// independent of the server's locale; a conversion failure
									// here is not caught.
									value = descriptor.Converter.ConvertFromInvariantString((string)value);
								}

								try
								{
									// The descriptor serves as a non-null marker, so properties of
									// non-atomic types are always set.
									object tempValue = descriptor;

									// For atomic value types the current value is read through the getter
									// and the setter is skipped when the value is unchanged.

									if (descriptorType.IsPrimitive || descriptorType.IsEnum || descriptorType == typeof(String)
										|| descriptorType == typeof(Unit) || descriptorType == typeof(Color))
									{
										// Atomic values are compared with the current value:
										// Width="300px" on a width already 300px skips SetValue,
										// so an unchanged value is never written back.
										tempValue = descriptor.GetValue(propertyOwner);

										if (tempValue == null)
										{
											tempValue = value;
										}
										else if (tempValue.Equals(value))
										{
											tempValue = null;
										}
									}

									// Exceptions from reading or setting a property are swallowed,
									// so one bad attribute does not stop the rest of the node.
									if (tempValue != null)
									{
										descriptor.SetValue(propertyOwner, value);
									}
								}
								catch
								{
								}
							}
						}
					}
				}
			}

			// Child elements with neither attributes nor children are skipped, since they carry no
			// values to apply.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				if (childNode.HasChildNodes || (null != childNode.Attributes && childNode.Attributes.Count > 0))
				{
					PropertyDescriptor descriptor = TypeDescriptor.GetProperties(currentObj).Find(childNode.Name, ignoreCase);
					XmlNode match = null;

					// The XPath searches every level below filterNode and takes the first element
					// named like the property, not only direct children.
					if ( null != filterNode && null != filterNode.ChildNodes && null != descriptor )
                        match = filterNode.SelectSingleNode( "descendant::" + descriptor.Name );

					// If we are resetting and there is no filter node for the nested property for
					// which we have a descriptor (which means the xml node doesn't contain any information
					// on the nested property), then we should create a filter node on the fly
					// to indicate that the nested properties are to be reset too.
					//
					if ( null == match && null != descriptor && null != descriptors && null != descriptors[ descriptor.Name ] )
					{
						// Only reached when descriptors is non-null, which requires a filter node,
						// so OwnerDocument exists; the new element is appended to the filter
						// document and stays there after this call.
						match = filterNode.OwnerDocument.CreateElement( descriptor.Name );
						filterNode.AppendChild( match );
						match.Attributes.Append( filterNode.OwnerDocument.CreateAttribute( "AppearanceProperties" ) ).Value = "*";
					}

					// Pass on the filter node.
					if (null != descriptor)
						ProcessXmlData(control, childNode, descriptor.GetValue(currentObj), ignoreCase, reset, match);
				}
			}
		}
		#endregion						
		
		#endregion //Private

		#endregion //Methods
	}
}
