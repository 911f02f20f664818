/*
 * Handles item events for the form the attribute names, overriding five before and after callbacks
 * of ApplicationItemEvent with empty bodies, so each does nothing when raised.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;

  [EnableEvent("-392")]
  internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Takes itemEvent by reference but leaves it unchanged, as do the handlers below.
    /// </summary>
    public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }
  }
}
