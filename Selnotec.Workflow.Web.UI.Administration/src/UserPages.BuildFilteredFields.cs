using System.Web.UI;

using Selnotec.Web.UI;
using Selnotec.Workflow.Security;
using Selnotec.Workflow;
using Selnotec.My.Collections;


namespace Selnotec.Workflow.Web.UI.Administration
{
    /// <summary>
    /// Manages the contruction and process of the Web User page.
    /// Provides a series of utility members that are requried by
    /// the Web User management Pages.
    /// </summary>
    public partial class UserPages
    {
        /// <summary>
        /// This method is used to populate the current PageController instance's
        /// filter With the appropriate values.
        /// </summary>
        /// <param name="pageController">
        /// The pageController instance containing the global labels
        ///  to use for the filter.</param>
        /// <param name="filterFields">
        /// A KeyedList instance to be populated with the filterable fields.
        ///  This list Is used by the Web Form base to build the filter UI.</param>
        public static void BuildFilteredFields(PageController pageController, KeyedList filterFields)
        {
            // empty the current filter
            filterFields.Clear();
            // Each key is the directory field the filter searches on, and the label beside it is
            // what the user sees. The Clear above runs first, so calling this again on the same
            // list never adds a key twice. Changing a key string changes which field a search
            // targets, so it has to match a name that search code understands.
            filterFields.Add("LASTNAME", pageController.GetLabel("UserFormHeaderFilterSearchOnLastname"));
            filterFields.Add("USERNAME", pageController.GetLabel("UserFormHeaderFilterSearchOnUsername"));
            filterFields.Add("EMAIL", pageController.GetLabel("UserFormHeaderFilterSearchOnEmail"));
            filterFields.Add("DEPARTMENT", pageController.GetLabel("UserFormHeaderFilterSearchOnDepartment"));
            filterFields.Add("COMPANY", pageController.GetLabel("UserFormHeaderFilterSearchOnCompany"));
            filterFields.Add("EMPLOYEENUMBER", pageController.GetLabel("UserFormHeaderFilterSearchOnEmployeeNumber"));
            filterFields.Add("PHONE", pageController.GetLabel("UserFormHeaderFilterSearchOnPhone"));
            filterFields.Add("MOBILE", pageController.GetLabel("UserFormHeaderFilterSearchOnMobile"));
            filterFields.Add("FAX", pageController.GetLabel("UserFormHeaderFilterSearchOnFax"));
            filterFields.Add("PAGER", pageController.GetLabel("UserFormHeaderFilterSearchOnPager"));
            filterFields.Add("OFFICE", pageController.GetLabel("UserFormHeaderFilterSearchOnOffice"));
            filterFields.Add("JOBTITLE", pageController.GetLabel("UserFormHeaderFilterSearchOnJobTitle"));
            filterFields.Add("EMPLOYEETYPE", pageController.GetLabel("UserFormHeaderFilterSearchOnEmployeeType"));
            filterFields.Add("INITIALS", pageController.GetLabel("UserFormHeaderFilterSearchOnInitials"));
            filterFields.Add("PERSONALTITLE", pageController.GetLabel("UserFormHeaderFilterSearchOnPersonalTitle"));
            // The label key is spelled "PostalAdress", unlike the field key. Lookup uses the
            // string exactly as written, so it has to match the resource name that exists.
            filterFields.Add("POSTALADDRESS", pageController.GetLabel("UserFormHeaderFilterSearchOnPostalAdress"));
            filterFields.Add("POSTALCODE", pageController.GetLabel("UserFormHeaderFilterSearchOnPostalCode"));
            filterFields.Add("CITY", pageController.GetLabel("UserFormHeaderFilterSearchOnCity"));
            filterFields.Add("STATE", pageController.GetLabel("UserFormHeaderFilterSearchOnState"));
            filterFields.Add("COUNTRY", pageController.GetLabel("UserFormHeaderFilterSearchOnCountry"));
            // ADS_PATH, ADS_DN and ADS_CN have their own labels for the directory path,
            // distinctive name and display name. They are not the same as USERNAME or LASTNAME, so
            // swapping one key for another changes what users search on.
            filterFields.Add("ADS_PATH", pageController.GetLabel("UserFormHeaderFilterSearchOnAdsPath"));
            // The five EXTATT fields can only be told apart by their labels, so each key must stay
            // paired with the label of the same number.
            filterFields.Add("EXTATT_1", pageController.GetLabel("UserFormHeaderFilterSearchOnExtatt1"));
            filterFields.Add("EXTATT_2", pageController.GetLabel("UserFormHeaderFilterSearchOnExtatt2"));
            filterFields.Add("EXTATT_3", pageController.GetLabel("UserFormHeaderFilterSearchOnExtatt3"));
            filterFields.Add("EXTATT_4", pageController.GetLabel("UserFormHeaderFilterSearchOnExtatt4"));
            filterFields.Add("EXTATT_5", pageController.GetLabel("UserFormHeaderFilterSearchOnExtatt5"));
            filterFields.Add("ADS_DN", pageController.GetLabel("UserFormHeaderFilterSearchOnDistinctiveName"));
            filterFields.Add("ADS_CN", pageController.GetLabel("UserFormHeaderFilterSearchOnDisplayName"));
            // This is the last entry, so it shows last if the filter UI follows the order of the
            // list.
            filterFields.Add("OBJECTSID", pageController.GetLabel("UserFormHeaderFilterSearchOnObjectsId"));
        }
    }
}
