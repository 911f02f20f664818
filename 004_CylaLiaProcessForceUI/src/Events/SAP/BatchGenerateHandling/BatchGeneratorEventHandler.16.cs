/*
 * Gathers batch information from SAP Business One forms on two user actions: Ctrl+Tab in an item,
 * or a click on item "1" or "1470000001" while the form is in add mode. Both paths pass the
 * current form to BatchGeneratorMenuEventHandler.ObtainBatchInformations. Events arrive only for
 * the form types in the ApplyFilter list, and HandleEvent also requires the form type to be a key
 * in FormInformation.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter("143", "141", "721", "1474000005", "1474000006", "1474000001")]
    [Log]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        //Catch ctrl+tab
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Accepts the modifier value 4608 as well as plain CTRL; any other modifier
                // combination is ignored.
                if (itemEvent.Modifiers == (BoModifiersEnum)4608 || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == 9) //TAB
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // FormTypeEx must match a FormInformation key exactly as a string.
            return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    // Clicks in any other form mode do not collect batch information.
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
