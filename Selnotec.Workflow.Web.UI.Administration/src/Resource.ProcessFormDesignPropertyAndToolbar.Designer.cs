namespace Selnotec.Workflow.Web.UI.Administration
{
    using System;

    internal partial class Resource
    {
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez une &lt;macro&gt;.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueMacroInputLabel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueMacroInputLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à ---.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueMacroInputOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueMacroInputOptionEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez une valeur.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueTextInputLabel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueTextInputLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur &quot;{0}&quot; invalide pour le format choisi (dd-mm-yyyy).
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueTextValidationInvalidDateTimeMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueTextValidationInvalidDateTimeMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur &quot;{0}&quot; invalide pour le format choisi.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueTextValidationInvalidNumericMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyDataMappingTabDefaultValueTextValidationInvalidNumericMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionnez un format.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputLabel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:c}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionCurrency {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionCurrency", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:dd/mm/yyyy HH:mm}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionDateTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionDateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à ---.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:F}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionFullDateTimeLongTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionFullDateTimeLongTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:f}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionFullDateTimeShortTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionFullDateTimeShortTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:G}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionGeneralDateTimeLongTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionGeneralDateTimeLongTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:g}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionGeneralDateTimeShortTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionGeneralDateTimeShortTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:n}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionInteger {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionInteger", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:D}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionLongDate {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionLongDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:T}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionLongTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionLongTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:M}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionMonthDay {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionMonthDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:#.00}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionNumeric {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionNumeric", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:R}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionRFC1123 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionRFC1123", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:o}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionRoundTripDateTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionRoundTripDateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:d}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionShortDate {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionShortDate", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:t}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionShortTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionShortTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:s}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionSortableDateTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionSortableDateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Texte simple.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionText {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionText", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:U}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionUniversalFullDateTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionUniversalFullDateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:u}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionUniversalSortableDateTime {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionUniversalSortableDateTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0:Y}.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyFormatInputOptionYearMonth {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyFormatInputOptionYearMonth", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez un identifiant.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyIdInputLabel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyIdInputLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez entrer un identifiant.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyIdMessageEnterIdentifier {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyIdMessageEnterIdentifier", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;identifiant &quot;.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyIdMessageIdentifierHasAlreadyBeenAssigned1 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyIdMessageIdentifierHasAlreadyBeenAssigned1", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à &quot; a déjà été affecté.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyIdMessageIdentifierHasAlreadyBeenAssigned2 {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyIdMessageIdentifierHasAlreadyBeenAssigned2", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Un identifiant doit débuter par une lettre (A-Z / a-z) ou un underscore (_).
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyIdMessageIdentifierMustStartWithLetter {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyIdMessageIdentifierMustStartWithLetter", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez entrer un identifiant valide.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyIdMessagePleaseEnterValidIdentifier {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyIdMessagePleaseEnterValidIdentifier", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mode avancé.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutAdvancedModeTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutAdvancedModeTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gras.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutBoldBtnTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutBoldBtnTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personnalisé.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutColorDialogCustomColorB {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutColorDialogCustomColorB", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personnalisé.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutColorDialogCustomColorG {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutColorDialogCustomColorG", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personnalisé.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutColorDialogCustomColorR {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutColorDialogCustomColorR", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Personnalisé.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutColorDialogCustomColorRGB {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutColorDialogCustomColorRGB", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ok.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutColorDialogOkBtnCaption {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutColorDialogOkBtnCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Couleurs récentes.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutColorDialogRecentColors {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutColorDialogRecentColors", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Réinitialiser.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutColorDialogResetBtnCaption {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutColorDialogResetBtnCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Couleur du texte.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutColorDialogTextColor {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutColorDialogTextColor", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez une valeur (ex: 15px, 2em, 10%, etc). Utilisez la touche tabulation pour appliquer les changements..
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutHeightInputTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutHeightInputTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Italique.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutItalicBtnTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutItalicBtnTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez une valeur (ex: 15px, 2em, 10%, etc). Utilisez la touche tabulation pour appliquer les changements..
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutMarginTopInputTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutMarginTopInputTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Couleur du texte.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutTextColorBtnTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutTextColorBtnTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Souligner.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutUnderlineBtnTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutUnderlineBtnTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez une valeur (ex: 15px, 2em, 10%, etc). Utilisez la touche tabulation pour appliquer les changements..
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyLayoutWidthInputTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyLayoutWidthInputTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez une infobulle.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyTooltipInputLabel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyTooltipInputLabel", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez entrer une infobulle.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyTooltipMessageEnterTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyTooltipMessageEnterTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur s&apos;est produite lors de la mise à jour des données du workflow.
        /// </summary>
        internal static string ProcessFormDesignJavascriptPropertyUpdateWorkflowActivityParamError {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptPropertyUpdateWorkflowActivityParamError", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        internal static string ProcessFormDesignJavascriptSaveAsToolButtonCancel {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptSaveAsToolButtonCancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ok.
        /// </summary>
        internal static string ProcessFormDesignJavascriptSaveAsToolButtonOk {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptSaveAsToolButtonOk", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Entrez le nom de l&apos;outil.
        /// </summary>
        internal static string ProcessFormDesignJavascriptSaveAsToolMessage {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptSaveAsToolMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom de l&apos;outil.
        /// </summary>
        internal static string ProcessFormDesignJavascriptSaveAsToolName {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptSaveAsToolName", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarder sous.
        /// </summary>
        internal static string ProcessFormDesignJavascriptSaveAsToolTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptSaveAsToolTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Type d&apos;outil.
        /// </summary>
        internal static string ProcessFormDesignJavascriptSaveAsToolTools {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptSaveAsToolTools", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à ---.
        /// </summary>
        internal static string ProcessFormDesignJavascriptSaveAsToolToolsOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptSaveAsToolToolsOptionEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous avez modifié le formulaire. Voulez-vous sauvegarder les changements ?.
        /// </summary>
        internal static string ProcessFormDesignJavascriptSaveConfirmation {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptSaveConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Agrandir / Rétrécir.
        /// </summary>
        internal static string ProcessFormDesignJavascriptShrinkButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptShrinkButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Champ : &quot;.
        /// </summary>
        internal static string ProcessFormDesignJavascriptTooltipPrefixFieldId {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptTooltipPrefixFieldId", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à En-tête : &quot;.
        /// </summary>
        internal static string ProcessFormDesignJavascriptTooltipPrefixHeaderTitleId {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptTooltipPrefixHeaderTitleId", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rangée : &quot;.
        /// </summary>
        internal static string ProcessFormDesignJavascriptTooltipPrefixRowId {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptTooltipPrefixRowId", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Section : &quot;.
        /// </summary>
        internal static string ProcessFormDesignJavascriptTooltipPrefixSectionId {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptTooltipPrefixSectionId", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous modifié le formulaire sans le sauvegarder. Les changements seront perdus..
        /// </summary>
        internal static string ProcessFormDesignJavascriptUnsavedForm {
            get {
                return ResourceManager.GetString("ProcessFormDesignJavascriptUnsavedForm", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avez-vous sauvé les changements apportés à ce formulaire ? Si vous créez un nouveau formulaire, les changements vont être perdus. Souhaitez-vous poursuivre la création d&apos;un nouveau formulaire ?.
        /// </summary>
        internal static string ProcessFormDesignNewFormConfirmation {
            get {
                return ResourceManager.GetString("ProcessFormDesignNewFormConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Avez-vous sauvé les changements apportés à ce formulaire ? Si vous créez un nouveau formulaire à partir du modèle en cours d&apos;utilisation, les changements vont être perdus. Souhaitez-vous poursuivre la création d&apos;un nouveau formulaire à partir de ce modèle ?.
        /// </summary>
        internal static string ProcessFormDesignNewFormTemplateConfirmation {
            get {
                return ResourceManager.GetString("ProcessFormDesignNewFormTemplateConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gestion des formulaires.
        /// </summary>
        internal static string ProcessFormDesignPageTitle {
            get {
                return ResourceManager.GetString("ProcessFormDesignPageTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarder.
        /// </summary>
        internal static string ProcessFormDesignSaveForm {
            get {
                return ResourceManager.GetString("ProcessFormDesignSaveForm", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur s&apos;est produite lors de la sauvegarde du formulaire. Veuillez appeler le support technique..
        /// </summary>
        internal static string ProcessFormDesignSaveFormError {
            get {
                return ResourceManager.GetString("ProcessFormDesignSaveFormError", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau.
        /// </summary>
        internal static string ProcessFormDesignToolbarAddButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarAddButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comportement.
        /// </summary>
        internal static string ProcessFormDesignToolbarBehaviourButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarBehaviourButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Comportement.
        /// </summary>
        internal static string ProcessFormDesignToolbarBehaviourButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarBehaviourButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commenter/décommenter.
        /// </summary>
        internal static string ProcessFormDesignToolbarCommentUncommentButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarCommentUncommentButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mapping de données.
        /// </summary>
        internal static string ProcessFormDesignToolbarDataMappingButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarDataMappingButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mapping de données.
        /// </summary>
        internal static string ProcessFormDesignToolbarDataMappingButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarDataMappingButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        internal static string ProcessFormDesignToolbarDeleteButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarDeleteButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dupliquer.
        /// </summary>
        internal static string ProcessFormDesignToolbarDuplicateButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarDuplicateButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise en forme.
        /// </summary>
        internal static string ProcessFormDesignToolbarFormatButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarFormatButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise en forme.
        /// </summary>
        internal static string ProcessFormDesignToolbarFormatButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarFormatButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Configuration du formulaire.
        /// </summary>
        internal static string ProcessFormDesignToolbarFormConfigurationButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarFormConfigurationButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant.
        /// </summary>
        internal static string ProcessFormDesignToolbarIdButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarIdButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant.
        /// </summary>
        internal static string ProcessFormDesignToolbarIdButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarIdButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise en page.
        /// </summary>
        internal static string ProcessFormDesignToolbarLayoutButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarLayoutButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise en page.
        /// </summary>
        internal static string ProcessFormDesignToolbarLayoutButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarLayoutButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mise en page.
        /// </summary>
        internal static string ProcessFormDesignToolbarLayoutShortcutButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarLayoutShortcutButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commencer un nouveau formulaire.
        /// </summary>
        internal static string ProcessFormDesignToolbarNewButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarNewButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Commencer un nouveau formulaire.
        /// </summary>
        internal static string ProcessFormDesignToolbarNewFormButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarNewFormButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer la grille du formulaire.
        /// </summary>
        internal static string ProcessFormDesignToolbarPrintFormButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarPrintFormButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rétablir.
        /// </summary>
        internal static string ProcessFormDesignToolbarRedoButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarRedoButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarder sous.
        /// </summary>
        internal static string ProcessFormDesignToolbarSaveAsToolButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarSaveAsToolButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarder.
        /// </summary>
        internal static string ProcessFormDesignToolbarSaveButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarSaveButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sauvegarder le formulaire.
        /// </summary>
        internal static string ProcessFormDesignToolbarSaveFormButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarSaveFormButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Styles.
        /// </summary>
        internal static string ProcessFormDesignToolbarStylesButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarStylesButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Styles.
        /// </summary>
        internal static string ProcessFormDesignToolbarStylesButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarStylesButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Principale.
        /// </summary>
        internal static string ProcessFormDesignToolbarStylesMainOptionDefault {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarStylesMainOptionDefault", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à ---.
        /// </summary>
        internal static string ProcessFormDesignToolbarStylesOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarStylesOptionEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Outils.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Outils.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Outils personnalisés.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsMainOptionCustomFields {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsMainOptionCustomFields", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Outils personnalisés.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsMainOptionCustomSections {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsMainOptionCustomSections", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Champs standards.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsMainOptionDefaultFields {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsMainOptionDefaultFields", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sections standards.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsMainOptionDefaultSections {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsMainOptionDefaultSections", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Formulaires personnalisés.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsMainOptionForms {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsMainOptionForms", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Champs divers.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsMainOptionOtherFields {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsMainOptionOtherFields", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sections spécifiques.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsMainOptionOtherSections {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsMainOptionOtherSections", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à ---.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsOptionEmpty {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsOptionEmpty", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Champs.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsOptionFields {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsOptionFields", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gérer les outils personnalisés.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsOptionManageCustomTools {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsOptionManageCustomTools", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sections.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsOptionSections {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsOptionSections", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sélectionné.
        /// </summary>
        internal static string ProcessFormDesignToolbarToolsOptionSelected {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarToolsOptionSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à ASP.NET.
        /// </summary>
        internal static string ProcessFormDesignToolbarTooltipAspNet {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarTooltipAspNet", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bouton.
        /// </summary>
        internal static string ProcessFormDesignToolbarTooltipButton {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarTooltipButton", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Bouton.
        /// </summary>
        internal static string ProcessFormDesignToolbarTooltipButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarTooltipButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Design.
        /// </summary>
        internal static string ProcessFormDesignToolbarTooltipDesign {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarTooltipDesign", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à JavaScript.
        /// </summary>
        internal static string ProcessFormDesignToolbarTooltipJavaScript {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarTooltipJavaScript", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à HTML.
        /// </summary>
        internal static string ProcessFormDesignToolbarTooltipSource {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarTooltipSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        internal static string ProcessFormDesignToolbarUndoButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarUndoButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affichage du workflow.
        /// </summary>
        internal static string ProcessFormDesignToolbarWorkflowViewButtonTooltip {
            get {
                return ResourceManager.GetString("ProcessFormDesignToolbarWorkflowViewButtonTooltip", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous êtes sur le point de supprimer cette donnée du workflow. Voulez-vous poursuivre ?.
        /// </summary>
        internal static string ProcessFormDesignUpdateActivityParamDeleteConfirmation {
            get {
                return ResourceManager.GetString("ProcessFormDesignUpdateActivityParamDeleteConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cet identifiant de données est déjà utilisé dans ce formulaire. Veuillez sélectionner un autre identifiant.
        /// </summary>
        internal static string ProcessFormDesignUpdateActivityParamErrorDataAlreadyInUse {
            get {
                return ResourceManager.GetString("ProcessFormDesignUpdateActivityParamErrorDataAlreadyInUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cet identifiant de données n&apos;existe plus dans le workflow.
        /// </summary>
        internal static string ProcessFormDesignUpdateActivityParamErrorDataDoesNotExists {
            get {
                return ResourceManager.GetString("ProcessFormDesignUpdateActivityParamErrorDataDoesNotExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cet identifiant de données existe déjà dans le workflow.
        /// </summary>
        internal static string ProcessFormDesignUpdateActivityParamErrorDataExists {
            get {
                return ResourceManager.GetString("ProcessFormDesignUpdateActivityParamErrorDataExists", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Valeur invalide pour le type de donnee choisi.
        /// </summary>
        internal static string ProcessFormDesignUpdateActivityParamErrorDataInvalidDataType {
            get {
                return ResourceManager.GetString("ProcessFormDesignUpdateActivityParamErrorDataInvalidDataType", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;identifiant de la donnée ne doit pas dépasser 50 caractères.
        /// </summary>
        internal static string ProcessFormDesignUpdateActivityParamErrorDataNameLength {
            get {
                return ResourceManager.GetString("ProcessFormDesignUpdateActivityParamErrorDataNameLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cette donnée de workflow ne peut pas être supprimé parce que des activités (démarrage, étape ...) de ce workflow en cours d&apos;instance l&apos;utilisent..
        /// </summary>
        internal static string ProcessFormDesignUpdateActivityParamErrorDeleteDataImpossible {
            get {
                return ResourceManager.GetString("ProcessFormDesignUpdateActivityParamErrorDeleteDataImpossible", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à ASP.NET.
        /// </summary>
        internal static string ProcessFormDesignViewAspNet {
            get {
                return ResourceManager.GetString("ProcessFormDesignViewAspNet", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Design.
        /// </summary>
        internal static string ProcessFormDesignViewDesign {
            get {
                return ResourceManager.GetString("ProcessFormDesignViewDesign", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à JavaScript.
        /// </summary>
        internal static string ProcessFormDesignViewJavaScript {
            get {
                return ResourceManager.GetString("ProcessFormDesignViewJavaScript", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Source.
        /// </summary>
        internal static string ProcessFormDesignViewSource {
            get {
                return ResourceManager.GetString("ProcessFormDesignViewSource", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rechercher des formulaires.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOn {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOn", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnDescription {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnName {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnName", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Status.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnStatus {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnStatus", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Actif.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnStatusActive {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnStatusActive", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tous.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnStatusAll {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnStatusAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Archivé.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnStatusArchived {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnStatusArchived", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à En test.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnStatusInTest {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnStatusInTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à Non archivé.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnStatusNotArchived {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnStatusNotArchived", resourceCulture);
            }
        }

        /// <summary>
        ///   Recherche une chaîne localisée semblable à En construction.
        /// </summary>
        internal static string ProcessFormHeaderFilterSearchOnStatusUnderConstruction {
            get {
                return ResourceManager.GetString("ProcessFormHeaderFilterSearchOnStatusUnderConstruction", resourceCulture);
            }
        }
    }
}
