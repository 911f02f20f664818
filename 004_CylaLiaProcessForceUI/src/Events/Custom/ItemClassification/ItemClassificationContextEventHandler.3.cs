/*
 * Moves focus to the CodBox edit field after either of two menu commands runs, keeping the form
 * from the before phase and using it in the after phase, so the before handler must run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
   [EnableEvent("DORBEFEN_ItemClass")]
   class ItemClassificationContextEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
   {
      [Log]
      public override void OnMenuClickBefore(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
      {
         if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
         {
            // The after handler reads this stored form, not the event's own form.
            mForm = menuEvent.CurrentForm;
         }
      }

      [Log]
      public override void OnMenuClickAfter(ref CylaLia.Core.UI.Events.PMenuEvent menuEvent, bool BubbleEvent)
      {
         if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
         {
            FormTools.SetFocusOnEditTextItem(mForm, "CodBox");
         }
      }

   }
}
