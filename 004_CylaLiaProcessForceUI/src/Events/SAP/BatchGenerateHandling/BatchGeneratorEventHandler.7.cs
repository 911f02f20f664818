/*
 * Gathers batch information from the open form when a matched form is in add mode and item "1" or
 * "1470000001" is clicked, or when a Ctrl key combination is pressed. Forms are accepted only if
 * their type is registered in the shared FormInformation dictionary.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter(new string[] { "143",
        "141",
        "721",
        "1474000005",
        "1474000006",
        "1474000001" })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        [Log]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Two modifier values count: plain Ctrl and the numeric value 4608. Only then is the
            // pressed character checked.
            if (itemEvent.Modifiers == (BoModifiersEnum)4608 ||
                itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
            {
                if (itemEvent.CharPressed == 9)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Gates every override here: events from form types missing as keys in FormInformation
            // are not handled.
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
            if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
            {
                // The form's mode is read before the click is processed, so collection runs only
                // while a new record is being added.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }
    }
}
