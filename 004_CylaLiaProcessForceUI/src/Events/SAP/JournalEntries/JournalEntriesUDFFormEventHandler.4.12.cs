/*
 * Handles events for form type -392. On form activation it passes three user-defined field names,
 * each with false, to EnableDisableUDFFormItem, and the other overridden events do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
    public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      // Activation events whose FormTypeEx is not -392 are ignored.
      if (itemEvent.FormTypeEx == "-392")
      {
        // The activated form is stored in form before the three field calls run.
        form = itemEvent.CurrentForm;
        EnableDisableUDFFormItem("U_TransType", false);
        EnableDisableUDFFormItem("U_BaseRef", false);
        EnableDisableUDFFormItem("U_BaseJERef", false);
      }
    }

    /// <summary>
    /// These overrides are empty, so these events are received but change nothing.
    /// </summary>
    public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
    {
    }

    public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
    {
    }
  }
}
