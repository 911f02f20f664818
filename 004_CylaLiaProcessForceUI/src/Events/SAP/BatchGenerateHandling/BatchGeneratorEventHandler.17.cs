/*
 * Runs batch-information collection on certain SAP Business One forms. It calls
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations on the current form when Ctrl+Tab is
 * pressed, or when item "1" or "1470000001" is clicked in add mode. HandleEvent limits handling to
 * form types that are keys of BatchGeneratorContextNenuInitializer.FormInformation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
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
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Equality comparison, so only exactly Ctrl or exactly Ctrl+Shift match; Ctrl+Alt,
                // for example, does not.
                if (itemEvent.Modifiers == (BoModifiersEnum.mt_SHIFT | BoModifiersEnum.mt_CTRL) || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == 9) // CTRL + TAB
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        // Adds nothing beyond the base behaviour.
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnClickAfter(FormUID, ref itemEvent);
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    // Checked before the click is processed, so collection happens only while the
                    // form is still adding; in find, update or ok modes the click passes
                    // untouched.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;

            try
            {
                // True only when the form's FormTypeEx string is a key of that dictionary.
                result = BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
