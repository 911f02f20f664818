/*
 * Handles clicks on the batch trace history form and opens related records from its links. The
 * item code and batch links read the ItemCode and Batch user data sources and find the matching
 * item detail or batch detail record. They then open that master data form. Links in the Docs
 * matrix read the clicked row from the Docs data table. They open a quality control, completion
 * cost, manufacturing record or system document form, chosen by column and document type. In every
 * handled link case the default link action is cancelled, because the handler opens the target
 * itself.
 */
using System;
using System.Data;
using System.Linq;
using System.Xml.XPath;
using CylaLia.Core.Application.Interfaces;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Transactions;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Queries.LabTests;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Tools.Collections;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.CylaLia.BatchTraceability.Details;
using CylaLia.ProcessForce.UI.Forms.CylaLia.Integration.LabTests;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BatchTraceability.Details
{
    [EnableEvent(BatchTraceHistoryForm.SrfFormTypeName)]
    class BatchTraceHistoryEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Item 1 closes the form and returns, so none of the link checks below run for it.
            if (itemEvent.ItemUID == "1")
            {
                itemEvent.CurrentForm.Close();
                return;
            }

            // Finds the item detail record for the form's item code and opens it. Nothing opens
            // when the item code is empty or no record is found.
            if (itemEvent.ItemUID == "ItmCodLnk")
            {
                try
                {
                    var itemCode = itemEvent.CurrentForm.DataSources.UserDataSources
                        .Item("ItemCode").ValueEx;
                    var itemDetailsTableId = this.GetItemDetailsTableId(itemCode);

                    if (!string.IsNullOrEmpty(itemDetailsTableId))
                    {
                        FormOpener.OpenMasterDataForm(CylaLia.ProcessForce.API.ApplicationObjects.Forms.CTFormIds.DORBEFEN_ItemInformations, itemDetailsTableId,
                            ObjectTypes.ItemDetail);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Placed in finally so the default link action is cancelled even when the
                    // lookup or the form opening throws.
                    this.SetBubbleEvent(false);
                }
            }

            // Same flow as the item link, but the batch detail lookup needs both the item code and
            // the batch.
            if (itemEvent.ItemUID == "BatchLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;
                    var itemCode = form.DataSources.UserDataSources
                        .Item("ItemCode").ValueEx;
                    var batch = form.DataSources.UserDataSources
                        .Item("Batch").ValueEx;

                    var itemDetailsTableId = this.GetBatchTableId(itemCode, batch);

                    if (!string.IsNullOrEmpty(itemDetailsTableId))
                    {
                        FormOpener.OpenMasterDataForm(CylaLia.ProcessForce.API.ApplicationObjects.Forms.CTFormIds.DORBEFEN_BatchInformation, itemDetailsTableId,
                            ObjectTypes.ItemDetailBatch);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    this.SetBubbleEvent(false);
                }
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "Docs")
            {
                var form = itemEvent.CurrentForm;

                if (itemEvent.ColUID == "DocEntry")
                {
                    // Matrix rows are numbered from 1 and DataTable rows from 0, so row 1 of the
                    // matrix maps to data table row 0.
                    var docType = this.GetDocumentType(form, itemEvent.Row - 1);
                    var docId = this.GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);

                    if (!string.IsNullOrEmpty(docType) && !string.IsNullOrEmpty(docId))
                    {
                        // DocType "QC" marks a quality control document from this add-on. Any
                        // other value is parsed as a system form object number, and int.Parse
                        // throws if it is not numeric.
                        if (docType == "QC")
                        {
                            FormOpener.OpenDocumentForm(CylaLia.ProcessForce.API.ApplicationObjects.Forms.CTFormIds.DORBEFEN_QualityControl, docId, ObjectTypes.QualityControl);
                        }
                        else
                        {
                            var oApp = ConnectionHolder.Application;
                            oApp.OpenForm((BoFormObjectEnum)int.Parse(docType), "", docId);
                        }
                    }


                    // Cancelled for every DocEntry click, including rows with no type or ID, where
                    // nothing is opened.
                    this.SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "CpDocEntry")
                {
                    var docId = this.GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(docId))
                    {
                        FormOpener.OpenDocumentForm(CylaLia.ProcessForce.API.ApplicationObjects.Forms.CTFormIds.DORBEFEN_CompletionCost, docId, ObjectTypes.CompletionCost);
                    }

                    this.SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "MrDocEntry")
                {
                    var docId = this.GetDocumentId(form, itemEvent.ColUID, itemEvent.Row - 1);
                    if (!string.IsNullOrEmpty(docId))
                    {
                        FormOpener.OpenDocumentForm(CylaLia.ProcessForce.API.ApplicationObjects.Forms.CTFormIds.DORBEFEN_MR, docId, ObjectTypes.ManufacturingRecord);
                    }

                    this.SetBubbleEvent(false);
                }
            }
        }

        /// <summary>
        /// Left empty, so form load and resize events get no extra handling from this class.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {


        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Limits this handler to item events from the batch trace history form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == CylaLia.ProcessForce.UI.Forms.CylaLia.BatchTraceability.Details.BatchTraceHistoryForm.SrfFormTypeName;
        }

        #region Privates

        /// <summary>
        /// Returns an empty string for an out-of-range row, which the caller treats as "open
        /// nothing".
        /// </summary>
        private string GetDocumentType(Form form, int rowNo)
        {
            var docsDt = form.DataSources.DataTables.Item("Docs");

            if (rowNo >= 0 && rowNo < docsDt.Rows.Count)
            {
                return docsDt.GetValue("DocType", rowNo).ToString();
            }

            return "";
        }

        /// <summary>
        /// Only the three link columns map to data table fields. Any other column, or an
        /// out-of-range row, returns an empty string.
        /// </summary>
        private string GetDocumentId(Form form, string colId, int rowNo)
        {
            var docsDt = form.DataSources.DataTables.Item("Docs");

            if (rowNo >= 0 && rowNo < docsDt.Rows.Count)
            {
                switch (colId)
                {
                    case "DocEntry":
                        return docsDt.GetValue("DocEntry", rowNo).ToString();
                    case "CpDocEntry":
                        return docsDt.GetValue("CpDocEntry", rowNo).ToString();
                    case "MrDocEntry":
                        return docsDt.GetValue("MrDocEntry", rowNo).ToString();
                    default:
                        break;
                }
            }

            return "";
        }

        /// <summary>
        /// An empty item code returns an empty string without a lookup, so the caller skips opening
        /// the form.
        /// </summary>
        private string GetItemDetailsTableId(string itemCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                return "";
            }
            else
            {
                return ItemUtils.ItemDetails.GetItemDetailCode("", itemCode);
            }
        }

        /// <summary>
        /// Both the item code and the batch must be non-empty. Otherwise an empty string is
        /// returned and no batch form is opened.
        /// </summary>
        private string GetBatchTableId(string itemCode, string batch)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(batch))
            {
                return "";
            }
            else
            {
                return ItemUtils.GetAdditionalBatchDetailsTableCode("", itemCode, batch);
            }
        }

        #endregion

    }
}
