/*
 * Handles two context menu commands by remembering the form they were clicked on before the click
 * is processed, then moving focus to that form's oprCodBox edit text afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using PostSharp.Patterns.Diagnostics;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
  [EnableEvent("DORBEFEN_ItemClasGrp")]
  class ItemClassificationGroupContextEventHandler : ApplicationContextMenuEvent
  {
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
      try
      {
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
        {
          // Stored in mForm so the after-click handler can reach the same form later.
          mForm = menuEvent.CurrentForm;
        }
      }
      catch (System.Exception exception)
      {
        throw;
      }
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    { 
      try
      {
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
        {
          // Uses the mForm stored by OnMenuClickBefore for these same menu UIDs.
          FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
        }
      }
      catch (System.Exception exception)
      {
        throw;
      }
    }
  }
}
