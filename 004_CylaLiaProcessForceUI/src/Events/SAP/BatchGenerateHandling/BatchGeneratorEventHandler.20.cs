/*
 * Handles item events on the filtered forms, further limited by HandleEvent to form types that are
 * keys of BatchGeneratorContextNenuInitializer.FormInformation. It passes the current form to
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations in two cases: character 9 typed with a
 * matching modifier, or a click on item "1" or "1470000001" in add mode. Both run in the Before
 * phase.
 */
#pragma warning disable
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI;
namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent()]
    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Equals compares the whole modifier value, so only exactly 4608 or Ctrl alone
            // qualifies, not Ctrl combined with other keys.
            if (itemEvent.Modifiers.Equals((BoModifiersEnum)4608) || itemEvent.Modifiers.Equals(BoModifiersEnum.mt_CTRL))
            {
                // Character code 9 is the tab character.
                if (itemEvent.CharPressed == 9)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // FormTypeEx must match a registered key exactly.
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
                // Only add mode triggers the call, so clicking these items on an existing document
                // does nothing here.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }
    }

}
