/*
 * Turns a SOAP service description into tables that describe its web methods for workflow
 * configuration. GetDescription downloads a WSDL and writes it into a temporary directory. It has
 * the base class generate a proxy source file and assembly there, loads that assembly and lists
 * each parameter, SOAP header and return value of its document-style methods. GetMethods and
 * GetParameters start from an already built proxy assembly file: they locate its
 * SoapHttpClientProtocol subclass, then list supported method names or one method's parameters.
 * All three label .NET types through GetWorkflowAssociatedType.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;
using Selnotec.Web.Services;

namespace Selnotec.Workflow.Web.Services
{
    /// <summary>
    /// Class defining methods which can generate and load the webservice proxy assembly across the domains
    /// </summary>
    public class DynamicProxy : Selnotec.Web.Services.DynamicProxy
    {
        
        /// <summary>
        /// Gets the desc.
        /// </summary>
        /// <param name="wsdlUrl">The WSDL URL.</param>
        /// <param name="tempDirectory">The temp directory.</param>
        public static DataSet GetDescription(string wsdlUrl, string tempDirectory)
        {
            // Passes null credentials, so the request is sent without a NetworkCredential.
            return GetDescription(wsdlUrl, tempDirectory, null, null);
        }

        /// <summary>
        /// Gets the desc.
        /// </summary>
        /// <param name="wsdlUrl">The WSDL URL.</param>
        /// <param name="tempDirectory">The temp directory.</param>
        /// <param name="httpUsername">The HTTP username.</param>
        /// <param name="httpPassword">The HTTP password.</param>
        public static DataSet GetDescription(string wsdlUrl, string tempDirectory, String httpUsername, String httpPassword)
        {
            // Each row describes one parameter, SOAP header or return value. METHOD_NAME ties the
            // rows of one method together, and WFG_TYPE holds the label from
            // GetWorkflowAssociatedType, or "_SoapHeader" for headers.
            DataSet wsDataSet = new DataSet();
            DataTable wsDataTable = new DataTable("Table1");
            wsDataTable.Columns.Add(new DataColumn("METHOD_NAME", typeof(string)));
            wsDataTable.Columns.Add(new DataColumn("PARAM_NAME", typeof(string)));
            wsDataTable.Columns.Add(new DataColumn("PARAM_DIRECTION", typeof(string)));
            wsDataTable.Columns.Add(new DataColumn("PARAM_TYPE", typeof(string)));
            wsDataTable.Columns.Add(new DataColumn("WFG_TYPE", typeof(string)));

            wsDataSet.Tables.Add(wsDataTable);

            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(wsdlUrl);
            // Credentials are attached only when both user name and password are non-empty; with
            // just one of them the request goes out anonymously.
            if (!String.IsNullOrEmpty(httpUsername) && !String.IsNullOrEmpty(httpPassword)) 
            {
                request.Credentials =  new NetworkCredential(httpUsername, httpPassword);
            }

            // GetResponse throws WebException for a failed request, so an unreachable or rejected
            // URL ends the method before any file is written.
            XmlTextReader xmlReader = new XmlTextReader(request.GetResponse().GetResponseStream() ?? throw new InvalidOperationException());
            // With no resolver, the reader does not fetch external entities or DTDs referenced by
            // the downloaded document.
            xmlReader.XmlResolver = null;
            // The second argument turns on schema validation while the description is parsed.
            ServiceDescription wsServiceDescription = ServiceDescription.Read(xmlReader, true);
            xmlReader.Close();

            // Only the first service element names the files; a WSDL without a service element
            // makes Services[0] throw.
            string serviceName = GetServiceFileName(wsServiceDescription.Services[0].Name);
            // tempDirectory is joined by plain concatenation, so it needs a trailing directory
            // separator. For a service named Orders the files become Orders.wsdl, Orders.cs and
            // Orders.dll inside it.
            string wsdlFile = tempDirectory + serviceName + ".wsdl";

            // The description is saved to disk because Generate works from a file path.
            wsServiceDescription.Write(wsdlFile);
            string clientFileName = serviceName + ".cs";
            string proxyFileName = serviceName + ".dll";

            Selnotec.Web.Services.DynamicProxy.Generate(wsdlFile, tempDirectory + clientFileName, tempDirectory + proxyFileName);
            // Loading from the bytes read into memory does not keep the .dll open, so a later call
            // for the same service can overwrite it.
            Assembly wsAssembly = Assembly.Load(File.ReadAllBytes(tempDirectory + proxyFileName));
            foreach (Type tempProxy in wsAssembly.GetTypes())
            {
                // Only generated client classes, which derive from SoapHttpClientProtocol, carry
                // the web methods; other generated types are skipped.
                if (tempProxy.IsSubclassOf(typeof(SoapHttpClientProtocol)))
                {
                    foreach (MethodInfo wsMethod in tempProxy.GetMethods())
                    {
                        // Only document-style methods produce rows here; RPC-style methods, which
                        // GetMethods also accepts, are left out.
                        if (wsMethod.GetCustomAttributes(typeof(SoapDocumentMethodAttribute), true).Length > 0)
                        {
                            //retrieveing the parameters and their attributes associated with their respective Selnotec classes
                            foreach (ParameterInfo wsParameter in wsMethod.GetParameters())
                            {
                                DataRow wsDataRow =wsDataSet.Tables[0].NewRow();
                                wsDataRow["METHOD_NAME"] = wsMethod.Name;
                                wsDataRow["PARAM_NAME"] = wsParameter.Name;
                                // Every parameter is labelled IN, including ref or out ones. Their
                                // ParameterType.Name ends in "&" (for example "Int32&"), so they
                                // map to "File".
                                wsDataRow["PARAM_DIRECTION"] = "IN";
                                wsDataRow["PARAM_TYPE"] = wsParameter.ParameterType.Name;
                                wsDataRow["WFG_TYPE"] = GetWorkflowAssociatedType(wsParameter.ParameterType);
                                
                               
                                wsDataSet.Tables[0].Rows.Add(wsDataRow);
                            }
                            //retrieveing the headers and their attributes associated with their respective .net classes
                            if (wsMethod.GetCustomAttributes(typeof(SoapHeaderAttribute), true).Length > 0)
                            {
                                foreach (SoapHeaderAttribute wsHeaderAttribute in (SoapHeaderAttribute[])wsMethod.GetCustomAttributes(typeof(SoapHeaderAttribute), true))
                                {
                                    DataRow wsReturnDataRow = wsDataSet.Tables[0].NewRow();

                                    wsReturnDataRow["METHOD_NAME"] = wsMethod.Name;
                                    wsReturnDataRow["PARAM_NAME"] = wsHeaderAttribute.MemberName;
                                    // SoapHeaderDirection names are upper-cased, so In, Out, InOut
                                    // and Fault become "IN", "OUT", "INOUT" and "FAULT".
                                    wsReturnDataRow["PARAM_DIRECTION"] = wsHeaderAttribute.Direction.ToString().ToUpper();
                                    // The header type is read from the proxy property named by
                                    // MemberName; when no such property exists, the conditional
                                    // access yields null instead of throwing.
                                    wsReturnDataRow["PARAM_TYPE"] = wsAssembly.GetType(tempProxy.Name).GetProperty(wsHeaderAttribute.MemberName)?.PropertyType.Name; 
                                    wsReturnDataRow["WFG_TYPE"] = "_SoapHeader";

                                    wsDataSet.Tables[0].Rows.Add(wsReturnDataRow);
                                }
                            }

                            //update the dataset for the return value of the web method
                            DataRow wsDataRowR = wsDataSet.Tables[0].NewRow();

                            // The return row is added for each listed method, even a void one,
                            // where PARAM_TYPE and WFG_TYPE are both "Void"; GetParameters leaves
                            // that row out instead.
                            wsDataRowR["METHOD_NAME"] = wsMethod.Name;
                            wsDataRowR["PARAM_NAME"] = "RETURN_VALUE";
                            wsDataRowR["PARAM_DIRECTION"] = "OUT";
                            wsDataRowR["PARAM_TYPE"] = wsMethod.ReturnType.Name;
                            wsDataRowR["WFG_TYPE"] = GetWorkflowAssociatedType(wsMethod.ReturnType);

                            wsDataSet.Tables[0].Rows.Add(wsDataRowR);
                        }
                    }
                }
            }

            //ordering collection, according to method name to enable grouping data when rendred on the activity portlet
            DataView wsDataView = new DataView(wsDataSet.Tables[0], "", "METHOD_NAME ASC", System.Data.DataViewRowState.CurrentRows);

            // The sorted copy replaces the original table, so callers find only the ordered rows
            // at Tables[0].
            wsDataSet.Tables.Clear();
            wsDataSet.Tables.Add(wsDataView.ToTable());

            return wsDataSet;
        }

        /// <summary>
        /// Gets the supported web methods of the proxy assembly.
        /// </summary>
        /// <param name="proxyAssemblyFilePath">The proxy assembly file path.</param>
        public static Dictionary<string, string> GetMethods(string proxyAssemblyFilePath)
        {
            // Only the first SoapHttpClientProtocol subclass found is used. With none, the null
            // name throws InvalidOperationException, and the lookup by bare name passes
            // throwOnError true, so a failed match throws TypeLoadException rather than returning
            // null.
            string proxyClassName = null;
            Assembly proxyAssembly = Assembly.Load(File.ReadAllBytes(proxyAssemblyFilePath));
            Dictionary<string, string> methodDictionary = new Dictionary<string, string>();

            // First finds the proxy class.
            foreach (Type proxyType in proxyAssembly.GetTypes())
            {
                if (proxyType.IsSubclassOf(typeof(SoapHttpClientProtocol)))
                {
                    proxyClassName = proxyType.Name;
                    break;
                }
            }

            // Retrieves methods from the proxy class that are document or RPC style.
            foreach (MethodInfo proxyMethod in proxyAssembly.GetType(proxyClassName ?? throw new InvalidOperationException(), true, false).GetMethods())
                if ((proxyMethod.GetCustomAttributes(typeof(SoapDocumentMethodAttribute), true).Length > 0)
                    || (proxyMethod.GetCustomAttributes(typeof(SoapRpcMethodAttribute), true).Length > 0))
                {
                    // Check if any of the methods parameters or returns values are not supported.
                    if (IsMethodSupported(proxyMethod))
                    {
                        // The name is both key and value; two attributed methods sharing one name
                        // make Add throw ArgumentException.
                        methodDictionary.Add(proxyMethod.Name, proxyMethod.Name);
                    }
                }
            return methodDictionary;
        }

        /// <summary>
        /// Builds one IN row per parameter of the named web method and, unless it returns void, a
        /// final OUT row named RETURN_VALUE, each labelled through GetWorkflowAssociatedType. The
        /// proxy class is found the same way as in GetMethods.
        /// </summary>
        public static DataSet GetParameters(string proxyAssemblyFilePath, string webMethodName)
        {
            string proxyClassName = null;
            DataSet methodSet = new DataSet();
            MethodInfo methodInfo;
            DataRow rowData;

            DataTable methodTable = new DataTable("Table1");

            methodTable.Columns.Add(new DataColumn("PARAM_NAME", typeof(string)));
            methodTable.Columns.Add(new DataColumn("PARAM_DIRECTION", typeof(string)));
            methodTable.Columns.Add(new DataColumn("WFG_TYPE", typeof(string)));

            methodSet.Tables.Add(methodTable);

            Assembly proxyAssembly = Assembly.Load(File.ReadAllBytes(proxyAssemblyFilePath));

            // First finds the proxy class.
            foreach (Type proxyType in proxyAssembly.GetTypes())
            {
                if (proxyType.IsSubclassOf(typeof(SoapHttpClientProtocol)))
                {
                    proxyClassName = proxyType.Name;
                    break;
                }
            }

            // GetMethod(string) throws AmbiguousMatchException when the proxy has overloads with
            // this name.
            methodInfo = proxyAssembly.GetType(proxyClassName ?? throw new InvalidOperationException()).GetMethod(webMethodName);

            // An unknown method name yields the empty three-column table rather than an error.
            if (methodInfo == null)
            {
                return methodSet;
            }

            foreach (ParameterInfo parameterInfo in methodInfo.GetParameters())
            {
                rowData = methodSet.Tables[0].NewRow();

                rowData["PARAM_NAME"] = parameterInfo.Name;
                rowData["PARAM_DIRECTION"] = "IN";
                rowData["WFG_TYPE"] = GetWorkflowAssociatedType(parameterInfo.ParameterType);

                methodSet.Tables[0].Rows.Add(rowData);
            }

            // "Void" comes only from System.Void, so methods without a result get no RETURN_VALUE
            // row.
            if (GetWorkflowAssociatedType(methodInfo.ReturnType) == "Void")
            {
                return methodSet;
            }

            rowData = methodSet.Tables[0].NewRow();

            rowData["PARAM_NAME"] = "RETURN_VALUE";
            rowData["PARAM_DIRECTION"] = "OUT";
            rowData["WFG_TYPE"] = GetWorkflowAssociatedType(methodInfo.ReturnType);

            methodSet.Tables[0].Rows.Add(rowData);

            return methodSet;
        }

        /// <summary>
        /// Maps by Type.Name alone, ignoring namespace: Int32 gives "Numeric", Boolean "Text",
        /// DateTime "Date/Time". Any other name falls through to "File", including arrays
        /// ("Byte[]"), nullable types ("Nullable`1"), by-ref types and complex classes.
        /// </summary>
        private static string GetWorkflowAssociatedType(Type type)
        {
            switch (type.Name)
            {                        
                case "Void":
                    return "Void";

                case "String":
                case "Char":
                case "Byte":
                case "SByte":
                case "Boolean":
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
            }

	        return "File";
        }

        private static string GetServiceFileName(string serviceName)
        {
            // Rejects names that could not serve as a single file name inside tempDirectory: empty
            // ones, names containing characters invalid in file names (directory separators among
            // them), and the relative markers "." and "..".
            if (string.IsNullOrEmpty(serviceName)
                || serviceName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0
                || serviceName == "." || serviceName == "..")
            {
                throw new InvalidOperationException("Invalid service name in WSDL: " + serviceName);
            }

            return serviceName;
        }

        /// <summary>
        /// Returns false as soon as one parameter maps to "Unknown type"; otherwise the result
        /// rests on the return type's label alone.
        /// </summary>
        private static bool IsMethodSupported(MethodInfo methodInfo)
        {
            foreach (ParameterInfo tempParameterInfo in methodInfo.GetParameters())
            {
                if (GetWorkflowAssociatedType(tempParameterInfo.ParameterType) == "Unknown type")
                {
                    return false;
                }
            }

            return (GetWorkflowAssociatedType(methodInfo.ReturnType) != "Unknown type");
        }
    }
}
