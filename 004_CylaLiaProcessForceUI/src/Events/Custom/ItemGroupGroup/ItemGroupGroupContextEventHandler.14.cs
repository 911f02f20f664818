/*
 * Follows the same pattern for the Find or Add menu: the before-click step saves the current form,
 * and the after-click step moves focus to that form's "oprCodBox" edit box once the menu action
 * has run.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Native;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == DefaultNativeMenuUIDs.Find || menuEvent.MenuUID == DefaultNativeMenuUIDs.Add)
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == DefaultNativeMenuUIDs.Find || menuEvent.MenuUID == DefaultNativeMenuUIDs.Add)
            {
                // Focus goes to the form saved in the before-click step, not to
                // menuEvent.CurrentForm read at this point.
                FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
            }
        }
    }
}
