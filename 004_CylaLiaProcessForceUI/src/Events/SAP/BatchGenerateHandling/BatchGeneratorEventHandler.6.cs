/*
 * Collects batch information from SAP Business One forms before the user confirms them. Two
 * triggers lead to the same call, BatchGeneratorMenuEventHandler.ObtainBatchInformations on the
 * current form: a Tab key pressed with a modifier, and a click on item "1" or "1470000001" while
 * the form is in add mode. HandleEvent decides which forms are handled at all.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Events;
using System.Linq;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Modifiers must equal Alt+Shift together or Ctrl alone, so Ctrl+Shift+Tab does
                // not match.
                if ((itemEvent.Modifiers == (BoModifiersEnum.mt_ALT | BoModifiersEnum.mt_SHIFT) || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL) && itemEvent.CharPressed == '\t')
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
            catch (Exception e)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            try
            {
                // This returns false for any form type that is not a key of FormInformation.
                return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1" ||
                    itemEvent.ItemUID == "1470000001")
                {
                    // Only add mode triggers collection; clicks in other modes pass through
                    // untouched.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

    }
}
