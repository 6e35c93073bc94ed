/*
 * Tests mail templating, pickup-folder sending, level-filtered logging, and the file-size and
 * dated-folder helpers against a scratch directory. SetUp makes a uniquely named folder under the
 * temp path and TearDown deletes it with its content, so each test writes its .eml file, log and
 * dated folders there and leaves nothing behind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using NUnit.Framework;
using Selnotec.My.Collections;
using Selnotec.My.IO;
using Selnotec.My.Logs;
using Selnotec.My.Mail;

namespace Selnotec.Tests.My {
	[TestFixture]
	public class MailsHelperTests {
		private string folder;

		[SetUp]
		public void CreateFolder() {
			folder = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
		}

		[TearDown]
		public void RemoveFolder() {
			Directory.Delete(folder, true);
		}

		[Test]
		public void TemplateTagsAreReplaced() {
			Hashtable tags = new Hashtable { { "NAME", "Ann" }, { "DATA", new SortedList { { "Amount", "12" }, { "City", "Oslo" } } } };
			List<string> fileTags = new List<string>();

			// Tags are written as <WF_NAME>. An unknown tag stays in the text, the DATA section is
			// repeated for each SortedList entry with KEY and VALUE filled in
			// (Amount=12;City=Oslo;), and a tag with the FILE. prefix is removed from the body
			// while its rest, REPORT, is added to fileTags.
			MailMessage message = MailsHelper.BuildEmailFromTemplate(
				"<html>Hello <WF_NAME>, <WF_UNKNOWN><WF_DATA><WF_KEY>=<WF_VALUE>;</WF_DATA><WF_FILE.REPORT></html>",
				tags, "<WF_{0}>", "</WF_{0}>", "To <WF_NAME>", "FILE.", fileTags);

			Assert.That(message.Body, Is.EqualTo("<html>Hello Ann, <WF_UNKNOWN>Amount=12;City=Oslo;</html>"));
			Assert.That(message.Subject, Is.EqualTo("To Ann"));
			Assert.That(message.IsBodyHtml, Is.True);
			Assert.That(fileTags, Is.EqualTo(new[] { "REPORT" }));
		}

		[Test]
		public void MailIsWrittenToThePickupFolder() {
			MailMessage message = new MailMessage { Subject = "Request 12", Body = "Approved" };
			string threadIndex = MailsHelper.GetThreadIndex();

			// With a folder given, the message is written there as a single .eml file that holds
			// the recipient, the Thread-Index header and the reply address.
			MailsHelper.SendMailEx("engine@example.com", "Engine", new KeyedList { { "ann@example.com", "Ann Lee" } }, null, null,
				message, threadIndex, "reply@example.com", folder);

			string[] files = Directory.GetFiles(folder, "*.eml");
			Assert.That(files.Length, Is.EqualTo(1));
			string mail = File.ReadAllText(files[0]);
			Assert.That(mail, Does.Contain("ann@example.com").And.Contain("Thread-Index: " + threadIndex).And.Contain("reply@example.com"));
			// The thread index is the Base64 form of 22 bytes.
			Assert.That(Convert.FromBase64String(threadIndex).Length, Is.EqualTo(22));
		}

		[Test]
		public void LogEntryIsWrittenOnlyUpToTheCurrentLevel() {
			string log = Path.Combine(folder, "logs", "app.log");
			// The current level is INFO and the entry level is Debug, so no file is written.
			LogsHelper.LogFile.WriteLogEntry(log, "detail", LogsHelper.LogLevel.INFO, LogsHelper.LogLevel.Debug);
			Assert.That(File.Exists(log), Is.False);
			// Error passes INFO and the missing logs folder gets created. The None entry after it
			// adds no line, and each message ends its line after a semicolon.
			LogsHelper.LogFile.WriteLogEntry(log, "failure", LogsHelper.LogLevel.INFO, LogsHelper.LogLevel.Error);
			LogsHelper.LogFile.WriteLogEntry(log, "off", LogsHelper.LogLevel.None, LogsHelper.LogLevel.None);
			Assert.That(File.ReadAllLines(log), Has.Length.EqualTo(1).And.Some.EndsWith(";failure"));
		}

		[Test]
		public void FileSizesAndDatedFolders() {
			// 1536 / 1024 = 1.5, so the unit is KB; 500 stays under 1024 and keeps Bytes.
			Assert.That(IOHelper.FormatFileSize(1536).Size, Is.EqualTo(1.5));
			Assert.That(IOHelper.FormatFileSize(1536).Unit, Is.EqualTo("KB"));
			Assert.That(IOHelper.FormatFileSize(3 * 1024 * 1024 * 1024d).Unit, Is.EqualTo("GB"));
			Assert.That(IOHelper.FormatFileSize(500).Unit, Is.EqualTo("Bytes"));

			string today = IOHelper.CreateTemporalFolders(folder, new DateTime(2024, 3, 5));
			string yesterday = IOHelper.CreateTemporalFolders(folder, new DateTime(2024, 3, 4));
			string older = IOHelper.CreateTemporalFolders(folder, new DateTime(2024, 2, 28));
			// Measured against 5 March, the folders of that day and the day before stay, and the
			// one of 28 February is removed.
			IOHelper.DeleteTemporalFolders(folder, new DateTime(2024, 3, 5));
			Assert.That(new[] { Directory.Exists(today), Directory.Exists(yesterday), Directory.Exists(older) }, Is.EqualTo(new[] { true, true, false }));
		}
	}
}
