#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DalviVio.My.Data;

#endregion

namespace Selnotec.Workflow.Applications
{
    /// <summary>
    /// Class that contains json helpers
    /// </summary>
    internal class JsonHelper
    {
        /// <summary>
        /// Regex pattern for json path parameters in workflow context (case sensitive).
        /// </summary>
        public static string RegexJsonPathParameters = "__JSONPATH$";

        /// <summary>
        /// Suffix of json path parameters in workflow context 
        /// </summary>
        public static string JsonPathParameterSuffix = "__JSONPATH";

        /// <summary>
        /// Name of parameter for json delimited path (optional)
        /// </summary>
        public static string JsonPathDelimiterParamName = "APP_JSONPATH_DELIMITER";

        /// <summary>
        /// Default value of json delimited path
        /// </summary>
        private const string DefaultJsonPathDelimiter = ",";

        /// <summary>
        /// Update a workflow context with json content.
        /// </summary>
        public static void UpdateContextWithJson(ref ContextParameters context, string jsonContent)
        {
            // Flattened keys win over JSON-path keys on a clash, because MergeDictionaries keeps
            // the first dictionary's entry and only adds missing keys from the second.
            Dictionary<string, string> curJsonDic = MergeDictionaries(GetJsonDictionary(jsonContent), GetJsonPathDictionary(context, jsonContent));
            // Keys with no matching context parameter, and parameters whose direction is Input,
            // are skipped, so they are never written.
            foreach (KeyValuePair<string, string> item in curJsonDic)
            {
                // Updates workflow context parameters values
                if (context.Contains(item.Key) && context[item.Key].Direction != ContextParameter.Directions.Input)
                {
                    // Only string, double and DateTime parameters are updated; values for
                    // parameters of any other type are dropped without notice.
                    Type contextParamType = context[item.Key].Type;
                    if (contextParamType == typeof(string))
                    {
                        // A failed conversion leaves the parameter at its previous value rather
                        // than failing the whole update.
                        try
                        {
                            context[item.Key].Value = Convert.ChangeType(item.Value, context[item.Key].Type);
                        }
                        catch
                        {
                            // DO NOTHING (protection)
                        }
                    }
                    else if (contextParamType == typeof(double))
                    {
                        double auxValue;
                        // An empty or non-numeric value leaves the parameter unchanged. TryParse
                        // uses the current culture, so "1,5" and "1.5" can parse differently on
                        // different servers.
                        if (!string.IsNullOrEmpty(item.Value) && double.TryParse(item.Value, out auxValue))
                        {
                            context[item.Key].Value = auxValue;
                        }
                    }
                    else if (contextParamType == typeof(DateTime))
                    {
                        DateTime auxValue;
                        // Removing "Z" makes a UTC value such as "2020-01-02T03:04:05Z" parse as
                        // an unspecified local time. Every "Z" in the string is removed, not only
                        // a trailing one.
                        if (!string.IsNullOrEmpty(item.Value) && DateTime.TryParse(item.Value.Replace("Z", string.Empty), out auxValue))
                        {
                            context[item.Key].Value = auxValue;
                        }
                    }
                }
            }

            // Updates context json parameter
            context.Update();
        }

        /// <summary>
        /// Merges two dictionaries into one (source2 new items will be added in source2 if not already exists in source2)
        /// </summary>
        /// <param name="source1">The dictionary to be used as source</param>
        /// <param name="source2">The dictionary where source1 items will be added</param>
        private static Dictionary<string, string> MergeDictionaries(Dictionary<string, string> source1, Dictionary<string, string> source2)
        {
            if (source1 == null)
            {
                throw new ArgumentNullException("source1");
            }

            if (source2 == null)
            {
                throw new ArgumentNullException("source2");
            }

            // The result is source1 itself, not a copy, so the caller's first dictionary is
            // changed in place.
            Dictionary<string, string> dic = source1;
            foreach (KeyValuePair<string, string> item in source2)
            {
                if (!dic.ContainsKey(item.Key))
                {
                    dic.Add(item.Key, item.Value);
                }
            }

            return dic;
        }

        /// <summary>
        /// Creates a flat dictionary from a json where the dictionary keys are namespaced path to each json structre component
        /// </summary>
        /// <param name="json">The json string to flatten</param>
        /// <returns>Returns a flat dictionary from a json</returns>
        private static Dictionary<string, string> GetJsonDictionary(string json)
        {
            // Only scalar values outside arrays are kept, with dotted keys. For example,
            // {"a":{"b":1},"c":[1,2]} gives only "a.b" = "1".
            Dictionary<string, string> contextDictionary = new Dictionary<string, string>();
            string currentNameSpace = string.Empty;
            bool readValue = false;
            bool isArray = false;
            int depth = 0;
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                while (reader.Read())
                {
                    // The comparison is on the token type's name, so these labels must match
                    // JsonToken member names exactly.
                    switch (reader.TokenType.ToString())
                    {
                        case "PropertyName":
                            // Each property appends ".name" to the path, and the leading dot is
                            // trimmed at the end. A null name still appends a bare ".".
                            currentNameSpace = currentNameSpace + "." + (reader.Value != null ? reader.Value.ToString() : null);
                            readValue = true;
                            // "continue" skips the value step, so the property's value is handled
                            // on the next token.
                            continue;
                        case "StartArray":
                            // Only the outermost array is tracked; depth records where it started
                            // so that nested EndArray tokens don't clear the flag.
                            if (!isArray)
                            {
                                isArray = true;
                                depth = reader.Depth;
                            }

                            break;
                        case "EndArray":
                            if (reader.Depth == depth)
                            {
                                isArray = false;
                                depth = 0;
                            }

                            break;
                    }

                    // This will process most literal like true, strings, etc.
                    if (readValue)
                    {
                        // A nested object keeps its property segment on the path, so its children
                        // get keys such as "a.b". The segment is removed later when the object's
                        // EndObject token is read.
                        if (reader.TokenType.ToString() != "StartObject")
                        {
                            if (reader.Value != null && !isArray)
                            {
                                // Add throws on a duplicate key, so a JSON object that repeats a
                                // property name at the same path makes the whole update fail.
                                contextDictionary.Add(currentNameSpace, reader.Value.ToString());
                            }

                            string lastOrDefaultPart = currentNameSpace.Split('.').LastOrDefault();
                            if (!string.IsNullOrEmpty(lastOrDefaultPart) && lastOrDefaultPart.Length > 0)
                            {
                                // Drops the last ".segment" after a scalar so the next sibling
                                // starts from the parent path. For example, "a.b" becomes "a".
                                currentNameSpace = currentNameSpace.Remove(currentNameSpace.Length - lastOrDefaultPart.Length - 1, lastOrDefaultPart.Length + 1);
                            }

                            readValue = false;
                        }
                    }

                    // Process current EndObject
                    if (reader.TokenType.ToString() == "EndObject" && !Regex.IsMatch(reader.Path, @"\[\d+\]$"))
                    {
                        string lastOrDefaultPart = currentNameSpace.Split('.').LastOrDefault();
                        if (!string.IsNullOrEmpty(lastOrDefaultPart) && lastOrDefaultPart.Length > 0)
                        {
                            currentNameSpace = currentNameSpace.Remove(currentNameSpace.Length - lastOrDefaultPart.Length - 1, lastOrDefaultPart.Length + 1);
                        }
                    }
                }
            }

            // Trims the leading dot from each path. Two keys that differ only by outer dots would
            // collide here and throw.
            return contextDictionary.ToDictionary(x => x.Key.Trim('.'), x => x.Value);
        }

        /// <summary>
        /// Loads json parameters values according to json path
        /// </summary>
        /// <param name="context">The context where json path parameters are</param>
        /// <param name="json">The json string where the json path is bind</param>
        private static Dictionary<string, string> GetJsonPathDictionary(ContextParameters context, string json)
        {
            JToken jTokenJson = JToken.Parse(json);
            // Matches context parameter names ending in the case-sensitive suffix "__JSONPATH";
            // the parameter's value is the JSON path expression to evaluate.
            Regex regexJsonPath = new Regex(RegexJsonPathParameters);
            Dictionary<string, string> jsonPathDictionary = new Dictionary<string, string>();
            string jsonPathDelimiter = ContextHelper.GetParameterValue(context, JsonPathDelimiterParamName, DefaultJsonPathDelimiter);
            foreach (ContextParameter contextParam in context)
            {
                if (regexJsonPath.IsMatch(contextParam.Name) && contextParam.HasValue)
                {
                    // A path that matches nothing gives an empty string, which later leaves double
                    // and DateTime parameters unchanged.
                    string jsonValue = GetJsonValueFromJsonPath(jTokenJson, contextParam.Value.ToString(), jsonPathDelimiter);
                    jsonPathDictionary.Add(contextParam.Name, jsonValue);

                    // The same value is also stored under the name without the suffix. For
                    // example, "TOTAL__JSONPATH" also fills "TOTAL", unless an entry named "TOTAL"
                    // has already been added.
                    string aliasName = contextParam.Name.Replace(JsonPathParameterSuffix, string.Empty);
                    if (!jsonPathDictionary.ContainsKey(aliasName))
                    {
                        jsonPathDictionary.Add(aliasName, jsonValue);
                    }
                }
            }

            return jsonPathDictionary;
        }

        /// <summary>
        /// Gets a json value from a json path item.
        /// </summary>
        /// <param name="jToken">json is first interpreted as a jToken object use to work with jsonPath</param>
        /// <param name="jsonPath">A string with the json path</param>
        /// <param name="jsonPathDelimiter">The delimiter used to join the json path results</param>
        /// <returns>
        /// Returns the concatenated values of the json path results
        /// </returns>
        private static string GetJsonValueFromJsonPath(JToken jToken, string jsonPath, string jsonPathDelimiter)
        {
            List<JToken> results = jToken.SelectTokens(jsonPath).ToList();
            if (results.Any())
            {
                // Multiple matches are joined with the delimiter. For example, two matches 1 and 2
                // with the default "," give "1,2".
                return string.Join(jsonPathDelimiter, results.Select(x => Convert.ToString(x.Value<JToken>())));
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
