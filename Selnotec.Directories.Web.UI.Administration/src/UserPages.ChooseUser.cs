/*
 * Builds an HTML page for choosing users from the directory. Settings come from HTTP request
 * parameters. Users are fetched through DirectoriesManager using a sort order and a filter built
 * from those settings, and the page is written piece by piece through PageController: header,
 * script fragments, an optional search box, a result list, and buttons. With "spmfsa" set to True
 * the page lists only the user whose "sEs" matches the given value. Otherwise it lists every other
 * user, optionally narrowed by a name prefix, and shows a count line and a size cap. The incoming
 * parameters are echoed back as hidden fields, and ValidateText rejects values containing
 * characters outside a small set before they are placed into markup or script.
 */
using Selnotec.My.Collections;
using Selnotec.My.Data;
using Selnotec.My.Text;
using Selnotec.Web.UI;
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI;

namespace Selnotec.Directories.Web.UI.Administration
{
    public partial class UserPages
    {
        /// <summary>
        /// Runs in one pass: it reads parameters, queries once, then writes the output strictly in
        /// document order. Moving any Write call changes the structure of the emitted page, because
        /// each fragment only makes sense where it is written.
        /// </summary>
        public static void ChooseUser(PageController pageController)
        {
            int num1 = 0;
            int num2 = 0;
            int iEntityType = 0;
            int num3 = 0;
            string iFilter = (string)null;
            string str1 = (string)null;
            string str2 = (string)null;
            string s1 = (string)null;
            string str3 = (string)null;
            string str4 = (string)null;
            string str6 = (string)null;
            bool bAllowMultipleSelection = false;
            bool flag1 = false;
            bool flag2 = false;
            bool flag3 = false;
            KeyedList keyedList1 = (KeyedList)null;
            DataSet dataSet = (DataSet)null;
            DirectoriesManager directoriesManager = (DirectoriesManager)null;
            FilterCriteriaCollection criteriaCollection1 = (FilterCriteriaCollection)null;
            IEnumerator enumerator = (IEnumerator)null;
            DataRowView dataRowView = (DataRowView)null;
            // -1 is the fallback passed for "sEs" and "iT". Later, num1 != -1 decides whether one
            // extra script fragment is written.
            num1 = pageController.GetInt32HttpParameter("sEs", -1);
            iEntityType = pageController.GetInt32HttpParameter("iT", -1);
            iFilter = pageController.GetHttpParameter("sM");
            s1 = pageController.GetHttpParameter("sCnH");
            str3 = pageController.GetHttpParameter("sFnH");
            // Boolean.ToString() yields "True", and string == compares ordinally, so only the
            // exact text "True" turns these flags on. For example, "true" or "1" leave ams, spmfsa
            // and uudon false.
            bAllowMultipleSelection = pageController.GetHttpParameter("ams") == ((object)true).ToString();
            str1 = pageController.GetHttpParameter("sBSL");
            str2 = pageController.GetHttpParameter("uRM");
            flag1 = pageController.GetHttpParameter("spmfsa") == ((object)true).ToString();
            flag2 = pageController.GetHttpParameter("uudon") == ((object)true).ToString();
            str6 = pageController.GetHttpParameter("uudonf");
            str4 = pageController.GetHttpParameter("uudonFn");
            directoriesManager = new DirectoriesManager(pageController.DatabaseProviderName, pageController.DatabaseConnectionString);
            criteriaCollection1 = new FilterCriteriaCollection();
            keyedList1 = new KeyedList();

            // When uudonf is "c", the caption from sBSL is replaced by the "Collaborators" label,
            // and that label then feeds the header and the title tag.
            if (str6 == "c")
            {
                str1 = pageController.GetLabel("Collaborators");
            }
            // Two ascending sort keys are added, C_CN first and then C_FN.
            keyedList1.Add("C_CN", (object)"asc");
            keyedList1.Add("C_FN", (object)"asc");
            num2 = directoriesManager.CountUsers((FilterCriteriaCollection)null);
            // A non-null sM adds a StartsWith criterion on both name columns, even when sM is
            // empty. The size cap computed below treats null and empty alike.
            if (iFilter != null)
            {
                criteriaCollection1.Add(new FilterCriteria("C_CN", (object)iFilter, ComparisonOperators.StartsWith));
                criteriaCollection1.Add(new FilterCriteria("C_FN", (object)iFilter, ComparisonOperators.StartsWith));
            }
            // Either uudonf "c" or sCnH "ad" limits the query to rows whose C_SEL equals "Y".
            if (str6 == "c" || s1 == "ad")
            {
                criteriaCollection1.Add(new FilterCriteria("C_SEL", (object)"Y", ComparisonOperators.Equal));
            }
            // Single-user mode: the criterion keeps only rows whose sEs equals num1. The four
            // requested columns are the only ones read from the rows afterwards.
            if (flag1)
            {
                if (!criteriaCollection1.Contains("sEs"))
                    criteriaCollection1.Add(new FilterCriteria("sEs", (object)num1, ComparisonOperators.Equal));
                dataSet = directoriesManager.GetUsers(0, 0, new string[4]
                {
          "sEs",
          "C_CN",
          "C_FN",
          "C_LOGIN"
                }, keyedList1, criteriaCollection1);
            }
            else
            {
                // Normal mode excludes the row whose sEs equals num1. When sEs was absent, the
                // criterion is still added with the value -1.
                if (!criteriaCollection1.Contains("sEs"))
                    criteriaCollection1.Add(new FilterCriteria("sEs", (object)num1, ComparisonOperators.NotEqual));
                if (str6 == "c")
                {
                    // Only in the "c" variant is the list further restricted to rows whose iT
                    // equals the requested entity type.
                    criteriaCollection1.Add(new FilterCriteria("iT", (object)iEntityType, ComparisonOperators.Equal));
                }
                dataSet = directoriesManager.GetUsers(0, 0, new string[4]
                {
          "sEs",
          "C_CN",
          "C_FN",
          "C_LOGIN"
                }, keyedList1, criteriaCollection1);
            }
            // flag3 suppresses the list when nothing was typed and the result is too large. For
            // example, with DirectoryMaxMapToUsers at 500, 600 rows and no sM, flag3 is true and
            // no rows are printed. With sM = "a", flag3 stays false whatever the row count.
            flag3 = string.IsNullOrEmpty(iFilter) && !flag1 && dataSet.Tables[0].Rows.Count > pageController.DirectoryMaxMapToUsers;
            // In single-user mode the header caption is always the SearchUsersDotNet label,
            // whatever sBSL holds.
            if (!flag1)
                pageController.BuildHtmlHeader(str1, false, false, false, "CM/JS/findUsersFromSearchString.js", true);
            else
                pageController.BuildHtmlHeader(pageController.GetLabel("SearchUsersDotNet"), false, false, false, "CM/JS/findUsersFromSearchString.js", true);
            // A caption supplied through sBSL is HTML-encoded before it goes into the title. The
            // fallback label is written as returned.
            if (str1 != null)
                pageController.Write("<title>" + pageController.Server.HtmlEncode(str1) + "</title>\r\n");
            else
                pageController.Write("<title>" + pageController.GetLabel("SearchUsersDotNet") + "</title>\r\n");
            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.JsCommonFolderPath + "jquery-ui.min.css\" />");
            pageController.Write("<link rel=\"stylesheet\" href=\"" + pageController.CssCommonFolderPath + "userpicker.css\" />");
            pageController.Write("</head>\r\n");
            // uRM is appended to the onload handler only after ValidateText. Any character outside
            // the allowed set throws, so the page stops before the body is written.
            pageController.Write("<body onload=\"FindUsersFromSearchStringAjax_SetDefaultFocus(); " + ValidateText(str2) + "\">\r\n");
            // Fixed markup and script fragments are fetched by index from StringLookup. The
            // sequence of indexes, including repeats, determines the emitted text.
            pageController.Write(StringLookup.eb(1968));
            pageController.Write(StringLookup.eb(1969));
            pageController.Write(StringLookup.eb(110));
            pageController.Write(StringLookup.eb(1970));
            pageController.Write(StringLookup.eb(1971));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(1972));
            pageController.Write(StringLookup.eb(1973));
            pageController.Write(StringLookup.eb(1974));
            pageController.Write(StringLookup.eb(1975));
            pageController.Write(StringLookup.eb(1976));
            pageController.Write(StringLookup.eb(1977));
            pageController.Write(StringLookup.eb(1978));
            pageController.Write(StringLookup.eb(1979));
            // With no uudonf, three fragments embed sFnH, and one of them also embeds sCnH. With
            // uudonf set, two different fragments embed sFnH only. Each embedded value passes
            // ValidateText first.
            if (string.IsNullOrEmpty(str6))
            {
                pageController.Write(StringLookup.eb(1980));
                pageController.Write(StringLookup.eb(1981) + ValidateText(str3) + StringLookup.eb(1982));
                pageController.Write(StringLookup.eb(1981) + ValidateText(str3) + StringLookup.eb(1983) + ValidateText(s1) + StringLookup.eb(1984));
            }
            else
            {
                pageController.Write(StringLookup.eb(1981) + ValidateText(str3) + StringLookup.eb(1985));
                pageController.Write(StringLookup.eb(1981) + ValidateText(str3) + StringLookup.eb(1986));
            }
            pageController.Write(StringLookup.eb(1987));
            pageController.Write(StringLookup.eb(1988));
            // This fragment is written only when an sEs value came in with the request.
            if (num1 != -1)
            {
                pageController.Write(StringLookup.eb(1981) + ValidateText(str3) + StringLookup.eb(1989));
            }
            // This fragment, like the one written at the top of this if/else, appears only in the
            // default variant where uudonf is empty.
            if (string.IsNullOrEmpty(str6))
                pageController.Write(StringLookup.eb(1990));
            pageController.Write(StringLookup.eb(135));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(1991));
            pageController.Write(StringLookup.eb(1992) + pageController.GetLabel(StringLookup.eb(1582)) + StringLookup.eb(241));
            pageController.Write(StringLookup.eb(1993));
            // uudonf is embedded after the same character check, so a value such as "c" passes
            // unchanged.
            pageController.Write(StringLookup.eb(1994) + ValidateText(str6) + StringLookup.eb(241));
            pageController.Write(StringLookup.eb(1995));
            pageController.Write(StringLookup.eb(1787));
            pageController.Write(StringLookup.eb(123) + pageController.GetLabel(StringLookup.eb(1583)) + StringLookup.eb(1996));
            // Labels placed into these script fragments go through FormatUnicodeStringToHexa
            // first, rather than being inserted as returned.
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(299))) + StringLookup.eb(1788));
            pageController.Write(StringLookup.eb(283));
            pageController.Write(StringLookup.eb(1997));
            pageController.Write(StringLookup.eb(1979));
            pageController.Write(StringLookup.eb(1998));
            pageController.Write(StringLookup.eb(1999));
            pageController.Write(StringLookup.eb(2000));
            pageController.Write(StringLookup.eb(1820));
            // uudonFn is first passed through StripUnsafeText and then becomes the argument of the
            // SearchUsersAvailableDotNet label. In the label result, one lookup fragment is
            // replaced with another before it is written.
            pageController.Write(StringLookup.eb(2001) + pageController.GetLabel("SearchUsersAvailableDotNet", new string[1] { StripUnsafeText(str4) }).Replace(StringLookup.eb(1184), StringLookup.eb(1185)) + StringLookup.eb(2002));
            pageController.Write(StringLookup.eb(123) + StringsHelper.FormatUnicodeStringToHexa(pageController.GetLabel(StringLookup.eb(274))) + StringLookup.eb(397));
            pageController.Write(StringLookup.eb(2003));
            pageController.Write(StringLookup.eb(132));
            pageController.Write(StringLookup.eb(2004));
            pageController.Write(StringLookup.eb(1826));
            pageController.Write(StringLookup.eb(1979));
            pageController.Write(StringLookup.eb(2005));
            pageController.Write(StringLookup.eb(2006));
            pageController.Write(StringLookup.eb(1979));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2007));
            pageController.Write(StringLookup.eb(2008));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2009));
            pageController.Write(StringLookup.eb(110));
            pageController.Write(StringLookup.eb(2010));
            pageController.Write(StringLookup.eb(2011));
            pageController.Write(StringLookup.eb(2012));
            pageController.Write(StringLookup.eb(2013));
            pageController.Write(StringLookup.eb(2014));
            pageController.Write(StringLookup.eb(1027));
            pageController.Write(StringLookup.eb(135));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2015));
            pageController.Write(StringLookup.eb(2016));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2017));
            pageController.Write(StringLookup.eb(2018));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2019));
            pageController.Write(StringLookup.eb(2020));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2021));
            pageController.Write(StringLookup.eb(2022));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2023));
            pageController.Write(StringLookup.eb(2024));
            pageController.Write(StringLookup.eb(2025));
            pageController.Write(StringLookup.eb(2026));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2027));
            pageController.Write(StringLookup.eb(2028));
            pageController.Write(StringLookup.eb(2029));
            pageController.Write(StringLookup.eb(2030));
            pageController.Write(StringLookup.eb(2031));
            pageController.Write(StringLookup.eb(2032));
            pageController.Write(StringLookup.eb(2033));
            pageController.Write(StringLookup.eb(2034));
            pageController.Write(StringLookup.eb(2035));
            pageController.Write(StringLookup.eb(2036));
            pageController.Write(StringLookup.eb(2026));
            pageController.Write(StringLookup.eb(2037));
            pageController.Write(StringLookup.eb(1979));
            pageController.Write(StringLookup.eb(2038));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(2039));
            pageController.Write(StringLookup.eb(2040));
            pageController.Write(StringLookup.eb(1993));
            pageController.Write(StringLookup.eb(2041));
            pageController.Write(StringLookup.eb(2042));
            pageController.Write(StringLookup.eb(2043));
            pageController.Write(StringLookup.eb(2044));
            pageController.Write(StringLookup.eb(2045));
            pageController.Write(StringLookup.eb(2046));
            pageController.Write(StringLookup.eb(2047));
            pageController.Write(StringLookup.eb(2048));
            pageController.Write(StringLookup.eb(2049));
            pageController.Write(StringLookup.eb(2050));
            pageController.Write(StringLookup.eb(2051));
            pageController.Write(StringLookup.eb(2052));
            pageController.Write(StringLookup.eb(2050));
            pageController.Write(StringLookup.eb(2053));
            pageController.Write(StringLookup.eb(2054));
            pageController.Write(StringLookup.eb(2050));
            pageController.Write(StringLookup.eb(2055));
            pageController.Write(StringLookup.eb(2045));
            pageController.Write(StringLookup.eb(1979));
            pageController.Write(StringLookup.eb(114));
            pageController.Write(StringLookup.eb(136));
            pageController.Write(StringLookup.eb(137));
            // The middle fragment is included only outside single-user mode. The surrounding
            // fragments are always written.
            pageController.Write(StringLookup.eb(2056) + (!flag1 ? StringLookup.eb(2057) : "") + StringLookup.eb(36));
            pageController.Write(StringLookup.eb(2058) + pageController.ScriptPath + StringLookup.eb(1011), false);
            // Hidden fields carry the request settings back on the next submit, so a resubmission
            // keeps the same mode, captions and options. sM is registered with no value.
            pageController.RegisterHiddenField((object)"sMt", (object)pageController.GetHttpParameter("sMt"));
            pageController.RegisterHiddenField((object)"sM");
            pageController.RegisterHiddenField((object)"sEs", (object)num1);
            pageController.RegisterHiddenField((object)"iT", (object)iEntityType);
            pageController.RegisterHiddenField((object)"sCnH", (object)s1);
            pageController.RegisterHiddenField((object)"sFnH", (object)str3);
            // If ams is absent, the hidden field defaults to "True", while bAllowMultipleSelection
            // above treats an absent ams as false.
            pageController.RegisterHiddenField((object)"ams", (object)pageController.GetHttpParameter("ams", ((object)true).ToString()));
            pageController.RegisterHiddenField((object)"uRM", (object)str2);
            pageController.RegisterHiddenField((object)"sBSL", (object)str1);
            pageController.RegisterHiddenField((object)"sWh", (object)pageController.GetHttpParameter("sWh", ""));
            pageController.RegisterHiddenField((object)"sBo", (object)pageController.GetHttpParameter("sBo", ""));
            // These two hidden fields use names taken from the lookup table, and each is given the
            // request parameter of the same name.
            pageController.RegisterHiddenField((object)StringLookup.eb(2061), (object)pageController.GetHttpParameter(StringLookup.eb(2061)));
            pageController.RegisterHiddenField((object)StringLookup.eb(2062), (object)pageController.GetHttpParameter(StringLookup.eb(2062)));
            pageController.RegisterHiddenField((object)"uudon", (object)pageController.GetHttpParameter("uudon"));
            pageController.RegisterHiddenField((object)"uudonf", (object)pageController.GetHttpParameter("uudonf"));
            pageController.RegisterHiddenField((object)"uudonFn", (object)pageController.GetHttpParameter("uudonFn"));
            pageController.Write(StringLookup.eb(1012));
            pageController.Write(StringLookup.eb(1013));
            // The search box exists only outside single-user mode. The current filter text is
            // HTML-encoded into it, and a null sM concatenates as an empty string.
            if (!flag1)
            {
                pageController.Write(StringLookup.eb(2063));
                pageController.Write(StringLookup.eb(51));
                pageController.Write(StringLookup.eb(852), false);
                pageController.Write(StringLookup.eb(2064) + pageController.Server.HtmlEncode(iFilter) + StringLookup.eb(1055), false);
                pageController.Write(StringLookup.eb(2065) + pageController.GetLabel(StringLookup.eb(1056)) + StringLookup.eb(1055), false);
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(57));
                pageController.Write(StringLookup.eb(65));
            }
            if (!flag1)
                pageController.Write(StringLookup.eb(2066));
            else
                pageController.Write(StringLookup.eb(1148));
            pageController.Write(StringLookup.eb(1061));
            // The count line is shown only outside single-user mode.
            if (!flag1)
            {
                pageController.Write(StringLookup.eb(51));
                pageController.Write(StringLookup.eb(2067), false);
                // num2 is set to the row count of the "Users" table just before the count line is
                // written.
                num2 = dataSet.Tables["Users"].Rows.Count;
                // Both operands are bool, so the single | gives the same result as ||. The "no
                // users" label appears both for 0 rows and when flag3 hides an oversized result.
                if (num2 == 0 | flag3)
                {
                    pageController.Write(pageController.GetLabel("NoUsersFoundDotNet"), false);
                }
                else
                {
                    // The label key is a lookup fragment plus a suffix picked by the count. For
                    // example, 1 row uses fragment 2069, and 2 or more rows use 2070.
                    pageController.Write(num2.ToString() + " " + pageController.GetLabel(StringLookup.eb(2068) + (num2 > 1 ? StringLookup.eb(2070) : StringLookup.eb(2069))));
                }
                pageController.Write(StringLookup.eb(56));
                pageController.Write(StringLookup.eb(57));
            }
            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(1149));
            if (!flag1)
            {
                // The opening fragment of the list varies with uudon and with whether multiple
                // selection is allowed. That multiple-selection choice reappears on the Cancel
                // button.
                pageController.Write(StringLookup.eb(2071) + (flag2 ? StringLookup.eb(2072) : "") + StringLookup.eb(2073) + (bAllowMultipleSelection ? StringLookup.eb(2075) : StringLookup.eb(2074)) + StringLookup.eb(183), false);
                // When flag3 is set, the list is opened and closed with no entries.
                if (!flag3)
                {
                    // Rows are read through the table's DefaultView, and each one becomes one list
                    // entry.
                    enumerator = dataSet.Tables["Users"].DefaultView.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        dataRowView = (DataRowView)enumerator.Current;
                        string stringFieldValue1 = DataAccess.GetStringFieldValue(dataRowView, "C_FN");
                        string stringFieldValue2 = DataAccess.GetStringFieldValue(dataRowView, "C_CN");
                        // The display text is built from the "fn|cn" label with C_FN and C_CN as
                        // its two arguments.
                        string str7 = pageController.GetLabel("fn|cn", new string[2]
                        {
              stringFieldValue1,
              stringFieldValue2
                        });
                        string stringFieldValue3 = DataAccess.GetStringFieldValue(dataRowView, "C_LOGIN");
                        // -1 is the fallback passed when reading the row's sEs.
                        num3 = DataAccess.GetInt32FieldValue(dataRowView, "sEs", -1);
                        // Every text value from the row is HTML-encoded before output. Only the
                        // integer sEs is written as is.
                        pageController.Write(StringLookup.eb(1068) + num3.ToString() + StringLookup.eb(1069) + pageController.Server.HtmlEncode(stringFieldValue1) + StringLookup.eb(1070) + pageController.Server.HtmlEncode(str7) + StringLookup.eb(1071) + pageController.Server.HtmlEncode(stringFieldValue2) + StringLookup.eb(183) + pageController.Server.HtmlEncode(str7) + StringLookup.eb(1072) + pageController.Server.HtmlEncode(stringFieldValue3) + StringLookup.eb(1073));
                    }
                }
                pageController.Write(StringLookup.eb(81), false);
            }
            else
            {
                // Single-user mode writes its own list opening. Its rows are always printed,
                // because flag3 is false whenever flag1 is true.
                pageController.Write(StringLookup.eb(2076), false);
                enumerator = dataSet.Tables["Users"].DefaultView.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    dataRowView = (DataRowView)enumerator.Current;
                    string stringFieldValue1 = DataAccess.GetStringFieldValue(dataRowView, "C_FN");
                    string stringFieldValue2 = DataAccess.GetStringFieldValue(dataRowView, "C_CN");
                    string str7 = pageController.GetLabel("fn|cn", new string[2]
                    {
            stringFieldValue1,
            stringFieldValue2
                    });
                    string stringFieldValue3 = DataAccess.GetStringFieldValue(dataRowView, "C_LOGIN");
                    num3 = DataAccess.GetInt32FieldValue(dataRowView, "sEs", -1);
                    // This entry holds only the sEs value, the display text and the login. It
                    // omits the separate C_FN and C_CN parts written in the normal list.
                    pageController.Write(StringLookup.eb(1068) + num3.ToString() + StringLookup.eb(183) + pageController.Server.HtmlEncode(str7) + StringLookup.eb(1072) + pageController.Server.HtmlEncode(stringFieldValue3) + StringLookup.eb(1073));
                }
                pageController.Write(StringLookup.eb(81), false);
            }
            // The DataSet is disposed once both list branches have finished with it. Nothing after
            // this point reads from it.
            dataSet.Dispose();
            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(195));
            pageController.Write(StringLookup.eb(1153));
            pageController.Write(StringLookup.eb(51));
            pageController.Write(StringLookup.eb(852), false);
            // OK is always written. A Cancel button, whose fragment depends on multiple selection,
            // is added only outside single-user mode.
            if (!flag1)
            {
                pageController.Write(StringLookup.eb(1080) + pageController.GetLabel("OKDotNet") + StringLookup.eb(2077), false);
                pageController.Write(StringLookup.eb(1080) + pageController.GetLabel("CancelDotNet") + StringLookup.eb(2078) + (bAllowMultipleSelection ? StringLookup.eb(2075) : StringLookup.eb(2079)) + StringLookup.eb(1055), false);
            }
            else
            {
                pageController.Write(StringLookup.eb(1080) + pageController.GetLabel("OKDotNet") + StringLookup.eb(2077), false);
            }
            pageController.Write(StringLookup.eb(56));
            pageController.Write(StringLookup.eb(57));
            pageController.Write(StringLookup.eb(65));
            pageController.Write(StringLookup.eb(46));
            pageController.Write(StringLookup.eb(237));
            pageController.Write(StringLookup.eb(238));
        }

        /// <summary>
        /// Allows only letters A–Z and a–z, digits, and the characters _ @ + . -; any other
        /// character throws an Exception whose message includes the value. Null is returned as null
        /// and empty matches the pattern, so both pass. For example, "abc.def" is returned
        /// unchanged, while "a b" throws because of the space.
        /// </summary>
        private static string ValidateText(string s)
        {
            if (s != null && !new Regex("^[A-Za-z0-9_@+.-]*$").IsMatch(s))
                throw new Exception("Bad character in : " + s + StringLookup.eb(1319));
            return s;
        }
    }
}
