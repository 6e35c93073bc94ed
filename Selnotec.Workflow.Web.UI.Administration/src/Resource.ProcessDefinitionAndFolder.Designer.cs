namespace Selnotec.Workflow.Web.UI.Administration
{
	internal partial class Resource
	{
		internal static string ProcessDefinitionFormBodyHelpLinkTestField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyHelpLinkTestField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyHelpTextField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyHelpTextField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyHelpTextNullField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyHelpTextNullField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyLeadTimeField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyLeadTimeField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyLeadTimeSelectDefaultField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyLeadTimeSelectDefaultField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyNameField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyNameField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyNotifyCancelField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyNotifyCancelField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyNotifyClosureField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyNotifyClosureField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyNotifyClosureField2
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyNotifyClosureField2", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyRelDataFileStorageField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyRelDataFileStorageField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyRelDataFileStorageField2
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyRelDataFileStorageField2", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyStatusField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyStatusField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodySubProcessField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodySubProcessField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodySubProcessFieldText
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodySubProcessFieldText", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodySupportEmailField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodySupportEmailField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodySupportEmailFieldError
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodySupportEmailFieldError", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyTemplateField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyTemplateField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyTemplateFieldDefaultTemplateName
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyTemplateFieldDefaultTemplateName", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyTemplateFieldOptionDefault
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyTemplateFieldOptionDefault", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyTemplateFieldOptionLibrary
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyTemplateFieldOptionLibrary", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyUseWorkingDayField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyUseWorkingDayField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormBodyVersionField
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormBodyVersionField", resourceCulture); }
		}

		internal static string ProcessDefinitionFormHeaderNewProcessInformation
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormHeaderNewProcessInformation", resourceCulture); }
		}

		internal static string ProcessDefinitionFormRelDataFileStorageChangeWarning
		{
			get { return ResourceManager.GetString("ProcessDefinitionFormRelDataFileStorageChangeWarning", resourceCulture); }
		}

		internal static string ProcessDefinitionHeaderExtraTitle
		{
			get { return ResourceManager.GetString("ProcessDefinitionHeaderExtraTitle", resourceCulture); }
		}

		internal static string ProcessDefinitionHeaderTitleNewProcess
		{
			get { return ResourceManager.GetString("ProcessDefinitionHeaderTitleNewProcess", resourceCulture); }
		}

		internal static string ProcessDefinitionHeaderTitleNewProcessDefinition
		{
			get { return ResourceManager.GetString("ProcessDefinitionHeaderTitleNewProcessDefinition", resourceCulture); }
		}

		internal static string ProcessDefinitionHeaderTitleProcessDefinitionList
		{
			get { return ResourceManager.GetString("ProcessDefinitionHeaderTitleProcessDefinitionList", resourceCulture); }
		}

		internal static string ProcessDefinitionHelpText
		{
			get { return ResourceManager.GetString("ProcessDefinitionHelpText", resourceCulture); }
		}

		internal static string ProcessDefinitionPageTitle
		{
			get { return ResourceManager.GetString("ProcessDefinitionPageTitle", resourceCulture); }
		}

		internal static string ProcessDefinitionProcess
		{
			get { return ResourceManager.GetString("ProcessDefinitionProcess", resourceCulture); }
		}

		internal static string ProcessDefinitionProcessModifiedBy
		{
			get { return ResourceManager.GetString("ProcessDefinitionProcessModifiedBy", resourceCulture); }
		}

		internal static string ProcessDefinitionProcessModifiedOn
		{
			get { return ResourceManager.GetString("ProcessDefinitionProcessModifiedOn", resourceCulture); }
		}

		internal static string ProcessDialogAlertButtonOK
		{
			get { return ResourceManager.GetString("ProcessDialogAlertButtonOK", resourceCulture); }
		}

		internal static string ProcessDialogConfirmButtonCancel
		{
			get { return ResourceManager.GetString("ProcessDialogConfirmButtonCancel", resourceCulture); }
		}

		internal static string ProcessDialogConfirmButtonNo
		{
			get { return ResourceManager.GetString("ProcessDialogConfirmButtonNo", resourceCulture); }
		}

		internal static string ProcessDialogConfirmButtonOK
		{
			get { return ResourceManager.GetString("ProcessDialogConfirmButtonOK", resourceCulture); }
		}

		internal static string ProcessDialogConfirmButtonYes
		{
			get { return ResourceManager.GetString("ProcessDialogConfirmButtonYes", resourceCulture); }
		}

		internal static string ProcessDialogTitleConfirm
		{
			get { return ResourceManager.GetString("ProcessDialogTitleConfirm", resourceCulture); }
		}

		internal static string ProcessDialogTitleConfirmDeletion
		{
			get { return ResourceManager.GetString("ProcessDialogTitleConfirmDeletion", resourceCulture); }
		}

		internal static string ProcessDialogTitleConfirmSave
		{
			get { return ResourceManager.GetString("ProcessDialogTitleConfirmSave", resourceCulture); }
		}

		internal static string ProcessDialogTitleError
		{
			get { return ResourceManager.GetString("ProcessDialogTitleError", resourceCulture); }
		}

		internal static string ProcessDialogTitleMessage
		{
			get { return ResourceManager.GetString("ProcessDialogTitleMessage", resourceCulture); }
		}

		internal static string ProcessDialogTitleWarning
		{
			get { return ResourceManager.GetString("ProcessDialogTitleWarning", resourceCulture); }
		}

		internal static string ProcessEditEmailAdressesTitle
		{
			get { return ResourceManager.GetString("ProcessEditEmailAdressesTitle", resourceCulture); }
		}

		internal static string ProcessFolderFormBodyDescriptionField
		{
			get { return ResourceManager.GetString("ProcessFolderFormBodyDescriptionField", resourceCulture); }
		}

		internal static string ProcessFolderFormBodyInternalIDField
		{
			get { return ResourceManager.GetString("ProcessFolderFormBodyInternalIDField", resourceCulture); }
		}

		internal static string ProcessFolderFormBodyNameField
		{
			get { return ResourceManager.GetString("ProcessFolderFormBodyNameField", resourceCulture); }
		}

		internal static string ProcessFolderFormBodyProcessFolderFieldSelectText
		{
			get { return ResourceManager.GetString("ProcessFolderFormBodyProcessFolderFieldSelectText", resourceCulture); }
		}

		internal static string ProcessFolderFormBodyProcessManagerField
		{
			get { return ResourceManager.GetString("ProcessFolderFormBodyProcessManagerField", resourceCulture); }
		}

		internal static string ProcessFolderFormFooterAddButton
		{
			get { return ResourceManager.GetString("ProcessFolderFormFooterAddButton", resourceCulture); }
		}

		internal static string ProcessFolderFormFooterDelButton
		{
			get { return ResourceManager.GetString("ProcessFolderFormFooterDelButton", resourceCulture); }
		}

		internal static string ProcessFolderFormFooterSaveButton
		{
			get { return ResourceManager.GetString("ProcessFolderFormFooterSaveButton", resourceCulture); }
		}

		internal static string ProcessFolderFormHeaderFilterSearchOn
		{
			get { return ResourceManager.GetString("ProcessFolderFormHeaderFilterSearchOn", resourceCulture); }
		}

		internal static string ProcessFolderFormHeaderFilterSearchOnDescription
		{
			get { return ResourceManager.GetString("ProcessFolderFormHeaderFilterSearchOnDescription", resourceCulture); }
		}

		internal static string ProcessFolderFormHeaderFilterSearchOnName
		{
			get { return ResourceManager.GetString("ProcessFolderFormHeaderFilterSearchOnName", resourceCulture); }
		}

		internal static string ProcessFolderFormHeaderFilterSearchOnStatus
		{
			get { return ResourceManager.GetString("ProcessFolderFormHeaderFilterSearchOnStatus", resourceCulture); }
		}

		internal static string ProcessFolderFormHeaderFilterSearchOnStatusAll
		{
			get { return ResourceManager.GetString("ProcessFolderFormHeaderFilterSearchOnStatusAll", resourceCulture); }
		}

		internal static string ProcessFolderFormHeaderFilterSearchOnStatusNotArchived
		{
			get { return ResourceManager.GetString("ProcessFolderFormHeaderFilterSearchOnStatusNotArchived", resourceCulture); }
		}

		internal static string ProcessFolderFormHeaderNewProcessFolderInformation
		{
			get { return ResourceManager.GetString("ProcessFolderFormHeaderNewProcessFolderInformation", resourceCulture); }
		}

		internal static string ProcessFolderFormHeaderProcessFolderInformation
		{
			get { return ResourceManager.GetString("ProcessFolderFormHeaderProcessFolderInformation", resourceCulture); }
		}

		internal static string ProcessFolderHeaderExtraTitle
		{
			get { return ResourceManager.GetString("ProcessFolderHeaderExtraTitle", resourceCulture); }
		}

		internal static string ProcessFolderHeaderTitleNewProcessFolder
		{
			get { return ResourceManager.GetString("ProcessFolderHeaderTitleNewProcessFolder", resourceCulture); }
		}

		internal static string ProcessFolderHeaderTitleProcessFolderForm
		{
			get { return ResourceManager.GetString("ProcessFolderHeaderTitleProcessFolderForm", resourceCulture); }
		}

		internal static string ProcessFolderHeaderTitleProcessFolderList
		{
			get { return ResourceManager.GetString("ProcessFolderHeaderTitleProcessFolderList", resourceCulture); }
		}

		internal static string ProcessFolderListBodyCellHeaderDescription
		{
			get { return ResourceManager.GetString("ProcessFolderListBodyCellHeaderDescription", resourceCulture); }
		}

		internal static string ProcessFolderListBodyCellHeaderName
		{
			get { return ResourceManager.GetString("ProcessFolderListBodyCellHeaderName", resourceCulture); }
		}

		internal static string ProcessFolderListBodyCellHeaderProcesses
		{
			get { return ResourceManager.GetString("ProcessFolderListBodyCellHeaderProcesses", resourceCulture); }
		}

		internal static string ProcessFolderListHeaderDelete
		{
			get { return ResourceManager.GetString("ProcessFolderListHeaderDelete", resourceCulture); }
		}

		internal static string ProcessFolderListHeaderOk
		{
			get { return ResourceManager.GetString("ProcessFolderListHeaderOk", resourceCulture); }
		}

		internal static string ProcessFolderListHeaderProcessFoldersFound_0
		{
			get { return ResourceManager.GetString("ProcessFolderListHeaderProcessFoldersFound_0", resourceCulture); }
		}

		internal static string ProcessFolderListHeaderProcessFoldersFound_1
		{
			get { return ResourceManager.GetString("ProcessFolderListHeaderProcessFoldersFound_1", resourceCulture); }
		}

		internal static string ProcessFolderListHeaderProcessFoldersFound_N
		{
			get { return ResourceManager.GetString("ProcessFolderListHeaderProcessFoldersFound_N", resourceCulture); }
		}

		internal static string ProcessFolderMenuNewProcessFolder
		{
			get { return ResourceManager.GetString("ProcessFolderMenuNewProcessFolder", resourceCulture); }
		}

		internal static string ProcessFolderMenuProcessesList
		{
			get { return ResourceManager.GetString("ProcessFolderMenuProcessesList", resourceCulture); }
		}

		internal static string ProcessFolderMenuProcessFolderInformation
		{
			get { return ResourceManager.GetString("ProcessFolderMenuProcessFolderInformation", resourceCulture); }
		}

		internal static string ProcessFolderMenuRefreshProcessFoldersList
		{
			get { return ResourceManager.GetString("ProcessFolderMenuRefreshProcessFoldersList", resourceCulture); }
		}

		internal static string ProcessFolderPageTitle
		{
			get { return ResourceManager.GetString("ProcessFolderPageTitle", resourceCulture); }
		}

		internal static string ProcessFormDesignDefaultStyleName
		{
			get { return ResourceManager.GetString("ProcessFormDesignDefaultStyleName", resourceCulture); }
		}

		internal static string ProcessFormDesignDefaultTemplateName
		{
			get { return ResourceManager.GetString("ProcessFormDesignDefaultTemplateName", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptDeleteConfirmationDialogCheckbox
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptDeleteConfirmationDialogCheckbox", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptDeleteConfirmationDialogTitle
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptDeleteConfirmationDialogTitle", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptDeleteFieldButtonTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptDeleteFieldButtonTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptDeleteFieldConfirmation
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptDeleteFieldConfirmation", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptDeleteSectionButtonTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptDeleteSectionButtonTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptDeleteSectionConfirmation
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptDeleteSectionConfirmation", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditLabelTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditLabelTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditSettingsWindowsNotClosedErrorMessage
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditSettingsWindowsNotClosedErrorMessage", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditSettingsWindowsNotClosedErrorMessageFormConfig
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditSettingsWindowsNotClosedErrorMessageFormConfig", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditSettingsWindowsNotClosedErrorMessageRedoIdUpdate
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditSettingsWindowsNotClosedErrorMessageRedoIdUpdate", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditSettingsWindowsNotClosedErrorMessageUndoIdUpdate
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditSettingsWindowsNotClosedErrorMessageUndoIdUpdate", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableCancelButtonTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableCancelButtonTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableDeleteDefaultValueButtonTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableDeleteDefaultValueButtonTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableDeleteDefaultValueOutButtonTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableDeleteDefaultValueOutButtonTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableEditButtonTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableEditButtonTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableHeaderContent
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableHeaderContent", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributes
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributes", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesAddButtonTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesAddButtonTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesColumnHeaderName
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesColumnHeaderName", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesColumnHeaderValue
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesColumnHeaderValue", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesDeleteButtonTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesDeleteButtonTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionASPNETEvents
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionASPNETEvents", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionASPNETProperties
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionASPNETProperties", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionEmpty
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionEmpty", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionFormDesignerAttributes
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionFormDesignerAttributes", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionFormDesignerAttributesAsListTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionFormDesignerAttributesAsListTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionHTMLAttributes
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionHTMLAttributes", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionHTMLEvents
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesListOptionHTMLEvents", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesNameValidationMessage1
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesNameValidationMessage1", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesNameValidationMessage2
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesNameValidationMessage2", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabCustomAttributesNewAttribute
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabCustomAttributesNewAttribute", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabind
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabind", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindAppendDataboundItems
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindAppendDataboundItems", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindConnectionMode
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindConnectionMode", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindConnectionName
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindConnectionName", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindConnectionNameOptionEmpty
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindConnectionNameOptionEmpty", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindConnectionNameTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindConnectionNameTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindConnectionString
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindConnectionString", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindConnectionStringTooltip
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindConnectionStringTooltip", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindDataTextField
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindDataTextField", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindDataValueField
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindDataValueField", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValue
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValue", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValueDisplayAllItems
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValueDisplayAllItems", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValueDoNothing
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValueDoNothing", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValueFilterOnEmptyValue
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValueFilterOnEmptyValue", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValueRemoveAllItems
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindFilterEmptyValueRemoveAllItems", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalLists
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalLists", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperator
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperator", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionBeginsWith
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionBeginsWith", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionBetween
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionBetween", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionContains
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionContains", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionEndsWith
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionEndsWith", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionEqual
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionEqual", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionGreaterThan
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionGreaterThan", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionGreaterThanEqual
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionGreaterThanEqual", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionIn
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionIn", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionIsNotNull
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionIsNotNull", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionIsNull
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionIsNull", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionLessThan
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionLessThan", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionLessThanEqual
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionLessThanEqual", resourceCulture); }
		}

		internal static string ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionNotEqual
		{
			get { return ResourceManager.GetString("ProcessFormDesignJavascriptEditTableTabDatabindGlobalListsComparisonOperatorOptionNotEqual", resourceCulture); }
		}
	}
}
