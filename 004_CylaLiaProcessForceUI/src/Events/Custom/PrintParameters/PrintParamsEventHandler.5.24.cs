/*
 * Overrides five before-event hooks of the application item event base, for print, print data,
 * report editing, choose-from-list and right-click, each with an empty body.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters;

/// <summary>
/// Each override gets the form UID and the item event by reference, but reads or changes neither.
/// </summary>
internal class PrintParamsEventHandler : ApplicationItemEvent
{
    public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }
}
