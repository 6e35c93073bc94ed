using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using MimeKit;
using NUnit.Framework;
using Selnotec.My.Data;
using Selnotec.Tests.Engine;
using Selnotec.Workflow.Engine;
using Selnotec.Workflow.Security;
using Selnotec.Workflow.Win.Services.EngineService.RemoteApproval;

namespace Selnotec.Tests.EngineService {
	[TestFixture]
	public class RemoteApprovalTests {
		[Test]
		public void ReplyMailCompletesTheActionItNamesWithTheAnswerOfItsKeyword() {
			ApproveByReply((process, requestId, reviewId) => $"Subject: RE: Review #{requestId}-{reviewId}\r\n", ("RemoteApprovalEnableSubjectLineValidation", "Y"));
		}

		[Test]
		public void ReplyToTheNotificationCompletesTheActionOfItsThreadIndex() {
			ApproveByReply((process, requestId, reviewId) => {
				// A mail client's reply: the notification's subject after "RE: ", its thread index extended by five bytes.
				MimeMessage notification = Directory.GetFiles(process.PickupPath, "*.eml").Select(path => MimeMessage.Load(path))
					.Single(mail => mail.TextBody.Contains("&ID_ACTIVITY_INST=" + reviewId + "&"));
				byte[] threadIndex = Convert.FromBase64String(notification.Headers["Thread-Index"]).Concat(new byte[] { 1, 2, 3, 4, 5 }).ToArray();
				return $"Subject: RE: {notification.Subject}\r\nThread-Index: {Convert.ToBase64String(threadIndex)}\r\n";
			});
		}

		[Test]
		public void OAuth2MailboxAsksTheTokenEndpointForClientCredentialsWithItsSecretAsSet() {
			// A token endpoint on 127.0.0.1 that keeps the form posted to it and answers with a token.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string tokenUri = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/token/";
			probe.Stop();
			var endpoint = new HttpListener();
			endpoint.Prefixes.Add(tokenUri);
			endpoint.Start();
			NameValueCollection form = null;
			var answer = new Thread(() => {
				HttpListenerContext http = endpoint.GetContext();
				using (var body = new StreamReader(http.Request.InputStream))
					form = HttpUtility.ParseQueryString(body.ReadToEnd());
				byte[] token = Encoding.UTF8.GetBytes("{\"access_token\":\"token-1\",\"token_type\":\"Bearer\"}");
				http.Response.ContentType = "application/json";
				http.Response.OutputStream.Write(token, 0, token.Length);
				http.Response.Close();
			}) { IsBackground = true };
			answer.Start();
			var process = new EngineTestProcess();
			process.Load();
			try {
				StartRemoteApproval(process, ("RemoteApprovalEnabled", "Y"), ("RemoteApprovalMailServerType", "EXCHANGE_EWS_OAUTH2"),
					("RemoteApprovalIncomingServerAddress", "127.0.0.1"), ("RemoteApprovalIncomingServerUsername", "approval@example.test"),
					("RemoteApprovalAuthClientId", "engine-service"), ("RemoteApprovalAuthClientSecret", "Kx8Q~p+2/Zr="),
					("RemoteApprovalAuthScope", "https://outlook.office365.com/.default"), ("RemoteApprovalAuthAccessTokenUri", tokenUri),
					("RemoteApprovalRefreshInterval", "3600000"));
				Assert.That(answer.Join(TimeSpan.FromSeconds(60)), Is.True);
				Assert.That(form["grant_type"], Is.EqualTo("client_credentials"));
				Assert.That(form["client_id"], Is.EqualTo("engine-service"));
				Assert.That(form["client_secret"], Is.EqualTo("Kx8Q~p+2/Zr="));
			} finally {
				endpoint.Close();
				Directory.Delete(process.SitePath, true);
			}
		}

		/// <summary>
		/// REVIEW made a web form asking one question, a request whose REVIEW is open, then the reviewer's reply
		/// "Q1: [yes]" (with the given subject and headers) read from a POP3 mailbox by the engine service's remote
		/// approval: the mail is taken, REVIEW closed and the keyword's answer stored.
		/// </summary>
		private static void ApproveByReply(Func<EngineTestProcess, int, int, string> replyHeaders, params (string Key, string Value)[] settings) {
			var process = new EngineTestProcess();
			process.Load();
			var manager = new WorkflowsManager(process.Settings);
			using (var mailbox = new Pop3Mailbox()) {
				try {
					// REVIEW becomes a web form action that asks one question: the keyword YES answers APPROVED into SIZE.
					int formId = process.ApplicationId + 100;
					var ids = new Hashtable { { "@ID_APPLICATION", formId }, { "@ID_PROCESS", process.ProcessId }, { "@ID_ACTIVITY", EngineTestProcess.Review } };
					process.Db.ExecuteNonQuery("INSERT INTO WFAPPLICATION (ID_APPLICATION, NAME, ID_APP_TYPE, ACTIVE) VALUES (@ID_APPLICATION, CONCAT('REVIEW_FORM_', @ID_APPLICATION), 'WEBAPP', 'Y')", ids);
					process.Db.ExecuteNonQuery("UPDATE WFACTIVITY SET ID_ACTIVITY_TYPE='APPLICATION', ID_APPLICATION=@ID_APPLICATION WHERE ID_PROCESS=@ID_PROCESS AND ID_ACTIVITY=@ID_ACTIVITY", ids);
					foreach (var parameter in new[] { ("Q1_RETURN_FIELDNAME", "IN", "TEXT", "DECISION"), ("Q1_KEYWORDS_1", "IN", "TEXT", "YES"), ("Q1_RESULT_1", "IN", "TEXT", "APPROVED"), ("DECISION", "OUT", "RELDATA", null) })
						process.Db.ExecuteNonQuery("INSERT INTO WFACTIVITY_PARAM (ID_PROCESS, ID_ACTIVITY, PARAM, DIRECTION, MAPTO, ID_RELDATA, VALUE_TEXT) VALUES (@ID_PROCESS, @ID_ACTIVITY, @PARAM, @DIRECTION, @MAPTO, @ID_RELDATA, @VALUE_TEXT)",
							new Hashtable { { "@ID_PROCESS", process.ProcessId }, { "@ID_ACTIVITY", EngineTestProcess.Review }, { "@PARAM", parameter.Item1 }, { "@DIRECTION", parameter.Item2 },
								{ "@MAPTO", parameter.Item3 }, { "@ID_RELDATA", parameter.Item4 == null ? (object)process.SizeId : DBNull.Value }, { "@VALUE_TEXT", (object)parameter.Item4 ?? DBNull.Value } });
					int requestId = EngineServiceTestRequests.Submit(manager, process, new WorkflowUserIdentity(process.UserId, process.Db), 50);
					int reviewId = DataAccess.GetInt32FieldValue(manager.GetAction(requestId, "REVIEW"), "ID_ACTIVITY_INST");
					mailbox.Messages.Add($"From: Reviewer <engine{process.ReviewerId}@example.test>\r\nTo: approval@example.test\r\n{replyHeaders(process, requestId, reviewId)}" +
						"Date: Mon, 01 Jan 2024 10:00:00 +0000\r\nMessage-ID: <reply@example.test>\r\n\r\nQ1: [yes]\r\n");
					StartRemoteApproval(process, settings.Concat(new[] { ("RemoteApprovalEnabled", "Y"), ("RemoteApprovalMailServerType", "POP"),
						("RemoteApprovalIncomingServerAddress", "127.0.0.1"), ("RemoteApprovalMailServerPort", mailbox.Port.ToString()),
						("RemoteApprovalIncomingServerUsername", "approval"), ("RemoteApprovalIncomingServerPassword", "secret"),
						("RemoteApprovalLogTraceLevel", "4"), ("RemoteApprovalRefreshInterval", "3600000") }).ToArray());
					var watch = Stopwatch.StartNew();
					while (mailbox.Messages.Count > 0 && watch.Elapsed < TimeSpan.FromSeconds(60))
						Thread.Sleep(200);

					Assert.That(mailbox.Messages, Is.Empty);
					Assert.That(DataAccess.GetStringFieldValue(manager.GetAction(requestId, reviewId), "ID_STATE"), Is.EqualTo("closed"));
					Assert.That(manager.GetRequestContext(requestId).Tables["parameter"].Select("name='SIZE'")[0]["textValue"], Is.EqualTo("APPROVED"));
				} finally {
					Directory.Delete(process.SitePath, true);
				}
			}
		}

		/// <summary>
		/// Adds the settings to the site's web.config and starts the engine service's remote approval on it. The service
		/// reads the site's web.config from its own WebConfigPath setting, so it runs in a domain of its own. The domain
		/// is left loaded (its next read is an hour away): under Mono, mail read in a new domain after another such
		/// domain was unloaded crashes the runtime now and then.
		/// </summary>
		private static void StartRemoteApproval(EngineTestProcess process, params (string Key, string Value)[] settings) {
			EngineServiceConsoleTests.AddSettings(process.SitePath, settings);
			string serviceConfig = Path.Combine(process.SitePath, "service.config");
			XDocument config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
			config.Root.AddFirst(new XElement("appSettings", new XElement("add", new XAttribute("key", "WebConfigPath"), new XAttribute("value", Path.Combine(process.SitePath, "web.config")))));
			config.Save(serviceConfig);
			AppDomain service = AppDomain.CreateDomain("RemoteApproval", null, new AppDomainSetup { ApplicationBase = TestContext.CurrentContext.TestDirectory, ConfigurationFile = serviceConfig });
			((RemoteApprovalStarter)service.CreateInstanceAndUnwrap(typeof(RemoteApprovalStarter).Assembly.FullName, typeof(RemoteApprovalStarter).FullName)).Start(Path.Combine(process.SitePath, "web.config"));
		}
	}

	/// <summary>Starts the remote approval of the engine service in the domain it is created in.</summary>
	public class RemoteApprovalStarter : MarshalByRefObject {
		public void Start(string webConfigPath) {
			new RemoteApprovalController(new Settings(webConfigPath)).Start();
		}
	}

	/// <summary>
	/// A POP3 mailbox on 127.0.0.1 (USER/PASS sign-in, any account) holding the given messages; the messages
	/// deleted in a session are removed when it quits.
	/// </summary>
	internal sealed class Pop3Mailbox : IDisposable {
		private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		public readonly List<string> Messages = new List<string>();

		public Pop3Mailbox() {
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

		private void Serve() {
			try {
				while (true) {
					using (TcpClient client = listener.AcceptTcpClient()) {
						var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
						var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
						var deleted = new HashSet<int>();
						writer.WriteLine("+OK POP3 ready");
						for (string line = reader.ReadLine(); line != null; line = reader.ReadLine()) {
							string[] words = line.Split(' ');
							switch (words[0].ToUpperInvariant()) {
								case "CAPA":
									writer.Write("+OK\r\nUSER\r\nUIDL\r\n.\r\n");
									break;
								case "USER": case "PASS": case "NOOP":
									writer.WriteLine("+OK");
									break;
								case "STAT":
									writer.WriteLine($"+OK {Messages.Count} {Messages.Sum(m => m.Length)}");
									break;
								case "LIST": case "UIDL":
									if (words.Length > 1)
										writer.WriteLine($"+OK {words[1]} {Messages[int.Parse(words[1]) - 1].Length}");
									else
										writer.Write("+OK\r\n" + string.Concat(Messages.Select((m, i) => $"{i + 1} {m.Length}\r\n")) + ".\r\n");
									break;
								case "RETR":
									writer.Write("+OK\r\n" + Messages[int.Parse(words[1]) - 1].Replace("\r\n.", "\r\n..") + ".\r\n");
									break;
								case "DELE":
									deleted.Add(int.Parse(words[1]) - 1);
									writer.WriteLine("+OK");
									break;
								case "QUIT":
									foreach (int index in deleted.OrderByDescending(i => i))
										Messages.RemoveAt(index);
									writer.WriteLine("+OK");
									break;
								default:
									writer.WriteLine("-ERR");
									break;
							}
						}
					}
				}
			} catch (SocketException) {
			} catch (ObjectDisposedException) {
			}
		}

		public void Dispose() {
			listener.Stop();
		}
	}
}
