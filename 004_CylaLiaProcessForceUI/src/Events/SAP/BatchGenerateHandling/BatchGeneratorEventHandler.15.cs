/*
 * Gathers batch information from the current form by calling
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations on selected item events of the filtered
 * SAP form types. HandleEvent admits only forms whose FormTypeEx is a key in
 * BatchGeneratorContextNenuInitializer.FormInformation. The call runs on a key press of character
 * code 9 with either accepted modifier, or on a click on item "1" or "1470000001" in add mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenusEvents;
using CylaLia.Core.UI.MenusEvents.Conditions;
using CylaLia.Core.UI.MenusEvents.SAP;
using CylaLia.Core.UI.SAP.MenusEvents;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter(new string[] {
        "143",
        "141",
        "721",
        "1474000005",
        "1474000006",
        "1474000001"
    })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the raw modifier value 4608 and plain Ctrl pass; any other combination is
            // ignored.
            if (itemEvent.Modifiers == (SAPbouiCOM.BoModifiersEnum)4608 || itemEvent.Modifiers == SAPbouiCOM.BoModifiersEnum.mt_CTRL)
            {
                if (itemEvent.CharPressed == 9)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only forwards to the base handler.
            base.OnClickAfter(FormUID, ref itemEvent);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
            {
                // Clicks on these items in any other form mode do nothing here.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }
        
    }
}
