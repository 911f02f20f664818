/*
 * Handles context menu clicks for the DORBEFEN_ResourceGroup event: before menu 1281 or 1282 runs
 * it stores the current form, and afterwards it moves focus to that form's grpCodBox field.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ResourceGroup
{
   [EnableEvent("DORBEFEN_ResourceGroup")]
   internal class ResourceGroupContextHandler : ApplicationContextMenuEvent
   {
      public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
      {
         try
         {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
               // Kept in mForm so OnMenuClickAfter works on the form captured before the menu
               // action ran.
               mForm = menuEvent.CurrentForm;
            }
         }
         catch (Exception)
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
               // Relies on mForm having been set by OnMenuClickBefore for the same menu.
               FormTools.SetFocusOnEditTextItem(mForm, "grpCodBox");
            }
         }
         catch (Exception)
         {
            throw;
         }
      }
   }
}
