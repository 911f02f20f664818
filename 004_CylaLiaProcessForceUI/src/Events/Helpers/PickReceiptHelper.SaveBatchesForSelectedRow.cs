/*
 * Copies the batch rows a user entered for one grid row of a pick receipt form into the
 * picked-item lines of the document object held for that form. It then writes the total batch
 * quantity back to that grid row. The grid row's LineNum selects the matching required item. Each
 * batch row then either creates a picked line (its LineNum is -1) or updates the picked line whose
 * U_LineNum it carries. New lines have their line number written back into the batch table, and
 * dates or statuses missing on a new line come from the batch number generator's settings for the
 * item.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.SystemInitializerBridge.ConfigSpcific;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Logging;
using CylaLia.ProcessForce.API.Documents._Other_.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Documents.RGR;
using CylaLia.ProcessForce.API.Generators;
using System;
using System.Data;
using System.Text;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    partial class PickReceiptHelper
    {
        /// <summary>
        /// selectedRow is a row index into the dtPickItms table. A batch row with no batch number
        /// or no quantity throws with a translated message. Lines already changed for earlier batch
        /// rows stay changed on the document object.
        /// </summary>
        public static void SaveBatchesForSelectedRow(SAPbouiCOM.Form frm, int selectedRow)
        {
            // In OK mode the method writes nothing, not even CreatedQty on the grid.
            if (frm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) return;
            SAPbouiCOM.DataTable GridDataTable = frm.DataSources.DataTables.Item("dtPickItms");
            SAPbouiCOM.DataTable BatchDataTable = frm.DataSources.DataTables.Item("dtBatches");

            int lineNumber = GridDataTable.GetValue("LineNum", selectedRow);

            // The document object held for this form under "pOrderUdo" is changed in place.
            // Nothing here saves it to the database.
            IPickReceipt prodOrder = FormDataHolder.GetResource(frm.UniqueID,"pOrderUdo");
           var createdQty = 0.0;
            foreach (var row in prodOrder.RequiredItems)
            {
                // Only the first required item with a non-empty item code and a U_LineNum equal to
                // the grid row's LineNum is handled, because the break at the end of the loop body
                // ends the loop after it.
                if (string.IsNullOrEmpty(row.U_ItemCode) || row.U_LineNum != lineNumber)
                    continue;
                for (int i = 0; i < BatchDataTable.Rows.Count; i++)
                {
                    string batchNumber = BatchDataTable.GetValue("Batch", i);
                    double batchQuantity = BatchDataTable.GetValue("BatchQty", i);

                    string batchVendorSerial = BatchDataTable.GetValue("Attr1", i);
                    string batchVendorBatchNumber = BatchDataTable.GetValue("Attr2", i);
                    string batchNotes = BatchDataTable.GetValue("Details", i);
                    var batchExpDate = BatchDataTable.GetValue("ExpDate", i);
                    string location = BatchDataTable.GetValue("Location", i);
                    var batchMnfDate = BatchDataTable.GetValue("ManDate", i);
                    var batchNzcDate = BatchDataTable.GetValue("RecDate", i);
                    var batchWExpDate = BatchDataTable.GetValue("WExpDat", i);
                    var batchConDate = BatchDataTable.GetValue("ConsDat", i);
                    var batchWConDate = BatchDataTable.GetValue("WConsDat", i);
                    var batchInspDate = BatchDataTable.GetValue("InspDat", i);
                    var batchLInspDate = BatchDataTable.GetValue("LInspDat", i);
                    var batchNInspDate = BatchDataTable.GetValue("NInspDat", i);
                    var batchStatus = BatchDataTable.GetValue("Status", i);
                    var vendorBatchNumber = BatchDataTable.GetValue("SuppBatch", i);
                    var qcStatus = BatchDataTable.GetValue("QCStatus", i);
                    var remarks = BatchDataTable.GetValue("Remarks", i);
                    var bestBeforeDate = BatchDataTable.GetValue("BestBefDate", i);
                    var origin = BatchDataTable.GetValue("Origin", i);
                    var revision = BatchDataTable.GetValue("RevCode", i);
                    // A row is skipped only when it is the last row and has both an empty batch
                    // and a zero quantity. With three rows, a blank row 2 is ignored, while a
                    // blank row 1 goes on and throws FillBatchColumn.
                    if ((!string.IsNullOrEmpty(batchNumber)) || batchQuantity != 0 || i != BatchDataTable.Rows.Count - 1)
                    {
                        if (string.IsNullOrEmpty(batchNumber))
                            throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FillBatchColumn"));
                        if (batchQuantity == 0)
                            throw new Exception(CylaLia.Core.Translations.Translation.GetTranslatedMessage("FillQuantityColumn"));
                        int lineNum = BatchDataTable.GetValue("LineNum", i);
                        // LineNum -1 marks a batch row that has no picked line yet.
                        if (lineNum == -1)
                        {
                            // The last picked line is reused when IsRowFilled reports it empty;
                            // otherwise a new line is added before filling.
                            prodOrder.PickedItems.SetCurrentLine(prodOrder.PickedItems.Count - 1);
                            if ((prodOrder.PickedItems as PickReceiptPickedItems).IsRowFilled())
                                prodOrder.PickedItems.Add();
                            prodOrder.PickedItems.U_BnDistNumber = batchNumber;
                            prodOrder.PickedItems.U_ItemCode = row.U_ItemCode;
                            prodOrder.PickedItems.U_Revision = row.U_RevisionCode;
                            prodOrder.PickedItems.U_Quantity = batchQuantity;
                            prodOrder.PickedItems.U_Receipted = "N";
                            prodOrder.PickedItems.U_SupNumber = vendorBatchNumber;
                            // Each user field is filled from the batch column of the same name. A
                            // missing column or a failed assignment is ignored, and the field
                            // keeps its prior value.
                            foreach (var userFieldName in prodOrder.PickedItems.UDFItems.getUDFNames())
                            {
                                try
                                {
                                    prodOrder.PickedItems.UDFItems.Item(userFieldName).Value = BatchDataTable.GetValue(userFieldName, i);
                                }
                                catch { }
                            }

                            prodOrder.PickedItems.U_BnLotNumber = batchVendorBatchNumber;
                            prodOrder.PickedItems.U_BnMnfSerial = batchVendorSerial;
                            prodOrder.PickedItems.U_BnNotes = batchNotes;
                            prodOrder.PickedItems.U_Location = location;
                            // Generator settings are fetched only when any of the nine dates is
                            // not a DateTime or either status is empty. When all are present, an
                            // empty results object is used, and none of its values is read below.
                            var batchGenerator = ((!(batchExpDate is DateTime) || !(batchMnfDate is DateTime) || !(batchNzcDate is DateTime) || !(batchWExpDate is DateTime) || !(batchConDate is DateTime) || !(batchWConDate is DateTime) || !(batchInspDate is DateTime) || !(batchLInspDate is DateTime) || !(batchNInspDate is DateTime) ) || string.IsNullOrEmpty(batchStatus) || string.IsNullOrEmpty(qcStatus)) ? BatchNumberGenerator.GetBatchSettings("", row.U_ItemCode, row.U_Classification, false, row.U_BaseEntry, row.DocEntry) : new BatchNumberGeneratedResults();

                            // Each date takes the row's value when it is a DateTime and the
                            // generator's otherwise. For example, a row with only ExpDate filled
                            // keeps that expiry date and takes the other eight dates from the
                            // item's batch settings.
                            prodOrder.PickedItems.U_BnExpDate = (DateTime)(batchExpDate is DateTime ? batchExpDate : batchGenerator.ExpiryDate);
                            prodOrder.PickedItems.U_BnMnfDate = (DateTime)(batchMnfDate is DateTime ? batchMnfDate : batchGenerator.ManufacturingDate);
                            prodOrder.PickedItems.U_BnInDate = (DateTime)(batchNzcDate is DateTime ? batchNzcDate : batchGenerator.AdmissionDate);
                            prodOrder.PickedItems.U_BnWExpDate = (DateTime)(batchWExpDate is DateTime ? batchWExpDate : batchGenerator.WarningExpiryDate);
                            prodOrder.PickedItems.U_BnConsDate = (DateTime)(batchConDate is DateTime ? batchConDate : batchGenerator.ConsumeDate);
                            prodOrder.PickedItems.U_BnWConsDate = (DateTime)(batchWConDate is DateTime ? batchWConDate : batchGenerator.WarningConsumeDate);
                            prodOrder.PickedItems.U_BnInspDate = (DateTime)(batchInspDate is DateTime ? batchInspDate : batchGenerator.InspectionDate);
                            prodOrder.PickedItems.U_BnLInspDate = (DateTime)(batchLInspDate is DateTime ? batchLInspDate : batchGenerator.LastInspectionDate);
                            prodOrder.PickedItems.U_BnNInspDate = (DateTime)(batchNInspDate is DateTime ? batchNInspDate : batchGenerator.NextInspectionDate);
                            // A non-empty status text is converted to a code. An empty one falls
                            // back to the generator's status, and the QC status on the next line
                            // follows the same rule.
                            prodOrder.PickedItems.U_BnStatus = !string.IsNullOrEmpty(batchStatus) ? BatchStatusConverter.ConvertToCode(BatchDataTable.GetValue("Status", i)) : batchGenerator.Status;
                            prodOrder.PickedItems.U_BnQCStatus = !string.IsNullOrEmpty(qcStatus) ? QCStatusConverter.Convert(BatchDataTable.GetValue("QCStatus", i)) : batchGenerator.QCStatus;
                            prodOrder.PickedItems.U_Remarks= remarks;
                            // The best-before date is written only when the row holds a date;
                            // otherwise the line's value is not touched.
                            if (bestBeforeDate is DateTime)
                                prodOrder.PickedItems.U_BestBefDate = ((DateTime)BatchDataTable.GetValue("BestBefDate", i));
                            prodOrder.PickedItems.U_Origin = origin;
                            // U_ReqItmLn ties the picked line to the required item's line number.
                            prodOrder.PickedItems.U_ReqItmLn = row.U_LineNum;
                            // The new line's number is written back into the batch row, so a later
                            // call with the same batch rows takes the update branch instead of
                            // adding the line again.
                            BatchDataTable.SetValue("LineNum", i, prodOrder.PickedItems.U_LineNum);
                            createdQty += batchQuantity;
                            // Add is called once the line is filled, so the filling on the next
                            // new row starts after it.
                            prodOrder.PickedItems.Add();
                        }
                        else
                        {
                            // This positions the picked items on the line whose U_LineNum equals
                            // the batch row's LineNum.
                            for (int j = 0; j < prodOrder.PickedItems.Count; j++)
                            {
                                prodOrder.PickedItems.SetCurrentLine(j);
                                if (prodOrder.PickedItems.U_LineNum == lineNum)
                                {
                                    break;
                                }
                            }
                            // A line whose U_Receipted is "Y" is left unchanged, and its batch
                            // quantity is not added to createdQty.
                            if (prodOrder.PickedItems.U_Receipted != "Y")
                            {
                                prodOrder.PickedItems.U_BnDistNumber = batchNumber;
                                prodOrder.PickedItems.U_ItemCode = row.U_ItemCode;
                                prodOrder.PickedItems.U_Revision = row.U_RevisionCode;
                                prodOrder.PickedItems.U_Quantity = batchQuantity;
                                prodOrder.PickedItems.U_SupNumber = vendorBatchNumber;

                                // On an existing line each date is replaced only when the row
                                // holds a DateTime; otherwise the stored date stays. No generator
                                // defaults are used in this branch.
                                if (batchExpDate is DateTime)
                                    prodOrder.PickedItems.U_BnExpDate = batchExpDate;

                                if (batchNzcDate is DateTime)
                                    prodOrder.PickedItems.U_BnInDate = batchNzcDate;

                                prodOrder.PickedItems.U_BnLotNumber = batchVendorBatchNumber;

                                if (batchMnfDate is DateTime)
                                    prodOrder.PickedItems.U_BnMnfDate = batchMnfDate;

                                prodOrder.PickedItems.U_BnMnfSerial = batchVendorSerial;
                                prodOrder.PickedItems.U_BnNotes = batchNotes;
                                prodOrder.PickedItems.U_Location = location;

                                if (batchWExpDate is DateTime)
                                    prodOrder.PickedItems.U_BnWExpDate = batchWExpDate;

                                if (batchConDate is DateTime)
                                    prodOrder.PickedItems.U_BnConsDate = batchConDate;

                                if (batchWConDate is DateTime)
                                    prodOrder.PickedItems.U_BnWConsDate = batchWConDate;

                                if (batchInspDate is DateTime)
                                    prodOrder.PickedItems.U_BnInspDate = batchInspDate;

                                if (batchLInspDate is DateTime)
                                    prodOrder.PickedItems.U_BnLInspDate = batchLInspDate;

                                if (batchNInspDate is DateTime)
                                    prodOrder.PickedItems.U_BnNInspDate = batchNInspDate;

                                // Unlike the new-line branch, status and QC status are always
                                // converted from the row, even when the row's text is empty.
                                prodOrder.PickedItems.U_BnStatus = BatchStatusConverter.ConvertToCode(BatchDataTable.GetValue("Status", i));
                                prodOrder.PickedItems.U_BnQCStatus = QCStatusConverter.Convert(BatchDataTable.GetValue("QCStatus", i));
                                prodOrder.PickedItems.U_Remarks = remarks;
                                if (bestBeforeDate is DateTime)
                                    prodOrder.PickedItems.U_BestBefDate = ((DateTime)BatchDataTable.GetValue("BestBefDate", i));
                                prodOrder.PickedItems.U_Origin = origin;
                                // This overwrites the revision set from the required item a few
                                // lines above with the row's RevCode column.
                                prodOrder.PickedItems.U_Revision = revision;
                                foreach (var userFieldName in prodOrder.PickedItems.UDFItems.getUDFNames())
                                {
                                    try
                                    {
                                        prodOrder.PickedItems.UDFItems.Item(userFieldName).Value = BatchDataTable.GetValue(userFieldName, i);
                                    }
                                    catch { }
                                }
                            
                                // Batch quantities of updated lines are summed here, as are those
                                // of new lines above. For example, two lines of 5 and 3 give 8.
                                createdQty += batchQuantity;
                            }
                        }
                       
                    }
                }
                // This break stops the loop after the first matching required item, so a later
                // required item with the same line number gets no picked lines.
                break;
            }
            // The grid row receives the sum collected above, which is 0.0 when no line was added
            // or updated or no required item matched.
            GridDataTable.SetValue("CreatedQty", selectedRow,createdQty);

        }

    }
}
