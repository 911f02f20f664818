/*
 * Moves keyboard focus to the "oprCodBox" edit box after Find or Add on an item-group-group form,
 * following a two-step pattern: the before-click handler stores the current form in mForm and the
 * after-click handler uses it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Runs only for forms of type "DORBEFEN_ItemGrpGrp"; 1281 is the Find command and 1282 is Add.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {
                    // The form is captured only for these two commands, so mForm keeps whatever it
                    // held before when another menu item is clicked.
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
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
