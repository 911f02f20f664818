/*
 * Handles form data add, delete and load events for the form named in the EnableEvent attribute,
 * with every override forwarding its arguments unchanged to the ApplicationItemEvent base handler.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
  using CylaLia.Core.UI.Attributes;

  [EnableEvent("-392")]
  internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Passing itemEvent by ref lets the base handler change or replace the event object that the
    /// caller then sees.
    /// </summary>
    public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnFormDataAddBefore(FormUID, ref itemEvent);
    }

    public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
    }

    public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnFormDataDeleteBefore(FormUID, ref itemEvent);
    }

    public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnFormDataLoadAfter(FormUID, ref itemEvent);
    }

    public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      base.OnFormDataLoadBefore(FormUID, ref itemEvent);
    }
  }
}
