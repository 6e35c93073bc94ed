// Example host of the workflow facade: the part the product's GraphQL server plays around
// ServiceFacade, in short. It builds the facade from a web.config, then answers each HTTP POST of
// {operation, args, context} JSON on 127.0.0.1: /eform runs the operation as an e-form command
// through the facade's proxy, any other path runs the resolver of that name through DispatchAsync.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Authentication;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selnotec.Workflow;

namespace Selnotec.Examples.FacadeHost
{
	internal static class Program
	{
		/// <summary>Arguments: the web.config path (default web/web.config) and the port (default 8091).</summary>
		private static void Main(string[] args)
		{
			string configFilePath = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine("web", "web.config"));
			string prefix = "http://127.0.0.1:" + (args.Length > 1 ? args[1] : "8091") + "/";

			ServiceFacade facade = new ServiceFacade();
			object proxy = facade.CreateProxyAsync(ToPayload(new JObject { ["configFilePath"] = configFilePath })).GetAwaiter().GetResult();
			// The proxy is an anonymous object; a host reads its invoke member by reflection.
			var invoke = (Func<object, Task<object>>)proxy.GetType().GetProperty("invoke").GetValue(proxy);

			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine("Workflow facade on " + prefix + " (settings from " + configFilePath + ")");
			while (true)
			{
				HttpListenerContext http = listener.GetContext();
				Task.Run(() => AnswerAsync(http, facade, invoke));
			}
		}

		private static async Task AnswerAsync(HttpListenerContext http, ServiceFacade facade, Func<object, Task<object>> invoke)
		{
			int status = 200;
			object body;
			try
			{
				if (http.Request.HttpMethod != "POST")
				{
					throw new InvalidOperationException("Only POST requests are answered.");
				}
				JObject request = JObject.Parse(new StreamReader(http.Request.InputStream, Encoding.UTF8).ReadToEnd());
				var payload = (IDictionary<string, object>)ToPayload(request);
				string operation = (string)request["operation"];
				if (http.Request.Url.AbsolutePath.TrimEnd('/') == "/eform")
				{
					payload["command"] = operation;
					body = new { data = await invoke(payload) };
				}
				else
				{
					body = new { data = await facade.DispatchAsync(operation, payload) };
				}
			}
			catch (Exception ex)
			{
				status = ex is AuthenticationException || ex is UnauthorizedAccessException ? 403 : 400;
				body = new { error = ex.GetBaseException().Message };
			}

			byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
			http.Response.StatusCode = status;
			http.Response.ContentType = "application/json";
			http.Response.OutputStream.Write(bytes, 0, bytes.Length);
			http.Response.Close();
		}

		/// <summary>
		/// JSON as the facade reads payloads: objects become ExpandoObjects, arrays object[], and
		/// whole numbers int where they fit.
		/// </summary>
		private static object ToPayload(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					IDictionary<string, object> result = new ExpandoObject();
					foreach (JProperty property in ((JObject)token).Properties())
					{
						result[property.Name] = ToPayload(property.Value);
					}
					return result;
				case JTokenType.Array:
					return token.Select(ToPayload).ToArray();
				case JTokenType.Integer:
					long number = (long)token;
					return number >= int.MinValue && number <= int.MaxValue ? (object)(int)number : number;
				default:
					return ((JValue)token).Value;
			}
		}
	}
}
