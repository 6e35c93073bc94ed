/*
 * Releases a request's context and text writer, first logging a passed exception's message and
 * stack trace, which is written only when trace mode is on.
 */
using System;
using System.IO;
using System.Web.Services;
using System.Xml.XPath;
using DalviVio.My.Data;
namespace Selnotec.Workflow.Applications.XmlTrans
{
	public class XmlTransService
	{
		private void CleanUp(ContextParameters ctx, TextWriter textFileWriter)
		{
			CleanUp(ctx, textFileWriter, null);
		}

		private void CleanUp(ContextParameters ctx, TextWriter textFileWriter, Exception exception)
		{
			if (exception != null)
			{
				ServiceController.WriteLog(exception.Message + "\r\nStack: " + exception.StackTrace);
			}
			if(ctx != null)
			{
				ctx.Dispose();
			}
			if (textFileWriter != null)
			{
				try
				{
					// Errors while disposing the writer are swallowed so they do not escape
					// cleanup.
					textFileWriter.Dispose();
				}
				catch
				{
				}
			}
		}
	}
}
