/*
 * Registers, through the EnableEvent attribute with "-392", an item event handler whose focus,
 * grid sort and item pressed overrides all do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
  [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
  class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
  {
    /// <summary>
    /// Each override has an empty body and never calls base, so no base behaviour runs for these
    /// events and itemEvent is left unchanged.
    /// </summary>
    public override void OnGotFocusBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }
    public override void OnGridSortAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }
    public override void OnGridSortBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }

    public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }

    public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
    {
    }
  }
}
