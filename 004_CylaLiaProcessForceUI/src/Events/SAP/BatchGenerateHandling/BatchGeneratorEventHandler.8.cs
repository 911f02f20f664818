/*
 * Collects batch information for a set of SAP Business One form types by calling
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations on the current form. HandleEvent narrows
 * the forms to those whose FormTypeEx is a key in
 * BatchGeneratorContextNenuInitializer.FormInformation. The call runs on a key press with certain
 * modifiers and character, and on a click of item "1" or "1470000001" while the form is in add
 * mode.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [EnableEvent()]
    [ApplyFilter(new string[] { "143",
                                "141",
                                "721",
                                "1474000005",
                                "1474000006",
                                "1474000001"
                                })]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both the raw modifier value 4608 and plain Ctrl are accepted, and any other
                // modifier combination is ignored even with the same character.
                if (itemEvent.Modifiers == (BoModifiersEnum)4608 ||
                    itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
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
                // A FormTypeEx that is not a key in FormInformation yields false.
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
                if (itemEvent.ItemUID == "1" ||
                    itemEvent.ItemUID == "1470000001")
                {
                    // Clicks on these items in any mode other than add pass through without
                    // collecting batch information.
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
