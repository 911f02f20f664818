/*
 * Puts the cursor into the "CodeEdt" edit text after either of two menu actions on this form type.
 * The form is captured before the menu runs, and focus is set after it runs.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.SystemMessages;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Tools.Serialization;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Connection;
using CylaLia.ProcessForce.API.Tools.SerialTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
   [EnableEvent("DORBEFEN_SerialTemplate")]
   class SerialTemplateContextEventHandler : ApplicationContextMenuEvent
   {
      /// <summary>
      /// Stores the current form for the after-handler, which needs this to have run first for the
      /// same menu.
      /// </summary>
      public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
      {
         if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
         {
            mForm = menuEvent.CurrentForm;
         }
      }

      public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
      {
         if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
         {
            FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
         }
      }
   }
}
