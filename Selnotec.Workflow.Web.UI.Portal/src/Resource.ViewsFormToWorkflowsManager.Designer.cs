namespace Selnotec.Workflow.Web.UI.Portal
{
    internal partial class Resource
    {
        internal static string ViewsFormPagesShowFormFooterButtonCancel
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormFooterButtonCancel", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormFooterButtonClose
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormFooterButtonClose", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormFooterButtonOk
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormFooterButtonOk", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormFooterButtonSave
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormFooterButtonSave", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormFooterButtonSaveAndClose
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormFooterButtonSaveAndClose", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormName
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormName", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormPageTitle
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormPageTitle", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormParticipants
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormParticipants", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormPortal
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormPortal", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormPortalText
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormPortalText", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormSelected
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormSelected", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormShared
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormShared", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormTitle
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormTitle", resourceCulture);
            }
        }

        internal static string ViewsFormPagesShowFormUpdateFieldsRequiredError
        {
            get
            {
                return ResourceManager.GetString("ViewsFormPagesShowFormUpdateFieldsRequiredError", resourceCulture);
            }
        }

        internal static string ViewsListPagesFormChangeDescription
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesFormChangeDescription", resourceCulture);
            }
        }

        internal static string ViewsListPagesFormDelete
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesFormDelete", resourceCulture);
            }
        }

        internal static string ViewsListPagesFormFilterPortal
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesFormFilterPortal", resourceCulture);
            }
        }

        internal static string ViewsListPagesFormFilterScreen
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesFormFilterScreen", resourceCulture);
            }
        }

        internal static string ViewsListPagesFormFilterScreenAll
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesFormFilterScreenAll", resourceCulture);
            }
        }

        internal static string ViewsListPagesFormFilterShared
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesFormFilterShared", resourceCulture);
            }
        }

        internal static string ViewsListPagesImportExportChooseFile
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesImportExportChooseFile", resourceCulture);
            }
        }

        internal static string ViewsListPagesNotExistsMessage
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesNotExistsMessage", resourceCulture);
            }
        }

        internal static string ViewsListPagesNotExistsTitle
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesNotExistsTitle", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowHeaderHeaderTitle
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowHeaderHeaderTitle", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListColHeaderDescription
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListColHeaderDescription", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListColHeaderName
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListColHeaderName", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListColHeaderPortal
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListColHeaderPortal", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListColHeaderScreen
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListColHeaderScreen", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListColHeaderShared
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListColHeaderShared", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListColHeaderSharedBy
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListColHeaderSharedBy", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListConfirmMessage
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListConfirmMessage", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListConfirmTitle
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListConfirmTitle", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListCopyIframe
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListCopyIframe", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListEditLink
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListEditLink", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListRequestsFound_0
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListRequestsFound_0", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListRequestsFound_1
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListRequestsFound_1", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListRequestsFound_N
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListRequestsFound_N", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListRowToolTip
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListRowToolTip", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListShareLink
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListShareLink", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListURL
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListURL", resourceCulture);
            }
        }

        internal static string ViewsListPagesShowListWarningShareParticipant
        {
            get
            {
                return ResourceManager.GetString("ViewsListPagesShowListWarningShareParticipant", resourceCulture);
            }
        }

        internal static string WebServiceQuickCompletionSoapError
        {
            get
            {
                return ResourceManager.GetString("WebServiceQuickCompletionSoapError", resourceCulture);
            }
        }

        internal static string WorkflowsManagerErrorMessageIncorrectResultFormat
        {
            get
            {
                return ResourceManager.GetString("WorkflowsManagerErrorMessageIncorrectResultFormat", resourceCulture);
            }
        }

        internal static string WorkflowsManagerErrorMessageTheAuthenticationHasFailed
        {
            get
            {
                return ResourceManager.GetString("WorkflowsManagerErrorMessageTheAuthenticationHasFailed", resourceCulture);
            }
        }
    }
}
