// Stand-in for the EASendMail mail sender, which no registry serves. It holds only the members the
// remote approval service (PopImap) calls and hands SMTP on to MailKit and MimeKit. Exchange Web
// Services (ServerProtocol.ExchangeEWS) has no served client, so sending with it fails with a
// message that says so.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using MailKit.Security;
using MimeKit;

namespace EASendMail
{
	/// <summary>
	/// How mail is handed to the server. SMTP is the default.
	/// </summary>
	public enum ServerProtocol
	{
		SMTP,
		ExchangeEWS
	}

	/// <summary>
	/// How the sender signs in. AuthAuto, the default, signs in with user and password when a
	/// user is given.
	/// </summary>
	public enum SmtpAuthType
	{
		AuthAuto,
		XOAUTH2
	}

	/// <summary>
	/// How the connection is secured: ConnectSSLAuto uses SSL/TLS as the server offers it.
	/// </summary>
	public enum SmtpConnectType
	{
		ConnectSSLAuto
	}

	/// <summary>
	/// The server mail is sent through.
	/// </summary>
	public class SmtpServer
	{
		public SmtpServer(string server)
		{
			this.Server = server;
		}

		public string Server { get; set; }

		public string User { get; set; }

		/// <summary>
		/// The password, or the access token with XOAUTH2.
		/// </summary>
		public string Password { get; set; }

		public ServerProtocol Protocol { get; set; }

		public SmtpAuthType AuthType { get; set; }

		public SmtpConnectType ConnectType { get; set; }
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
	/// Recipients given as one string of addresses separated by commas or semicolons.
	/// </summary>
	public class AddressCollection
	{
		public AddressCollection(string addresses)
		{
			this.Addresses = InternetAddressList.Parse(addresses);
		}

		internal InternetAddressList Addresses { get; }
	}

	/// <summary>
	/// A message to send: HTML body in the given charset, extra header lines and attached files.
	/// </summary>
	public class SmtpMail
	{
		private readonly List<string> attachments = new List<string>();

		/// <summary>
		/// The vendor library's registration code has no use here.
		/// </summary>
		public SmtpMail(string registrationCode)
		{
		}

		public MailAddress From { get; set; }

		public AddressCollection To { get; set; }

		public string Subject { get; set; }

		public string HtmlBody { get; set; }

		public string Charset { get; set; }

		public NameValueCollection Headers { get; } = new NameValueCollection();

		public void AddAttachment(string fileName)
		{
			this.attachments.Add(fileName);
		}

		internal MimeMessage ToMimeMessage()
		{
			MimeMessage message = new MimeMessage();
			message.From.Add(new MailboxAddress(this.From.Name, this.From.Address));
			message.To.AddRange(this.To.Addresses);
			message.Subject = this.Subject;
			foreach (string name in this.Headers.AllKeys)
			{
				foreach (string value in this.Headers.GetValues(name))
					message.Headers.Add(name, value);
			}
			BodyBuilder body = new BodyBuilder { HtmlBody = this.HtmlBody ?? string.Empty };
			foreach (string fileName in this.attachments)
				body.Attachments.Add(fileName);
			message.Body = body.ToMessageBody();
			if (!string.IsNullOrEmpty(this.Charset))
			{
				// The HTML part is the body itself, or the first part before the attachments.
				TextPart html = message.Body as TextPart ?? (TextPart)((Multipart)message.Body)[0];
				html.SetText(this.Charset, html.Text);
			}
			return message;
		}
	}

	public class SmtpClient
	{
		public void SendMail(SmtpServer server, SmtpMail mail)
		{
			if (server.Protocol == ServerProtocol.ExchangeEWS)
				throw new NotSupportedException("Exchange Web Services cannot be used: no EWS mail client is available on this system. Send through an SMTP server.");
			MimeMessage message = mail.ToMimeMessage();
			using (MailKit.Net.Smtp.SmtpClient client = new MailKit.Net.Smtp.SmtpClient())
			{
				client.Connect(server.Server, 0, SecureSocketOptions.Auto);
				if (server.AuthType == SmtpAuthType.XOAUTH2)
					client.Authenticate(new SaslMechanismOAuth2(server.User, server.Password));
				else if (!string.IsNullOrEmpty(server.User))
					client.Authenticate(server.User, server.Password);
				client.Send(message);
				client.Disconnect(true);
			}
		}
	}
}
