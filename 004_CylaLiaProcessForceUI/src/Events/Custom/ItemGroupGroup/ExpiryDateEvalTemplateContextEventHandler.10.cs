/*
 * Moves input focus to the "CodeEdt" edit text after a click on menu UID "1281" or "1282"
 * completes. The before-click handler stores the current form in the inherited mForm field and the
 * after-click handler reads it back. For the same click, the before call must therefore run first,
 * and both handlers filter on the same two UIDs.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_EvalTemplate")]
    internal class ExpiryDateEvalTemplateContextEventHandler : ApplicationContextMenuEvent
    {      
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    mForm = menuEvent.CurrentForm;
                }       
            }
            catch (Exception ex)          
            {
                // A bare throw rethrows the caught exception with its original stack trace intact.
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
