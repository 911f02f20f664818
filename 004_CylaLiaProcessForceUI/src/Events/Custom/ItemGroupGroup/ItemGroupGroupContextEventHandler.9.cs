/*
 * Uses the same before/after pattern for the form enabled by DORBEFEN_ItemGrpGrp: after menu
 * command 1281 or 1282, focus moves to oprCodBox.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

[EnableEvent("DORBEFEN_ItemGrpGrp")]
internal class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
{
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
        // Only these two IDs store the form, so mForm keeps its previous value for any other
        // command.
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            mForm = menuEvent.CurrentForm;
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
        if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
    }
}
