/*
 * Declares the item events this handler receives through EnableEvent attributes: key-down,
 * lost-focus, matrix-collapse and picker-click. It overrides the before and after hooks for
 * key-down and lost-focus, and the after hook for matrix collapse. All five overrides have empty
 * bodies, so none of them read or change the event or the form.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries;

using CylaLia.Core.Application;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using NLog;
using PostSharp.Patterns.Diagnostics;
using NLogLogger = NLog.Logger;



[EnableEvent(sEventType.et_FORM_KEY_DOWN)]
[EnableEvent(sEventType.et_LOST_FOCUS)]
[EnableEvent(sEventType.et_MATRIX_COLLAPSE_PRESSED)]
[EnableEvent(SAPbouiCOM.BoEventTypes.et_PICKER_CLICKED)]
internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
{
    public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
    {

    }

    public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
    {

    }

    public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
    {

    }

    public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
    {

    }

    public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
    {

    }
}
