/*
 * Records the active form when menu 1281 or 1282 is clicked, then, after that click is processed,
 * moves focus to the rsnCodTbx edit field on the recorded form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
  [EnableEvent("DORBEFEN_ReasonGrp")]
  class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
  {
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {      
      try
      {
        // The form is kept in mForm so that OnMenuClickAfter can reach the same form; other menu
        // IDs leave it unchanged.
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
        {
          mForm = menuEvent.CurrentForm;
        }
      }
      catch (Exception ex)
      {        
        throw;
      }
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      try
      {
        // Relies on OnMenuClickBefore having already stored mForm for this same click.
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
        {
          FormTools.SetFocusOnEditTextItem(mForm, "rsnCodTbx");
          return;
        }
      }
      catch (Exception ex)
      {        
        throw;
      }
    }
  }
}
