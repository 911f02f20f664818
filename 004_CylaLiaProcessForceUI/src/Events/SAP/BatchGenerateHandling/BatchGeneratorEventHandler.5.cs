/*
 * Collects batch information for SAP Business One forms of the listed types by calling
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations on the current form. HandleEvent narrows
 * handling to form types registered in BatchGeneratorContextNenuInitializer.FormInformation. A
 * Ctrl key shortcut, or a click on item "1" or "1470000001" in add mode, starts the collection.
 */
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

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
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Equality rather than a flag test, so only Ctrl alone or exactly Ctrl+Alt match;
                // Ctrl+Shift does not.
                if ((itemEvent.Modifiers == (BoModifiersEnum.mt_ALT | BoModifiersEnum.mt_CTRL)) || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == 9)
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
            try
            {
                // Returns true only when the form type is a key of FormInformation, so the filter
                // attribute alone does not decide.
                return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Adds nothing beyond the base behaviour.
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (Exception ex)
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
                    // In any other mode these clicks collect nothing.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }
    }
}
