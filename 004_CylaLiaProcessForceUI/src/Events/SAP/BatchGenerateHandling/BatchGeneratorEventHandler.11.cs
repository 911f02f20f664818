/*
 * Runs before SAP handles the event on the filtered forms: a Ctrl-modified key press or a click on
 * item 1 or 1470000001 in add mode makes BatchGeneratorMenuEventHandler collect batch information
 * from the current form.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Either the combined modifier value 4608 or plain Ctrl is accepted, but only with
            // CharPressed 9.
            if ((itemEvent.Modifiers == (BoModifiersEnum)4608) || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                if (itemEvent.CharPressed == 9)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // A form type in the filter but missing from the FormInformation keys is skipped.
            return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
        }

        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }

        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Clicks on these items outside add mode do not collect batch information.
            if ((itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001") && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
            {
                BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
            }
        }
    }
}
