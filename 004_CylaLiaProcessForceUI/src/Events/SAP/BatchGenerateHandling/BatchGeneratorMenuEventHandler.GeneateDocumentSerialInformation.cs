/*
 * Collects the matrix rows of the given form whose items have manage type "S" into a list for
 * batch generation. The matrix item id and the item-code and quantity column ids are looked up in
 * FormInformation by the form's TypeEx. Each qualifying row yields a BatchGenerateItem with its
 * row position, code, quantity and classification.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.Converters;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling {
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent {
        private List<BatchGenerateItem> GeneateDocumentSerialInformation(Form frm)
        {
            var r = new List<BatchGenerateItem>();

            var m = (SAPbouiCOM.Matrix)frm.Items.Item(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item2).Specific;
            // Matrix cells are addressed 1-based, so each cell read uses i + 1, while DocLine
            // keeps the zero-based i.
            for (var i = 0; i < m.RowCount; i++)
            {
                var itemCode = m.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item3, i + 1);
                string code = itemCode.Value.Trim();
                // On form type "141", a row is skipped when cell "44" is non-empty and cell "43"
                // holds "20".
                if (frm.TypeEx == "141")
                {
                    var wareHouse = m.GetCellSpecific("44", i + 1);
                    var batch = m.GetCellSpecific("43", i + 1);
                    var batchCode = batch.Value.Trim();
                    string itemManaged = wareHouse.Value.Trim();
                    if (!string.IsNullOrEmpty(itemManaged) && batchCode == "20")
                        continue;
                }
                // Rows with a blank item code are skipped before the manage-type lookup.
                if (!string.IsNullOrEmpty(code) && ItemUtils.GetItemManageType(string.Empty, code) == "S")
                {
                    var quantity = m.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item4, i + 1);
                    // The quantity text is parsed by DoubleConverter and the result is cast to
                    // double.
                    var qty = (double)DoubleConverter.Converter.Convert(quantity.Value.Trim());
                    var Classification = m.GetCellSpecific("U_Classification", i + 1);
                    string classificationCode = Classification.Value.Trim();
                    int docLine = i;
                    var batchItem = new BatchGenerateItem();
                    batchItem.DocLine = docLine;
                    batchItem.ItemCode = code;
                    batchItem.Classification = classificationCode;
                    batchItem.Quantity = qty;
                    r.Add(batchItem);
                }
            }
            // The list is empty when no row qualifies.
            return r;
        }
    }
}
