/*
 * Rebuilds the batch and lot combo boxes on a QC test pool form from the form's current data. Both
 * boxes are cleared and disabled, the form is loaded into a test pool document, and U_RefersTo
 * decides which box is refilled and enabled. "B" lists batches and "L" lists distinct lot values.
 * "D" or any other value leaves both boxes empty and disabled.
 */
using System.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.Generators;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    internal class QualityControlTestPoolTools
    {
        internal static void RefreshDocumentBatchLotComboBoxes(Form form)
        {
            var batchBox = form.Items.Item("MnfBtchCmb").Specific as ComboBox;
            var lotsBox = form.Items.Item("MnfLotCmb").Specific as ComboBox;
            UITools.ClearComboBox(batchBox);
            UITools.ClearComboBox(lotsBox);

            // Disabling both boxes first means each stays disabled unless its case below turns it
            // back on.
            batchBox.Item.Enabled = false;
            lotsBox.Item.Enabled = false;

            IQualityControlTestPool t = Factory.UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.DORBEFEN_OQCCS);
            t.LoadFromForm(form);

            var qrTestDocument = t;

            // For "D" the batch/lot lookup is skipped and lotData stays null, which is harmless
            // because the "D" case never reads it. Any other value, including unknown ones, still
            // runs the lookup.
            var lotData = qrTestDocument.U_RefersTo == "D" ? null : QualityControlTools.GetBatchLotSerialData(string.Empty, qrTestDocument.U_ItemCode, qrTestDocument.U_MnfOrder, qrTestDocument.U_BatchNumber,
                QCTestDocumentsGenerator.GetDocumentPropertiesByTransactionType(qrTestDocument.U_TransType));

            switch (qrTestDocument.U_RefersTo)
            {
                case "B":
                    batchBox.Item.Enabled = true;
                    // The blank first entry lets the user pick no batch.
                    batchBox.ValidValues.Add("", "");
                    foreach (var batch in lotData.Batches)
                    {
                        batchBox.ValidValues.Add(batch, "");
                    }

                    break;
                case "L":
                    lotsBox.Item.Enabled = true;
                    lotsBox.ValidValues.Add("", "");

                    // Lots holds tuples, and only Item1 is shown. Distinct collapses repeats:
                    // (L1,x), (L1,y), (L2,z) yields L1 and L2.
                    foreach(var lot in lotData.Lots.Select(l=>l.Item1).Distinct()){
                        lotsBox.ValidValues.Add(lot, "");
                    }

                    break;
                case "D":
                    break;
            }
        }
    }
}
