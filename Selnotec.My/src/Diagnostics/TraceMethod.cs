#define TRACE

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Selnotec.My.Collections;

namespace Selnotec.My.Diagnostics
{
    /// <summary>
    /// Traces one method execution as a series of single-line JSON events on a TraceSource, keeping
    /// enter/return, throw and transaction begin/end balanced through a shared indent level.
    /// </summary>
    public class TraceMethod
    {
        /// <summary>
        /// Hashtables and DataTables with this many entries or more trace only their count;
        /// enumerators stop after this many items.
        /// </summary>
        const int MaxCollectionItemsToTrace = 30;
        /// <summary>
        /// Literal 'Z' marks UTC, so every value formatted with this pattern is converted to UTC
        /// first.
        /// </summary>
        const string Iso8601WithMsPattern = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

        /// <summary>
        /// Gets the identifier of this method execution.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Gets the method creation date, which is used to measure its execution time.
        /// </summary>
        public DateTime CreatedAt { get; }

        /// <summary>
        /// Gets the method name.
        /// </summary>
        public string MethodName { get; }

        /// <summary>
        /// The number of spaces to include when tracing a method event, to create the effect of an indented code.
        /// </summary>
        static int IndentLevel { get; set; }

        /// <summary>
        /// Gets the method arguments with their values.
        /// </summary>
        List<KeyValuePair<string, object>> MethodParameters { get; }

        /// <summary>
        /// Shared by all methods of one class instance, so their events can be grouped and timed
        /// against the same start.
        /// </summary>
        readonly string classInstanceId;
        readonly DateTime classInstanceCreatedAt;
        readonly TraceSource traceSource;

        /// <summary>
        /// Creates a new method execution tracer instance.
        /// </summary>
        /// <param name="traceSource">The .NET trace configuration, used to publish the method trace events.</param>
        /// <param name="methodName">The method name.</param>
        /// <param name="parameters">A list of arguments to specify when entering the method. If it is null, the arguments are not included in the trace event.</param>
        /// <param name="classInstanceId">The class instance identifier that contains the traced method.</param>
        /// <param name="classInstanceCreatedAt">The class instance creation date, used to measure its execution time.</param>
        public TraceMethod(TraceSource traceSource, string methodName, List<KeyValuePair<string, object>> parameters,
            string classInstanceId, DateTime classInstanceCreatedAt)
        {
            this.traceSource = traceSource;
            this.classInstanceId = classInstanceId;
            this.classInstanceCreatedAt = classInstanceCreatedAt;

            MethodName = methodName;
            MethodParameters = parameters;
            // The "N" format gives 32 hex digits with no dashes, which keeps the "mid" field short
            // and free of characters needing escaping.
            Id = Guid.NewGuid().ToString("N");
            // Local time is fine here because it is only subtracted from DateTime.Now to get
            // elapsed time.
            CreatedAt = DateTime.Now;
        }

        /// <summary>
        /// Records the method entry in the trace.
        /// </summary>
        /// <remarks>
        /// Since this method is used together with the TraceReturn method, IndentLevel is incremented.
        /// </remarks>
        public void TraceEnter()
        {
            // The entry event is written before incrementing, so it appears at the caller's indent
            // and the method body one level deeper.
            TraceEvent(TraceMethodEventType.Enter);
            IndentLevel++;
        }

        /// <summary>
        /// Records an error related to the method, in the trace.
        /// </summary>
        /// <param name="message">The error message.</param>
        public void TraceError(string message)
        {
            TraceEvent(TraceMethodEventType.Error, message);
        }

        /// <summary>
        /// Records general information related to the method, in the trace.
        /// </summary>
        /// <param name="message">The informational message.</param>
        public void TraceInformation(string message)
        {
            TraceEvent(TraceMethodEventType.Info, message);
        }

        /// <summary>
        /// Records the void method return in the trace.
        /// </summary>
        /// <param name="message">An optional message to detail the execution outcome.</param>
        /// <remarks>
        /// Since this method is used together with the TraceEnter method, IndentLevel is decremented.
        /// </remarks>
        public void TraceReturn(string message = null)
        {
            // Decrementing first writes the return at the same indent as its matching Enter.
            IndentLevel--;
            TraceEvent(TraceMethodEventType.Return, message, null, isVoid: true);
        }

        /// <summary>
        /// Records the method return in the trace.
        /// </summary>
        /// <param name="objectValue">The value returned by the method.</param>
        /// <remarks>
        /// Since this method is used together with the TraceEnter method, IndentLevel is decremented.
        /// </remarks>
        public void TraceReturnValue(object objectValue)
        {
            IndentLevel--;
            TraceEvent(TraceMethodEventType.Return, null, objectValue, false);
        }

        /// <summary>
        /// Records an exception catch operation in the trace.
        /// </summary>
        /// <param name="exception">The exception to trace.</param>
        public void TraceCatch(Exception exception)
        {
            // No decrement here: a catch is followed by TraceThrow or a return, which restores the
            // indent.
            TraceEvent(TraceMethodEventType.Catch, null, exception);
        }

        /// <summary>
        /// Records a new exception (to re-throw the original exception) in the trace.
        /// </summary>
        /// <param name="exception">The new exception to trace.</param>
        public void TraceThrow(Exception exception)
        {
            // A throw leaves the method, so it closes the indent opened by TraceEnter just as a
            // return does.
            IndentLevel--;
            TraceEvent(TraceMethodEventType.Throw, null, exception);
        }

        /// <summary>
        /// Records the transaction opening in the trace file.
        /// </summary>
        /// <param name="isNewTransaction">Specifies whether the transaction is new and not joined to an existing one.</param>
        public void TraceBeginTransaction(bool isNewTransaction = true)
        {
            // A joined transaction writes nothing and does not indent, so its commit or rollback
            // must not be traced either, or the indent level goes out of balance.
            if (!isNewTransaction)
                return;

            TraceEvent(TraceMethodEventType.BeginTrans);
            IndentLevel++;
        }

        /// <summary>
        /// Records the transaction commit in the trace file.
        /// </summary>
        public void TraceCommitTransaction()
        {
            // Pairs with the increment in TraceBeginTransaction.
            IndentLevel--;
            TraceEvent(TraceMethodEventType.CommitTrans);
        }

        /// <summary>
        /// Records the transaction rollback in the trace file.
        /// </summary>
        public void TraceRollbackTransaction()
        {
            IndentLevel--;
            TraceEvent(TraceMethodEventType.RollbackTrans);
        }

        private void TraceEvent(TraceMethodEventType eventType, string message = null, object objectValue = null, bool isVoid = true)
        {
            // Checked before any JSON is built, so a disabled source costs only this comparison.
            if (traceSource.Switch.Level == SourceLevels.Off)
                return;

            // Rollback counts as an error event so it still reaches the trace when the switch is
            // set to Error only.
            var isExceptionEvent = eventType == TraceMethodEventType.Error || eventType == TraceMethodEventType.Catch || eventType == TraceMethodEventType.Throw || eventType == TraceMethodEventType.RollbackTrans;
            if (traceSource.Switch.Level == SourceLevels.Error && !isExceptionEvent)
                return;

            if (traceSource.Listeners.Count == 0)
                return;

            // Calculates the time difference between the event creation and when the method output is asked; in order to know how much time each step takes.
            TimeSpan eventTime = eventType == TraceMethodEventType.Enter ? new TimeSpan(0) : DateTime.Now - CreatedAt;

            // Calculates the time difference from the class instance creation in order to know when the transaction started and ended.
            TimeSpan classTime = DateTime.Now - classInstanceCreatedAt;

            // Transaction events share a fixed name so they can be picked out regardless of which
            // method opened them.
            var methodName = eventType == TraceMethodEventType.BeginTrans || eventType == TraceMethodEventType.CommitTrans || eventType == TraceMethodEventType.RollbackTrans ? "Transaction" : MethodName;
            var json = "{ " +
                $"\"dte\": \"{DateTime.UtcNow.ToString(Iso8601WithMsPattern)}\", " +
                $"\"cid\": \"{classInstanceId}\", " +
                $"\"mid\": \"{Id}\"," +
                $" \"etm\": {(long)eventTime.TotalMilliseconds}," +
                $" \"etc\": {(long)classTime.TotalMilliseconds}," +
                $" \"evt\": \"{eventType}\"," +
                $" \"met\": \"{methodName}\"";

            // Arguments are written only on Enter, so they appear once for each execution.
            if (MethodParameters != null && eventType == TraceMethodEventType.Enter)
                json += ", \"arg\": " + GetMethodParametersTrace(MethodParameters);

            if (!string.IsNullOrEmpty(message))
                json += ", \"inf\": " + GetTrace(message);

            switch (eventType)
            {
                case TraceMethodEventType.Return:
                    // Void returns omit "ret" entirely, while a non-void return of null writes
                    // "ret": null.
                    if (!isVoid)
                        json += ", \"ret\": " + GetTrace(objectValue);
                    break;

                case TraceMethodEventType.Catch:
                case TraceMethodEventType.Throw:
                    json += ", \"exc\": " + GetTrace(objectValue);
                    break;
            }

            json += " }";

            // IndentLevel is static and shared across all instances, so each listener is set right
            // before every write instead of once.
            foreach (TraceListener tl in traceSource.Listeners)
                tl.IndentLevel = IndentLevel;

            // Event ids group by kind: 1xx info, 2xx enter/return, 3xx errors, 4xx transaction
            // success, 5xx rollback.
            switch (eventType)
            {
                case TraceMethodEventType.Info:
                    traceSource.TraceEvent(TraceEventType.Information, 100, json);
                    break;

                case TraceMethodEventType.Enter:
                    traceSource.TraceEvent(TraceEventType.Information, 201, json);
                    break;

                case TraceMethodEventType.Return:
                    traceSource.TraceEvent(TraceEventType.Information, 202, json);
                    break;

                case TraceMethodEventType.Error:
                    traceSource.TraceEvent(TraceEventType.Error, 300, json);
                    break;

                case TraceMethodEventType.Catch:
                    traceSource.TraceEvent(TraceEventType.Error, 301, json);
                    break;

                case TraceMethodEventType.Throw:
                    traceSource.TraceEvent(TraceEventType.Error, 302, json);
                    break;

                case TraceMethodEventType.BeginTrans:
                    traceSource.TraceEvent(TraceEventType.Information, 401, json);
                    break;

                case TraceMethodEventType.CommitTrans:
                    traceSource.TraceEvent(TraceEventType.Information, 402, json);
                    break;

                case TraceMethodEventType.RollbackTrans:
                    traceSource.TraceEvent(TraceEventType.Error, 501, json);
                    break;

                default:
                    throw new InvalidOperationException("The method event type is invalid.");
            }

            // Flushing after every event keeps the trace complete if the process stops
            // unexpectedly, at the cost of one flush per event.
            traceSource.Flush();
        }

        /// <summary>
        /// Converts an object to a JSON value.
        /// </summary>
        private static string GetTrace(object objectToTrace)
        {
            // DBNull from database values is written as JSON null, the same as a null reference.
            if (objectToTrace == null || objectToTrace is DBNull)
                return "null";

            if (objectToTrace is string stringToTrace)
            {
                // Both CRLF and lone CR or LF become the two characters \n, so every event stays
                // on one line.
                stringToTrace = stringToTrace.Replace("\\", "\\\\");
                stringToTrace = Regex.Replace(stringToTrace, @"\r\n?|\n", @"\n");
                return "\"" + stringToTrace.Replace("\"", "\\\"") + "\"";
            }

            // bool.ToString gives "True"/"False"; JSON needs lowercase.
            if (objectToTrace is bool boolValue)
                return boolValue.ToString().ToLower();

            if (objectToTrace is int intValue)
                return $"{intValue}";

            if (objectToTrace is DateTime dateTimeValue)
            {
                // Unspecified-kind values are treated as local by ToUniversalTime and shifted to
                // UTC.
                return "\"" + dateTimeValue.ToUniversalTime().ToString(Iso8601WithMsPattern) + "\"";
            }

            if (objectToTrace is object[] objectArrayValue)
                return "[" + string.Join(", ", objectArrayValue.Select(x => GetTrace(x) ?? "").ToArray()) + "]";

            // Integers need no quoting, so the list is joined directly.
            if (objectToTrace is List<int> listOfIntValue)
                return "[" + string.Join(", ", listOfIntValue.ToArray()) + "]";

            if (objectToTrace is List<string> listOfStringValue)
                return "[" + string.Join(", ", listOfStringValue.ConvertAll(x => GetTrace(x) ?? "").ToArray()) + "]";

            if (objectToTrace is Hashtable hashtableValue)
            {
                // Count is always written, even when the items are left out for size.
                var hashtableType = "{ \"count\": " + hashtableValue.Count;
                if (hashtableValue.Count == 0)
                    hashtableType += ", \"items\": null";
                else if (hashtableValue.Count < MaxCollectionItemsToTrace)
                {
                    hashtableType += ", \"items\": [ ";
                    // Keys are written as their ToString text inside quotes; values go through
                    // GetTrace recursively.
                    var keys = hashtableValue.Keys.Cast<object>().Select(s => $"[\"{s}\",{GetTrace(hashtableValue[s])}]").ToList();
                    hashtableType += string.Join(", ", keys);
                    hashtableType += " ]";
                }

                return hashtableType + " }";
            }

            if (objectToTrace is DataSet dataSetValue)
            {
                var dataSetTables = "{ \"count\": " + dataSetValue.Tables.Count;
                if (dataSetValue.Tables.Count == 0)
                    dataSetTables += ", \"tables\": null";
                else
                {
                    var dataTables = new List<string>();
                    dataSetTables += ", \"tables\": [ ";
                    // Every table is written; each table applies the row limit on its own.
                    foreach (DataTable dataTable in dataSetValue.Tables)
                        dataTables.Add(GetTrace(dataTable));
                    dataSetTables += string.Join(", ", dataTables);
                    dataSetTables += " ]";
                }

                return dataSetTables + " }";
            }

            if (objectToTrace is DataTable dataTableValue)
            {
                var dataTableRows = "{ \"count\": " + dataTableValue.Rows.Count;
                if (dataTableValue.Rows.Count == 0)
                    dataTableRows += ", \"rows\": null";
                else if (dataTableValue.Rows.Count < MaxCollectionItemsToTrace)
                {
                    dataTableRows += ", \"rows\": [ ";
                    var dataRows = new List<string>();
                    foreach (DataRow dataRow in dataTableValue.Rows)
                        dataRows.Add(GetTrace(dataRow));
                    dataTableRows += string.Join(", ", dataRows);
                    dataTableRows += " ]";
                }

                return dataTableRows + " }";
            }

            if (objectToTrace is DataRow dataRowValue)
            {
                var dataRowValues = new List<string>();
                // Values are read by column name, so each row becomes an object keyed by its
                // columns.
                foreach (DataColumn column in dataRowValue.Table.Columns)
                    dataRowValues.Add("\"" + column.ColumnName + "\": " + GetTrace(dataRowValue[column.ColumnName]));
                return "{ " + string.Join(", ", dataRowValues) + " }";
            }

            if (objectToTrace is KeyedList keyedListValue)
                return "{ \"count\": " + keyedListValue.Count + " }";

            if (objectToTrace is Exception exceptionValue)
                return "{ \"message\": " + GetTrace(exceptionValue.Message) + ", \"stackTrace\": " + GetTrace(exceptionValue.StackTrace) + " }";

            // Integer keys are quoted because JSON object keys must be strings.
            if (objectToTrace is IDictionary<int, int> intIntDictionaryValue)
                return "{ " + string.Join(", ", intIntDictionaryValue.Select(x => $"\"{x.Key}\": {x.Value}").ToArray()) + " }" ?? "";

            if (objectToTrace is IDictionary<int, string> intStringDictionaryValue)
                return "{ " + string.Join(", ", intStringDictionaryValue.Select(x => $"\"{x.Key}\": {GetTrace(x.Value)}").ToArray()) + " }" ?? "";

            if (objectToTrace is IDictionary<int, List<int>> intListDictionaryValue)
                return "{ " + string.Join(", ", intListDictionaryValue.Select(x => $"\"{x.Key}\": {GetTrace(x.Value)}").ToArray()) + " }" ?? "";

            if (objectToTrace is IDictionary<string, List<int>> stringListDictionaryValue)
                return "{ " + string.Join(", ", stringListDictionaryValue.Select(x => "\"" + x.Key + "\": " + GetTrace(x.Value)).ToArray()) + " }" ?? "";

            if (objectToTrace is IDictionary<string, string> stringStringListDictionaryValue)
                return "{ " + string.Join(", ", stringStringListDictionaryValue.Select(x => "\"" + x.Key + "\": " + GetTrace(x.Value)).ToArray()) + " }" ?? "";

            if (objectToTrace is IDictionary<string, object> stringObjectListDictionaryValue)
                return "{ " + string.Join(", ", stringObjectListDictionaryValue.Select(x => "\"" + x.Key + "\": " + GetTrace(x.Value)).ToArray()) + " }" ?? "";

            // Items are turned into strings before tracing, so numbers inside enumerables come out
            // quoted.
            if (objectToTrace is IEnumerator enumerator)
            {
                var items = new List<string>();
                // The MoveNext check comes first, so the loop also advances past the last item it
                // writes.
                for (int i = 0; enumerator.MoveNext() && i < MaxCollectionItemsToTrace; i++)
                    items.Add(GetTrace(Convert.ToString(enumerator.Current)));

                return "[" + string.Join(", ", items) + "]";
            }

            // Checked after the specific collection types above, so they keep their own formats.
            if (objectToTrace is IEnumerable enumerable)
                return GetTrace(enumerable.GetEnumerator());

            var trace = objectToTrace.ToString();
            // The default Object.ToString returns the full type name; a different result means the
            // type overrides it with something meaningful.
            if (trace != objectToTrace.GetType().FullName)
            {
                // Text that already looks like a JSON object is written unquoted.
                if (!trace.StartsWith("{ \""))
                    trace = "\"" + trace + "\"";

                return trace ?? "";
            }

            // Reached only when ToString is not overridden, so the short type name is written
            // instead.
            return "{ \"objectType\": \"" + objectToTrace.GetType().Name + "\" }";
        }

        /// <summary>
        /// Converts the method executing arguments to a JSON value, to store in the trace.
        /// </summary>
        private static string GetMethodParametersTrace(List<KeyValuePair<string, object>> parameters)
        {
            var json = "{ ";
            if (parameters != null)
                foreach (KeyValuePair<string, object> parameter in parameters)
                    json += "\"" + parameter.Key + "\": " + GetTrace(parameter.Value) + ", ";
            json += "}";
            // Removes the trailing separator left by the last parameter; empty or null lists
            // become "{ }".
            return json.Replace(", }", " }");
        }
    }
}
