/*
 * Looks up localized error texts by key from one embedded resource set, through static properties
 * that other classes read when they build exception and log messages. Each property calls
 * GetString on a ResourceManager that is created on first use and cached in ResourceMan, passing
 * ResourceCulture as the lookup culture. Both fields are static, so setting Culture changes the
 * culture for every later lookup made through this class, by any caller. Property names do not
 * always match the resource keys they read, so check the key at the getter itself.
 */
namespace Selnotec.Workflow.Applications.Web.Services.XmlToDatabase {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, comme ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ResourceStrings {
        
        /// <summary>
        /// Holds the cached manager. It stays null until the ResourceManager getter first runs, and
        /// that getter is the only code in this class that assigns it.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceMan;
        
        /// <summary>
        /// Culture passed to every GetString call. While it is null, ResourceManager falls back to
        /// the current thread's CurrentUICulture.
        /// </summary>
        internal static global::System.Globalization.CultureInfo ResourceCulture;
        
        /// <summary>
        /// The constructor does nothing: every lookup goes through static members, so no instance
        /// is needed to read a string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourceStrings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(ResourceMan, null)) {
                    // The base name and this class's assembly tell the manager which embedded
                    // resource set to load. If no matching resource exists, the
                    // MissingManifestResourceException is thrown by the first GetString call, not
                    // by this constructor.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Selnotec.Workflow.Applications.Web.Services.XmlToDatabase.bb", typeof(ResourceStrings).Assembly);
                    ResourceMan = temp;
                }
                // Calls after the first skip construction and return this cached instance.
                return ResourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return ResourceCulture;
            }
            set {
                // The field is static, so the new culture applies to lookups from all threads, not
                // only the caller's.
                ResourceCulture = value;
            }
        }
        
        internal static string Message01 {
            get {
                // Reads key "ErrorCommitFailed". GetString returns null when the key is absent
                // from the resolved culture and all its fallbacks.
                return ResourceManager.GetString("ErrorCommitFailed", ResourceCulture);
            }
        }
        
        internal static string Message02 {
            get {
                return ResourceManager.GetString("ErrorCommitFailed2", ResourceCulture);
            }
        }
        
        internal static string Message03 {
            get {
                return ResourceManager.GetString("ErrorCommitFailed3", ResourceCulture);
            }
        }
        
        internal static string LogWriteFailed {
            get {
                // ServiceController.WriteLog builds its exception message as this text followed
                // directly by e.Message, with nothing inserted between them.
                return ResourceManager.GetString("ErrorWriteLog", ResourceCulture);
            }
        }
        
        internal static string Message04 {
            get {
                return ResourceManager.GetString("ErrorFilePath", ResourceCulture);
            }
        }
        
        internal static string Message05 {
            get {
                return ResourceManager.GetString("ErrGiven2XMLToDatabase", ResourceCulture);
            }
        }
        
        internal static string Message06 {
            get {
                return ResourceManager.GetString("ErrorNotAdded", ResourceCulture);
            }
        }
        
        internal static string Message07 {
            get {
                return ResourceManager.GetString("ErrorNotAdded2", ResourceCulture);
            }
        }
        
        internal static string Message08 {
            get {
                return ResourceManager.GetString("ErrorNotAdded3", ResourceCulture);
            }
        }
        
        internal static string MissingPlaceholderError {
            get {
                // ReplaceFieldsWithDataContextfields passes this text to String.Format with the
                // unknown field name as {0}. If the key is absent and this returns null,
                // String.Format throws ArgumentNullException.
                return ResourceManager.GetString("VariableFieldNotFound", ResourceCulture);
            }
        }
        
        internal static string Message09 {
            get {
                return ResourceManager.GetString("ErrorNotAdded4", ResourceCulture);
            }
        }
        
        internal static string Message10 {
            get {
                return ResourceManager.GetString("ErrorNotAdded5", ResourceCulture);
            }
        }
        
        internal static string Message11 {
            get {
                return ResourceManager.GetString("ErrorNotAdded6", ResourceCulture);
            }
        }
        
        internal static string Message12 {
            get {
                return ResourceManager.GetString("ErrorNotAdded7", ResourceCulture);
            }
        }
        
        internal static string DateParseError {
            get {
                // ParseStringDatetimeISO formats this text with the input that failed to parse as
                // {0}, after logging the underlying exception.
                return ResourceManager.GetString("ErrorNotValidDateFormat", ResourceCulture);
            }
        }
        
        internal static string Message13 {
            get {
                return ResourceManager.GetString("ErrorNotUpdated", ResourceCulture);
            }
        }
        
        internal static string Message14 {
            get {
                return ResourceManager.GetString("ErrorNotUpdated2", ResourceCulture);
            }
        }
        
        internal static string Message15 {
            get {
                return ResourceManager.GetString("ErrorNotUpdated3", ResourceCulture);
            }
        }
        
        internal static string Message16 {
            get {
                return ResourceManager.GetString("ErrorNotUpdated4", ResourceCulture);
            }
        }
        
        internal static string NumericParseError {
            get {
                // ParseStringNumeric formats this text the same way, with the numeric text that
                // failed to parse as {0}.
                return ResourceManager.GetString("ErrorNotValidNumericFormat", ResourceCulture);
            }
        }
        
        internal static string Message17 {
            get {
                return ResourceManager.GetString("ErrorNotUpdated5", ResourceCulture);
            }
        }
        
        internal static string Message18 {
            get {
                return ResourceManager.GetString("ErrorNotUpdated6", ResourceCulture);
            }
        }
        
        internal static string Message19 {
            get {
                return ResourceManager.GetString("ErrorRollbackFailed3", ResourceCulture);
            }
        }
        
        internal static string Message20 {
            get {
                return ResourceManager.GetString("ErrorXsNumericConvert", ResourceCulture);
            }
        }
    }
}
