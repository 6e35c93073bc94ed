/*
 * Holds one macro's code, the resource key for its label, its data type name and its category. The
 * constructor sets all four once, and the trace records entry and return under this instance's id
 * and creation time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Selnotec.My.Diagnostics;

namespace Selnotec.Workflow.Engine
{
	public class MacroDefinition
	{
		private static readonly TraceSource MyTraceSource = new TraceSource("Selnotec.Workflow.Engine.MacroDefinition");
		/// <summary>
		/// The id and creation time are fixed when the object is built and passed to every trace,
		/// so all entries from one instance can be grouped together.
		/// </summary>
		private readonly string classInstanceId = Guid.NewGuid().ToString("N");
		private readonly DateTime classInstanceCreatedAt = DateTime.Now;

		private TraceMethod GetTrace(string methodName, List<KeyValuePair<string, object>> parameters = null)
		{
			return new TraceMethod(MyTraceSource, methodName, parameters, classInstanceId, classInstanceCreatedAt);
		}

		/// <summary>
		/// These fields are public and writable, but MacroDefinitionsManager indexes definitions by
		/// Code when it loads them, so changing Code afterwards leaves that index pointing at the
		/// old value.
		/// </summary>
		public string Code;
		public string ResourceKey;
		public string DataType;
		public string Category;

		public MacroDefinition(string code, string resourceKey, string dataType, string category)
		{
			var trace = GetTrace(
				methodName: "MacroDefinition",
				parameters: new List<KeyValuePair<string, object>> {
					new KeyValuePair<string, object>("code", code),
					new KeyValuePair<string, object>("resourceKey", resourceKey),
					new KeyValuePair<string, object>("dataType", dataType),
					new KeyValuePair<string, object>("category", category)
				}
			);

			trace.TraceEnter();

			Code = code;
			ResourceKey = resourceKey;
			DataType = dataType;
			Category = category;

			trace.TraceReturn();
		}
	}
}
