/*
 * Builds full names for two design-time assemblies by appending one shared version, culture and
 * public key suffix to each name.
 */
namespace Infragistics.WebUI.UltraWebChart
{
	internal class AssemblyRef
	{
        private const string AssemblyVersionString = "Version=6.3.20063.53, Culture=neutral, PublicKeyToken=7dd5c3163f2cd0cb";

        public const string CommonDesignDll = "Pelvalio.WebUI.Design.v6.3, " + AssemblyVersionString;
        public const string ChartDesignDll = "Pelvalio.WebUI.UltraChart.v6.3.Design, " + AssemblyVersionString;
	}
}
