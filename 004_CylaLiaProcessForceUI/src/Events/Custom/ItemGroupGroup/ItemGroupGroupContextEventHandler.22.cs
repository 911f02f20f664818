/*
 * This handler works the same way for the oprCodBox edit text. OnMenuClickBefore saves the current
 * form into the base class's mForm field on Add or Find. OnMenuClickAfter then focuses oprCodBox
 * on that stored form.
 */
using System;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]

    class ItemGroupGroupContextEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") //Add and Find Mode
                {
                    // OnMenuClickAfter reads only mForm, not its own event's form. Any other menu
                    // UID leaves the previously stored form unchanged.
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
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282") //Add and Find Mode
                {
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch (Exception)
            {
                // The bare throw rethrows the same exception with its original stack trace.
                // Callers see failures as if there were no try block.
                throw;
            }
        }

    }
}
