/*
 * Collects batch information for the filtered form types, either on Tab pressed with Ctrl (or
 * modifier value 4608) or on a click of item "1" or "1470000001" while the form is in add mode.
 * Both paths call BatchGeneratorMenuEventHandler.ObtainBatchInformations with the current form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.ValidationMessages;
using SAPbouiCOM;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.BPWrapper.Interfaces;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter(new[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    [Log]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {

        [Log]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Either modifier value qualifies, but only together with a Tab character.
                if (itemEvent.Modifiers == (BoModifiersEnum)4608 || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == '\t')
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

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The event is accepted only when its form type is a key of FormInformation.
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
                // In any other mode, clicking these items does nothing here.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }
    }

}
