/*
 * Evaluates workflow conditions and expressions as either JScript or VBScript through
 * ClearScript's Windows script engines, and builds the literals (dates, null, strings) that let
 * values be embedded in script text for the chosen language. The constructor fixes the language,
 * and every later method branches on it. Each evaluation creates and disposes its own engine, so
 * no script state carries from one call to the next. The Try wrappers turn any exception into a
 * false return with a default out value. The design-time check swaps data placeholders for dummy
 * values and then does a trial evaluation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.ClearScript;
using Microsoft.ClearScript.Windows;
using Selnotec.My.Diagnostics;
using Selnotec.My.Text;


namespace Selnotec.Workflow.Engine
{
    public class ScriptingEngine
    {
        /// <summary>
        /// Generated once per instance (a GUID in "N" format: 32 hex digits, no hyphens) and passed
        /// to every trace, so entries from different instances can be told apart.
        /// </summary>
        private readonly string classInstanceId;
        private readonly DateTime classInstanceCreatedAt;
        /// <summary>
        /// Only these two codes are accepted; the comparison is ordinal and case-sensitive, so "js"
        /// or "vbs" is rejected.
        /// </summary>
        private const string JavascriptLanguage = "JS";
        private const string VbScriptLanguage = "VBS";
        /// <summary>
        /// The evaluators treat any value other than "JS" as VBScript; the constructor guarantees
        /// it is one of the two.
        /// </summary>
        private readonly string scriptLanguage;
        /// <summary>
        /// Static, so every instance writes to the same trace source.
        /// </summary>
        private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.ScriptingEngine");

        #region Tracing methods

        /// <summary>
        /// Generates a trace method with additional information
        /// </summary>
        /// <param name="methodName">The name of the current method</param>
        /// <param name="parameters">The method's parameters</param>
        private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
        {
            return new TraceMethod(MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
        }

        #endregion

        /// <summary>
        /// Null or empty defaults to VBScript; any other value except "JS" or "VBS" is traced and
        /// then thrown as an ArgumentException.
        /// </summary>
        public ScriptingEngine(string scriptLanguage)
        {
            var guid = Guid.NewGuid();
            classInstanceId = guid.ToString("N");
            classInstanceCreatedAt = DateTime.Now;

            var tracer = GetTrace("ScriptingEngine", new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>("scriptLanguage", scriptLanguage) });
            tracer.TraceEnter();

            // The parameter itself is reassigned, so the field stored below receives the default.
            if (string.IsNullOrEmpty(scriptLanguage))
                scriptLanguage = VbScriptLanguage;

            if (scriptLanguage != JavascriptLanguage && scriptLanguage != VbScriptLanguage)
            {
                var ex = new ArgumentException("The specified script language is not supported.", "scriptLanguage");
                tracer.TraceThrow(ex);
                throw ex;
            }

            this.scriptLanguage = scriptLanguage;

            tracer.TraceReturn();
        }

        /// <summary>
        /// Returns the script's value only when it is a boolean; for example, JS "1+1" yields 2,
        /// which gives false. Script errors are not caught here and reach TryEvaluateCondition.
        /// </summary>
        private bool EvaluateCondition(string condition)
        {
            var tracer = GetTrace(
                methodName: "EvaluateCondition",
                parameters: new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("condition", condition)
            });
            tracer.TraceEnter();

            var conditionResult = false;

            if (scriptLanguage == JavascriptLanguage)
            {
                // A fresh engine per call, disposed when the using block ends.
                using (var javaScriptEngine = new JScriptEngine())
                {
                    var result = javaScriptEngine.Evaluate(condition);

                    if (result is bool)
                    {
                        var boolResult = (bool)result;
                        conditionResult = boolResult;
                    }
                }
            }
            else
            {
                using (var vbScript = new VBScriptEngine())
                {
                    var result = vbScript.Evaluate(condition);

                    if (result is bool)
                    {
                        var boolResult = (bool)result;
                        conditionResult = boolResult;
                    }
                }
            }

            tracer.TraceReturnValue(conditionResult);

            return conditionResult;
        }

        /// <summary>
        /// Normalises script results: null stays null, undefined becomes "", and JS objects are
        /// read as dates. Script errors propagate to TryEvaluateExpression.
        /// </summary>
        private object EvaluateExpression(string expression)
        {
            var tracer = GetTrace("EvaluateExpression", new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("expression", expression)
            });
            tracer.TraceEnter();

            object result = null;

            if (scriptLanguage == JavascriptLanguage)
            {
                using (var javaScriptEngine = new JScriptEngine())
                {
                    dynamic jsResult = javaScriptEngine.Evaluate(expression);
                    if (jsResult != null)
                    {
                        // Any JS object comes back as a WindowsScriptItem, and the code treats it
                        // as a Date by calling getTime(). An object without getTime throws and
                        // yields "".
                        if (jsResult.GetType().FullName == "Microsoft.ClearScript.Windows.WindowsScriptItem")
                        {
                            DateTime jsdatetoBeginFrom = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                            try
                            {
                                // getTime() returns milliseconds since the Unix epoch; for
                                // example, 86400000 gives midnight one day after the epoch. The
                                // resulting DateTime has an unspecified Kind.
                                jsdatetoBeginFrom = jsdatetoBeginFrom.AddMilliseconds(jsResult.getTime());
                                result = jsdatetoBeginFrom;
                            }
                            catch (Exception ex)
                            {
                                tracer.TraceCatch(ex);
                                result = "";
                            }
                        }
                        else if (jsResult is Undefined)
                        {
                            result = "";
                        }
                        else
                        {
                            result = jsResult;
                        }
                    }
                }
            }
            else
            {
                using (var vbScript = new VBScriptEngine())
                {
                    // VBScript results are returned as they are, except Undefined.
                    result = vbScript.Evaluate(expression);

                    if (result is Undefined)
                    {
                        result = "";
                    }
                }
            }

            tracer.TraceReturnValue(result);

            return result;
        }

        /// <summary>
        /// For month 3, day 5, 14:07:09.250, VBS gives DateSerial(...,3,5) + TimeSerial(14,7,9) and
        /// drops the milliseconds. JS gives new Date(...,2,5,14,7,9,250), because JS months are
        /// zero-based.
        /// </summary>
        internal string GetDateTimeExpression(DateTime dateTimeValue)
        {
            var tracer = GetTrace("GetDateTimeExpression", new List<KeyValuePair<string, object>> {
                 new KeyValuePair<string, object>("dateTimeValue", dateTimeValue)
             });
            tracer.TraceEnter();

            string dateTimeExpression;

            if (this.scriptLanguage == ScriptingEngine.VbScriptLanguage)
                dateTimeExpression = "((DateSerial(" + dateTimeValue.Year.ToString() + "," + dateTimeValue.Month.ToString() + "," + dateTimeValue.Day.ToString() + ") + TimeSerial(" +
                    dateTimeValue.Hour.ToString() + "," + dateTimeValue.Minute.ToString() + "," + dateTimeValue.Second.ToString() + ")))";
            else
                dateTimeExpression = "new Date(" + dateTimeValue.Year.ToString() + "," + (dateTimeValue.Month - 1).ToString() + "," + dateTimeValue.Day.ToString() + "," + dateTimeValue.Hour.ToString()
                    + "," + dateTimeValue.Minute.ToString() + "," + dateTimeValue.Second.ToString() + "," + dateTimeValue.Millisecond.ToString() + ")";

            tracer.TraceReturnValue(dateTimeExpression);

            return dateTimeExpression;
        }

        internal string GetNullLiteral()
        {
            var tracer = GetTrace("GetNullLiteral");
            tracer.TraceEnter();

            // VBScript spells it Null; JS spells it null.
            string nullExpression = this.scriptLanguage == ScriptingEngine.VbScriptLanguage ? "Null" : "null";

            tracer.TraceReturn(nullExpression);

            return nullExpression;
        }

        internal string GetStringLiteral(string stringValue)
        {
            var tracer = GetTrace(
                methodName: "GetStringLiteral",
                parameters: new List<KeyValuePair<string, object>> {
                    new KeyValuePair<string, object>("stringValue", stringValue)
                });
            tracer.TraceEnter();

            // VBS doubles embedded quotes (a"b becomes "a""b") and turns each Environment.NewLine
            // into a vbNewLine concatenation, because VBScript string literals cannot span lines.
            // JS escaping is delegated to StringsHelper.FormatUnicodeStringToHexa.
            var result = scriptLanguage == VbScriptLanguage
                ? "\"" + stringValue.Replace("\"", "\"\"").Replace(Environment.NewLine, "\"&vbNewLine&\"") + "\""
                : "\"" + StringsHelper.FormatUnicodeStringToHexa(stringValue) + "\"";

            tracer.TraceReturnValue(result);

            return result;
        }

        /// <summary>
        /// Checks that a condition written at design time can run, before any real data exists.
        /// Empty or whitespace-only text counts as valid. Here "valid" means it evaluates without
        /// throwing, even if the result is not a boolean.
        /// </summary>
        public bool IsDesignTimeConditionSyntaxValid(string condition)
        {
            var tracer = GetTrace("IsDesignTimeConditionSyntaxValid", new List<KeyValuePair<string, object>> {
                 new KeyValuePair<string, object>("condition", condition),
                 new KeyValuePair<string, object>("scriptLanguage", scriptLanguage)
             });
            tracer.TraceEnter();

            if (string.IsNullOrEmpty(condition))
            {
                tracer.TraceReturnValue(true);
                return true;
            }

            if (condition.Trim() == "")
            {
                tracer.TraceReturnValue(true);
                return true;
            }

            if (scriptLanguage == VbScriptLanguage)
            {
                // Each <name> or <name.member> placeholder becomes the bare identifier DATA, so
                // VBScript sees a plain variable.
                var dataLiteral = new Regex(@"<([^<>\.]+)(\.?[^<>\.]*)>", RegexOptions.IgnoreCase);
                condition = dataLiteral.Replace(condition, "DATA");
            }
            else
            {
                // Runs first: a placeholder followed by a parameterless method call, such as
                // <X>.trim(), collapses to <DATA>, which the next regex then matches. The
                // character classes exclude <, >, ., &, |, * and =.
                var dataLiteralWithMethod = new Regex(@"<([^<>\.&&||*==]+)(\.?[^<>\.&&*==]*)>(\.[a-zA-z]*\(\))", RegexOptions.IgnoreCase);
                condition = dataLiteralWithMethod.Replace(condition, "<DATA>");
                var dataLiteral = new Regex(@"<([^<>\.&&||*==]+)(\.?[^<>\.&&*==]*)>", RegexOptions.IgnoreCase);
                // Each remaining placeholder becomes the string 'DATA', so JS sees a string
                // literal.
                condition = dataLiteral.Replace(condition, "'DATA'");
            }

            // The evaluated value is discarded; only whether evaluation threw matters.
            var result = TryEvaluateCondition(condition, out var _);

            tracer.TraceReturnValue(result);

            return result;
        }

        /// <summary>
        /// Returns false only when evaluation throws, with result set to false. A non-boolean
        /// script value still returns true, with result false.
        /// </summary>
        internal bool TryEvaluateCondition(string condition, out bool result)
        {
            var tracer = GetTrace("TryEvaluateCondition", new List<KeyValuePair<string, object>> {
                 new KeyValuePair<string, object>("condition", condition),
                 new KeyValuePair<string, object>("result", null)
             });
            tracer.TraceEnter();

            try
            {
                result = EvaluateCondition(condition);
            }
            catch (Exception ex)
            {
                tracer.TraceCatch(ex);
                result = false;
                tracer.TraceReturnValue(false);
                return false;
            }

            tracer.TraceReturnValue(true);
            return true;
        }

        /// <summary>
        /// On any exception, returns false and sets result to "", matching what EvaluateExpression
        /// returns for undefined.
        /// </summary>
        internal bool TryEvaluateExpression(string expression, out object result)
        {
            var tracer = GetTrace("TryEvaluateExpression", new List<KeyValuePair<string, object>> {
                new KeyValuePair<string, object>("expression", expression),
                new KeyValuePair<string, object>("result", null)
            });
            tracer.TraceEnter();

            try
            {
                result = EvaluateExpression(expression);
            }
            catch (Exception ex)
            {
                tracer.TraceCatch(ex);
                result = "";
                tracer.TraceReturnValue(false);
                return false;
            }

            tracer.TraceReturnValue(true);
            return true;
        }
    }
}
