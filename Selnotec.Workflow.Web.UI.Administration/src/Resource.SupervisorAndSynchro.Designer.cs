namespace Selnotec.Workflow.Web.UI.Administration
{
    using System;


    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la recherche des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    internal partial class Resource
    {
        /// <summary>
        ///   Recherche chaîne qui ressemble à Processus = {0}.
        /// </summary>
        internal static string ScoreboardsListProcess
        {
            get
            {
                return ResourceManager.GetString("ScoreboardsListProcess", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Exécutant = {0}.
        /// </summary>
        internal static string ScoreboardsListRequester
        {
            get
            {
                return ResourceManager.GetString("ScoreboardsListRequester", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à requête en cours.
        /// </summary>
        internal static string ScoreboardsListRequestInProgress
        {
            get
            {
                return ResourceManager.GetString("ScoreboardsListRequestInProgress", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à en cours.
        /// </summary>
        internal static string ScoreboardsListRunning
        {
            get
            {
                return ResourceManager.GetString("ScoreboardsListRunning", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à en cours, action en cours.
        /// </summary>
        internal static string ScoreboardsListRunningAction
        {
            get
            {
                return ResourceManager.GetString("ScoreboardsListRunningAction", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à en cours, requêtes en cours.
        /// </summary>
        internal static string ScoreboardsListRunningRequests
        {
            get
            {
                return ResourceManager.GetString("ScoreboardsListRunningRequests", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Tableaux de bord.
        /// </summary>
        internal static string ScoreboardsMenuScoreboards
        {
            get
            {
                return ResourceManager.GetString("ScoreboardsMenuScoreboards", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Êtes-vous sûr de vouloir changer la priorité de cette application ?.
        /// </summary>
        internal static string setApplicationPriorityAlert
        {
            get
            {
                return ResourceManager.GetString("setApplicationPriorityAlert", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Voir les personnes déléguées.
        /// </summary>
        internal static string StaffMembersViewPageTitle
        {
            get
            {
                return ResourceManager.GetString("StaffMembersViewPageTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Statistiques.
        /// </summary>
        internal static string StatisticsHeaderExtraTitle
        {
            get
            {
                return ResourceManager.GetString("StatisticsHeaderExtraTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Générales.
        /// </summary>
        internal static string StatisticsHeaderTitleGeneral
        {
            get
            {
                return ResourceManager.GetString("StatisticsHeaderTitleGeneral", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Fermer.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFooterButtonClose
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFooterButtonClose", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à ville.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyCity
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyCity", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à société.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyCompany
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyCompany", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à pays.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyCountry
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyCountry", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à service.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyDepartment
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyDepartment", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à courriel.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyEmail
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Matricule.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyEmployeeNumber
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyEmployeeNumber", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à type d'employé.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyEmployeeType
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyEmployeeType", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à télécopieur.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyFax
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyFax", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à prénom.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyFirstName
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyFirstName", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à est un membre du groupe.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyIsGroupMember
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyIsGroupMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à est un superviseur.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyIsManager
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyIsManager", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à est un délégué.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyIsStaffMember
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyIsStaffMember", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à titre de fonction.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyJobTitle
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyJobTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à nom de famille.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyLastName
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyLastName", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à cellulaire.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyMobile
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyMobile", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à bureau.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyOffice
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyOffice", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à téléavertisseur.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyPager
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyPager", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à titre personnel.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyPersonalTitle
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyPersonalTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à adresse postale.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyPostalAddress
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyPostalAddress", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à état/région.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyState
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyState", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à numéro de téléphone.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyTelephone
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyTelephone", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à code postal.
        /// </summary>
        internal static string SupervisorScopeQueryHelpFormBodyZipCode
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpFormBodyZipCode", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Aide pour l'édition d'une requête.
        /// </summary>
        internal static string SupervisorScopeQueryHelpHeaderTitle
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpHeaderTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Champs disponibles.
        /// </summary>
        internal static string SupervisorScopeQueryHelpMacrosPanelHeaderAvailableFields
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpMacrosPanelHeaderAvailableFields", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Macros disponibles.
        /// </summary>
        internal static string SupervisorScopeQueryHelpMacrosPanelHeaderAvailableMacros
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpMacrosPanelHeaderAvailableMacros", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Définition des Macros.
        /// </summary>
        internal static string SupervisorScopeQueryHelpMacrosPanelHeaderDefinition
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpMacrosPanelHeaderDefinition", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Requête.
        /// </summary>
        internal static string SupervisorScopeQueryHelpPageTitle
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryHelpPageTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à La requête n&apos;est pas valide dans le répertoire actuel..
        /// </summary>
        internal static string SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryTestJavaScriptAlertInvalidDataSourceQuery", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à La requête est valide!.
        /// </summary>
        internal static string SupervisorScopeQueryTestJavaScriptAlertValidDataSourceQuery
        {
            get
            {
                return ResourceManager.GetString("SupervisorScopeQueryTestJavaScriptAlertValidDataSourceQuery", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Active Directory.
        /// </summary>
        internal static string SynchroConnectorsListActiveDirectory
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListActiveDirectory", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Exchange 2000.
        /// </summary>
        internal static string SynchroConnectorsListExchange2000
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListExchange2000", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Exchange 5.5.
        /// </summary>
        internal static string SynchroConnectorsListExchange5
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListExchange5", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à LDAP.
        /// </summary>
        internal static string SynchroConnectorsListLdap
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListLdap", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Aucun.
        /// </summary>
        internal static string SynchroConnectorsListNone
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à NT.
        /// </summary>
        internal static string SynchroConnectorsListNT
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListNT", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à SCIM 2.
        /// </summary>
        internal static string SynchroConnectorsListScim
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListScim", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Pré-inscription.
        /// </summary>
        internal static string SynchroConnectorsListSelfProvisioning
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListSelfProvisioning", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Texte.
        /// </summary>
        internal static string SynchroConnectorsListText
        {
            get
            {
                return ResourceManager.GetString("SynchroConnectorsListText", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à (La configuration des actions de la synchronisation a probablement changé.).
        /// </summary>
        internal static string SynchroErrorDeletionRule
        {
            get
            {
                return ResourceManager.GetString("SynchroErrorDeletionRule", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Attention!.
        /// </summary>
        internal static string SynchroErrorTitle
        {
            get
            {
                return ResourceManager.GetString("SynchroErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Paramètres additionnels.
        /// </summary>
        internal static string SynchroFormBodyAdditionalParameters
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyAdditionalParameters", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Paramètres additionnels.
        /// </summary>
        internal static string SynchroFormBodyAdditionalParametersField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyAdditionalParametersField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Données à synchroniser.
        /// </summary>
        internal static string SynchroFormBodyDataToSynchronizeField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyDataToSynchronizeField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Connecteur de répertoire.
        /// </summary>
        internal static string SynchroFormBodyDirectoryConnectorField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyDirectoryConnectorField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Utilisateur.
        /// </summary>
        internal static string SynchroFormBodyDirectoryLoginField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyDirectoryLoginField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Chemin.
        /// </summary>
        internal static string SynchroFormBodyFilesPathField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyFilesPathField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Groupes.
        /// </summary>
        internal static string SynchroFormBodyGroups
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroups", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Mode de recherche approfondi.
        /// </summary>
        internal static string SynchroFormBodyGroupsDeepSearchMode
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsDeepSearchMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Mode de recherche approfondi.
        /// </summary>
        internal static string SynchroFormBodyGroupsDeepSearchModeText
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsDeepSearchModeText", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Synchronisation.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Description.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationFieldDescription
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationFieldDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Nom.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationFieldName
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationFieldName", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Identifiant système.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationFieldSystemIdentifier
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationFieldSystemIdentifier", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Type de synchronisation.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationTypeField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationTypeField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Ajout.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationTypeFieldAdd
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationTypeFieldAdd", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Ajout/Mise à jour.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationTypeFieldAddUpdate
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationTypeFieldAddUpdate", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Ajout/Mise à jour/Suppression.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationTypeFieldAddUpdateDelete
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationTypeFieldAddUpdateDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Archivage (Inactivation/Suppression).
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationTypeFieldArchive
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationTypeFieldArchive", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Inactivation.
        /// </summary>
        internal static string SynchroFormBodyGroupsSynchronizationTypeFieldDeactivate
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyGroupsSynchronizationTypeFieldDeactivate", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Fréquence du lancement.
        /// </summary>
        internal static string SynchroFormBodyLaunchingFrequencyField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLaunchingFrequencyField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Chaque jour.
        /// </summary>
        internal static string SynchroFormBodyLaunchingFrequencyFieldDay
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLaunchingFrequencyFieldDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Chaque premier jour du mois.
        /// </summary>
        internal static string SynchroFormBodyLaunchingFrequencyFieldMonth
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLaunchingFrequencyFieldMonth", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Chaque semaine.
        /// </summary>
        internal static string SynchroFormBodyLaunchingFrequencyFieldWeek
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLaunchingFrequencyFieldWeek", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Mode de lancement.
        /// </summary>
        internal static string SynchroFormBodyLaunchingModeField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLaunchingModeField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Automatique.
        /// </summary>
        internal static string SynchroFormBodyLaunchingModeFieldAutomatic
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLaunchingModeFieldAutomatic", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Manuel.
        /// </summary>
        internal static string SynchroFormBodyLaunchingModeFieldManual
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLaunchingModeFieldManual", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Chemin initial.
        /// </summary>
        internal static string SynchroFormBodyLdapPath
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLdapPath", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Chemin LDAP.
        /// </summary>
        internal static string SynchroFormBodyLdapPathField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLdapPathField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Configuration des requêtes pour les groupes.
        /// </summary>
        internal static string SynchroFormBodyLdapQueryGroups
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLdapQueryGroups", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Configuration des requêtes pour les usagers.
        /// </summary>
        internal static string SynchroFormBodyLdapQueryUsers
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyLdapQueryUsers", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Statut des nouveaux usagers.
        /// </summary>
        internal static string SynchroFormBodyNewUserActiveStatusField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyNewUserActiveStatusField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Auto-activation des nouveaux usagers.
        /// </summary>
        internal static string SynchroFormBodyNewUserSelfActivationField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyNewUserSelfActivationField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Attribut contenant le mot de passe.
        /// </summary>
        internal static string SynchroFormBodyPasswordField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyPasswordField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Préfixe accolé devant le nom des groupes à synchroniser.
        /// </summary>
        internal static string SynchroFormBodyPrefixGroupnameField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyPrefixGroupnameField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Préfixe accolé devant le nom des usagers à synchroniser.
        /// </summary>
        internal static string SynchroFormBodyPrefixUsernameField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyPrefixUsernameField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Token SCIM.
        /// </summary>
        internal static string SynchroFormBodyScimToken
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyScimToken", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Séparateur de champs.
        /// </summary>
        internal static string SynchroFormBodySeparatorField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodySeparatorField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à virgule (,) ASCII 0x2C.
        /// </summary>
        internal static string SynchroFormBodySeparatorFieldComma
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodySeparatorFieldComma", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à point-virgule (;) ASCII 0x3B.
        /// </summary>
        internal static string SynchroFormBodySeparatorFieldSemicolon
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodySeparatorFieldSemicolon", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à tabulation ASCII 0x09.
        /// </summary>
        internal static string SynchroFormBodySeparatorFieldTab
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodySeparatorFieldTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Usagers supprimés.
        /// </summary>
        internal static string SynchroFormBodyUserDeletedField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUserDeletedField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Usagers.
        /// </summary>
        internal static string SynchroFormBodyUsers
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsers", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Ville.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptCityField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptCityField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Société.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptCompanyField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptCompanyField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Pays.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptCountryField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptCountryField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Service.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptDepartmentField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptDepartmentField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Nom complet (nom, prénom).
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptDisplayNameField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptDisplayNameField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Autre Nom distinctif.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptDistinctiveNameField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptDistinctiveNameField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Courriel.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptEmailField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptEmailField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Matricule.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptEmployeeNumberField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptEmployeeNumberField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Type d&apos;employé.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptEmployeeTypeField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptEmployeeTypeField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Attribut étendu 1.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptExtendedAttribute1Field
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptExtendedAttribute1Field", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Attribut étendu 2.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptExtendedAttribute2Field
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptExtendedAttribute2Field", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Attribut étendu 3.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptExtendedAttribute3Field
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptExtendedAttribute3Field", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Attribut étendu 4.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptExtendedAttribute4Field
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptExtendedAttribute4Field", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Attribut étendu 5.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptExtendedAttribute5Field
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptExtendedAttribute5Field", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Télécopieur.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptFaxField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptFaxField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Prénom.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptFirstNameField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptFirstNameField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Initiales.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptInitialsField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptInitialsField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Titre de fonction.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptJobTitleField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptJobTitleField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Nom de famille.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptLastNameField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptLastNameField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Chemin LDAP.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptLdapPathField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptLdapPathField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Cellulaire.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptMobileField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptMobileField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Bureau.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptOfficeField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptOfficeField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Téléavertisseur.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptPagerField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptPagerField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Numéro de téléphone.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptPhoneField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptPhoneField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Adresse postale.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptPostalAddressField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptPostalAddressField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Code postal.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptPostalCodeField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptPostalCodeField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à État/Région.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptStateAreaField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptStateAreaField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Identifiant système.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptSystemIdentifierField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptSystemIdentifierField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Titre personnel.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptTitleField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptTitleField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Nom d&apos;utilisateur.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchOptUserNameField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchOptUserNameField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Synchronisation.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchronizationField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchronizationField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Type de synchronisation.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchronizationTypeField
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchronizationTypeField", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Ajout.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchronizationTypeFieldAdd
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchronizationTypeFieldAdd", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Ajout/Mise à jour.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchronizationTypeFieldAddUpdate
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchronizationTypeFieldAddUpdate", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Ajout/Mise à jour/Suppression.
        /// </summary>
        internal static string SynchroFormBodyUsersSynchronizationTypeFieldAddUpdateDelete
        {
            get
            {
                return ResourceManager.GetString("SynchroFormBodyUsersSynchronizationTypeFieldAddUpdateDelete", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Statistiques.
        /// </summary>
        internal static string SynchroHeaderExtraTitle
        {
            get
            {
                return ResourceManager.GetString("SynchroHeaderExtraTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Nouvelle synchronisation.
        /// </summary>
        internal static string SynchroHeaderTitleNewSynchro
        {
            get
            {
                return ResourceManager.GetString("SynchroHeaderTitleNewSynchro", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Formulaire de synchronisation.
        /// </summary>
        internal static string SynchroHeaderTitleSynchroForm
        {
            get
            {
                return ResourceManager.GetString("SynchroHeaderTitleSynchroForm", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Liste des synchronisations.
        /// </summary>
        internal static string SynchroHeaderTitleSynchroList
        {
            get
            {
                return ResourceManager.GetString("SynchroHeaderTitleSynchroList", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Connecteur.
        /// </summary>
        internal static string SynchroListBodyCellHeaderConnector
        {
            get
            {
                return ResourceManager.GetString("SynchroListBodyCellHeaderConnector", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Nom du répertoire.
        /// </summary>
        internal static string SynchroListBodyCellHeaderDirectoryName
        {
            get
            {
                return ResourceManager.GetString("SynchroListBodyCellHeaderDirectoryName", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Aucun répertoire.
        /// </summary>
        internal static string SynchroListHeaderSynchronizedDirectoriesFound_0
        {
            get
            {
                return ResourceManager.GetString("SynchroListHeaderSynchronizedDirectoriesFound_0", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à  répertoire trouvé.
        /// </summary>
        internal static string SynchroListHeaderSynchronizedDirectoriesFound_1
        {
            get
            {
                return ResourceManager.GetString("SynchroListHeaderSynchronizedDirectoriesFound_1", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à  répertoires trouvés.
        /// </summary>
        internal static string SynchroListHeaderSynchronizedDirectoriesFound_N
        {
            get
            {
                return ResourceManager.GetString("SynchroListHeaderSynchronizedDirectoriesFound_N", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Journal.
        /// </summary>
        internal static string SynchroMenuLogHistory
        {
            get
            {
                return ResourceManager.GetString("SynchroMenuLogHistory", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Nouvelle synchronisation.
        /// </summary>
        internal static string SynchroMenuNewSynchro
        {
            get
            {
                return ResourceManager.GetString("SynchroMenuNewSynchro", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Liste des synchronisations.
        /// </summary>
        internal static string SynchroMenuSynchroList
        {
            get
            {
                return ResourceManager.GetString("SynchroMenuSynchroList", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Synchronisation.
        /// </summary>
        internal static string SynchronizationErrorTitle
        {
            get
            {
                return ResourceManager.GetString("SynchronizationErrorTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Aucune action.
        /// </summary>
        internal static string SynchronizationListHeaderActionFound_0
        {
            get
            {
                return ResourceManager.GetString("SynchronizationListHeaderActionFound_0", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à  action trouvée.
        /// </summary>
        internal static string SynchronizationListHeaderActionFound_1
        {
            get
            {
                return ResourceManager.GetString("SynchronizationListHeaderActionFound_1", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à  actions trouvées.
        /// </summary>
        internal static string SynchronizationListHeaderActionFound_N
        {
            get
            {
                return ResourceManager.GetString("SynchronizationListHeaderActionFound_N", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Aucun fichier.
        /// </summary>
        internal static string SynchronizationListHeaderFilesFound_0
        {
            get
            {
                return ResourceManager.GetString("SynchronizationListHeaderFilesFound_0", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à  fichier trouvé.
        /// </summary>
        internal static string SynchronizationListHeaderFilesFound_1
        {
            get
            {
                return ResourceManager.GetString("SynchronizationListHeaderFilesFound_1", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à  fichiers trouvés.
        /// </summary>
        internal static string SynchronizationListHeaderFilesFound_N
        {
            get
            {
                return ResourceManager.GetString("SynchronizationListHeaderFilesFound_N", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Journaux.
        /// </summary>
        internal static string SynchronizationLogHeaderExtraTitle
        {
            get
            {
                return ResourceManager.GetString("SynchronizationLogHeaderExtraTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Liste des journaux.
        /// </summary>
        internal static string SynchronizationLogHeaderList
        {
            get
            {
                return ResourceManager.GetString("SynchronizationLogHeaderList", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Réaffichage de la page..
        /// </summary>
        internal static string SynchronizationLogRefresh
        {
            get
            {
                return ResourceManager.GetString("SynchronizationLogRefresh", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Attention!.
        /// </summary>
        internal static string SynchronizationWarningTitle
        {
            get
            {
                return ResourceManager.GetString("SynchronizationWarningTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Fermer.
        /// </summary>
        internal static string SynchroOutputCloseButton
        {
            get
            {
                return ResourceManager.GetString("SynchroOutputCloseButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Sortie du journal de la synchronisation.
        /// </summary>
        internal static string SynchroOutputTitle
        {
            get
            {
                return ResourceManager.GetString("SynchroOutputTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à THE.
        /// </summary>
        internal static string the
        {
            get
            {
                return ResourceManager.GetString("the", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Rapports.
        /// </summary>
        internal static string TitleReportWindows
        {
            get
            {
                return ResourceManager.GetString("TitleReportWindows", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Impossible de charger le fichier de configuration des items de menu personnalisés.
        /// </summary>
        internal static string TocCustomMenuCustomMenuFileLoadError
        {
            get
            {
                return ResourceManager.GetString("TocCustomMenuCustomMenuFileLoadError", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Le format du fichier xml des items de menu personnalisés n&apos;est pas valide.
        /// </summary>
        internal static string TocCustomMenuIncorrectXMLFormat
        {
            get
            {
                return ResourceManager.GetString("TocCustomMenuIncorrectXMLFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Synchronisations.
        /// </summary>
        internal static string TocDirectoriesPanel
        {
            get
            {
                return ResourceManager.GetString("TocDirectoriesPanel", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Délégation.
        /// </summary>
        internal static string TocDirectoriesPanelDelegation
        {
            get
            {
                return ResourceManager.GetString("TocDirectoriesPanelDelegation", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Répertoires.
        /// </summary>
        internal static string TocDirectoriesPanelDirectories
        {
            get
            {
                return ResourceManager.GetString("TocDirectoriesPanelDirectories", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Groupes.
        /// </summary>
        internal static string TocDirectoriesPanelGroups
        {
            get
            {
                return ResourceManager.GetString("TocDirectoriesPanelGroups", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Synchronisation.
        /// </summary>
        internal static string TocDirectoriesPanelSynchronization
        {
            get
            {
                return ResourceManager.GetString("TocDirectoriesPanelSynchronization", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Utilisateurs.
        /// </summary>
        internal static string TocDirectoriesPanelUsers
        {
            get
            {
                return ResourceManager.GetString("TocDirectoriesPanelUsers", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Informations.
        /// </summary>
        internal static string TocGlobalInfoPanel
        {
            get
            {
                return ResourceManager.GetString("TocGlobalInfoPanel", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Applications.
        /// </summary>
        internal static string TocGlobalInfoPanelApplications
        {
            get
            {
                return ResourceManager.GetString("TocGlobalInfoPanelApplications", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche chaîne qui ressemble à Catégories.
        /// </summary>
        internal static string TocGlobalInfoPanelCategories
        {
            get
            {
                return ResourceManager.GetString("TocGlobalInfoPanelCategories", resourceCulture);
            }
        }
    }
}
