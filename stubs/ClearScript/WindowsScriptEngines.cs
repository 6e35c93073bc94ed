// Stand-in for the ClearScript Windows script engines (Microsoft.ClearScript.Windows), which need
// the Windows script hosts. JScriptEngine hands JavaScript on to the Jint interpreter (NuGet
// package Jint). No served package runs VBScript, so VBScriptEngine fails every evaluation with
// a message that says so.
using System;
using System.Dynamic;
using System.Linq;
using Jint;
using Jint.Native;

namespace Microsoft.ClearScript.Windows
{
	/// <summary>
	/// JavaScript engine: evaluates a script and returns its completion value. Booleans, numbers
	/// and strings come back as .NET values, null as null, undefined as Undefined.Value and any
	/// object (a Date, for instance) as a WindowsScriptItem.
	/// </summary>
	public class JScriptEngine : IDisposable
	{
		private Engine engine = new Engine();

		public object Evaluate(string code)
		{
			return WindowsScriptItem.Wrap(this.engine, this.engine.Evaluate(code));
		}

		public void Dispose()
		{
			if (this.engine == null)
				return;
			this.engine.Dispose();
			this.engine = null;
		}
	}

	/// <summary>
	/// VBScript engine. No VBScript interpreter is available here, so Evaluate always throws.
	/// </summary>
	public class VBScriptEngine : IDisposable
	{
		public object Evaluate(string code)
		{
			throw new NotSupportedException("VBScript cannot be run: no VBScript engine is available on this system. Use JavaScript (JS) as the script language.");
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// A script object returned to .NET. Its methods are called through dynamic binding, for
	/// example item.getTime() on a Date.
	/// </summary>
	public sealed class WindowsScriptItem : DynamicObject
	{
		private readonly Engine engine;
		private readonly JsValue target;

		private WindowsScriptItem(Engine engine, JsValue target)
		{
			this.engine = engine;
			this.target = target;
		}

		internal static object Wrap(Engine engine, JsValue value)
		{
			if (value.IsUndefined())
				return Undefined.Value;
			if (value.IsObject())
				return new WindowsScriptItem(engine, value);
			return value.ToObject();
		}

		public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
		{
			JsValue method = this.target.AsObject().Get(binder.Name);
			JsValue[] arguments = args.Select(arg => JsValue.FromObject(this.engine, arg)).ToArray();
			result = Wrap(this.engine, this.engine.Invoke(method, this.target, arguments));
			return true;
		}
	}
}
