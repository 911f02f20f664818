/*
 * Moves keyboard focus to the oprCodBox edit field after menu commands 1281 or 1282 run, for the
 * DORBEFEN_ItemPhGrp event key; the before-handler captures the form and the after-handler uses
 * it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemGroupGroupContextEventHandler: ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool  BubbleEvent)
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
                // Uses the form that OnMenuClickBefore stored in mForm for the same UIDs, so the
                // before-event must run first for this click.
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
        }
    }
}
