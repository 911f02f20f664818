/*
 * Turns presses on the batch trace detail form's link buttons and "Docs" grid link cells into
 * opened master data or document forms. Button presses read the item code and batch from user data
 * sources, look up a table code through ItemUtils, and open a master data form only when that code
 * is non-empty. Grid link presses map the clicked row to a "Docs" data table row, read the
 * document type and entry there, and open the matching form. Every handled press suppresses the
 * default action with SetBubbleEvent(false), and HandleEvent limits handling to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.Details
{
    /// <summary>
    /// The handler is bound to form type "DORBEFEN_BTDt"; HandleEvent applies the same check per
    /// event.
    /// </summary>
    [EnableEvent("DORBEFEN_BTDt")]
    class BatchTraceHistoryEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Button "1" closes the form and returns at once, so none of the link checks below
                // run for it.
                if (itemEvent.ItemUID == "1") { itemEvent.CurrentForm.Close(); return; }
                // Lookup errors are shown to the user rather than rethrown, and the finally block
                // cancels the default action even when the code is empty or the lookup fails.
                if (itemEvent.ItemUID == "ItmCodLnk")
                {
                    try
                    {
                        string itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItemCode").ValueEx;
                        string tableId = GetItemDetailsTableId(itemCode);
                        if (!string.IsNullOrEmpty(tableId))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_1"
                                , tableId
                                , ObjectTypes.ItemDetails
                                , false);
                        }
                    }
                    catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                    finally { SetBubbleEvent(false); }
                }
                // Needs both the item code and the batch; if either is empty, GetBatchTableId
                // returns "" and no form opens.
                if (itemEvent.ItemUID == "BatchLnk")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;
                        string itemCode = form.DataSources.UserDataSources.Item("ItemCode").ValueEx;
                        string batch = form.DataSources.UserDataSources.Item("Batch").ValueEx;
                        string tableId = GetBatchTableId(itemCode, batch);
                        if (!string.IsNullOrEmpty(tableId))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_85"
                                , tableId
                                , ObjectTypes.BatchDataChange
                                , false);
                        }
                    }
                    catch (Exception ex) { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
                    finally { SetBubbleEvent(false); }
                }
            }
            catch (Exception)
            {
                // Errors raised outside the inner try blocks reach the caller unchanged.
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Docs")
                {
                    var form = itemEvent.CurrentForm;
                    if (itemEvent.ColUID == "DocEntry")
                    {
                        // The event row is 1-based and the data table is 0-based, so grid row 1
                        // reads data table row 0.
                        string docType = GetDocumentType(form, itemEvent.Row - 1);
                        string docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(docType) && !string.IsNullOrEmpty(docEntry))
                        {
                            // "QC" opens the custom quality control form; any other type is parsed
                            // as an integer form object type, and a non-numeric type throws
                            // FormatException, which the outer catch rethrows.
                            if (docType == "QC")
                            {
                                FormOpener.OpenDocumentForm("DORBEFEN_OQCT", docEntry, ObjectTypes.OQCT);
                            }
                            else
                            {
                                ConnectionHolder.Application.OpenForm((BoFormObjectEnum)(int.Parse(docType)), "", docEntry);
                            }
                        }
                        // Runs whether or not a form opened, so the grid's default link action
                        // never runs for this column.
                        SetBubbleEvent(false);
                        return;
                    }
                    // Production order log entries open the log form directly by entry; no
                    // document type is read.
                    if (itemEvent.ColUID == "CpDocEntry")
                    {
                        string docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(docEntry))
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_CPL", docEntry, ObjectTypes.CreateProductionOrderLog);
                        }
                        SetBubbleEvent(false);
                        return;
                    }
                    // Material consumption entries open the same way, from their own column of the
                    // "Docs" table.
                    if (itemEvent.ColUID == "MrDocEntry")
                    {
                        string docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);
                        if (!string.IsNullOrEmpty(docEntry))
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.MaterialConsumption);
                        }
                        SetBubbleEvent(false);
                        return;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Returns true only when the event's form type matches the one in the class attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                bool result = itemEvent.FormTypeEx == "DORBEFEN_BTDt";
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetDocumentType(Form form, int rowNo)
        {
            var dt = form.DataSources.DataTables.Item("Docs");
            // Rows outside the table yield "", which makes the caller skip opening a form.
            if (rowNo >= 0 && rowNo < dt.Rows.Count)
            {
                return (string)dt.GetValue("DocType", rowNo).ToString();
            }
            return "";
        }

        private string GetDocumentId(Form form, string colId, int rowNo)
        {
            var dt = form.DataSources.DataTables.Item("Docs");
            if (rowNo >= 0 && rowNo < dt.Rows.Count)
            {
                // Only these three column ids are read; any other id falls through and yields "".
                switch (colId)
                {
                    case "DocEntry":
                        return (string)dt.GetValue("DocEntry", rowNo).ToString();
                    case "CpDocEntry":
                        return (string)dt.GetValue("CpDocEntry", rowNo).ToString();
                    case "MrDocEntry":
                        return (string)dt.GetValue("MrDocEntry", rowNo).ToString();
                }
            }
            return "";
        }

        private string GetItemDetailsTableId(string itemCode)
        {
            // An empty item code returns "" without calling the lookup.
            if (string.IsNullOrEmpty(itemCode)) { return ""; }
            return ItemUtils.ItemDetails.GetItemDetailCode("", itemCode);
        }

        private string GetBatchTableId(string itemCode, string batch)
        {
            // Returns "" without a lookup when either the item code or the batch is empty.
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(batch)) { return ""; }
            return ItemUtils.GetAdditionalBatchDetailsTableCode("", itemCode, batch);
        }
    }
}
