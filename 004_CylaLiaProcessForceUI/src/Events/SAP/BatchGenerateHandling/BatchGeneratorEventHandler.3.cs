/*
 * Gathers batch information through BatchGeneratorMenuEventHandler.ObtainBatchInformations when
 * one of two things happens on the filtered form types. The first is a Ctrl or Ctrl+Shift key
 * press with character code 9. The second is a click on item "1" or "1470000001" while the form is
 * in add mode. HandleEvent limits the handler to form types registered in
 * BatchGeneratorContextNenuInitializer.FormInformation.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    using System;
    using System.Linq;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    using SAPbouiCOM;

    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    [EnableEvent]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Modifiers are compared for equality, so only Ctrl alone or exactly Ctrl+Shift
                // qualifies; Ctrl+Alt or Shift alone does not.
                if (itemEvent.Modifiers == (BoModifiersEnum.mt_CTRL | BoModifiersEnum.mt_SHIFT) || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == 9)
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Yields true only for form types that have a key in FormInformation, so a type
                // that passes the filter attribute but is not registered yields false.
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
                // Only the base implementation runs here; no batch logic follows the click.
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
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    // Batch gathering runs before the click and only in add mode, so clicks on
                    // these items in any other form mode do nothing here.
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
