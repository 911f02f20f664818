/*
 * Gathers batch information on certain SAP Business One forms before they act. The filter
 * attributes limit this item event handler to six form types, and HandleEvent further limits it to
 * form types listed in FormInformation. It calls ObtainBatchInformations on the current form in
 * two cases: a key press with character code 9 under Ctrl or Ctrl+Shift, or a click on item "1" or
 * "1470000001" while the form is in add mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Utility;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent]
    [ApplyFilter("143", "141", "721", "1474000005", "1474000006", "1474000001")]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only these two exact modifier combinations pass, so Ctrl with Alt, for example,
                // compares unequal and is ignored.
                if ((itemEvent.Modifiers == (BoModifiersEnum.mt_SHIFT | BoModifiersEnum.mt_CTRL) || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL) )
                {
                    if (itemEvent.CharPressed == 9)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // A form type must match one of the FormInformation keys exactly.
                return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Keeps only the base click behaviour.
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // In any mode other than add, a click on these items passes through without
                // gathering batch information.
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
