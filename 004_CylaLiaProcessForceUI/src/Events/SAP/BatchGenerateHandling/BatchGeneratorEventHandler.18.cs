/*
 * Runs batch information gathering on SAP Business One forms whose type is registered in
 * BatchGeneratorContextNenuInitializer.FormInformation. HandleEvent screens events by form type,
 * and the key-down and click overrides then pass the current form to
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.WinForm;
using CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling;
using SAPbouiCOM;
using System.Linq;
using System.Resources;
using SAPbouiCOM;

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
                // Modifiers must equal one of the two values exactly, so any other modifier
                // combination skips the call.
                if (itemEvent.Modifiers == (BoModifiersEnum)(4096 + 512) || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == 9)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }

                return;
            }
            catch (System.Exception ex)
            {

                // Rethrowing with a bare throw keeps the original stack trace and leaves handling
                // to the caller.
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx is a key of the FormInformation dictionary, and lets
        /// lookup errors propagate.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                var contains = BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
                return contains;
            }
            catch (System.Exception ex)
            {

                throw;
            }


        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only delegates to the base implementation, so click-after behaviour is
                // unchanged.
                base.OnClickAfter(FormUID, ref itemEvent);
                return;
            }
            catch (System.Exception ex)
            {

                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item UIDs are compared exactly, and clicks on either item are ignored unless the
                // form is in add mode.
                if ((itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001") && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                {
                    BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }

                return;
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
    }
}
