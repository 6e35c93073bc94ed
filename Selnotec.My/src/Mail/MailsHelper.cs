using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using Selnotec.My.Collections;

namespace Selnotec.My.Mail {
	/// <summary>
	/// Builds e-mails from templates and sends them by SMTP or through a pickup folder.
	/// </summary>
	public static class MailsHelper {
		#region Fields
		/// <summary>
		/// Header that carries the conversation thread, read back from replies.
		/// </summary>
		private const string ThreadIndexHeader = "Thread-Index";
		#endregion

		#region Templates
		public static MailMessage BuildEmailFromTemplate(string templatePath, Encoding encoding, Hashtable tags, string openingTagPattern, string closingTagPattern, string subject) {
			return BuildEmailFromTemplate(templatePath, encoding, tags, openingTagPattern, closingTagPattern, subject, null, null);
		}

		public static MailMessage BuildEmailFromTemplate(string templatePath, Encoding encoding, Hashtable tags, string openingTagPattern, string closingTagPattern, string subject, string fileTagPrefix, List<string> fileTags) {
			return BuildEmailFromTemplate(File.ReadAllText(templatePath, encoding), tags, openingTagPattern, closingTagPattern, subject, fileTagPrefix, fileTags);
		}

		/// <summary>
		/// Builds a message from template text. Each opening tag (the pattern with {0} the tag name, e.g.
		/// &lt;WF_NAME&gt;) whose name is in tags is replaced by the value; for a dictionary value, the section up to
		/// the closing tag is repeated for each entry, with the KEY and VALUE tags replaced. Tags named
		/// fileTagPrefix + data name mark files to attach: their data names are added to fileTags and the tags
		/// removed. Other tags stay. The body is HTML when the template holds an html element.
		/// </summary>
		public static MailMessage BuildEmailFromTemplate(string templateContent, Hashtable tags, string openingTagPattern, string closingTagPattern, string subject, string fileTagPrefix, List<string> fileTags) {
			string body = ReplaceTags(templateContent ?? string.Empty, tags, openingTagPattern, closingTagPattern, fileTagPrefix, fileTags);

			MailMessage message = new MailMessage();
			message.Subject = ReplaceTags(subject ?? string.Empty, tags, openingTagPattern, closingTagPattern, null, null);
			message.SubjectEncoding = Encoding.UTF8;
			message.Body = body;
			message.BodyEncoding = Encoding.UTF8;
			message.IsBodyHtml = body.IndexOf("<html", StringComparison.OrdinalIgnoreCase) > -1;
			return message;
		}

		private static string ReplaceTags(string text, Hashtable tags, string openingTagPattern, string closingTagPattern, string fileTagPrefix, List<string> fileTags) {
			text = ReplaceSections(text, tags, openingTagPattern, closingTagPattern);

			string[] openingParts = openingTagPattern.Split(new string[] { "{0}" }, StringSplitOptions.None);
			Regex openingTag = new Regex(Regex.Escape(openingParts[0]) + @"([\w.]+)" + (openingParts.Length > 1 ? Regex.Escape(openingParts[1]) : string.Empty));
			return openingTag.Replace(text, match => {
				string name = match.Groups[1].Value;
				if (!string.IsNullOrEmpty(fileTagPrefix) && name.StartsWith(fileTagPrefix, StringComparison.Ordinal)) {
					if (fileTags != null && !fileTags.Contains(name.Substring(fileTagPrefix.Length))) {
						fileTags.Add(name.Substring(fileTagPrefix.Length));
					}
					return string.Empty;
				}
				return tags != null && tags.Contains(name) && !(tags[name] is IDictionary) ? Convert.ToString(tags[name]) : match.Value;
			});
		}

		private static string ReplaceSections(string text, Hashtable tags, string openingTagPattern, string closingTagPattern) {
			if (tags == null) {
				return text;
			}
			foreach (DictionaryEntry tag in tags) {
				IDictionary entries = tag.Value as IDictionary;
				if (entries == null) {
					continue;
				}
				string opening = string.Format(openingTagPattern, tag.Key);
				string closing = string.Format(closingTagPattern, tag.Key);
				Regex section = new Regex(Regex.Escape(opening) + @"([\s\S]*?)" + Regex.Escape(closing));
				text = section.Replace(text, match => {
					StringBuilder repeated = new StringBuilder();
					foreach (DictionaryEntry entry in entries) {
						repeated.Append(match.Groups[1].Value
							.Replace(string.Format(openingTagPattern, "KEY"), Convert.ToString(entry.Key))
							.Replace(string.Format(openingTagPattern, "VALUE"), Convert.ToString(entry.Value)));
					}
					return repeated.ToString();
				});
			}
			return text;
		}
		#endregion

		#region Sending
		/// <summary>
		/// Sends the message through an SMTP server (port 0 means 25; timeout in milliseconds; credentials when a
		/// user name is given). Recipient lists map e-mail address → display name.
		/// </summary>
		public static void SendMailEx(string fromEmail, string fromName, KeyedList to, KeyedList cc, string smtpServer, KeyedList bcc,
			MailMessage message, string threadIndex, string replyTo, int timeout, bool enableSsl, int port, string username, string password) {
			PrepareMessage(fromEmail, fromName, to, cc, bcc, message, threadIndex, replyTo);
			using (SmtpClient client = new SmtpClient(smtpServer, port > 0 ? port : 25)) {
				client.DeliveryMethod = SmtpDeliveryMethod.Network;
				client.Timeout = timeout;
				client.EnableSsl = enableSsl;
				if (!string.IsNullOrEmpty(username)) {
					client.Credentials = new NetworkCredential(username, password);
				}
				client.Send(message);
			}
		}

		/// <summary>
		/// Writes the message as an .eml file into the pickup folder, from which the mail server sends it.
		/// </summary>
		public static void SendMailEx(string fromEmail, string fromName, KeyedList to, KeyedList cc, KeyedList bcc,
			MailMessage message, string threadIndex, string replyTo, string pickupDirectory) {
			PrepareMessage(fromEmail, fromName, to, cc, bcc, message, threadIndex, replyTo);
			using (SmtpClient client = new SmtpClient()) {
				client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
				client.PickupDirectoryLocation = pickupDirectory;
				client.Send(message);
			}
		}

		private static void PrepareMessage(string fromEmail, string fromName, KeyedList to, KeyedList cc, KeyedList bcc, MailMessage message, string threadIndex, string replyTo) {
			message.From = string.IsNullOrEmpty(fromName) ? new MailAddress(fromEmail) : new MailAddress(fromEmail, fromName);
			AddAddresses(message.To, to);
			AddAddresses(message.CC, cc);
			AddAddresses(message.Bcc, bcc);
			if (!string.IsNullOrEmpty(replyTo)) {
				message.ReplyToList.Add(replyTo);
				// Mono's mail writer leaves the reply-to list out; the header itself is written.
				message.Headers["Reply-To"] = replyTo;
			}
			if (!string.IsNullOrEmpty(threadIndex)) {
				message.Headers[ThreadIndexHeader] = threadIndex;
			}
		}

		private static void AddAddresses(MailAddressCollection addresses, KeyedList list) {
			if (list == null) {
				return;
			}
			foreach (DictionaryEntry entry in list) {
				string name = Convert.ToString(entry.Value);
				addresses.Add(string.IsNullOrEmpty(name) ? new MailAddress(Convert.ToString(entry.Key)) : new MailAddress(Convert.ToString(entry.Key), name));
			}
		}

		/// <summary>
		/// A new conversation thread index, in the form of the Thread-Index header: Base64 of 22 bytes, the six
		/// high-order bytes of the current UTC FILETIME followed by a new GUID.
		/// </summary>
		public static string GetThreadIndex() {
			byte[] index = new byte[22];
			byte[] time = BitConverter.GetBytes(DateTime.UtcNow.ToFileTimeUtc());
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(time);
			}
			Buffer.BlockCopy(time, 0, index, 0, 6);
			Buffer.BlockCopy(Guid.NewGuid().ToByteArray(), 0, index, 6, 16);
			return Convert.ToBase64String(index);
		}
		#endregion
	}
}
