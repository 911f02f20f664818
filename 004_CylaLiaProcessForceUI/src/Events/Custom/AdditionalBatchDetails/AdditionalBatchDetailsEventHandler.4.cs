/*
 * Intercepts link-button presses in the matrices and grids of the additional batch details form
 * before the default link runs, and opens the related record in its own form. Each branch matches
 * an item and column UID pair, so at most one branch runs per event. The branches read the target
 * key from different places: a document bean loaded from the form, a grid data table, a per-row
 * lookup, or a named form data table. Most branches cancel the default link with
 * SetBubbleEvent(false), while the TransId branch retargets the link and lets it proceed. COM
 * objects taken from the form are released in finally blocks, in reverse order of acquisition.
 */
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using SAPbobsCOM;
using dit = CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Database.UDO.Repositories;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Enums;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_AdtBtch")]
    public partial class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent.Row values in this method are one-based matrix rows, so each branch that
        /// reads a zero-based line or data table row subtracts 1. For example, clicking row 3 reads
        /// index 2.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "idtPrpMtx" && itemEvent.ColUID == "prpCodCol")
            {
                try
                {
                    // Loads the whole document from the form and then moves its Properties child
                    // collection to the clicked line, so U_PrpCode reflects that row and not the
                    // first line.
                    var document = (IAdditionalBatchDetails)API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_F_AdditionalBatchDetails);
                    ((UIUDOBean)document).LoadFromForm(itemEvent.CurrentForm);
                    ((IUDOChildBean)document.Properties).SetCurrentLine(itemEvent.Row - 1);
                    // The stored property code is passed through GetItemDetailPropertyCode before
                    // it is used as the key for the property master data form.
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_33", ItemDetails.GetItemDetailPropertyCode(string.Empty, document.Properties.U_PrpCode), ObjectTypes.UDO_F_Property);
                }
                finally
                {
                    // Runs in finally so the default link is suppressed even when loading or
                    // opening throws. There is no catch, so the exception still propagates to the
                    // caller.
                    SetBubbleEvent(false);
                }
            }

            // In this grid the column pressed decides which document opens and which hidden data
            // table column holds its key. A column with no case leaves the bubble event untouched,
            // so the default link runs.
            if (itemEvent.ItemUID == "morOrdrs")
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var item = items.Item(itemEvent.ItemUID);
                var grid = ((Grid)item.Specific);
                var dataTable = grid.DataTable;
                try
                {
                // Grid rows can differ from data table rows, so every case maps the row through
                // GetDataTableRowIndex before reading the key.
                switch (itemEvent.ColUID)
                {
                    case "DocNum":
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_OQCT", dataTable.GetValue("DocEntry", grid.GetDataTableRowIndex(itemEvent.Row)).ToString(), ObjectTypes.UDO_F_QualityTest);
                        SetBubbleEvent(false);
                        break;

                    case "CompDN":
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_CPL", dataTable.GetValue("CompDE", grid.GetDataTableRowIndex(itemEvent.Row)).ToString(), ObjectTypes.UDO_F_Complaint);
                        SetBubbleEvent(false);
                        break;

                    case "U_NcmrDN":
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_ONTR", dataTable.GetValue("U_NcmrNo", grid.GetDataTableRowIndex(itemEvent.Row)).ToString(), ObjectTypes.UDO_F_Ontr);
                        SetBubbleEvent(false);
                        break;

                    case "U_InsCode":
                        // The instruction code is trimmed before use, unlike the numeric entries
                        // in the other cases.
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_46", dataTable.GetValue("U_InsCode", grid.GetDataTableRowIndex(itemEvent.Row)).ToString().Trim(), ObjectTypes.UDO_F_Instruction);
                        SetBubbleEvent(false);
                        break;

                    case "QCPDocNum":
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_QCPool", dataTable.GetValue("QCPDocEntr", grid.GetDataTableRowIndex(itemEvent.Row)).ToString(), ObjectTypes.UDO_F_QCPool);
                        // This menu is activated only after the QC pool form has been opened, so
                        // it applies to whichever form is active at that moment.
                        Core.Connection.ConnectionHolder.Application.Menus.Item("1304").Activate();
                        SetBubbleEvent(false);
                        break;
                }
                }
                finally
                {
                    // Released innermost first: data table, grid, item, items, then form.
                    dit.Memory.ReleaseComObject(dataTable);
                    dit.Memory.ReleaseComObject(grid);
                    dit.Memory.ReleaseComObject(item);
                    dit.Memory.ReleaseComObject(items);
                    dit.Memory.ReleaseComObject(form);
                }
            }

            // This branch does not cancel the event. It rewrites the column's LinkedObject so the
            // platform's own link handling opens the document type that matches the row.
            if (itemEvent.ItemUID == "CmplsMtx" && itemEvent.ColUID == "TransId")
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var item = items.Item("CmplsMtx");
                var matrix = item.Specific as Matrix;
                var columns = matrix.Columns;
                var transIdColumn = columns.Item("TransId");

                try
                {
                    // The zero-based row is passed. An empty TransType returns early, and the
                    // finally block still releases the objects, so the link keeps whatever target
                    // it had before.
                    var transType = GetComplaintRelatedValue(form, itemEvent.Row - 1, "TransType");
                    if (string.IsNullOrEmpty(transType))
                    {
                        return;
                    }
                    var buttonColumn = transIdColumn.ExtendedObject as SAPbouiCOM.LinkedButton;

                    // Codes starting with P map to purchasing documents and codes starting with S
                    // map to sales documents. For example, "SD" maps to a delivery and "PG" to a
                    // goods receipt PO. Any other code leaves LinkedObject unchanged.
                    switch (transType)
                    {
                        case "PG":
                            buttonColumn.LinkedObject = BoLinkedObject.lf_GoodsReceiptPO;
                            break;

                        case "PP":
                            buttonColumn.LinkedObject = BoLinkedObject.lf_PurchaseOrder;
                            break;

                        case "PI":
                            buttonColumn.LinkedObject = BoLinkedObject.lf_PurchaseInvoice;
                            break;

                        case "PR":
                            buttonColumn.LinkedObject = BoLinkedObject.lf_GoodsReturns;
                            break;

                        case "SS":
                            buttonColumn.LinkedObject = BoLinkedObject.lf_Order;
                            break;

                        case "SD":
                            buttonColumn.LinkedObject = BoLinkedObject.lf_DeliveryNotes;
                            break;

                        case "SI":
                            buttonColumn.LinkedObject = BoLinkedObject.lf_Invoice;
                            break;

                        case "SR":
                            buttonColumn.LinkedObject = BoLinkedObject.lf_DeliveryNotesReturns;
                            break;
                    }
                }
                finally
                {
                    dit.Memory.ReleaseComObject(transIdColumn);
                    dit.Memory.ReleaseComObject(columns);
                    dit.Memory.ReleaseComObject(matrix);
                    dit.Memory.ReleaseComObject(item);
                    dit.Memory.ReleaseComObject(items);
                    dit.Memory.ReleaseComObject(form);
                }
            }

            // The default link is always cancelled here, but a complaint form opens only when the
            // row yields a non-empty complaint id. Only the form object is acquired, so only it is
            // released.
            if (itemEvent.ItemUID == "CmplsMtx" && itemEvent.ColUID == "CmplId")
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    var complaintId = GetComplaintRelatedValue(form, itemEvent.Row - 1, "CmplId");
                    if (!string.IsNullOrEmpty(complaintId))
                    {
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_CPL", complaintId, ObjectTypes.UDO_F_Complaint);
                    }
                }
                finally
                {
                    dit.Memory.ReleaseComObject(form);
                    SetBubbleEvent(false);
                }
            }

            if (itemEvent.ItemUID == "idtRetMtx" && itemEvent.ColUID == "retDceCol")
            {
                // Cancelled before any lookup, so a failed lookup or an unsupported type still
                // never falls through to the default link.
                SetBubbleEvent(false);
                var form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var apData = dataTables.Item("RetData");
                try
                {
                    var columnNames = apData.Columns.Count;
                    // Column names are passed through MakeNameCompatible before reading. "Dct"
                    // supplies the document type value that getDocInfo resolves, and "Dce"
                    // supplies the entry that is passed to OpenForm as the key.
                    string objInv = apData.GetValue(CylaLia.Core.UI.Tools.UITools.MakeNameCompatible("Dct"), itemEvent.Row - 1);
                    int id = apData.GetValue(CylaLia.Core.UI.Tools.UITools.MakeNameCompatible("Dce"), itemEvent.Row - 1);
                    var ret = API.Documents.AdditionalBatchDetails.AdditionalBatchDetails.DocInfo.getDocInfo(objInv);
                    // Each supported return or credit type opens its matching system form by
                    // entry. The four correction invoice types are deliberately matched and do
                    // nothing, which keeps them out of the default error.
                    switch (ret.docType)
                    {
                        case BoObjectTypes.oReturns:
                            //Returns
                            this.application.OpenForm(BoFormObjectEnum.fo_DeliveryNotesReturns, "", id.ToString());
                            break;
                        case BoObjectTypes.oCreditNotes:
                            //A/R Credit Note
                            this.application.OpenForm(BoFormObjectEnum.fo_InvoiceCreditMemo, "", id.ToString());
                            break;
                        case BoObjectTypes.oPurchaseReturns:
                            //Goods Return
                            this.application.OpenForm(BoFormObjectEnum.fo_GoodsReturns, "", id.ToString());
                            break;
                        case BoObjectTypes.oPurchaseCreditNotes:
                            //A/P Credit Note
                            this.application.OpenForm(BoFormObjectEnum.fo_PurchaseInvoiceCreditMemo, "", id.ToString());
                            break;
                        case BoObjectTypes.oCorrectionPurchaseInvoice:
                        case BoObjectTypes.oCorrectionPurchaseInvoiceReversal:
                        case BoObjectTypes.oCorrectionInvoice:
                        case BoObjectTypes.oCorrectionInvoiceReversal:
                            break;
                        default:
                            // Thrown into the catch below, so an unknown type surfaces only as a
                            // short status bar error and not as an unhandled exception.
                            throw new Exception("Invalid document type.");
                    }
                }
                catch (Exception ex)
                {
                    this.application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    dit.Memory.ReleaseComObject(apData);
                    dit.Memory.ReleaseComObject(dataTables);
                    dit.Memory.ReleaseComObject(dataSources);
                    dit.Memory.ReleaseComObject(form);
                }
            }

            // The clicked row is not consulted. The item master data form opens for the item of
            // the document loaded from the form, after its code is converted by GetItemDetailCode.
            if (itemEvent.ItemUID == "idtInvMtx" && itemEvent.ColUID == "invRvcCol")
            {
                SetBubbleEvent(false);
                var form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var dataTables = dataSources.DataTables;
                var apData = dataTables.Item("InvData");
                try
                {
                    var Document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_F_AdditionalBatchDetails) as IAdditionalBatchDetails;
                    (Document as API.Core.UIUDOBean).LoadFromForm(form);
                    var itemCode = ItemDetails.GetItemDetailCode(string.Empty, Document.U_ItemCode);
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode, ObjectTypes.oItems);
                }
                catch (Exception ex)
                {
                    // Errors from loading the document or opening the form are reported in the
                    // status bar, and the default link stays cancelled because
                    // SetBubbleEvent(false) ran at the start of this branch.
                    this.application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    dit.Memory.ReleaseComObject(apData);
                    dit.Memory.ReleaseComObject(dataTables);
                    dit.Memory.ReleaseComObject(dataSources);
                    dit.Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
