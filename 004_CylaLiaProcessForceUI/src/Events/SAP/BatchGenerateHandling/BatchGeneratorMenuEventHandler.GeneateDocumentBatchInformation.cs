/*
 * Collects one BatchGenerateItem for each matrix row whose item has manage type "B", holding the
 * row index, item code, quantity and revision data. The matrix UID and the item-code and quantity
 * column UIDs all come from BatchGeneratorContextNenuInitializer.FormInformation keyed by the
 * form's TypeEx, so the form type needs an entry there.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.Converters;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Returns an empty list when the matrix has no rows or no row qualifies.
        /// </summary>
        List<BatchGenerateItem> GeneateDocumentBatchInformation(Form frm)
        {
            List<BatchGenerateItem> docsBatchInfo = new List<BatchGenerateItem>();

            var specificItem = BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item2;
           
            Matrix itemsGrid = (Matrix)frm.Items.Item(specificItem).Specific;
            // The loop index is zero-based while GetCellSpecific rows are one-based, hence
            // currentRow + 1 in every cell read.
            for (int currentRow = 0; currentRow < itemsGrid.RowCount; currentRow++)
            {
                string itemCode = (itemsGrid.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item3, currentRow + 1)).Value.Trim();

                // For form type "141", a row with a non-empty value in column "44" and "20" in
                // column "43" is skipped before any item lookup.
                if (frm.TypeEx == "141")
                {
                    string baseReference = (itemsGrid.GetCellSpecific("44", currentRow + 1)).Value.Trim();
                    var baseType = (itemsGrid.GetCellSpecific("43", currentRow + 1)).Value.Trim();

                    if (!String.IsNullOrEmpty(baseReference) && baseType == "20")
                        continue;

                }

                // Rows with a blank item code are skipped without calling ItemUtils.
                if (!string.IsNullOrEmpty(itemCode) && ItemUtils.GetItemManageType(string.Empty, itemCode) == "B")
                {
                    // The quantity text comes from the column given by Item4 and is converted by
                    // DoubleConverter.
                    double quantity = DoubleConverter.Converter.Convert((itemsGrid.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item4, currentRow + 1)).Value.Trim());
                    string defaultRevisionDescription = "";
                    string docLineRevision = string.Empty;
                    string revisionDscRiption = string.Empty;
                    string classification = string.Empty;
                    // Form type "1474000005" reads no revision columns: its revision and
                    // description come from GetDefaultRevision, and its classification stays
                    // empty.
                    if (frm.TypeEx != "1474000005")
                    {
                        classification = (itemsGrid.GetCellSpecific("U_Classification", currentRow + 1)).Value.Trim();
                        docLineRevision = (itemsGrid.GetCellSpecific("U_Revision", currentRow + 1)).Value.Trim();
                        revisionDscRiption = (itemsGrid.GetCellSpecific("U_RevisionName", currentRow + 1)).Value.Trim();
                    }
                    else
                    {
                        docLineRevision = GetDefaultRevision(itemCode, out defaultRevisionDescription);
                        revisionDscRiption = defaultRevisionDescription;
                    }
                    // DocLine keeps the zero-based row index, so matrix row 1 gives DocLine 0.
                    int docLine = currentRow;
                    BatchGenerateItem batchGenerateItem = new BatchGenerateItem();
                    batchGenerateItem.DocLine = docLine;
                    batchGenerateItem.ItemCode = itemCode;
                    batchGenerateItem.Classification = classification;
                    batchGenerateItem.Quantity = quantity;
                    batchGenerateItem.Revision = docLineRevision;
                    batchGenerateItem.RevisionDscRiption = revisionDscRiption;

                    docsBatchInfo.Add(batchGenerateItem);
                }
            }
            return docsBatchInfo;
        }
    }
}
