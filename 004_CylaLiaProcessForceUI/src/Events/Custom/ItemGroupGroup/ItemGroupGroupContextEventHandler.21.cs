/*
 * For menu IDs 1281 and 1282 on the form named in the EnableEvent attribute, remembers the form
 * before the click is handled and focuses its oprCodBox edit text afterwards.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupContextEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
                {

                    // Without this assignment, the after-click step would use whatever form mForm
                    // held from an earlier event, or null.
                    this.mForm = menuEvent.CurrentForm;
                }
            }
            catch (System.Exception ex)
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
                    // Uses the same ID test as the before-click step, so this runs only when mForm
                    // was just refreshed.
                    FormTools.SetFocusOnEditTextItem(mForm, "oprCodBox");
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
