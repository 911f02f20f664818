/*
 * Helpers for the manufacturing order context-menu handler that read recordset rows into
 * DocumentsRecord objects and check those records for backflush links. They also read the
 * company's unique serial number setting, map SDK GL methods to GLMethod values and raise series
 * flags on AdjustDocumentDetails. They share the handler's fields linkedDocuments,
 * documentsToAdjust, serialNumbers, batchNumbers, documentNumbers and uniqueSerialNo, which
 * CleanUp resets between runs.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Actions.CreateAdjustment;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ManufacOrd")]
    partial class ManufacturingOrderContextMenuEventHandler : ApplicationContextMenuEvent
    {
        #region Business
        /// <summary>
        /// Copies one row of the current recordset position into a new DocumentsRecord. The caller
        /// positions and owns the recordset.
        /// </summary>
        private DocumentsRecord GetDocumentsRecord(SAPbobsCOM.Recordset DLWBRecordSet)
        {
            DocumentsRecord documentsRecord = new DocumentsRecord();
            int inQty = 0;
            // A nonzero OutQty overrides InQty, so InQty 5 and OutQty 3 give Quantity 3. If both
            // are zero, Quantity stays 0.
            if ((int)DLWBRecordSet.Fields.Item("InQty").Value != 0)
                inQty = (int)DLWBRecordSet.Fields.Item("InQty").Value;
            if ((int)DLWBRecordSet.Fields.Item("OutQty").Value != 0)
                inQty = (int)DLWBRecordSet.Fields.Item("OutQty").Value;
            documentsRecord.OperationEntry = DLWBRecordSet.Fields.Item("U_OperEntry").Value;
            documentsRecord.OperationType = DLWBRecordSet.Fields.Item("U_OperType").Value;
            documentsRecord.OperationLine = DLWBRecordSet.Fields.Item("U_OperLine").Value;
            documentsRecord.BaseOperationEntry = DLWBRecordSet.Fields.Item("U_Entry").Value;
            documentsRecord.BaseOperationType = (string)DLWBRecordSet.Fields.Item("U_Type").Value;
            documentsRecord.BaseOperationLine = DLWBRecordSet.Fields.Item("U_BaseLine").Value;

            documentsRecord.ItemCode = DLWBRecordSet.Fields.Item("ItemCode").Value;
            documentsRecord.ItemType = DLWBRecordSet.Fields.Item("U_ItemType").Value;
            documentsRecord.ItemLine = DLWBRecordSet.Fields.Item("U_ItemLine").Value;
            documentsRecord.Quantity = inQty;
            documentsRecord.WarehouseCode = DLWBRecordSet.Fields.Item("Warehouse").Value;

            documentsRecord.AdjustOperationEntry = DLWBRecordSet.Fields.Item("U_AdjustEntry").Value;
            documentsRecord.AdjustOperationType = DLWBRecordSet.Fields.Item("U_AdjustType").Value;
            documentsRecord.AdjustOperationLine = DLWBRecordSet.Fields.Item("U_AdjustLine").Value;
            return documentsRecord;
        }

        private bool HasBackflush(int operEntry, string operType)
        {
            bool result = false;
            // Only operation type "59" can have a backflush. Any other type returns false without
            // reading linkedDocuments.
            if (operType == "59")
            {
                // linkedDocuments must be filled before this call. Matching is on
                // BaseOperationEntry alone, and the first hit ends the scan.
                foreach (DocumentsRecord documentsRecord in linkedDocuments)
                {
                    if (documentsRecord.BaseOperationEntry == operEntry)
                    {
                        result = true;
                        break;
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Gets Unique Serial Number Type
        /// </summary>
        private SAPbobsCOM.BoUniqueSerialNumber GetUniqueSerialNumType()
        {
            var CompanyService = CylaLia.Core.Connection.ConnectionHolder.Company.GetCompanyService();
            var AdminInfo = CompanyService.GetAdminInfo();
            var result = AdminInfo.UniqueSerialNo;
            // The COM objects are released right after reading, which is why the value is read
            // first. The result is an enum value, so it stays usable afterwards.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(CompanyService);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(AdminInfo);
            return result;
        }
        private void CleanUp()
        {
            // These collections become null and must be reassigned before the next run.
            // documentNumbers is only cleared, so the same instance stays in use.
            linkedDocuments = null;
            documentsToAdjust = null;
            serialNumbers = null;
            batchNumbers = null;
            documentNumbers.Clear();
            uniqueSerialNo = SAPbobsCOM.BoUniqueSerialNumber.usn_None;
        }
        private GLMethod GetGLMethod(SAPbobsCOM.BoGLMethods glMetod)
        {
            switch (glMetod)
            {
                case SAPbobsCOM.BoGLMethods.glm_WH:
                    return GLMethod.Warehouse;
                case SAPbobsCOM.BoGLMethods.glm_ItemLevel:
                    return GLMethod.ItemLevel;
                // Every other GL method, including unrecognized ones, maps to ItemGroup.
                default:
                    return GLMethod.ItemGroup;
            }
        }
        private void SetSeriesFlagForAdjustment(string documentType)
        {
            // Types "60" and "59" raise the same two production series flags, and type "30" raises
            // the journal entry flag. Other types change nothing, and no flag is ever reset to
            // false here.
            if (documentType == "60")
            {
                AdjustDocumentDetails.seriesForIssueForProduction = true;
                AdjustDocumentDetails.seriesForReceiptFromProduction = true;
            }
            else if (documentType == "59")
            {
                AdjustDocumentDetails.seriesForIssueForProduction = true;
                AdjustDocumentDetails.seriesForReceiptFromProduction = true;
            }
            else if (documentType == "30")
            {
                AdjustDocumentDetails.seriesForJournalEntries = true;
            }
        }
        #endregion

        internal sealed partial class SerialNumber
        {
        }

        internal sealed partial class BatchNumber
        {
        }
    }
}
