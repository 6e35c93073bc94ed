namespace Selnotec.Workflow.Applications.SendMessage {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selnotec.Workflow.Applications.SendMessage.Resource", typeof(Resource).Assembly);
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
        ///   Recherche une chaîne localisée semblable à Context is empty.
        /// </summary>
        internal static string ErrorContextEmpty {
            get {
                return ResourceManager.GetString("ErrorContextEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cannot open log file..
        /// </summary>
        internal static string ErrorLogFileOpen {
            get {
                return ResourceManager.GetString("ErrorLogFileOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The AccountSid parameter is required..
        /// </summary>
        internal static string ErrorParameterAccountSidMissing {
            get {
                return ResourceManager.GetString("ErrorParameterAccountSidMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The AuthToken parameter is required..
        /// </summary>
        internal static string ErrorParameterAuthTokenMissing {
            get {
                return ResourceManager.GetString("ErrorParameterAuthTokenMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The Body or BodyPath parameters are required..
        /// </summary>
        internal static string ErrorParameterBodyMissing {
            get {
                return ResourceManager.GetString("ErrorParameterBodyMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The From parameter is required..
        /// </summary>
        internal static string ErrorParameterFromMissing {
            get {
                return ResourceManager.GetString("ErrorParameterFromMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The To parameter is required..
        /// </summary>
        internal static string ErrorParameterToMissing {
            get {
                return ResourceManager.GetString("ErrorParameterToMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Web.config file is missing..
        /// </summary>
        internal static string ErrorWebConfigMissing {
            get {
                return ResourceManager.GetString("ErrorWebConfigMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The specified API URL is badly formatted..
        /// </summary>
        internal static string ErrorWebConfigParameterApiUrlInvalid {
            get {
                return ResourceManager.GetString("ErrorWebConfigParameterApiUrlInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The API Service URL parameter is required. For Twilio it look like: https://api.twilio.com/.
        /// </summary>
        internal static string ErrorWebConfigParameterApiUrlMissing {
            get {
                return ResourceManager.GetString("ErrorWebConfigParameterApiUrlMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à The Provider parameter is required..
        /// </summary>
        internal static string ErrorWebConfigParameterProviderMissing {
            get {
                return ResourceManager.GetString("ErrorWebConfigParameterProviderMissing", resourceCulture);
            }
        }
    }
}
