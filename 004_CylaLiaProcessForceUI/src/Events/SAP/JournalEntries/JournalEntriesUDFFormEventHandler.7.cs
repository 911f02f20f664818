/*
 * Overrides the form resize, form unload and got-focus-after callbacks of ApplicationItemEvent
 * with empty bodies, so these events do no work for the forms this handler is enabled for.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Contexts;
using PostSharp.Patterns.Diagnostics.RecordBuilders;
using PostSharp.Reflection;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
  [EnableEvent("-392")]
  internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Each empty override replaces the base behavior with nothing and leaves the ref itemEvent
    /// unchanged.
    /// </summary>
    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) { }

    public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) { }

    public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

    public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent) { }

    public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent) { }
  }
}
