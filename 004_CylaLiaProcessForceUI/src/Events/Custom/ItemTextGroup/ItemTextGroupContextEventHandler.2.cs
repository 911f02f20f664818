using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup;

/// <summary>
/// Only events from the form type "DORBEFEN_ItemTxtGrp" reach this handler, so the menu checks below
/// assume the item text group form is active.
/// </summary>
[EnableEvent("DORBEFEN_ItemTxtGrp")]
internal class ItemTextGroupContextEventHandler : ApplicationContextMenuEvent
{
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
        try
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is captured before the command runs so the after-handler can focus a
                // field on the same form.
                mForm = menuEvent.CurrentForm;
            }
        }
        catch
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
                // This relies on mForm set in the before-handler for the same command.
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
        }
        catch
        {
            throw;
        }
    }
}
