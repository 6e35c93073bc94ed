using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Selnotec.Web.Services
{
    public class DynamicAssembly
    {
        /// <summary>
        /// Names hidden from GetMethods because they are members of the WCF client base or of
        /// System.Object rather than operations of the service.
        /// </summary>
        public static List<string> ReservedWcfServiceMethodName = new List<string> { "get_ChannelFactory", "get_ClientCredentials", "get_State", "get_InnerChannel", "get_Endpoint", "Open", "Abort", "Close", "DisplayInitializationUI", "ToString", "Equals", "GetHashCode", "GetType" };

        /// <summary>
        /// Invokes the method of a plain assembly class (not a WCF service, no credentials).
        /// </summary>
        /// <param name="assemblyFullNameOrPath">The full name or path of the assembly</param>
        /// <param name="classFullName">The fully qualified name of the class</param>
        /// <param name="methodName">The name of the method</param>
        /// <param name="methodParams">Array of objects representing the parameters of this method</param>
        /// <returns>the return value of the method</returns>
        public static object Invoke(string assemblyFullNameOrPath, string classFullName, string methodName, object[] methodParams)
        {
            return Invoke(assemblyFullNameOrPath, classFullName, methodName, methodParams, false, null, null);
        }

        /// <summary>
        /// Creates an instance of the class with the given full name, finds the method with the given name 
        /// and invokes it with the given parameters. If any error occurs, appropriate exceptions are thrown.
        /// </summary>
        /// <param name="assemblyFullNameOrPath">The full name or path of the assembly</param>
        /// <param name="classFullName">The fully qualified name of the class</param>
        /// <param name="methodName">The name of the method</param>
        /// <param name="methodParams">Array of objects representing the parameters of this method</param>
        /// <param name="isWcfService">Get true if the service is a WCF service</param>
        /// <param name="username">The username to pass to the WCF service</param>
        /// <param name="password">The password relative to the username to pass to the WCF service</param>
        /// <returns>the return value of the method</returns>
        public static object Invoke(string assemblyFullNameOrPath, string classFullName, string methodName, object[] methodParams, bool isWcfService, string username, string password)
        {
            // create an instance of the class
            object o = GetClassInstance(assemblyFullNameOrPath, classFullName);
            if (o == null)
            {
                throw (new InvalidOperationException("Unable the get the class instance of " + assemblyFullNameOrPath + " " + classFullName));
            }

            // get the method from the type of o and invoke it            
            MethodInfo methodInfo = o.GetType().GetMethod(methodName);
            if (methodInfo == null)
            {
                throw (new InvalidOperationException("The method name " + methodName + " does not exist."));
            }

            // create an array of objects representing the parameters
            object[] objectParams = new object[methodParams.Length];
            ParameterInfo[] parametersInfo = methodInfo.GetParameters();

            // Only methodParams.Length arguments are filled; if fewer are given than the method
            // declares, Invoke throws a parameter count mismatch, and if more are given,
            // parametersInfo[i] goes out of range.
            for (int i = 0; i < methodParams.Length; i++)
            {
                Type type = parametersInfo[i].ParameterType;

                // do the common conversions
                if (type.FullName == "System.String")
                {
                    objectParams[i] = methodParams[i];
                }
                else if (type.IsPrimitive)
                {
                    // Primitive targets are converted, for example the string "42" becomes 42 for
                    // an Int32 parameter; a value that cannot be parsed throws FormatException,
                    // and one out of range throws OverflowException.
                    objectParams[i] = Convert.ChangeType(methodParams[i], type);
                }
                else
                {
                    // Structs, DateTime, Decimal and reference types are passed unconverted, so
                    // the caller must already supply the exact parameter type or reflection throws
                    // ArgumentException.
                    objectParams[i] = methodParams[i]; // pass it as is if not a primitive type
                }
            }

            if (isWcfService)
            {
                // Credentials are set when either value is given, so an empty password with a user
                // name still reaches the client.
                if (!string.IsNullOrEmpty(username) || !string.IsNullOrEmpty(password))
                {
                    var clientCredentials = o.GetType().GetProperty("ClientCredentials")?.GetValue(o, null);
                    if (clientCredentials == null)
                    {
                        throw (new InvalidOperationException("WCF client credentials property not found."));
                    }

                    var userName = clientCredentials.GetType().GetProperty("UserName")?.GetValue(clientCredentials, null);
                    if (userName == null)
                    {
                        throw (new InvalidOperationException("WCF UserName property not found."));
                    }

                    // These setters use null-conditional calls: a missing UserName or Password
                    // property is skipped without an error.
                    userName.GetType().GetProperty("UserName")?.SetValue(userName, username, null);
                    userName.GetType().GetProperty("Password")?.SetValue(userName, password, null);
                }
            }

            // Credentials must be in place before this call because a WCF client takes its
            // credentials when the channel opens.
            var returnObject = methodInfo.Invoke(o, objectParams);

            if (isWcfService)
            {
                // Close runs only after a successful call; if Invoke throws, the client is left
                // unclosed.
                var methodInfoClose = o.GetType().GetMethod("Close");
                methodInfoClose?.Invoke(o, null);
            }

            return returnObject;
        }

        /// <summary>
        /// Returns all the classes in the given assembly.
        /// </summary>
        /// <param name="assemblyFullNameOrPath">The full name or path of the assembly to load the types from</param>
        /// <returns>A Dictionary of strings representing all the fully qualified class names in this assembly</returns>
        public static Dictionary<string, string> GetClasses(string assemblyFullNameOrPath)
        {
            Dictionary<string, string> classList = new Dictionary<string, string>();
            // An existing file path is loaded with LoadFile; any other string is treated as an
            // assembly display name for Assembly.Load.
            Assembly assembly = File.Exists(assemblyFullNameOrPath) ? Assembly.LoadFile(assemblyFullNameOrPath) : Assembly.Load(assemblyFullNameOrPath);
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsClass)
                {
                    // A class without a full name, such as a generic parameter, throws rather than
                    // being skipped; duplicates are ignored and each key maps to itself.
                    if (!classList.ContainsKey(type.FullName ?? throw new InvalidOperationException()))
                    {
                        classList.Add(type.FullName, type.FullName);
                    }
                }
            }
            return classList;
        }

        /// <summary>
        /// Returns the name of all the methods in the type with the given name in the assembly with the given full name.
        /// </summary>
        /// <param name="assemblyFullNameOrPath">The full name of the assembly</param>
        /// <param name="classFullName">The class's full name to get the methods from</param>
        /// <returns>A Dictionary of strings representing all the supported methods.</returns>
        public static Dictionary<string, string> GetMethods(string assemblyFullNameOrPath, string classFullName)
        {
            // Methods are read from a real instance, so the class needs a public parameterless
            // constructor, and its constructor runs just to list methods.
            object o = GetClassInstance(assemblyFullNameOrPath, classFullName);
            var methodInfoList = o.GetType().GetMethods();

            // get the parameters and return values' types only
            Dictionary<string, string> methodList = new Dictionary<string, string>();
            foreach (MethodInfo methodInfo in methodInfoList)
            {
                if (IsMethodSupported(methodInfo))
                {
                    // Overloads share a name, so only the first one returned by reflection is
                    // listed.
                    if (!methodList.ContainsKey(methodInfo.Name))
                    {
                        methodList.Add(methodInfo.Name, methodInfo.Name);
                    }
                }
            }

            return methodList;
        }

        /// <summary>
        /// Returns a Dataset with one table having a row per method's parameter in the format: ParamName, WorkflowAssociatedType and Direction.
        /// </summary>
        /// <param name="assemblyFullNameOrPath">The full name of the assembly</param>
        /// <param name="classFullName">The class's full name to get the methods from</param>
        /// <param name="methodName">The name of the method to get the parameters for</param>
        /// <returns>A Dataset with one table having a row per method's parameter in the format: ParamName, WorkflowAssociatedType and Direction.</returns>
        public static DataSet GetParameters(string assemblyFullNameOrPath, string classFullName, string methodName)
        {
            DataSet paramList = new DataSet();

            DataTable table = new DataTable("Table1");
            table.Columns.Add(new DataColumn("PARAM_NAME", typeof(string)));
            table.Columns.Add(new DataColumn("PARAM_DIRECTION", typeof(string)));
            table.Columns.Add(new DataColumn("WFG_TYPE", typeof(string)));
            paramList.Tables.Add(table);

            DataRow paramRow;

            // create an instance of the class
            object o = GetClassInstance(assemblyFullNameOrPath, classFullName);

            // get the method and its parameters
            MethodInfo methodInfo = o.GetType().GetMethod(methodName);
            // GetMethod(name) throws AmbiguousMatchException before this check when the method is
            // overloaded.
            if (methodInfo == null)
            {
                throw (new InvalidOperationException("The method name " + methodName + " does not exist."));
            }

            var paramInfoList = methodInfo.GetParameters();

            // loop over each parameter and extract its name, workflow type and direction
            foreach (ParameterInfo paramInfo in paramInfoList)
            {
                // create a new row
                paramRow = paramList.Tables[0].NewRow();

                paramRow["PARAM_NAME"] = paramInfo.Name;
                // Every parameter is reported as IN, including ref and out parameters.
                paramRow["PARAM_DIRECTION"] = "IN";
                paramRow["WFG_TYPE"] = GetWorkflowAssociatedType(paramInfo.ParameterType);

                // add it to the table
                paramList.Tables[0].Rows.Add(paramRow);
            }

            // get the return value's type
            if (GetWorkflowAssociatedType(methodInfo.ReturnType) == "Void")
            {
                return paramList;
            }

            // create a new row
            paramRow = paramList.Tables[0].NewRow();

            paramRow["PARAM_NAME"] = "RETURN_VALUE";
            paramRow["PARAM_DIRECTION"] = "OUT";
            paramRow["WFG_TYPE"] = GetWorkflowAssociatedType(methodInfo.ReturnType);

            // add it to the list
            paramList.Tables[0].Rows.Add(paramRow);

            return paramList;
        }

        /// <summary>
        /// Returns an array of ParameterInfo representing a method's parameters
        /// </summary>
        /// <param name="assemblyFullNameOrPath">The full name of the assembly to load the classes from</param>
        /// <param name="classFullName">The fully qualified name of the class to load the method from</param>
        /// <param name="methodName">The name of the method to get its parameters</param>
        /// <returns>An array describing the method's parameters</returns>
        public static ParameterInfo[] GetParametersInfo(string assemblyFullNameOrPath, string classFullName, string methodName)
        {
            var classInstance = GetClassInstance(assemblyFullNameOrPath, classFullName);

            // get the method and its parameters
            var methodInfo = classInstance.GetType().GetMethod(methodName);
            // Returns null, not an empty array, when no method has this name.
            return methodInfo?.GetParameters();
        }

        /// <summary>
        /// Returns an instance of the class with the given full name in the given assemby path or name.
        /// </summary>
        /// <param name="assemblyFullNameOrPath">The full name or path of the assembly to load the classes from</param>
        /// <param name="classFullName">The fully qualified name of the class to create an instance of</param>
        /// <returns>The class instance</returns>
        private static object GetClassInstance(string assemblyFullNameOrPath, string classFullName)
        {
            // CreateInstance looks up the name case-sensitively and needs a public parameterless
            // constructor; an unknown name gives null, which is turned into an exception below.
            object classInstance = (File.Exists(assemblyFullNameOrPath) ? Assembly.LoadFile(assemblyFullNameOrPath) : Assembly.Load(assemblyFullNameOrPath)).CreateInstance(classFullName);
            if (classInstance == null)
            {
                throw new Exception("Could not create instance of class '" + classFullName + "'. The given class name was invalid.");
            }

            return classInstance;
        }

        /// <summary>
        /// Returns the workflow associated type for the given CLR type.
        /// </summary>
        /// <param name="type">The Type to map from</param>
        /// <returns>the workflow associated type</returns>
        private static string GetWorkflowAssociatedType(Type type)
        {
            // Matching is by simple type name, so any type in any namespace named String, for
            // example, maps the same way.
            switch (type.Name)
            {
                case "Void":
                    return "Void";

                case "String":
                case "Char":
                case "Byte":
                case "SByte":
                case "Boolean":
                    // Char, Byte, SByte and Boolean are exposed as Text, not Numeric.
                    return "Text";

                case "Int16":
                case "Int32":
                case "Int64":
                case "UInt16":
                case "UInt32":
                case "UInt64":
                case "Single":
                case "Decimal":
                case "Double":
                    return "Numeric";

                case "DateTime":
                    return "Date/Time";

                default:
                    // Every unlisted type, including arrays and nullable types, maps to File, so
                    // this method never returns "Unknown type".
                    return "File";
            }
        }

        /// <summary>
        /// Returns true if the methodInfo has supported parameters and return type
        /// </summary>
        /// <param name="methodInfo">The MethodInfo to check if it is supported or not</param>
        /// <returns>True for supported methods, false otherwise</returns>
        private static bool IsMethodSupported(MethodInfo methodInfo)
        {
            // reserved WCF service method check
            if (ReservedWcfServiceMethodName.Contains(methodInfo.Name))
            {
                return false;
            }

            // method that uses types our workflow process definition does not support
            foreach (ParameterInfo paramInfo in methodInfo.GetParameters())
            {
                // Because GetWorkflowAssociatedType never returns "Unknown type", this check never
                // rejects a method; only the reserved-name check filters.
                if (GetWorkflowAssociatedType(paramInfo.ParameterType) == "Unknown type")
                {
                    return false;
                }
            }

            return GetWorkflowAssociatedType(methodInfo.ReturnType) != "Unknown type";
        }
    }
}
