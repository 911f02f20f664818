using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.QualityControl
{
    // Written from their callers: the test protocol screen's initializer (TestProtocolForm.SetControlsEnabled)
    // and its data handler's load step.
    public static partial class QualityControlTools
    {
        /// <summary>
        /// Enables the frequency tab's controls, the pool tab's controls and the transaction-count
        /// controls the caller lists (each list is named "to enable" by the caller).
        /// </summary>
        public static void SetTestAndPoolParametersTabControlsEnabled(Form form, List<string> testAndPoolParametersTabControls, List<string> poolTabControls, List<string> transactionsTabControls)
        {
            foreach (var uids in new[] { testAndPoolParametersTabControls, poolTabControls, transactionsTabControls })
                foreach (string uid in uids)
                    form.Items.Item(uid).Enabled = true;
        }

        /// <summary>
        /// Disables the transactions tab's controls the caller lists (business partner, operation, work
        /// order and serial number controls); the protocol's own transaction flags enable them again
        /// (FormTools.SetControlsOnQCTestProtocolForm, the item handler's check boxes).
        /// </summary>
        public static void SetTransactionsTabControlsEnabled(Form form, List<string> transactionsTabControlsToDisable)
        {
            foreach (string uid in transactionsTabControlsToDisable)
                form.Items.Item(uid).Enabled = false;
        }

        /// <summary>
        /// Fills the frequency's "refers to" combo box with the values the QC objects store in their
        /// refers-to fields (QualityControlTestPoolTools reads them): D (document) always, B (batch) and
        /// L (lot) when the item is managed by batches. The callers' last flag (true after an item
        /// pick, false after a load) is not read: nothing in the repo tells what it changes.
        /// </summary>
        public static void SetRefersToComboBox(Form form, string comboBoxUid, string itemCode, bool afterItemPick)
        {
            ComboBox comboBox = form.Items.Item(comboBoxUid).Specific;
            UITools.ClearComboBox(comboBox);
            comboBox.ValidValues.Add("D", "Document");
            using (var rs = new CTRecordset(string.Empty))
            {
                rs.DoQuery("SELECT \"ManBtchNum\" FROM \"OITM\" WHERE \"ItemCode\" = @p0", itemCode ?? string.Empty);
                if (rs.RecordCount > 0 && (string)rs.Fields.Item("ManBtchNum").Value == "Y")
                {
                    comboBox.ValidValues.Add("B", "Batch");
                    comboBox.ValidValues.Add("L", "Lot");
                }
            }
        }
    }
}
