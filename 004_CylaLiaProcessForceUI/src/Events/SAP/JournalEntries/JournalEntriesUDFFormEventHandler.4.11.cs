/*
 * Handles events for form type "-392": after that form activates, it stores the current form in
 * form and passes false with three UDF item names to EnableDisableUDFFormItem, while the other
 * overridden events do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only events from form type "-392" reach the calls below.
            if (itemEvent.FormTypeEx == "-392")
            {
                // Set before the calls below, which are given only an item name and no form.
                form = itemEvent.CurrentForm;
                EnableDisableUDFFormItem("U_TransType", false);
                EnableDisableUDFFormItem("U_BaseRef", false);
                EnableDisableUDFFormItem("U_BaseJERef", false);
            }
        }


        /// <summary>
        /// This and the overrides below have empty bodies, so these events cause no action here.
        /// </summary>
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }


        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }


        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }


        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
