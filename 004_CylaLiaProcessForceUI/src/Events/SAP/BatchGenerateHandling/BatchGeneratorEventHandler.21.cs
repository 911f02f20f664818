/*
 * Reacts to item events on the listed form types by calling
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations on the current form. This happens when
 * Tab is pressed with a matching modifier, or when item "1" or "1470000001" is clicked in add
 * mode. HandleEvent decides per event whether the form type is handled at all.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    #region EventHandlers
    [EnableEvent]
    [ApplyFilter(new string[] { "143", "141", "721", "1474000005", "1474000006", "1474000001" })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        #endregion
        #region OnKeyDownBefore
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Accepts either plain Ctrl or the raw modifier value 4608; any other modifier
                // combination is ignored.
                if (itemEvent.Modifiers == (BoModifiersEnum)4608 || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    // Character code 9 is Tab.
                    if (itemEvent.CharPressed == 9)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }

            }
            catch (Exception ex)
            {
                // Rethrows the original exception unchanged, so errors reach the event dispatcher.
                throw;
            }
        }
        #endregion
        #region HandleEvent

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only form types registered as keys in FormInformation are handled, even if the
                // attribute filter lets others through.
                return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        #endregion
        #region OnClickAfter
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
        #endregion
        #region OnClickBefore
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    // In any other form mode, such as update or find, no batch information is
                    // collected.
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
        #endregion
    }
}
