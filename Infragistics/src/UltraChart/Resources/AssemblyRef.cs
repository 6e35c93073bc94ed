/*
 * Holds, as one constant, the base name of a string resource set.
 */
namespace Infragistics.UltraChart.Resources
{
	internal class AssemblyRef
	{
        public const string BaseResourceName = "Infragistics.WebUI.UltraWebChart.ChartCore.Strings";
	}
}
