/*
 * Declares an empty internal web Control with no members beyond its base constructor, hidden from
 * the designer toolbox.
 */
namespace Infragistics.UltraChart.Resources.Appearance
{
	using System.Web.UI;
    using System.Web.UI.WebControls;
	using System.ComponentModel;

	#region _PlaceHolder

	[ ToolboxItem( false ) ]
	internal class _PlaceHolder : Control 
	{
		public _PlaceHolder( ) : base( )
		{

		}
	}

	#endregion // _PlaceHolder
}
