/*
 * Holds a flat set of culture-specific text and formatting values that Newtonsoft.Json writes as
 * one JSON object, with each public field under the key given in its JsonProperty attribute. The
 * few number-format fields at the top are written even when null. The long run of interface
 * strings uses NullValueHandling.Ignore, so unset ones are left out of the output. The day and
 * month dictionaries are filled through the Fill methods, each of which adds one fixed key, and
 * SetCurrencyValues derives the currency symbol and its position word from an integer code.
 * Callers set fields and call those methods before serializing; nothing here serializes or
 * validates the values itself.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Selnotec.Workflow.Processes.Runtime
{
    /// <summary>
    /// Represents a culture rendered as a Json document
    /// </summary>
    public class CustomCulture
    {
        #region Values

        /// <summary>
        /// Serialized under "decimalseparator". Because it has no NullValueHandling setting, this
        /// field and the six fields after it are written as JSON null when unset rather than
        /// dropped, so the output always carries these seven keys.
        /// </summary>
        [JsonProperty("decimalseparator")]
        public string Decimalseparator;
        /// <summary>
        /// Held as a plain string, so a separator of several characters or an empty string passes
        /// through unchanged; nothing here checks it against Decimalseparator.
        /// </summary>
        [JsonProperty("thousandsseparator")]
        public string Thousandsseparator;
        /// <summary>
        /// Set directly or by SetCurrencyValues, which for codes 2 and 3 stores the symbol with a
        /// space already joined on, so the serialized value may include that padding.
        /// </summary>
        [JsonProperty("currencysymbol")]
        public string Currencysymbol;
        /// <summary>
        /// Holds "before" or "after" when SetCurrencyValues gets a code from 0 to 3; any other code
        /// leaves it as it was, which is null on a fresh instance and then serializes as JSON null.
        /// </summary>
        [JsonProperty("currencysymbolposition")]
        public string Currencysymbolposition;
        /// <summary>
        /// Starts as "/" and is written under the key "/", so the key and the default value are the
        /// same character; reassigning the field changes only the value, never the key.
        /// </summary>
        [JsonProperty("/")]
        public string SlashChar = "/";
        /// <summary>
        /// Same arrangement as SlashChar: key ":" with a default value of ":", which a caller may
        /// replace.
        /// </summary>
        [JsonProperty(":")]
        public string ColonChar = ":";
        /// <summary>
        /// Unlike every field below it, this percent symbol is written as null when unset rather
        /// than being dropped from the output.
        /// </summary>
        [JsonProperty("percentsymbol")]
        public string Percentsymbol;
        /// <summary>
        /// From here on every attributed field uses NullValueHandling.Ignore, so a string left null
        /// produces no key at all in the JSON; whatever reads the output has to treat a missing key
        /// as unset.
        /// </summary>
        [JsonProperty("groupsheaderstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Groupsheaderstring;
        [JsonProperty("sortascendingstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Sortascendingstring;
        [JsonProperty("sortdescendingstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Sortdescendingstring;
        [JsonProperty("sortremovestring", NullValueHandling = NullValueHandling.Ignore)]
        public string Sortremovestring;
        [JsonProperty("groupbystring", NullValueHandling = NullValueHandling.Ignore)]
        public string Groupbystring;
        [JsonProperty("groupremovestring", NullValueHandling = NullValueHandling.Ignore)]
        public string Groupremovestring;
        [JsonProperty("filterclearstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Filterclearstring;
        [JsonProperty("filterstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Filterstring;
        [JsonProperty("filtershowrowstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Filtershowrowstring;
        [JsonProperty("filterorconditionstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Filterorconditionstring;
        [JsonProperty("filterandconditionstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Filterandconditionstring;
        [JsonProperty("filterselectallstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Filterselectallstring;
        [JsonProperty("filterchoosestring", NullValueHandling = NullValueHandling.Ignore)]
        public string Filterchoosestring;
        /// <summary>
        /// These four lists start empty instead of null. NullValueHandling.Ignore skips only nulls,
        /// not empty collections, so each is written as [] even when nothing was added; only
        /// assigning null to one drops its key.
        /// </summary>
        [JsonProperty("filterstringcomparisonoperators", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Filterstringcomparisonoperators = new List<string>();
        [JsonProperty("filternumericcomparisonoperators", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Filternumericcomparisonoperators = new List<string>();
        [JsonProperty("filterdatecomparisonoperators", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Filterdatecomparisonoperators = new List<string>();
        [JsonProperty("filterbooleancomparisonoperators", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Filterbooleancomparisonoperators = new List<string>();
        /// <summary>
        /// Like the filter strings above, these are left out of the JSON when null, but an empty
        /// string is not null and is still written as "".
        /// </summary>
        [JsonProperty("validationstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Validationstring;
        [JsonProperty("emptydatastring", NullValueHandling = NullValueHandling.Ignore)]
        public string Emptydatastring;
        [JsonProperty("filterselectstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Filterselectstring;
        [JsonProperty("loadtext", NullValueHandling = NullValueHandling.Ignore)]
        public string Loadtext;
        [JsonProperty("clearstring", NullValueHandling = NullValueHandling.Ignore)]
        public string Clearstring;
        [JsonProperty("todaystring", NullValueHandling = NullValueHandling.Ignore)]
        public string Todaystring;
        /// <summary>
        /// The keys from here through HideColumn begin with a capital letter while most others are
        /// lower camel case; the serialized key is exactly the attribute string, so anything
        /// looking these keys up must use this casing.
        /// </summary>
        [JsonProperty("ShowAdvancedView", NullValueHandling = NullValueHandling.Ignore)]
        public string ShowAdvancedView;
        [JsonProperty("ShowStandardView", NullValueHandling = NullValueHandling.Ignore)]
        public string ShowStandardView;
        [JsonProperty("PinColumn", NullValueHandling = NullValueHandling.Ignore)]
        public string PinColumn;
        [JsonProperty("UnpinColumn", NullValueHandling = NullValueHandling.Ignore)]
        public string UnpinColumn;
        [JsonProperty("EditColumns", NullValueHandling = NullValueHandling.Ignore)]
        public string EditColumns;
        [JsonProperty("HideColumn", NullValueHandling = NullValueHandling.Ignore)]
        public string HideColumn;
        /// <summary>
        /// SimpleDateFormat is separate from ShortDateFormat, LongDateFormat and the related fields
        /// further down; each is written under its own key and none is derived from another here.
        /// </summary>
        [JsonProperty("simpleDateFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string SimpleDateFormat;
        /// <summary>
        /// "Year" and "Month" are capitalized keys, distinct from the Months dictionary field,
        /// which is written under its own field name because it carries no JsonProperty attribute.
        /// </summary>
        [JsonProperty("Year", NullValueHandling = NullValueHandling.Ignore)]
        public string Year;
        [JsonProperty("Month", NullValueHandling = NullValueHandling.Ignore)]
        public string Month;
        [JsonProperty("groupEmpty", NullValueHandling = NullValueHandling.Ignore)]
        public string GroupEmpty;
        [JsonProperty("thisFieldIsRequired", NullValueHandling = NullValueHandling.Ignore)]
        public string ThisFieldIsRequired;
        [JsonProperty("addNewColumn", NullValueHandling = NullValueHandling.Ignore)]
        public string AddNewColumn;
        [JsonProperty("newColumn", NullValueHandling = NullValueHandling.Ignore)]
        public string NewColumn;
        /// <summary>
        /// Field names such as Title, Compute and Display are written under the lower-case strings
        /// in their attributes, not under the field names, so renaming a field leaves the JSON
        /// unchanged.
        /// </summary>
        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title;
        [JsonProperty("identifier", NullValueHandling = NullValueHandling.Ignore)]
        public string Identifier;
        [JsonProperty("compute", NullValueHandling = NullValueHandling.Ignore)]
        public string Compute;
        [JsonProperty("computeTooltip", NullValueHandling = NullValueHandling.Ignore)]
        public string ComputeTooltip;
        [JsonProperty("computeExampleFunction", NullValueHandling = NullValueHandling.Ignore)]
        public string ComputeExampleFunction;
        [JsonProperty("display", NullValueHandling = NullValueHandling.Ignore)]
        public string Display;
        [JsonProperty("displayEnable", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayEnable;
        [JsonProperty("displayDisable", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayDisable;
        [JsonProperty("displayTooltip", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayTooltip;
        [JsonProperty("displayExampleFunction", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayExampleFunction;
        /// <summary>
        /// Save, SaveClose, Cancel and Delete are keyed "save", "saveClose", "cancel" and "delete";
        /// each can be omitted on its own without affecting the others.
        /// </summary>
        [JsonProperty("save", NullValueHandling = NullValueHandling.Ignore)]
        public string Save;
        [JsonProperty("saveClose", NullValueHandling = NullValueHandling.Ignore)]
        public string SaveClose;
        [JsonProperty("cancel", NullValueHandling = NullValueHandling.Ignore)]
        public string Cancel;
        [JsonProperty("delete", NullValueHandling = NullValueHandling.Ignore)]
        public string Delete;
        [JsonProperty("confirmColumnDeletion", NullValueHandling = NullValueHandling.Ignore)]
        public string ConfirmColumnDeletion;
        [JsonProperty("confirmCancel", NullValueHandling = NullValueHandling.Ignore)]
        public string ConfirmCancel;
        [JsonProperty("confirmQuit", NullValueHandling = NullValueHandling.Ignore)]
        public string ConfirmQuit;
        [JsonProperty("confirmRemoveGroups", NullValueHandling = NullValueHandling.Ignore)]
        public string ConfirmRemoveGroups;
        /// <summary>
        /// Message strings are stored as given; nothing here fills in placeholders or alters them,
        /// beyond the string escaping the JSON writer applies.
        /// </summary>
        [JsonProperty("noReturnFunctionError", NullValueHandling = NullValueHandling.Ignore)]
        public string NoReturnFunctionError;
        [JsonProperty("browserReturnedThisError", NullValueHandling = NullValueHandling.Ignore)]
        public string BrowserReturnedThisError;
        [JsonProperty("illegalFormatConversion", NullValueHandling = NullValueHandling.Ignore)]
        public string IllegalFormatConversion;
        [JsonProperty("viewNameCantBeEmpty", NullValueHandling = NullValueHandling.Ignore)]
        public string ViewNameCantBeEmpty;
        [JsonProperty("cantFindColumnName", NullValueHandling = NullValueHandling.Ignore)]
        public string CantFindColumnName;
        [JsonProperty("formulaContainsErrors", NullValueHandling = NullValueHandling.Ignore)]
        public string FormulaContainsErrors;
        [JsonProperty("average", NullValueHandling = NullValueHandling.Ignore)]
        public string Average;
        [JsonProperty("count", NullValueHandling = NullValueHandling.Ignore)]
        public string Count;
        [JsonProperty("decimalTranslation", NullValueHandling = NullValueHandling.Ignore)]
        public string DecimalTranslation;
        [JsonProperty("deviationPopulation", NullValueHandling = NullValueHandling.Ignore)]
        public string DeviationPopulation;
        [JsonProperty("deviationSample", NullValueHandling = NullValueHandling.Ignore)]
        public string DeviationSample;
        [JsonProperty("first", NullValueHandling = NullValueHandling.Ignore)]
        public string First;
        [JsonProperty("function", NullValueHandling = NullValueHandling.Ignore)]
        public string Function;
        [JsonProperty("maximum", NullValueHandling = NullValueHandling.Ignore)]
        public string Maximum;
        [JsonProperty("minimum", NullValueHandling = NullValueHandling.Ignore)]
        public string Minimum;
        [JsonProperty("none", NullValueHandling = NullValueHandling.Ignore)]
        public string None;
        [JsonProperty("prefix", NullValueHandling = NullValueHandling.Ignore)]
        public string Prefix;
        [JsonProperty("product", NullValueHandling = NullValueHandling.Ignore)]
        public string Product;
        [JsonProperty("second", NullValueHandling = NullValueHandling.Ignore)]
        public string Second;
        [JsonProperty("suffix", NullValueHandling = NullValueHandling.Ignore)]
        public string Suffix;
        /// <summary>
        /// "groupRenderer" sits among the aggregate labels and is a plain string like them; no type
        /// or value check applies to it.
        /// </summary>
        [JsonProperty("groupRenderer", NullValueHandling = NullValueHandling.Ignore)]
        public string GroupRenderer;
        [JsonProperty("sum", NullValueHandling = NullValueHandling.Ignore)]
        public string Sum;
        [JsonProperty("variancePopulation", NullValueHandling = NullValueHandling.Ignore)]
        public string VariancePopulation;
        [JsonProperty("varianceSample", NullValueHandling = NullValueHandling.Ignore)]
        public string VarianceSample;
        [JsonProperty("editFooter", NullValueHandling = NullValueHandling.Ignore)]
        public string EditFooter;
        [JsonProperty("ok", NullValueHandling = NullValueHandling.Ignore)]
        public string Ok;
        [JsonProperty("footerLoading", NullValueHandling = NullValueHandling.Ignore)]
        public string FooterLoading;
        /// <summary>
        /// ExportData, Report, Format and WaitForExporting are each optional; leaving any of them
        /// null removes only that one key from the output.
        /// </summary>
        [JsonProperty("exportData", NullValueHandling = NullValueHandling.Ignore)]
        public string ExportData;
        [JsonProperty("report", NullValueHandling = NullValueHandling.Ignore)]
        public string Report;
        [JsonProperty("format", NullValueHandling = NullValueHandling.Ignore)]
        public string Format;
        [JsonProperty("waitForExporting", NullValueHandling = NullValueHandling.Ignore)]
        public string WaitForExporting;
        [JsonProperty("copyData", NullValueHandling = NullValueHandling.Ignore)]
        public string CopyData;
        [JsonProperty("copyText", NullValueHandling = NullValueHandling.Ignore)]
        public string CopyText;
        /// <summary>
        /// SaveLoading, SaveDone and SaveError are three separate status strings; this class holds
        /// no state that picks among them.
        /// </summary>
        [JsonProperty("saveLoading", NullValueHandling = NullValueHandling.Ignore)]
        public string SaveLoading;
        [JsonProperty("saveDone", NullValueHandling = NullValueHandling.Ignore)]
        public string SaveDone;
        [JsonProperty("saveError", NullValueHandling = NullValueHandling.Ignore)]
        public string SaveError;
        /// <summary>
        /// The view-related strings through NameContainsIllegalChars are grouped only by key; any
        /// left null simply do not appear in the output.
        /// </summary>
        [JsonProperty("createNewView", NullValueHandling = NullValueHandling.Ignore)]
        public string CreateNewView;
        [JsonProperty("viewName", NullValueHandling = NullValueHandling.Ignore)]
        public string ViewName;
        [JsonProperty("saveActualView", NullValueHandling = NullValueHandling.Ignore)]
        public string SaveActualView;
        [JsonProperty("replaceExistingView", NullValueHandling = NullValueHandling.Ignore)]
        public string ReplaceExistingView;
        [JsonProperty("viewLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string ViewLabel;
        [JsonProperty("selectAView", NullValueHandling = NullValueHandling.Ignore)]
        public string SelectAView;
        [JsonProperty("showLinkOnPortal", NullValueHandling = NullValueHandling.Ignore)]
        public string ShowLinkOnPortal;
        [JsonProperty("shareThisViewWithParticipants", NullValueHandling = NullValueHandling.Ignore)]
        public string ShareThisViewWithParticipants;
        [JsonProperty("nameContainsIllegalChars", NullValueHandling = NullValueHandling.Ignore)]
        public string NameContainsIllegalChars;
        [JsonProperty("download", NullValueHandling = NullValueHandling.Ignore)]
        public string Download;
        /// <summary>
        /// MultipleRowsFound, OneRowFound and NoRowFound are three separate strings for different
        /// row counts; this class only stores them, and no method here picks one by count.
        /// </summary>
        [JsonProperty("requestNo", NullValueHandling = NullValueHandling.Ignore)]
        public string RequestNo;
        [JsonProperty("multipleRowsFound", NullValueHandling = NullValueHandling.Ignore)]
        public string MultipleRowsFound;
        [JsonProperty("oneRowFound", NullValueHandling = NullValueHandling.Ignore)]
        public string OneRowFound;
        [JsonProperty("noRowFound", NullValueHandling = NullValueHandling.Ignore)]
        public string NoRowFound;
        [JsonProperty("invalidRange", NullValueHandling = NullValueHandling.Ignore)]
        public string InvalidRange;
        [JsonProperty("columnIdMustBeUnique", NullValueHandling = NullValueHandling.Ignore)]
        public string ColumnIdMustBeUnique;
        [JsonProperty("columnIdContainsIllegalChars", NullValueHandling = NullValueHandling.Ignore)]
        public string ColumnIdContainsIllegalChars;
        [JsonProperty("enterARange", NullValueHandling = NullValueHandling.Ignore)]
        public string EnterARange;
        [JsonProperty("loadStateErrorColumnsDoesntMatch", NullValueHandling = NullValueHandling.Ignore)]
        public string LoadStateErrorColumnsDoesntMatch;
        [JsonProperty("webServiceQuickCompletionSoapError", NullValueHandling = NullValueHandling.Ignore)]
        public string WebServiceQuickCompletionSoapError;
        /// <summary>
        /// ImagesFolderPath and ScriptPath are serialized alongside the text values under
        /// "imagesFolderPath" and "scriptPath"; they are plain strings with no path checks here.
        /// </summary>
        [JsonProperty("imagesFolderPath", NullValueHandling = NullValueHandling.Ignore)]
        public string ImagesFolderPath;
        [JsonProperty("scriptPath", NullValueHandling = NullValueHandling.Ignore)]
        public string ScriptPath;
        /// <summary>
        /// The format-editor strings through CustomFormatSuffix include pairs such as
        /// ShortDateFormat and ShortDateExample. The two members of a pair are set independently,
        /// so nothing keeps an example in step with its format.
        /// </summary>
        [JsonProperty("formatSelected", NullValueHandling = NullValueHandling.Ignore)]
        public string FormatSelected;
        [JsonProperty("defaultFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string DefaultFormat;
        [JsonProperty("textTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string TextTitle;
        [JsonProperty("textFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string TextFormat;
        [JsonProperty("textBold", NullValueHandling = NullValueHandling.Ignore)]
        public string TextBold;
        [JsonProperty("textItalic", NullValueHandling = NullValueHandling.Ignore)]
        public string TextItalic;
        [JsonProperty("textUnderline", NullValueHandling = NullValueHandling.Ignore)]
        public string TextUnderline;
        [JsonProperty("numbersFormatTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string NumbersFormatTitle;
        /// <summary>
        /// The digits are part of the key text, "numbers1000D0" and "numbers1000D2"; these are two
        /// unrelated fields as far as this class is concerned.
        /// </summary>
        [JsonProperty("numbers1000D0", NullValueHandling = NullValueHandling.Ignore)]
        public string Numbers1000D0;
        [JsonProperty("numbers1000D2", NullValueHandling = NullValueHandling.Ignore)]
        public string Numbers1000D2;
        [JsonProperty("numbersCustom", NullValueHandling = NullValueHandling.Ignore)]
        public string NumbersCustom;
        [JsonProperty("numbersNbDecimalsPlaceholder", NullValueHandling = NullValueHandling.Ignore)]
        public string NumbersNbDecimalsPlaceholder;
        [JsonProperty("currenciesFormatTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrenciesFormatTitle;
        [JsonProperty("currenciesDollarsUs", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrenciesDollarsUs;
        [JsonProperty("currenciesDollarsCad", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrenciesDollarsCad;
        [JsonProperty("currenciesEuros", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrenciesEuros;
        [JsonProperty("currenciesPounds", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrenciesPounds;
        [JsonProperty("currenciesCustom", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrenciesCustom;
        [JsonProperty("currenciesOthers", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrenciesOthers;
        [JsonProperty("dateFormatTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string DateFormatTitle;
        [JsonProperty("dateOthers", NullValueHandling = NullValueHandling.Ignore)]
        public string DateOthers;
        [JsonProperty("dateCustom", NullValueHandling = NullValueHandling.Ignore)]
        public string DateCustom;
        [JsonProperty("dateFormatPlaceholder", NullValueHandling = NullValueHandling.Ignore)]
        public string DateFormatPlaceholder;
        [JsonProperty("shortDateFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string ShortDateFormat;
        [JsonProperty("shortDateExample", NullValueHandling = NullValueHandling.Ignore)]
        public string ShortDateExample;
        [JsonProperty("longDateFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string LongDateFormat;
        [JsonProperty("longDateExample", NullValueHandling = NullValueHandling.Ignore)]
        public string LongDateExample;
        [JsonProperty("longDateTimeFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string LongDateTimeFormat;
        [JsonProperty("longDateTimeExample", NullValueHandling = NullValueHandling.Ignore)]
        public string LongDateTimeExample;
        [JsonProperty("shortDateTimeFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string ShortDateTimeFormat;
        [JsonProperty("shortDateTimeExample", NullValueHandling = NullValueHandling.Ignore)]
        public string ShortDateTimeExample;
        [JsonProperty("shortTimeFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string ShortTimeFormat;
        [JsonProperty("shortTimeExample", NullValueHandling = NullValueHandling.Ignore)]
        public string ShortTimeExample;
        [JsonProperty("longTimeFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string LongTimeFormat;
        [JsonProperty("longTimeExample", NullValueHandling = NullValueHandling.Ignore)]
        public string LongTimeExample;
        [JsonProperty("monthDayFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string MonthDayFormat;
        [JsonProperty("monthDayExample", NullValueHandling = NullValueHandling.Ignore)]
        public string MonthDayExample;
        [JsonProperty("yearMonthFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string YearMonthFormat;
        [JsonProperty("yearMonthExample", NullValueHandling = NullValueHandling.Ignore)]
        public string YearMonthExample;
        [JsonProperty("othersFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string OthersFormat;
        [JsonProperty("customFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomFormat;
        [JsonProperty("customFormatPrefix", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomFormatPrefix;
        [JsonProperty("customFormatSuffix", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomFormatSuffix;
        /// <summary>
        /// "Javascript" is a capitalized key next to the lower-case "formula"; both are stored as
        /// plain text and escaped only by the JSON writer.
        /// </summary>
        [JsonProperty("formula", NullValueHandling = NullValueHandling.Ignore)]
        public string Formula;
        [JsonProperty("Javascript", NullValueHandling = NullValueHandling.Ignore)]
        public string Javascript;
        [JsonProperty("displayThousandSeparators", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayThousandSeparators;
        /// <summary>
        /// "position", "before" and "after" are stored labels, separate from
        /// Currencysymbolposition, which SetCurrencyValues sets to the literal strings "before" or
        /// "after" without reading these fields.
        /// </summary>
        [JsonProperty("position", NullValueHandling = NullValueHandling.Ignore)]
        public string Position;
        [JsonProperty("before", NullValueHandling = NullValueHandling.Ignore)]
        public string Before;
        [JsonProperty("after", NullValueHandling = NullValueHandling.Ignore)]
        public string After;
        /// <summary>
        /// Key "currencySymbol" differs only in letter case from "currencysymbol" on
        /// Currencysymbol, so both appear in the output as separate keys. When such JSON is read
        /// back, Newtonsoft tries an exact-case match first, so each still maps to its own field.
        /// </summary>
        [JsonProperty("currencySymbol", NullValueHandling = NullValueHandling.Ignore)]
        public string CurrencySymbol;
        [JsonProperty("easyMode", NullValueHandling = NullValueHandling.Ignore)]
        public string EasyMode;
        [JsonProperty("expertMode", NullValueHandling = NullValueHandling.Ignore)]
        public string ExpertMode;
        [JsonProperty("exampleDateFormat", NullValueHandling = NullValueHandling.Ignore)]
        public string ExampleDateFormat;
        /// <summary>
        /// The PourcentD0, PourcentD1 and PourcentD2 values are kept under keys spelled
        /// "pourcent..." exactly as given; editing the attribute strings, not the field names, is
        /// what changes these keys.
        /// </summary>
        [JsonProperty("pourcentFormatTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string PourcentFormatTitle;
        [JsonProperty("pourcentD0", NullValueHandling = NullValueHandling.Ignore)]
        public string PourcentD0;
        [JsonProperty("pourcentD1", NullValueHandling = NullValueHandling.Ignore)]
        public string PourcentD1;
        [JsonProperty("pourcentD2", NullValueHandling = NullValueHandling.Ignore)]
        public string PourcentD2;
        /// <summary>
        /// FieldContainsIllegalChars and InvalidNumber are message strings only; no validation in
        /// this class uses them.
        /// </summary>
        [JsonProperty("fieldContainsIllegalChars", NullValueHandling = NullValueHandling.Ignore)]
        public string FieldContainsIllegalChars;
        [JsonProperty("invalidNumber", NullValueHandling = NullValueHandling.Ignore)]
        public string InvalidNumber;
        [JsonProperty("quickCompletionSubmitButton", NullValueHandling = NullValueHandling.Ignore)]
        public string QuickCompletionSubmitButton;
        [JsonProperty("quickCompletionResetButton", NullValueHandling = NullValueHandling.Ignore)]
        public string QuickCompletionResetButton;
        [JsonProperty("quickCompletionHoverButton", NullValueHandling = NullValueHandling.Ignore)]
        public string QuickCompletionHoverButton;
        [JsonProperty("quickCompletionHoverButtonAltText", NullValueHandling = NullValueHandling.Ignore)]
        public string QuickCompletionHoverButtonAltText;
        [JsonProperty("quickCompletionHoverButtonCompleted", NullValueHandling = NullValueHandling.Ignore)]
        public string QuickCompletionHoverButtonCompleted;
        [JsonProperty("quickCompletionMultiSelectCheckbox", NullValueHandling = NullValueHandling.Ignore)]
        public string QuickCompletionMultiSelectCheckbox;
        /// <summary>
        /// The chart strings through ChartsDataListLabel are all optional keys, so a partly filled
        /// instance yields only those that were set.
        /// </summary>
        [JsonProperty("chartsMenuLink", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsMenuLink;
        [JsonProperty("chartsColumn", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsColumn;
        [JsonProperty("chartsLine", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsLine;
        [JsonProperty("chartsPie", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsPie;
        [JsonProperty("chartsBar", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsBar;
        [JsonProperty("chartsType", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsType;
        [JsonProperty("chartsValue", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsValue;
        [JsonProperty("chartsCount", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsCount;
        [JsonProperty("chartsShowValues", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsShowValues;
        [JsonProperty("chartsTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsTitle;
        [JsonProperty("chartsSubtitle", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsSubtitle;
        [JsonProperty("chartsLabelXAxis", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsLabelXAxis;
        [JsonProperty("chartsLabelYAxis", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsLabelYAxis;
        [JsonProperty("chartsIntervalValue", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsIntervalValue;
        [JsonProperty("chartsMaxValue", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsMaxValue;
        [JsonProperty("chartsMinValue", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsMinValue;
        [JsonProperty("chartsRotateX", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsRotateX;
        [JsonProperty("chartsRotateY", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsRotateY;
        /// <summary>
        /// ChartsStartColor and the ChartsStartColorBlue to ChartsStartColorRed fields further down
        /// are independent strings; this class does not tie the color names to the start-color
        /// value.
        /// </summary>
        [JsonProperty("chartsStartColor", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsStartColor;
        [JsonProperty("chartsShowPercent", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsShowPercent;
        [JsonProperty("chartsNumDecimals", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsNumDecimals;
        [JsonProperty("chartsClose", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsClose;
        [JsonProperty("chartsApply", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsApply;
        [JsonProperty("chartsShowLegend", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsShowLegend;
        [JsonProperty("chartsLoadingChart", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsLoadingChart;
        [JsonProperty("chartsStartColorBlue", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsStartColorBlue;
        [JsonProperty("chartsStartColorOrange", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsStartColorOrange;
        [JsonProperty("chartsStartColorGreen", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsStartColorGreen;
        [JsonProperty("chartsStartColorPurple", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsStartColorPurple;
        [JsonProperty("chartsStartColorRed", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsStartColorRed;
        [JsonProperty("chartsCustomSwitch", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsCustomSwitch;
        [JsonProperty("chartsStandardSwitch", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsStandardSwitch;
        [JsonProperty("chartsUnavailable", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsUnavailable;
        /// <summary>
        /// The Action1/ActionN and Request1/RequestN pairs are separate fields for single and
        /// plural wording; both are stored, and no selection by count is done here.
        /// </summary>
        [JsonProperty("chartsDrilldownCounterAction1", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsDrilldownCounterAction1;
        [JsonProperty("chartsDrilldownCounterActionN", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsDrilldownCounterActionN;
        [JsonProperty("chartsDrilldownCounterRequest1", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsDrilldownCounterRequest1;
        [JsonProperty("chartsDrilldownCounterRequestN", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsDrilldownCounterRequestN;
        [JsonProperty("chartsCustomIntroText", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsCustomIntroText;
        [JsonProperty("chartsCustomJavascriptCodeHeaderText", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsCustomJavascriptCodeHeaderText;
        [JsonProperty("chartsDataListLabel", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartsDataListLabel;
        /// <summary>
        /// These last optional strings close the attributed block; every attributed field above,
        /// except the seven at the top, follows the same drop-when-null rule.
        /// </summary>
        [JsonProperty("refineSearchDialogTitle", NullValueHandling = NullValueHandling.Ignore)]
        public string RefineSearchDialogTitle;
        [JsonProperty("actionLaunch", NullValueHandling = NullValueHandling.Ignore)]
        public string ActionLaunch;
        [JsonProperty("actionInfo", NullValueHandling = NullValueHandling.Ignore)]
        public string ActionInfo;
        // Dictionaries
        public Dictionary<string, List<string>> Days = new Dictionary<string, List<string>>();
        /// <summary>
        /// Days and Months carry no JsonProperty attribute, so they are written under the field
        /// names themselves. Each is written as a JSON object that maps the keys added by the Fill
        /// methods to string arrays, and as an empty object if no Fill method was called.
        /// </summary>
        public Dictionary<string, List<string>> Months = new Dictionary<string, List<string>>();
        #endregion

        #region Dates Methods
        /// <summary>
        /// Sets the dayNames values based on WebCab's list of days
        /// </summary>
        /// <param name="dayNames"></param>
        public void FillDayNames(string[] dayNames)
        {
            // Dictionary.Add throws ArgumentException if "names" is already present, so this can
            // succeed only once per instance. The List constructor copies the array, so later
            // changes to the caller's array do not show up here, and a null array throws
            // ArgumentNullException.
            Days.Add("names", new List<string>(dayNames));
        }

        /// <summary>
        /// Sets the dayNamesAbbr values based on WebCab's list of abbreviated days
        /// </summary>
        /// <param name="dayAbbrNames"></param>
        public void FillAbbreviatedDayNames(string[] dayAbbrNames)
        {
            // Adds the "namesAbbr" entry under the same rules: a second call throws and the input
            // array is copied. The element count is not checked, so an array of any length is
            // stored as given.
            Days.Add("namesAbbr", new List<string>(dayAbbrNames));
        }

        /// <summary>
        /// Sets the short day names values
        /// </summary>
        /// <param name="dayShortNames"></param>
        public void FillSortherDayNames(string[] dayShortNames)
        {
            // Adds "namesShort" to Days; a repeated call fails on the duplicate key just as the
            // other Fill methods do.
            Days.Add("namesShort", new List<string>(dayShortNames));
        }

        /// <summary>
        /// Month names go into Months under "names", the same key string used in Days; the two
        /// dictionaries are separate, so the keys do not clash.
        /// </summary>
        public void FillMonthNames(string[] monthNames)
        {
            Months.Add("names", new List<string>(monthNames));
        }

        /// <summary>
        /// Adds "namesAbbr" to Months; like the other Fill methods it throws if called twice and
        /// stores a copy of the array at whatever length it has.
        /// </summary>
        public void FillAbbreviatedMonthNames(string[] monthAbbrNames)
        {
            Months.Add("namesAbbr", new List<string>(monthAbbrNames));
        }
        #endregion

        #region Currencies Methods
        /// <summary>
        /// Maps an integer position code to the pair of values written to JSON. For example, ("$",
        /// 2) gives Currencysymbol "$ " with Currencysymbolposition "before", and ("$", 3) gives "
        /// $" with "after"; codes 0 and 1 store the symbol unchanged.
        /// </summary>
        public void SetCurrencyValues(string currencySymbol, int currencySymbolPosition)
        {
            // Assigned first so that codes 0, 1 and any unmatched code keep the symbol as given.
            // Codes 2 and 3 then overwrite it with a padded copy built from the parameter, not the
            // field, so the spaces do not accumulate.
            this.Currencysymbol = currencySymbol;
            // There is no default case: a code outside 0 to 3, such as -1 or 4, leaves
            // Currencysymbolposition at its prior value, which is null on a new instance.
            switch (currencySymbolPosition)
            {
                case 0: //PREFIXED 
                    this.Currencysymbolposition = "before";
                    break;
                case 1://SUFFIXED
                    this.Currencysymbolposition = "after";
                    break;
                // Same position word as code 0; the difference is the trailing space joined to the
                // symbol, so a consumer placing the symbol before the number gets the gap from the
                // symbol text itself.
                case 2: //PREFIXED WITH SPACE
                    this.Currencysymbolposition = "before";
                    this.Currencysymbol = currencySymbol + " ";
                    break;
                // Mirror of code 2: a leading space goes on the symbol and the position is
                // "after", so "$" becomes " $".
                case 3: //SUFFIXED WITH SPACE
                    this.Currencysymbolposition = "after";
                    this.Currencysymbol = " " + currencySymbol;
                    break;
            }
        }
        #endregion
    }
}
