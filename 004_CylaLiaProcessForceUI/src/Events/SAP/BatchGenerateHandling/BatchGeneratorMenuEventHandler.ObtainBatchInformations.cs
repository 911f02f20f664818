/*
 * Gathers the batch-managed and serial-managed item lines of an open document form's matrix into
 * BatchGenerateItem records and stores the list in OnOpenBatchSelectorData. The form's TypeEx is
 * looked up in BatchGeneratorContextNenuInitializer.FormInformation, which supplies the matrix
 * item and the item-code and quantity columns to read. Each kept row contributes its item code,
 * quantity, document line number and the trimmed U_Classification, U_Revision and U_RevisionName
 * values. Form types missing from that map are ignored.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools.Converters;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The stored list is replaced as a whole on each call to a registered form type, so rows
        /// from an earlier call do not carry over.
        /// </summary>
        internal static void ObtainBatchInformations(Form frm)
        {
            // An unregistered form type returns without assigning, so whatever
            // OnOpenBatchSelectorData held before remains.
            if (BatchGeneratorContextNenuInitializer.FormInformation.ContainsKey(frm.TypeEx))
            {
                // In the FormInformation tuple, Item2 is the matrix item id, Item3 the item-code
                // column and Item4 the quantity column.
                var matrix = (Matrix)frm.Items.Item(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item2).Specific;
                var result = new List<BatchGenerateItem>();
                // Matrix cells are addressed by 1-based row, hence i + 1. A matrix with zero rows
                // stores an empty list.
                for (int i = 0; i < matrix.RowCount; i++)
                {
                    string itemCode = matrix.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item3, i + 1).Value.Trim();

                    // Only forms of type "141" apply this row filter.
                    if (frm.TypeEx == "141")
                    {
                        var qtyAddedDBDoc = matrix.GetCellSpecific("44", i + 1).Value;
                        var baseTypeDBDoc = matrix.GetCellSpecific("43", i + 1).Value;

                        // The row is dropped only when column "44" is non-blank and column "43"
                        // equals "20". With "44" blank, or "43" holding any other value, the row
                        // goes on to the manage-type checks.
                        if ((string.IsNullOrEmpty((string)qtyAddedDBDoc.Trim()) == false) &&
                            (baseTypeDBDoc.Trim() == "20"))
                        {
                            continue;
                        }
                    }
                    // GetItemManageType is called with an empty first argument. "B" rows take this
                    // branch, "S" rows the next one, and any other result, or a blank item code,
                    // adds nothing.
                    if (string.IsNullOrEmpty(itemCode) == false && ItemUtils.GetItemManageType(string.Empty, itemCode) == "B")
                    {
                        var qty = matrix.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item4, i + 1).Value;
                        double qt = DoubleConverter.Converter.Convert(qty.Trim());
                        var rev = string.Empty;
                        var revDesc = string.Empty;
                        var classification = string.Empty;
                        var line = 0;
                            // These two form types read the line number from the column mapped to
                            // them below. Every other form reads column "110".
                            if (frm.TypeEx == "1474000006" || frm.TypeEx == "1474000001")
                            {
                                var dictionary = new Dictionary<string, string>
                                {
                                    { "1474000006", "1470000109" },
                                    { "1474000001", "1470000015" },
                                };
                                // Both keys that reach this point are in the dictionary, so
                                // getType always resolves to a column id.
                                dictionary.TryGetValue(frm.TypeEx, out var getType);
                                line =Convert.ToInt32(matrix.GetCellSpecific(getType, i + 1).Value.Trim());
                            }
                            else
                            {
                                // If reading or converting column "110" throws, for example on
                                // non-numeric text, column "310001020" is used instead. A failure
                                // there propagates out of the method.
                                try
                                {
                                line =Convert.ToInt32(matrix.GetCellSpecific("110", i + 1).Value.Trim());
                                }
                                catch
                                {
                                line =Convert.ToInt32(matrix.GetCellSpecific("310001020", i + 1).Value.Trim());
                                }
                            }
                        
                        // The three user-defined columns are read and trimmed the same way for
                        // batch and serial lines.
                        var classificationTemp = matrix.GetCellSpecific("U_Classification", i + 1).Value;
                        rev = matrix.GetCellSpecific("U_Revision", i + 1).Value.Trim();
                        revDesc = matrix.GetCellSpecific("U_RevisionName", i + 1).Value.Trim();
                        classification = classificationTemp.Trim();
                        result.Add(new BatchGenerateItem()
                        {
                            DocLine = line,
                            ItemCode = itemCode,
                            Classification = classification,
                            Quantity = qt,
                            Revision = rev,
                            RevisionDscRiption = revDesc,
                        });
                    }
                    else if (string.IsNullOrEmpty(itemCode) == false && ItemUtils.GetItemManageType(string.Empty, itemCode) == "S")
                    {
                        // Quantity, classification and revision are read before the line number
                        // here, the reverse of the batch branch.
                        var qty = matrix.GetCellSpecific(BatchGeneratorContextNenuInitializer.FormInformation[frm.TypeEx].Item4, i + 1).Value;
                        double qt = DoubleConverter.Converter.Convert(qty.Trim());
                        var classificationTemp = matrix.GetCellSpecific("U_Classification", i + 1).Value;
                        string rev = matrix.GetCellSpecific("U_Revision", i + 1).Value.Trim();
                        string revDesc = matrix.GetCellSpecific("U_RevisionName", i + 1).Value.Trim();
                        string classification = classificationTemp.Trim();

                        var line = 0;
                            if (frm.TypeEx == "1474000006" || frm.TypeEx == "1474000001")
                            {
                                var dictionary = new Dictionary<string, string>
                                {
                                    { "1474000006", "1470000109" },
                                    { "1474000001", "1470000015" },
                                };
                                dictionary.TryGetValue(frm.TypeEx, out var getType);
                                line =Convert.ToInt32(matrix.GetCellSpecific(getType, i + 1).Value.Trim());
                            }
                            else
                            {
                                try
                                {
                                line =Convert.ToInt32(matrix.GetCellSpecific("110", i + 1).Value.Trim());
                                }
                                catch
                                {
                                line =Convert.ToInt32(matrix.GetCellSpecific("310001020", i + 1).Value.Trim());
                                }
                            }

                        result.Add(new BatchGenerateItem()
                        {
                            DocLine = line,
                            ItemCode = itemCode,
                            Classification = classification,
                            Quantity = qt,
                            Revision = rev,
                            RevisionDscRiption = revDesc,
                        });
                    }
                }

                // Assignment happens only after every row has been processed, so an exception in
                // the loop leaves the previous value in place.
                OnOpenBatchSelectorData = result;

            }
        }
    }
}
