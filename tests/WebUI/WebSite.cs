/*
 * Builds a throwaway site folder and runs requests through it. The constructor copies the test
 * DLLs, App_Data, App_GlobalResources and the chart pages, writes a stub .aspx for each page type
 * and an edited web.config, then starts an ASP.NET domain. Get and Post call Host.Process in that
 * domain, which runs a Request on a thread of its own and waits for it to end before copying the
 * recorded status, headers and body into a serializable Response. Delete unloads the domain and
 * removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace Selnotec.Tests.WebUI {
	/// <summary>
	/// A copy of the site (web/) in a temporary folder whose bin holds the test assemblies, run by
	/// ASP.NET in its own application domain; requests go through HttpRuntime as under the web server.
	/// </summary>
	public sealed class WebSite {
		private readonly Host host;
		public readonly string PhysicalPath;

		public WebSite(Func<string, string> editConfig, params Type[] pages) {
			// Resolved from the test domain's base directory, two levels up.
			string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web"));
			PhysicalPath = Path.Combine(Path.GetTempPath(), "selnotec-site-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(PhysicalPath, "bin"));
			// All DLLs of the test output go into bin, including the test assembly that defines
			// Host and the page types, so the new domain can load them.
			foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
				File.Copy(file, Path.Combine(PhysicalPath, "bin", Path.GetFileName(file)));
			foreach (string folder in new[] { "App_Data", "App_GlobalResources" })
				foreach (string file in Directory.GetFiles(Path.Combine(web, folder), "*", SearchOption.AllDirectories)) {
					string copy = PhysicalPath + file.Substring(web.Length);
					Directory.CreateDirectory(Path.GetDirectoryName(copy));
					File.Copy(file, copy, true);
				}
			// Two files whose names differ only in case; the chart test posts to one and fetches
			// from the other.
			foreach (string page in new[] { "chartrender.aspx", "ChartRender.aspx" })
				File.Copy(Path.Combine(web, page), Path.Combine(PhysicalPath, page));
			// Each stub page holds only a Page directive inheriting from the type, e.g.
			// SettingsPage.aspx for SettingsPage.
			foreach (Type page in pages)
				File.WriteAllText(Path.Combine(PhysicalPath, page.Name + ".aspx"),
					"<%@ Page Language=\"C#\" AutoEventWireup=\"false\" Inherits=\"" + page.FullName + "\" %>");
			// A test page's own base pages (outside Selnotec.Web.UI) join the site's short list of compile references.
			var references = new StringBuilder();
			foreach (Type page in pages)
				for (Type type = page.BaseType; type != null && type.Assembly != typeof(System.Web.UI.Page).Assembly; type = type.BaseType)
					references.Append("<add assembly=\"" + type.Assembly.GetName().Name + "\" />");
			// Both replacements are plain text and change nothing if the text isn't found;
			// editConfig runs last, on their result.
			File.WriteAllText(Path.Combine(PhysicalPath, "web.config"), editConfig(File.ReadAllText(Path.Combine(web, "web.config"))
				.Replace("Data Source=127.0.0.1,3307;Initial Catalog=SELNOTEC;User ID=selnotec;Password=selnotec", TestDatabase.ConnectionString)
				.Replace("<add assembly=\"Selnotec.Web.UI\" />", "<add assembly=\"Selnotec.Web.UI\" />" + references)));
			host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", PhysicalPath);
		}

		/// <summary>The administrator of the seed (db/seed.sql), "login:password" for HTTP Basic.</summary>
		public const string SignedInUser = "admin:Selnotec-admin1";

		/// <summary>
		/// With no body the request is a GET; passing a null user sends no Authorization header.
		/// </summary>
		public Response Get(string page, string query = "", string user = SignedInUser) {
			return host.Process(page, query, null, user, null, null);
		}

		/// <summary>A form post; cookie ("name=value") goes in the Cookie header, file (field, name, content) makes it multipart.</summary>
		public Response Post(string page, IDictionary<string, string> form, string cookie = null, (string Field, string Name, string Content)? file = null) {
			var body = new StringBuilder();
			string type = "application/x-www-form-urlencoded", boundary = "----" + Guid.NewGuid().ToString("N");
			if (file == null) {
				// Keys go unencoded and values URL-encoded, e.g. A="1" and B="x y" give A=1&B=x+y.
				foreach (var field in form)
					body.Append(body.Length > 0 ? "&" : "").Append(field.Key).Append('=').Append(HttpUtility.UrlEncode(field.Value));
			}
			else {
				type = "multipart/form-data; boundary=" + boundary;
				// Multipart fields are written raw, followed by the file part as text/xml and the
				// closing boundary.
				foreach (var field in form)
					body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + field.Key + "\"\r\n\r\n" + field.Value + "\r\n");
				body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + file.Value.Field + "\"; filename=\"" + file.Value.Name
					+ "\"\r\nContent-Type: text/xml\r\n\r\n" + file.Value.Content + "\r\n--" + boundary + "--\r\n");
			}
			// Posts always sign in as SignedInUser.
			return host.Process(page, "", body.ToString(), SignedInUser, cookie, type);
		}

		public void Delete() {
			// The domain is unloaded first, so the site no longer runs from the folder when the
			// folder is deleted.
			AppDomain.Unload(host.Domain);
			Directory.Delete(PhysicalPath, true);
		}

		/// <summary>
		/// Serializable, so it is copied by value back to the test domain.
		/// </summary>
		[Serializable]
		public sealed class Response {
			public int Status;
			public string ContentType;
			public string Location;
			public byte[] Body;
			/// <summary>
			/// Decoded as UTF-8 on each read, so it is meaningful only for text bodies.
			/// </summary>
			public string Text => Encoding.UTF8.GetString(Body);
		}

		/// <summary>Runs in the site's application domain.</summary>
		public sealed class Host : MarshalByRefObject {
			/// <summary>
			/// Lets Delete unload the domain this object lives in.
			/// </summary>
			public AppDomain Domain => AppDomain.CurrentDomain;

			public Response Process(string page, string query, string form, string user, string cookie, string type) {
				var request = new Request(page, query, form, user, cookie, type);
				// On a thread of its own, as under the web server: Response.End aborts the thread that runs the page.
				new Thread(() => HttpRuntime.ProcessRequest(request)).Start();
				// Waits at most two minutes for EndOfRequest; after that the Response holds
				// whatever has arrived, with Status 0 if no status was sent.
				request.Done.WaitOne(TimeSpan.FromMinutes(2));
				return new Response { Status = request.Status, ContentType = request.ContentType, Location = request.Location, Body = request.Output.ToArray() };
			}
		}

		private sealed class Request : SimpleWorkerRequest {
			private readonly byte[] form;
			private readonly string user, page, cookie, type;
			public readonly MemoryStream Output = new MemoryStream();
			public readonly ManualResetEvent Done = new ManualResetEvent(false);
			public int Status;
			public string ContentType, Location;

			/// <summary>
			/// Output goes through the overridden SendResponseFromMemory, so the base writer is
			/// TextWriter.Null.
			/// </summary>
			public Request(string page, string query, string form, string user, string cookie, string type) : base(page, query, TextWriter.Null) {
				this.cookie = cookie;
				this.type = type;
				this.form = form == null ? null : Encoding.UTF8.GetBytes(form);
				this.user = user;
				this.page = page;
			}

			// Mono's SimpleWorkerRequest takes what follows the first '/' of the page for path info, so a page in a folder is named here.
			public override string GetFilePath() => GetAppPath().TrimEnd('/') + "/" + page;
			public override string GetUriPath() => GetFilePath();
			public override string GetPathInfo() => "";
			public override string GetFilePathTranslated() => Path.Combine(GetAppPathTranslated(), page);

			/// <summary>
			/// A body makes the request a POST.
			/// </summary>
			public override string GetHttpVerbName() => form == null ? "GET" : "POST";
			public override byte[] GetPreloadedEntityBody() => form;
			public override bool IsEntireEntityBodyIsPreloaded() => true;

			public override string GetKnownRequestHeader(int index) {
				if (form != null && index == HeaderContentType) return type;
				if (form != null && index == HeaderContentLength) return form.Length.ToString();
				// Every request sends a browser user agent.
				if (index == HeaderUserAgent) return "Mozilla/5.0 (X11; Linux x86_64)";
				if (cookie != null && index == HeaderCookie) return cookie;
				if (user != null && index == HeaderAuthorization)
					return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user));
				return base.GetKnownRequestHeader(index);
			}

			/// <summary>
			/// Records the status without calling the base.
			/// </summary>
			public override void SendStatus(int statusCode, string statusDescription) => Status = statusCode;

			public override void SendKnownResponseHeader(int index, string value) {
				if (index == HeaderContentType) ContentType = value;
				if (index == HeaderLocation) Location = value;
			}

			public override void SendUnknownResponseHeader(string name, string value) {
				if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase)) ContentType = value;
			}

			/// <summary>
			/// Every chunk of the response body is appended to Output.
			/// </summary>
			public override void SendResponseFromMemory(byte[] data, int length) => Output.Write(data, 0, length);
			/// <summary>
			/// Releases Process once ASP.NET finishes the request.
			/// </summary>
			public override void EndOfRequest() => Done.Set();
		}
	}
}
