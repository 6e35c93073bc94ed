using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using Microsoft.CSharp;

namespace Selnotec.Web.Services
{
    public class DynamicProxy
    {
        /// <summary>
        /// Generate the proxy source code file from the given wsdl physical file and compile it into 
        /// an assembly file.
        /// </summary>
        /// <param name="wsdlPath">the physical WSDL file path to create a proxy for</param>
        /// <param name="proxySourceCodeFilePath">The path of the proxy source code file to be generated</param>
        /// <param name="proxyAssemblyFilePath">The assembly file to be created. It is recommended that
        /// this assembly is cached somewhere on the client side to avoid this method overhead later on.</param>
        /// <returns>The results of the proxy assembly compilation</returns>
        public static CompilerResults Generate(string wsdlPath, string proxySourceCodeFilePath, string proxyAssemblyFilePath)
        {
            // read the wsdl
            ServiceDescription wsdlService = ServiceDescription.Read(wsdlPath);

            // Importing WSDL's services which translates to defining a type that extends SoapHttpClientProtocol corresponding to the defined wsdl:service's
            ServiceDescriptionImporter serviceImporter = new ServiceDescriptionImporter { ProtocolName = "Soap" };
            // The null app settings and base URL mean the proxy's URL comes only from the WSDL's
            // own address.
            serviceImporter.AddServiceDescription(wsdlService, null, null);
            serviceImporter.Style = ServiceDescriptionImportStyle.Client;
            // GenerateProperties emits properties instead of public fields, which the SOAP header
            // lookup in Invoke relies on through GetProperty.
            serviceImporter.CodeGenerationOptions = CodeGenerationOptions.GenerateProperties | CodeGenerationOptions.GenerateNewAsync | CodeGenerationOptions.GenerateOldAsync;

            // Create the CodeNamespace in which the proxy would reside
            CodeNamespace ns = new CodeNamespace();
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(ns);

            // Create the CodeDom
            var warnings = serviceImporter.Import(ns, unit);
            // Any import warning, not only a fatal one, aborts generation; the message shows the
            // ServiceDescriptionImportWarnings flags.
            if (warnings != 0)
            {
                throw new Exception("The proxy could not be generated for file '" + wsdlPath + "'. Warning : " + warnings.ToString());
            }

            // Generate the proxy's source code
            CodeDomProvider csharpCompiler = CodeDomProvider.CreateProvider("CSharp");
            // The source file is written only for inspection; the assembly below is compiled from
            // the same CodeDOM unit, not from this file.
            TextWriter textWriter = new StreamWriter(proxySourceCodeFilePath, false, Encoding.UTF8);
            csharpCompiler.GenerateCodeFromCompileUnit(unit, textWriter, new CodeGeneratorOptions());
            textWriter.Flush();
            textWriter.Close();
            csharpCompiler.Dispose();

            // Build the proxy's assembly
            CSharpCodeProvider providerCsharp = new CSharpCodeProvider();

            // prepare parameters
            CompilerParameters compilerParameters = new CompilerParameters
            {
                OutputAssembly = proxyAssemblyFilePath,
                GenerateExecutable = false,
                IncludeDebugInformation = false
            };
            // These references cover what ASMX client proxies use: SOAP protocol types, XML
            // serialization, and DataSet for typed data.
            compilerParameters.ReferencedAssemblies.Add("System.dll");
            compilerParameters.ReferencedAssemblies.Add("System.Data.dll");
            compilerParameters.ReferencedAssemblies.Add("System.Xml.dll");
            compilerParameters.ReferencedAssemblies.Add("System.Web.Services.dll");

            // create the assembly
            return providerCsharp.CompileAssemblyFromDom(compilerParameters, unit);
        }

        /// <summary>
        /// Returns an array of ParameterInfo representing a web method's parameters
        /// </summary>
        /// <param name="proxyAssemblyFilePath">The full name of the assembly to load the types from</param>
        /// <param name="webMethodName">The name of the web method to get its parameters</param>
        /// <returns>An array describing the web method's parameters</returns>
        public static ParameterInfo[] GetParametersInfo(string proxyAssemblyFilePath, string webMethodName)
        {
            Assembly proxyAssembly = Assembly.LoadFile(proxyAssemblyFilePath);

            // find the proxy type name
            string proxyTypeName = null;
            // Only the first SoapHttpClientProtocol subclass is used; a WSDL with several services
            // exposes only one of them here.
            foreach (Type type in proxyAssembly.GetTypes())
            {
                // a proxy is a SoapHttpClientProtocol
                if (type.IsSubclassOf(typeof(SoapHttpClientProtocol)))
                {
                    // The simple name is enough because the proxy was generated into an empty
                    // namespace.
                    proxyTypeName = type.Name;
                    break;
                }
            }

            // get the method and its parameters
            var methodInfo = (proxyAssembly.GetType(proxyTypeName ?? throw new InvalidOperationException(), true, false)).GetMethod(webMethodName);
            return methodInfo?.GetParameters();
        }

        /// <summary>
        /// Compare the local wsdl against the wsdl available on the given wsdlUrl after downloading it through http.
        /// </summary>
        /// <param name="localWsdl">The full path of the local wsdl</param>
        /// <param name="wsdlUrl">The url to download the wsdl from</param>
        /// <param name="httpUsername">The username to use when downloading the wsdl on basic http authentication</param>
        /// <param name="httpPassword">The password to use with the username when downloading the wsdl on basic http authentication</param>
        /// <returns>True if the wsdl has changed and needs refresh, false otherwise</returns>
        public static bool IsWsdlChanged(string localWsdl, string wsdlUrl, string httpUsername, string httpPassword)
        {
            // The comparison is an ordinal text comparison, so whitespace, encoding or ordering
            // differences count as a change.
            StreamReader streamReader = new StreamReader(localWsdl);
            string localWsdlString = streamReader.ReadToEnd();
            streamReader.Close();

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(wsdlUrl);

            // set credentials if passed any
            if (!string.IsNullOrEmpty(httpUsername) && !string.IsNullOrEmpty(httpPassword))
            {
                httpWebRequest.Credentials = httpUsername.Contains("\\") ? new NetworkCredential(httpUsername.Substring(httpUsername.IndexOf("\\", StringComparison.Ordinal) + 1), httpPassword, httpUsername.Substring(0, httpUsername.IndexOf("\\", StringComparison.Ordinal))) : new NetworkCredential(httpUsername, httpPassword);
            }

            // The response itself is never disposed; only the reader over its stream is closed.
            streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream() ?? throw new InvalidOperationException());
            string remoteWsdlString = streamReader.ReadToEnd();
            streamReader.Close();

            return !localWsdlString.Equals(remoteWsdlString);
        }

        /// <summary>
        /// Loads the assembly, creates an instance of the proxy and invokes the given web method with the given parameters.
        /// </summary>
        /// <param name="proxyAssemblyFilePath">The path of the proxy assembly to load the proxy from</param>
        /// <param name="webMethodName">The name of the web method</param>
        /// <param name="webMethodParams">the input parameters of the web method</param>
        /// <param name="webServiceUrl">the URL of the web service to call (if empty, defaults to the WSDL url).</param>
        /// <param name="httpUsername">basic http authentication username</param>
        /// <param name="httpPassword">basic http authentication password</param>
        /// <param name="webMethodHeaders">the headers of the web method</param>
        /// <returns>the return value of the web method</returns>
        public static object Invoke(string proxyAssemblyFilePath, string webMethodName, object[] webMethodParams, string webServiceUrl, string httpUsername, string httpPassword, params SoapHeader[] webMethodHeaders)
        {
            object proxy = null;

            // if the assemblyPath is UNC path, copy the assembly to a local folder
            if (proxyAssemblyFilePath.StartsWith("\\\\"))
            {
                proxyAssemblyFilePath = CopyAssemblyToLocalFolder(proxyAssemblyFilePath);
            }

            // load the proxy assembly
            Assembly proxyAssembly = Assembly.LoadFile(proxyAssemblyFilePath);

            // create an instance of the proxy
            foreach (Type type in proxyAssembly.GetTypes())
            {
                // the proxy is a SoapHttpClientProtocol
                if (type.IsSubclassOf(typeof(SoapHttpClientProtocol)))
                {
                    // Unlike GetParametersInfo, this keeps the last matching proxy type, not the
                    // first.
                    proxy = (SoapHttpClientProtocol)proxyAssembly.CreateInstance(type.Name);
                }
            }

            if (proxy == null)
            {
                throw (new InvalidOperationException("Unable to create a proxy instance."));
            }

            // get the method from the type of proxy and invoke it            
            MethodInfo methodInfo = proxy.GetType().GetMethod(webMethodName);
            if (methodInfo == null)
            {
                throw (new InvalidOperationException("The method name " + webMethodName + " does not exist."));
            }

            // create an array of objects representing the parameters
            object[] objectParams = new object[webMethodParams.Length];
            ParameterInfo[] parametersInfo = methodInfo.GetParameters();

            // As in DynamicAssembly.Invoke, argument count and order must match the method's
            // parameters.
            for (int i = 0; i < webMethodParams.Length; i++)
            {
                Type type = parametersInfo[i].ParameterType;

                // do the common conversions
                if (type.FullName == "System.String")
                {
                    objectParams[i] = webMethodParams[i];
                }
                else if (type.IsPrimitive)
                {
                    objectParams[i] = Convert.ChangeType(webMethodParams[i], type);
                }
                else
                {
                    objectParams[i] = webMethodParams[i]; // pass it as is if not a primitive type
                }
            }

            // set the web method headers if any
            if (webMethodHeaders != null)
            {
                // Headers are applied only when their count equals the number of SoapHeader
                // attributes on the method; otherwise every header is silently ignored.
                if (methodInfo.GetCustomAttributes(typeof(SoapHeaderAttribute), true).Length == webMethodHeaders.Length)
                {
                    foreach (SoapHeaderAttribute soapHeaderAttrib in (SoapHeaderAttribute[])methodInfo.GetCustomAttributes(typeof(SoapHeaderAttribute), true))
                    {
                        Type propertySoapHeaderType = proxy.GetType().GetProperty(soapHeaderAttrib.MemberName)?.PropertyType;
                        if (propertySoapHeaderType != null)
                        {
                            foreach (SoapHeader sh in webMethodHeaders)
                            {
                                // Each header is matched to a member by type; when several given
                                // headers fit one member, the last one wins.
                                if (propertySoapHeaderType.IsInstanceOfType(sh))
                                {
                                    proxy.GetType().GetProperty(soapHeaderAttrib.MemberName)?.SetValue(proxy, sh, null);
                                }
                            }
                        }
                    }
                }
            }

            // Set the WebServiceUrl if specified 
            if (!string.IsNullOrEmpty(webServiceUrl))
            {
                PropertyInfo propertyInfo = proxy.GetType().GetProperty("Url");
                if (propertyInfo == null)
                {
                    throw (new InvalidOperationException("The Url property does not exist."));
                }
                propertyInfo.SetValue(proxy, webServiceUrl, null);
            }

            // If we have basic http credentials set them
            if (!string.IsNullOrEmpty(httpUsername) && !string.IsNullOrEmpty(httpPassword))
            {
                PropertyInfo propertyInfo = proxy.GetType().GetProperty("Credentials");
                if (propertyInfo == null)
                {
                    throw (new InvalidOperationException("The Credentials property does not exist."));
                }
                propertyInfo.SetValue(proxy, httpUsername.Contains("\\") ? new NetworkCredential(httpUsername.Substring(httpUsername.IndexOf("\\", StringComparison.Ordinal) + 1), httpPassword, httpUsername.Substring(0, httpUsername.IndexOf("\\", StringComparison.Ordinal))) : new NetworkCredential(httpUsername, httpPassword, null), null);
            }

            // Set the RemoteCertificateValidationCallback used to validate the SSL connection.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = SslResult;

            // execute the method with the params
            return methodInfo.Invoke(proxy, objectParams);
        }

        // Accepts only certificates without policy errors.
        public static bool SslResult(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        private static string CopyAssemblyToLocalFolder(string proxyAssemblyUncFilePath)
        {
            string assemblyFileName = proxyAssemblyUncFilePath.Substring(proxyAssemblyUncFilePath.LastIndexOf("\\", StringComparison.Ordinal) + 1);
            // Needs an active HttpContext; outside an ASP.NET request HttpContext.Current is null
            // and this line throws.
            string assemblyTempFolderPath = HttpContext.Current.Server.MapPath("~/App_Data") + "\\Ws\\Proxies\\Temp";
            if (!Directory.Exists(assemblyTempFolderPath))
            {
                Directory.CreateDirectory(assemblyTempFolderPath);
            }

            string assemblyTempFilePath = assemblyTempFolderPath + "\\" + assemblyFileName;
            // The cached copy is refreshed only when the source has a newer write time; an older
            // or equal source is not copied again.
            if (!File.Exists(assemblyTempFilePath))
            {
                File.Copy(proxyAssemblyUncFilePath, assemblyTempFilePath, true);
            }
            else
            {
                if (File.GetLastWriteTime(proxyAssemblyUncFilePath).CompareTo(File.GetLastWriteTime(assemblyTempFilePath)) > 0)
                {
                    // force overwriting the file
                    try
                    {
                        // Overwriting fails when the cached DLL is already loaded, because a
                        // loaded assembly's file stays locked.
                        File.Copy(proxyAssemblyUncFilePath, assemblyTempFilePath, true);
                        return assemblyTempFilePath;
                    }
                    catch
                    {
                        // well, we'll have to generate a new filename
                    }

                    bool generated = false;
                    int i = 1;
                    while (!generated)
                    {
                        // Tries names such as Proxy-1.dll, then Proxy-2.dll, until a free name is
                        // found; Replace changes every ".dll" in the path, not only the extension.
                        string uniqueFilepath = assemblyTempFilePath.Replace(".dll", "-" + i + ".dll");
                        if (!File.Exists(uniqueFilepath))
                        {
                            // When the newest copy goes to a numbered name, later calls reuse
                            // that copy while the source is not newer than it.
                            File.Copy(proxyAssemblyUncFilePath, uniqueFilepath);
                            assemblyTempFilePath = uniqueFilepath;
                            generated = true;
                        }
                        else if (File.GetLastWriteTime(proxyAssemblyUncFilePath).CompareTo(File.GetLastWriteTime(uniqueFilepath)) <= 0)
                        {
                            assemblyTempFilePath = uniqueFilepath;
                            generated = true;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }
            }

            return assemblyTempFilePath;
        }
    }
}
