/*
 * Closes the costed route form once its OK button is pressed, and claims only item events whose
 * form type is that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedRoute;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostedRoute
{
  [Log]
  [EnableEvent(frmType: "DORBEFEN_CostedRoute")]
  public class CostedRouteEventHandler : ApplicationItemEvent
  {
    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
      if (itemEvent.ItemUID.Equals(CostedRouteForm.Controls.OkButton))
      {
        itemEvent.CurrentForm.Close();
      }
    }
    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      // The string must match the form type in the attribute, or the press handler above never
      // runs.
      return itemEvent.FormTypeEx.Equals("DORBEFEN_CostedRoute");
    }
  }
}
