/*
 * Collects batch information for the current form through
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations. HandleEvent admits an event only when
 * its form type is a key in BatchGeneratorContextNenuInitializer.FormInformation. Two triggers
 * then pass the form on: a key-down with Ctrl or Ctrl+Alt and character code 9, or a click on item
 * "1" or "1470000001" while the form is in add mode. Both run in the before phase, ahead of the
 * form's own handling.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter("143", "141", "721", "1474000005", "1474000006", "1474000001")]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        #region Event Implementation
        #region KeyDown
        [LogVerbose]
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Modifiers are compared for exact equality, so adding Shift to either combination
            // does not trigger.
            if (itemEvent.Modifiers == (BoModifiersEnum.mt_ALT | BoModifiersEnum.mt_CTRL) ||
                itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
            {
                if (itemEvent.CharPressed == 9)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }
       
        #endregion


        #region Menu
        [LogVerbose]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // A form type must pass both the ApplyFilter list and this dictionary lookup to reach
            // the handlers below.
            var isValidForm = BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);

            return isValidForm;
        }
        #endregion

        #region Click
        [LogVerbose]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }
        [LogVerbose]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            //add mode
            if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
            {
                // Clicks in any other mode leave the form untouched here.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
        }
        #endregion
        #endregion
    }
}
