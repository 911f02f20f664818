/*
 * Gathers batch information on listed forms either from a keyboard shortcut or just before a click
 * on one of two items in add mode. Both paths call
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations with the current form, and HandleEvent
 * first screens events by form type.
 */
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using SAPbouiCOM;

using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Matches Ctrl+Tab and Ctrl+Shift+Tab only; any other modifier set on Tab is ignored.
            if ((itemEvent.Modifiers == (BoModifiersEnum.mt_CTRL | BoModifiersEnum.mt_SHIFT) || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                && (itemEvent.CharPressed == '\t'))
            {
                BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events go on only for form types registered as keys in FormInformation.
            return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Adds nothing beyond the base behaviour.
            base.OnClickAfter(FormUID, ref itemEvent);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the click, and only in add mode.
            if ((itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
            }
        }
    }
}
