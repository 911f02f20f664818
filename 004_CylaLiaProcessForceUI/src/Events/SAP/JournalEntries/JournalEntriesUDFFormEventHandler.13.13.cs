/*
 * Responds to item events on form type "-392": after validation it asks the UDF form controller
 * for chosen values, allocates additional costs from them and reloads the costs matrix, and before
 * validation it may lock the currency-code item.
 */
using CylaLia.ProcessForce.AllocationToRows;
using CylaLia.ProcessForce.UDFForms.JournalEntries;
using CylaLia.ProcessForce.VersionDependent;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The same "-392" string is checked in HandleEvent, so both must change together.
    /// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            JournalEntriesUDFFormController controller = new JournalEntriesUDFFormController(FormUID);
            var cfrValues = controller.Initialize();
            SetMatrixData(cfrValues, FormUID);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The currency-code item is disabled only when local-currency integration is on;
            // otherwise its state is left untouched.
            if (SAPWrapper.ProcessForceIntegrateWithLocalCurrency)
            {
                EnableDisableUDFFormItem(UDFForms.JournalEntries.Constants.JournalEntriesCurrencyCodes.FormItemUID, false);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("-392");
        }
        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
            var manager = new AllocationManager(cflValues);
            var matrixValues = manager.AllocateAdditionalCosts();

            var matrixController = new AdditioanalCostsMatrixController(matrixValues, formUID);
            // The matrix is cleaned before the allocated values are loaded into it.
            matrixController.Clean();
            matrixController.LoadMatrixValues();
        }
        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            // Sets the Enabled property of the item looked up by UID; this handler only ever
            // passes false.
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
