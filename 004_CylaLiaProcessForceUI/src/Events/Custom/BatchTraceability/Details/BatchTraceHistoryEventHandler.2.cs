/*
 * Handles link and button presses on the batch trace history detail form, identified by form type
 * "DORBEFEN_BTDt". Button presses read the item code and batch from the form's user data sources,
 * convert them to a master data key through ProcessForce item utilities, and open the item details
 * or batch form. Matrix link presses in the "Docs" grid read the clicked row from the "Docs"
 * DataTable and open the matching SAP document, quality control test, costing posted list or
 * material receipt. The private helpers return an empty string for missing input or an
 * out-of-range row, which the handlers read as "open nothing".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.Details
{
    [EnableEvent("DORBEFEN_BTDt")]
    internal class BatchTraceHistoryEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The UIDs are checked one after another rather than with else, but an event has only one
        /// ItemUID, so at most one branch runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Item "1" only closes the form. SetBubbleEvent is not called on this path.
                if (itemEvent.ItemUID == "1")
                {
                    itemEvent.CurrentForm.Close();
                }

                if (itemEvent.ItemUID == "ItmCodLnk")
                {
                    // This inner try handles its own errors: it reports the failure through
                    // ExceptionHandler instead of throwing, and the finally still calls
                    // SetBubbleEvent(false), even when no form was opened.
                    try
                    {
                        var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItemCode").ValueEx;
                        // An empty item code gives an empty key, so the form open below is
                        // skipped.
                        var tableId = GetItemDetailsTableId(itemCode);

                        if (!string.IsNullOrEmpty(tableId))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", tableId, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemDetails, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }

                if (itemEvent.ItemUID == "BatchLnk")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        var itemCode = form.DataSources.UserDataSources.Item("ItemCode").ValueEx;
                        var batch = form.DataSources.UserDataSources.Item("Batch").ValueEx;
                        // Both the item code and the batch must be present. If either is empty, no
                        // key is looked up.
                        var tableId = GetBatchTableId(itemCode, batch);

                        if (!string.IsNullOrEmpty(tableId))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_85", tableId, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemBatch, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Matrix event rows are one-based and the "Docs" DataTable is zero-based, so every lookup
        /// passes Row - 1. For example, clicked row 3 reads DataTable index 2.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Docs")
                {
                    var form = itemEvent.CurrentForm;

                    if (itemEvent.ColUID == "DocEntry")
                    {
                        // DocType holds either the literal "QC" or a numeric SAP object type. The
                        // numeric value is cast to BoFormObjectEnum below.
                        var docType = GetDocumentType(form, itemEvent.Row - 1);
                        var docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(docType) && !string.IsNullOrEmpty(docEntry))
                        {
                            if (docType == "QC")
                            {
                                CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_OQCT", docEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest);
                            }
                            else
                            {
                                // If DocType is neither "QC" nor a valid integer, int.Parse
                                // throws. The outer catch rethrows it unchanged.
                                CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm((BoFormObjectEnum)int.Parse(docType), "", docEntry);
                            }
                        }
                        // This is called whether or not a document was opened. Clicks on other
                        // columns of "Docs" leave it uncalled.
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "CpDocEntry")
                    {
                        var docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(docEntry))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_CPL", docEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.CostingPostedList);
                        }
                        SetBubbleEvent(false);
                    }
                    else if (itemEvent.ColUID == "MrDocEntry")
                    {
                        var docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(docEntry))
                        {
                            CylaLia.ProcessForce.API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, CylaLia.ProcessForce.API.Core.ObjectTypes.MaterialReceipt);
                        }
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// These overrides do no work on form load or resize.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This repeats the form type named in the EnableEvent attribute, so events from
                // other forms are ignored.
                return itemEvent.FormTypeEx == "DORBEFEN_BTDt";
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetDocumentType(Form form, int rowNo)
        {
            var docTable = form.DataSources.DataTables.Item("Docs");
            // The bounds check turns an invalid row, such as -1 from event row 0, into an empty
            // result instead of an indexing error.
            if (rowNo >= 0 && rowNo < docTable.Rows.Count)
            {
                return docTable.GetValue("DocType", rowNo).ToString();
            }
            return "";
        }

        private string GetDocumentId(Form form, string colId, int rowNo)
        {
            var docTable = form.DataSources.DataTables.Item("Docs");
            if (rowNo >= 0 && rowNo < docTable.Rows.Count)
            {
                // Each supported column reads the DataTable column of the same name. Any other
                // column ID falls through and returns "".
                switch (colId)
                {
                    case "DocEntry":
                        return docTable.GetValue("DocEntry", rowNo).ToString();

                    case "CpDocEntry":
                        return docTable.GetValue("CpDocEntry", rowNo).ToString();

                    case "MrDocEntry":
                        return docTable.GetValue("MrDocEntry", rowNo).ToString();
                }
            }
            return "";
        }

        private string GetItemDetailsTableId(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                return "";
            }

            // The empty first argument is passed through as given to GetItemDetailCode.
            return CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemDetailCode("", itemCode);
        }

        private string GetBatchTableId(string itemCode, string batch)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(batch))
            {
                return "";
            }

            // Empty item codes and batches are filtered out above. Only non-empty pairs reach the
            // batch details lookup.
            return CylaLia.ProcessForce.API.Tools.ItemUtils.GetAdditionalBatchDetailsTableCode("", itemCode, batch);
        }
    }
}
