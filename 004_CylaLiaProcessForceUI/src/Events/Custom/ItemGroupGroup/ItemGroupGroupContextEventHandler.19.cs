/*
 * Once menu commands "1281" or "1282" finish on the form named in the attribute, focus moves to
 * the "oprCodBox" edit text. The before-click handler must run first, since it is where mForm gets
 * the current form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
            if ((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282"))
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
            if ((menuEvent.MenuUID == "1281") || (menuEvent.MenuUID == "1282"))
            {
                // Within this class, mForm is only assigned in OnMenuClickBefore, under the same
                // two menu IDs.
                mForm.SetFocusOnEditTextItem("oprCodBox");
            }
        }
    }
}
