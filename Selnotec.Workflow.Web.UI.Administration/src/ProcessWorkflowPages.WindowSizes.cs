/*
 * Holds fixed width and height pairs for three windows in static read-only fields that the whole
 * partial class shares.
 */
namespace Selnotec.Workflow.Web.UI.Administration
{
  public partial class ProcessWorkflowPages
  {
    #region constructor(s)

    public ProcessWorkflowPages() { }

    #endregion constructor(s)

    #region private members

    /// <summary>
    /// Each pair lists width, then height, and the values cannot change after type initialization.
    /// </summary>
    static readonly int WinCondWidth = 761;
    static readonly int WinCondHeight = 520;

    static readonly int WinActivityWidth = 775;
    static readonly int WinActivityHeight = 610;

    static readonly int WinDataWidth = 680;
    static readonly int WinDataHeight = 530;

    #endregion
  }
}
