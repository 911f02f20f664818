/*
 * Before a click on menu 1281 or 1282, stores the current form in the inherited mForm field; after
 * the click, moves focus to the CodeEdt edit text on that stored form, so the after step relies on
 * the before step having run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
     [EnableEvent("DORBEFEN_EvalTemplate")]
    class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // Captured here because the after handler reads mForm rather than the event's
                    // own form.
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
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "CodeEdt");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
