// Stand-in for the ClearScript library (Microsoft.ClearScript), which is not served here: only
// the members the workflow engine's ScriptingEngine calls.
namespace Microsoft.ClearScript
{
	/// <summary>
	/// The script value "undefined", as returned by an evaluation that yields no value.
	/// </summary>
	public sealed class Undefined
	{
		public static readonly Undefined Value = new Undefined();

		private Undefined()
		{
		}

		public override string ToString()
		{
			return "[undefined]";
		}
	}
}
