/*
 * Responds to SAP Business One item events on the form types listed in the filter attribute. When
 * Ctrl or Ctrl+Shift is held with character code 9, or when item "1" or "1470000001" is clicked
 * before the click is processed in add mode, it calls
 * BatchGeneratorMenuEventHandler.ObtainBatchInformations with the current form. HandleEvent
 * reports whether the form type is a key of BatchGeneratorContextNenuInitializer.FormInformation.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventHandling;
using CylaLia.Core.UI.Events.FormHandler;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent()]
    [global::CylaLia.Core.UI.Attributes.ApplyFilter(
        new string[] {

            "143",
            "141",
            "721",
            "1474000005",
            "1474000006",
            "1474000001"

        }
        )]
    public class BatchGeneratorEventHandler : ApplicationItemEvent
    {
        #region KeyDown
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The test is an exact equality, so only Ctrl alone or Ctrl+Shift together pass;
                // adding Alt, for example, changes the value and the key is ignored.
                if ((int)itemEvent.Modifiers == (int)BoModifiersEnum.mt_SHIFT + (int)BoModifiersEnum.mt_CTRL || itemEvent.Modifiers == BoModifiersEnum.mt_CTRL)
                    if (itemEvent.CharPressed == 9)
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
            }
            catch (Exception ex) { throw; }
        }
        #endregion

        #region Before KeyDown Component state check
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // An unregistered form type yields false; a registered one yields true.
                return BatchGeneratorContextNenuInitializer.FormInformation.Keys.Contains(itemEvent.FormTypeEx);
            }
            catch (Exception ex) { throw; }
        }
        #endregion

        #region Click
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                base.OnClickAfter(FormUID, ref itemEvent);

            }
            catch (Exception ex) { throw; }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "1" || itemEvent.ItemUID == "1470000001")
                {
                    // Clicks on these items in any other form mode do nothing here.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE)
                        BatchGeneratorMenuEventHandler.ObtainBatchInformations(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex) { throw; }
        }
        #endregion


    }
}
