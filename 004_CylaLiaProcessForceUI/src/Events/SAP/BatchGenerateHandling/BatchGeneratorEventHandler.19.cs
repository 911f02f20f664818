/*
 * Reads batch information for the current form when a user presses Ctrl+Tab (or Tab with modifier
 * value 4608), or clicks item "1" or "1470000001" in add mode. HandleEvent limits this to forms
 * whose FormTypeEx is a key of BatchGeneratorContextNenuInitializer.FormInformation.
 */
using CylaLia.Core.UI.Events;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    using Core.UI.Attributes;

    [EnableEvent]
    [ApplyFilter(
        "143"
        , "141"
        , "721"
        , "1474000005"
        , "1474000006"
        , "1474000001"
    )]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only these two modifier values qualify, so a plain Tab press does nothing here.
                if (itemEvent.Modifiers == (SAPbouiCOM.BoModifiersEnum)4608 || itemEvent.Modifiers == SAPbouiCOM.BoModifiersEnum.mt_CTRL)
                {
                    if (itemEvent.CharPressed == 9) // TAB
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Accepts the event only when the form type is a key in FormInformation; any other form
        /// type returns false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // No batch logic runs after a click; the base handler does all the work.
                base.OnClickAfter(FormUID, ref itemEvent);
            }
            catch (System.Exception e)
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
                    // Runs in the Before phase so batch data is collected before the button's own
                    // action; in other form modes the click passes through untouched.
                    if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
