/*
 * Handles context-menu clicks for the form registered by the EnableEvent key. Before either of two
 * menu IDs runs, it stores the current form in mForm. After the menu runs, it sets focus on that
 * form's "oprCodBox" edit item. The after handler relies on the before handler having stored the
 * form for the same click.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupContextEventHandler : ApplicationContextMenuEvent
    {
        [Log(AttributePriority = -1)]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The after handler reads this stored form, not the event's form.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch (Exception ex)
            {
                // Bare throw rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        [Log(AttributePriority = -1)]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
