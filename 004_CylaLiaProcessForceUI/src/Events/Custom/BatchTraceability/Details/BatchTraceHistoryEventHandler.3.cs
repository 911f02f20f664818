/*
 * Handles item events on forms of type "DORBEFEN_BTDt". Pressing item "1" closes the form.
 * Pressing the item-code link, the batch link or a link cell in the "Docs" matrix opens the
 * related master-data or document form. Each link handler reads values from the form's user data
 * sources or from the "Docs" data table and turns them into an id through the private helpers. It
 * opens a form only when that id is non-empty, and then calls SetBubbleEvent(false) so the default
 * link action is suppressed.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Tools;

using System.Runtime.CompilerServices;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.Details
{
    [EnableEvent("DORBEFEN_BTDt")]
    [Log]
    class BatchTraceHistoryEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item "1" only closes the form; SetBubbleEvent is not called on this path.
            if (itemEvent.ItemUID == "1")
            {
                itemEvent.CurrentForm.Close();
            }
            else if (itemEvent.ItemUID == "ItmCodLnk")
            {
                try
                {
                    // An empty "ItemCode" value makes the helper return "" without a lookup, so no
                    // form opens.
                    string itemCode = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ItemCode").ValueEx;
                    string itemDetailsTableId = GetItemDetailsTableId(itemCode);

                    if (!string.IsNullOrEmpty(itemDetailsTableId))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", itemDetailsTableId, ObjectTypes.ItemDetails);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    // Placed in finally so the default handling is suppressed even when the lookup
                    // or form opening throws, after the error has been registered and shown.
                    SetBubbleEvent(false);
                }
            }
            else if (itemEvent.ItemUID == "BatchLnk")
            {
                try
                {
                    Form form = itemEvent.CurrentForm;

                    string itemCode = form.DataSources.UserDataSources.Item("ItemCode").ValueEx;
                    string batch = form.DataSources.UserDataSources.Item("Batch").ValueEx;
                    // Both item code and batch must be non-empty; otherwise the helper returns ""
                    // and nothing opens.
                    string batchTableId = GetBatchTableId(itemCode, batch);
                    if (!string.IsNullOrEmpty(batchTableId))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_85", batchTableId, ObjectTypes.ProductionBatchAdditionalData);
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
                }
                finally
                {
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Docs")
            {

                Form form = itemEvent.CurrentForm;

                if (itemEvent.ColUID == "DocEntry")
                {
                    // The event row is treated as 1-based, so row 1 reads data-table row 0; a row
                    // outside the table gives "" and nothing opens, but bubbling is still stopped
                    // below.
                    string docType = GetDocumentType(form, itemEvent.Row - 1);
                    string docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(docType) && !string.IsNullOrEmpty(docEntry))
                    {
                        // "QC" opens the quality control form through FormOpener; any other type
                        // is parsed as an integer and passed, with the entry, to the application's
                        // own OpenForm.
                        if (docType == "QC")
                        {
                            FormOpener.OpenDocumentForm("DORBEFEN_OQCT", docEntry, ObjectTypes.OrderQualityControl);
                        }
                        else
                        {
                            ConnectionHolder.Application.OpenForm((BoFormObjectEnum)int.Parse(docType), "", docEntry);
                        }

                    }

                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "CpDocEntry")
                {
                    // Unlike the "DocEntry" column, no document type is checked; the entry alone
                    // decides whether the pallets loading form opens.
                    string docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(docEntry))
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_CPL", docEntry, ObjectTypes.CustomerPalletsLoading);
                    }

                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "MrDocEntry")
                {
                    // Same pattern as "CpDocEntry", opening the material reservation form.
                    string docEntry = GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(docEntry))
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_6", docEntry, ObjectTypes.MaterialReservation);
                    }
                    SetBubbleEvent(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type "DORBEFEN_BTDt" are processed, which matches the form
            // type given in EnableEvent.
            return (itemEvent.FormTypeEx == "DORBEFEN_BTDt");
        }

        #region helpers

        /// <summary>
        /// Reads "DocType" from the "Docs" data table at a 0-based row; a negative or too-large
        /// index, such as -1 from an event row of 0, returns "".
        /// </summary>
        private string GetDocumentType(Form form, int rowNo)
        {
            DataTable matrixData = form.DataSources.DataTables.Item("Docs");
            if (rowNo >= 0 && rowNo < matrixData.Rows.Count)
            {
                return matrixData.GetValue("DocType", rowNo).ToString();
            }
            return "";
        }

        /// <summary>
        /// Maps the clicked column id to the same-named data-table column; an unknown column id or
        /// an out-of-range row both fall through to "".
        /// </summary>
        private string GetDocumentId(Form form, string colId, int rowNo)
        {
            DataTable matrixData = form.DataSources.DataTables.Item("Docs");
            if (rowNo >= 0 && rowNo < matrixData.Rows.Count)
            {
                switch (colId)
                {
                    case "DocEntry":
                        return matrixData.GetValue("DocEntry", rowNo).ToString();
                    case "CpDocEntry":
                        return matrixData.GetValue("CpDocEntry", rowNo).ToString();
                    case "MrDocEntry":
                        return matrixData.GetValue("MrDocEntry", rowNo).ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Guards against an empty code so ItemUtils is only queried with a real item code; the
        /// first argument passed is always "".
        /// </summary>
        private string GetItemDetailsTableId(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                return "";
            }
            return ItemUtils.ItemDetails.GetItemDetailCode("", itemCode);
        }

        /// <summary>
        /// Requires both values before calling ItemUtils; if either is null or empty, "" is
        /// returned and the caller opens no form.
        /// </summary>
        private string GetBatchTableId(string itemCode, string batch)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(batch))
            {
                return "";
            }
            return ItemUtils.GetAdditionalBatchDetailsTableCode("", itemCode, batch);
        }

        #endregion

    }
}
