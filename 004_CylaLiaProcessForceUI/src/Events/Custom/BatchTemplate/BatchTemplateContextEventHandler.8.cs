/*
 * Moves focus to the "CodeEdt" edit text after context menu items "1281" or "1282" run. The
 * before-click handler saves the current form in the shared field mForm, and the after-click
 * handler reads it back, so the two must run in that order.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTemplate
{
    [EnableEvent("DORBEFEN_BatchTemplate")]
    internal class BatchTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
           
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // After-click reads this field and does not look up the form itself.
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
                    // Uses the form saved during the before-click event, not
                    // menuEvent.CurrentForm.
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
