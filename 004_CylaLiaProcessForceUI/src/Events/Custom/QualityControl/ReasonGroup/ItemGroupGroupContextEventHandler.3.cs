/*
 * Records the form when menu 1281 or 1282 is clicked on DORBEFEN_ReasonGrp, then sets focus on its
 * rsnCodTbx edit text after the menu action runs.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Handles the context menu event.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReasonGrp")]
    internal class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // Stored so the after-click handler can reach the same form. That handler relies
                // on this one having run first.
                this.mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(this.mForm, "rsnCodTbx");
            }
        }
    }
}
