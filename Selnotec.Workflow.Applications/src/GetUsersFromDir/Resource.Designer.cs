namespace Selnotec.Workflow.Applications.GetUsersFromDir {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selnotec.Workflow.Applications.GetUsersFromDir.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Context empty.
        /// </summary>
        internal static string ErrorContextEmpty {
            get {
                return ResourceManager.GetString("ErrorContextEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Directory Default not exist.
        /// </summary>
        internal static string ErrorDefaultDirectory {
            get {
                return ResourceManager.GetString("ErrorDefaultDirectory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Direcory not exist.
        /// </summary>
        internal static string ErrorDirectoryNotExist {
            get {
                return ResourceManager.GetString("ErrorDirectoryNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Error in function GetUsersFromDir.
        /// </summary>
        internal static string ErrorGetUsersFromDir {
            get {
                return ResourceManager.GetString("ErrorGetUsersFromDir", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parameter {0}: failed to replace {1}.
        /// </summary>
        internal static string ErrorReservedParametersBegin_1 {
            get {
                return ResourceManager.GetString("ErrorReservedParametersBegin_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parameter {0}: failed to replace {1},.
        /// </summary>
        internal static string ErrorReservedParametersBegin_N {
            get {
                return ResourceManager.GetString("ErrorReservedParametersBegin_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parameter {0}: {1} extra character at end.
        /// </summary>
        internal static string ErrorReservedParametersEnd_1 {
            get {
                return ResourceManager.GetString("ErrorReservedParametersEnd_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Parameter {0}: {1} extra characters at end.
        /// </summary>
        internal static string ErrorReservedParametersEnd_N {
            get {
                return ResourceManager.GetString("ErrorReservedParametersEnd_N", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Too many record returned.
        /// </summary>
        internal static string ErrorTooManyRecords {
            get {
                return ResourceManager.GetString("ErrorTooManyRecords", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Too many value returned by query.
        /// </summary>
        internal static string ErrorTooManyValues {
            get {
                return ResourceManager.GetString("ErrorTooManyValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Context xml empty.
        /// </summary>
        internal static string ErrorXmlContextEmpty {
            get {
                return ResourceManager.GetString("ErrorXmlContextEmpty", resourceCulture);
            }
        }
    }
}
