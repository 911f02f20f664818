/*
 * Collects batch information for a form in two cases. The first is a key press with character code
 * 9 while the modifiers equal either the combination named AltKeyModifiers or Ctrl alone. The
 * second is a click on item "1" or "1470000001" while the form is in add mode. Both paths pass the
 * current form to BatchGeneratorMenuEventHandler.ObtainBatchInformations.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent()]
    [ApplyFilter(new[] {"143", "141", "721", "1474000005", "1474000006", "1474000001"})]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        private const SAPbouiCOM.BoModifiersEnum AltKeyModifiers = (SAPbouiCOM.BoModifiersEnum)4608;

        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The modifiers must match exactly, so a combination carrying any extra modifier bit
            // fails both equality tests and nothing happens.
            if (itemEvent.Modifiers == AltKeyModifiers
                || itemEvent.Modifiers == SAPbouiCOM.BoModifiersEnum.mt_CTRL)
            {
                if (itemEvent.CharPressed == 9)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);

                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Beyond the ApplyFilter list, a form is only handled when its FormTypeEx string is a
            // key of FormInformation; other forms are skipped.
            return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
            {
                // In any other mode the click proceeds without collecting batch information.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }

    }
}
