/*
 * Control builder for the chart's child tags that passes child control type lookup straight to the
 * base ControlBuilder unchanged.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Infragistics.WebUI.UltraWebChart.WebChartHelper
{
    public class UltraWebChartBuilder : ControlBuilder
    {
        public override Type GetChildControlType(string tagName, System.Collections.IDictionary attributes)
        {
            return base.GetChildControlType(tagName, attributes);
        }
    }
}
