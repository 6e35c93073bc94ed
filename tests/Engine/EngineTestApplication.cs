namespace Selnotec.Tests.Engine {
	/// <summary>The ASSEMBLY workflow application of the test process: its OUT parameter gets the return value, none for an amount up to 200.</summary>
	public class EngineTestApplication {
		public string Classify(double amount) {
			return amount > 1000 ? "LARGE" : amount > 200 ? "MEDIUM" : null;
		}
	}
}
