/*
 * Gathers batch information from the current form when character code 9 is pressed with Ctrl or
 * Ctrl+Alt, or when item "1" or "1470000001" is clicked in add mode. Both paths call
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations. HandleEvent also requires the form type
 * to be a key in BatchGeneratorContextNenuInitializer.FormInformation, so that dictionary must be
 * filled first.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    /// <summary>
    /// Form types not among FormInformation's keys are still rejected by HandleEvent.
    /// </summary>
    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    [EnableEvent]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only these exact modifier sets match, so Ctrl+Shift fails both comparisons.
                if (itemEvent.Modifiers == (SAPbouiCOM.BoModifiersEnum.mt_ALT | SAPbouiCOM.BoModifiersEnum.mt_CTRL) || itemEvent.Modifiers == SAPbouiCOM.BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == 9)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Leaves the base click handling unchanged.
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    // Runs before the click is processed, and only in add mode.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
