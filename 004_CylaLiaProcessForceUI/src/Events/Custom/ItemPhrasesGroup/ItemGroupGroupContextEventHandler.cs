/*
 * Handles menu clicks for the form type named in the EnableEvent attribute. For menu IDs 1281 and
 * 1282, it stores the current form before the click, then focuses that form's oprCodBox edit field
 * after the click. The after-click handler relies on mForm having been set by the before-click
 * handler for the same menu ID.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Helpers.Object;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        [Extreeme]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (
                    (menuEvent.MenuUID == "1281") ||
                    (menuEvent.MenuUID == "1282")
                )
                {
                    // Stored so the after-click handler can reach this form. Other menu IDs leave
                    // mForm holding whatever form was stored earlier.
                    mForm = menuEvent.CurrentForm;
                }
            }
            catch { throw; }
        }

        [Extreeme]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (
                    (menuEvent.MenuUID == "1281") ||
                    (menuEvent.MenuUID == "1282")
                )
                {
                    // Runs only after the menu action completes, and uses the form captured before
                    // the click.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
                    
            }
            catch { throw; }
        }
    }
}
