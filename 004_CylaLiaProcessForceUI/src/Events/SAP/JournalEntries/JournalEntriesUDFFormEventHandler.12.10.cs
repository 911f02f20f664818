/*
 * Takes print, print-data and right-click item events, before and after each, and does nothing
 * with them, since every override here has an empty body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries;

/// <summary>
/// Turns on this handler's events under the identifier "-392".
/// </summary>
[EnableEvent("-392")]
internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
{
    public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }
}
