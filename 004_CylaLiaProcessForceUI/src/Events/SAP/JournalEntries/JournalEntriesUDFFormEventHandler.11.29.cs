/*
 * Declares an item-event handler enabled for "-392". Its menu-click, picker-click and print-after
 * overrides all have empty bodies, so this class runs no code of its own for these events.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

#region Usings

using System; using PostSharp.Patterns.Diagnostics;

#endregion
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries;

[EnableEvent("-392")]
class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
{
    #region Methods

    /// <summary>
    /// Menu and picker events are overridden in before and after pairs; print has only an after
    /// override here.
    /// </summary>
    public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    #endregion
}
