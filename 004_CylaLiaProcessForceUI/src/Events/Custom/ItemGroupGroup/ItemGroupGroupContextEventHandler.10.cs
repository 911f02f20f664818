/*
 * After a click on menu UID "1281" or "1282" finishes, input focus goes to the "oprCodBox" edit
 * text. OnMenuClickBefore records the active form in the inherited mForm field, and
 * OnMenuClickAfter passes that saved form to FormTools.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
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
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // mForm is whatever form the last matching before-click saved, so this step
                    // depends on that earlier call for the same click.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch (Exception ex)
            {
                // Rethrowing with throw, not throw ex, keeps the original stack trace.
                throw;
            }
        }
    }
}
