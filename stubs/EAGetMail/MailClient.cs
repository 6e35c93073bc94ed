// Stand-in for the EAGetMail mail reader, which no registry serves. It holds only the members the
// remote approval service (PopImap) calls and hands POP3 and IMAP on to MailKit. Exchange Web
// Services (ServerProtocol.ExchangeEWS) has no served client, so connecting with it fails with a
// message that says so.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Search;
using MailKit.Security;
using MimeKit;
using MimeKit.Text;

namespace EAGetMail
{
	public enum ServerProtocol
	{
		Pop3,
		Imap4,
		ExchangeEWS
	}

	public enum ServerAuthType
	{
		AuthLogin,
		AuthXOAUTH2
	}

	/// <summary>
	/// A mailbox to read: server, account, protocol and security. Port 0 takes the protocol's
	/// default port.
	/// </summary>
	public class MailServer
	{
		public MailServer(string server, string user, string password, ServerProtocol protocol)
			: this(server, user, password, false, ServerAuthType.AuthLogin, protocol)
		{
		}

		public MailServer(string server, string user, string password, bool sslConnection, ServerAuthType authType, ServerProtocol protocol)
		{
			this.Server = server;
			this.User = user;
			this.Password = password;
			this.SSLConnection = sslConnection;
			this.AuthType = authType;
			this.Protocol = protocol;
		}

		public string Server { get; set; }

		public string User { get; set; }

		/// <summary>
		/// The password, or the access token with AuthXOAUTH2.
		/// </summary>
		public string Password { get; set; }

		public bool SSLConnection { get; set; }

		public ServerAuthType AuthType { get; set; }

		public ServerProtocol Protocol { get; set; }

		public int Port { get; set; }
	}

	/// <summary>
	/// An error answered by the mail server (a refused command or sign-in).
	/// </summary>
	public class MailServerException : Exception
	{
		public MailServerException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// One message in the mailbox: its POP3 index or its IMAP unique id.
	/// </summary>
	public class MailInfo
	{
		internal MailInfo(int index, UniqueId uniqueId)
		{
			this.Index = index;
			this.UniqueId = uniqueId;
		}

		internal int Index { get; }

		internal UniqueId UniqueId { get; }
	}

	/// <summary>
	/// Reads one mailbox over POP3 (the whole maildrop) or IMAP (the inbox). Deleted messages are
	/// removed on Quit with POP3 and on Expunge with IMAP.
	/// </summary>
	public class MailClient
	{
		private MailService service;
		private IMailFolder inbox;

		/// <summary>
		/// The vendor library's registration code has no use here.
		/// </summary>
		public MailClient(string registrationCode)
		{
		}

		/// <summary>
		/// File the protocol conversation is appended to, when set.
		/// </summary>
		public string LogFileName { get; set; }

		public void Connect(MailServer server)
		{
			if (server.Protocol == ServerProtocol.ExchangeEWS)
				throw new NotSupportedException("Exchange Web Services cannot be used: no EWS mail client is available on this system. Use a POP3 or IMAP mailbox.");
			IProtocolLogger logger = string.IsNullOrEmpty(this.LogFileName) ? (IProtocolLogger)new NullProtocolLogger() : new ProtocolLogger(new SharedLogFile(this.LogFileName));
			this.service = server.Protocol == ServerProtocol.Imap4 ? (MailService)new ImapClient(logger) : new Pop3Client(logger);
			Call(() =>
			{
				this.service.Connect(server.Server, server.Port, server.SSLConnection ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
				if (server.AuthType == ServerAuthType.AuthXOAUTH2)
					this.service.Authenticate(new SaslMechanismOAuth2(server.User, server.Password));
				else
					this.service.Authenticate(server.User, server.Password);
				ImapClient imap = this.service as ImapClient;
				if (imap != null)
				{
					this.inbox = imap.Inbox;
					this.inbox.Open(FolderAccess.ReadWrite);
				}
				return true;
			});
		}

		/// <summary>
		/// Lists the messages in the mailbox; with IMAP, those not already marked deleted.
		/// </summary>
		public MailInfo[] GetMailInfos()
		{
			if (this.inbox != null)
				return Call(() => this.inbox.Search(SearchQuery.NotDeleted)).Select(uid => new MailInfo(-1, uid)).ToArray();
			int count = Call(() => ((Pop3Client)this.service).Count);
			return Enumerable.Range(0, count).Select(index => new MailInfo(index, UniqueId.Invalid)).ToArray();
		}

		public Mail GetMail(MailInfo info)
		{
			if (this.inbox != null)
				return new Mail(Call(() => this.inbox.GetMessage(info.UniqueId)));
			return new Mail(Call(() => ((Pop3Client)this.service).GetMessage(info.Index)));
		}

		/// <summary>
		/// Marks a message deleted.
		/// </summary>
		public void Delete(MailInfo info)
		{
			Call(() =>
			{
				if (this.inbox != null)
					this.inbox.AddFlags(info.UniqueId, MessageFlags.Deleted, true);
				else
					((Pop3Client)this.service).DeleteMessage(info.Index);
				return true;
			});
		}

		/// <summary>
		/// Removes the messages marked deleted from the IMAP inbox. POP3 removes them on Quit.
		/// </summary>
		public void Expunge()
		{
			if (this.inbox != null)
				Call(() => { this.inbox.Expunge(); return true; });
		}

		/// <summary>
		/// Ends the session; with POP3 this removes the messages marked deleted.
		/// </summary>
		public void Quit()
		{
			Call(() => { this.service.Disconnect(true); return true; });
		}

		public void Close()
		{
			if (this.service == null)
				return;
			if (this.service.IsConnected)
				this.service.Disconnect(false);
			this.service.Dispose();
			this.service = null;
			this.inbox = null;
		}

		private static T Call<T>(Func<T> command)
		{
			try
			{
				return command();
			}
			catch (CommandException ex)
			{
				throw new MailServerException(ex.Message, ex);
			}
			catch (AuthenticationException ex)
			{
				throw new MailServerException(ex.Message, ex);
			}
		}
	}

	/// <summary>
	/// The conversation log: each write is appended and the file closed again, so the caller can write its
	/// own lines into the same file while the session is open.
	/// </summary>
	internal class SharedLogFile : Stream
	{
		private readonly string path;

		public SharedLogFile(string path)
		{
			this.path = path;
		}

		public override bool CanRead => false;

		public override bool CanSeek => false;

		public override bool CanWrite => true;

		public override long Length => throw new NotSupportedException();

		public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

		public override void Write(byte[] buffer, int offset, int count)
		{
			using (FileStream file = new FileStream(this.path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
				file.Write(buffer, offset, count);
		}

		public override void Flush()
		{
		}

		public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

		public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

		public override void SetLength(long value) => throw new NotSupportedException();
	}

	/// <summary>
	/// A received message.
	/// </summary>
	public class Mail
	{
		private readonly MimeMessage message;

		internal Mail(MimeMessage message)
		{
			this.message = message;
			this.Headers = new HeaderCollection(message.Headers.Select(header => new HeaderItem(header.Field, header.Value)));
			MailboxAddress sender = message.From.Mailboxes.FirstOrDefault();
			this.From = new MailAddress(sender != null ? sender.Name : string.Empty, sender != null ? sender.Address : string.Empty);
		}

		public string Subject
		{
			get { return this.message.Subject ?? string.Empty; }
		}

		public HeaderCollection Headers { get; }

		public MailAddress From { get; }

		/// <summary>
		/// Date the message was sent, in local time.
		/// </summary>
		public DateTime SentDate
		{
			get { return this.message.Date.LocalDateTime; }
		}

		/// <summary>
		/// The plain text body; for a message with only an HTML body, that body's text.
		/// </summary>
		public string TextBody
		{
			get
			{
				if (this.message.TextBody != null)
					return this.message.TextBody;
				return this.message.HtmlBody != null ? HtmlToText(this.message.HtmlBody) : string.Empty;
			}
		}

		private static string HtmlToText(string html)
		{
			StringBuilder text = new StringBuilder();
			HtmlTokenizer tokenizer = new HtmlTokenizer(new StringReader(html));
			bool inStyle = false;
			HtmlToken token;
			while (tokenizer.ReadNextToken(out token))
			{
				if (token.Kind == HtmlTokenKind.Data && !inStyle)
				{
					text.Append(((HtmlDataToken)token).Data);
				}
				else if (token.Kind == HtmlTokenKind.Tag)
				{
					HtmlTagToken tag = (HtmlTagToken)token;
					if (tag.Id == HtmlTagId.Style)
						inStyle = !tag.IsEndTag;
					else if (tag.Id == HtmlTagId.Br || (tag.IsEndTag && (tag.Id == HtmlTagId.P || tag.Id == HtmlTagId.Div || tag.Id == HtmlTagId.TR)))
						text.AppendLine();
				}
			}
			return text.ToString();
		}
	}

	public class MailAddress
	{
		public MailAddress(string name, string address)
		{
			this.Name = name;
			this.Address = address;
		}

		public string Name { get; }

		public string Address { get; }
	}

	/// <summary>
	/// The header lines of a message, in order.
	/// </summary>
	public class HeaderCollection
	{
		private readonly List<HeaderItem> items;

		internal HeaderCollection(IEnumerable<HeaderItem> items)
		{
			this.items = items.ToList();
		}

		public int Count
		{
			get { return this.items.Count; }
		}

		public HeaderItem this[int index]
		{
			get { return this.items[index]; }
		}
	}

	public class HeaderItem
	{
		internal HeaderItem(string headerKey, string headerValue)
		{
			this.HeaderKey = headerKey;
			this.HeaderValue = headerValue;
		}

		public string HeaderKey { get; }

		public string HeaderValue { get; }
	}

	/// <summary>
	/// Reads an OAuth 2.0 token response (JSON) and gives its access token.
	/// </summary>
	public class OAuthResponseParser
	{
		public string AccessToken { get; private set; }

		public void Load(string response)
		{
			Dictionary<string, object> values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(response);
			object accessToken;
			this.AccessToken = values.TryGetValue("access_token", out accessToken) ? accessToken as string : null;
		}
	}
}
