/*
 * Handles item events of the order recommendation form. Pressing button 1 in update mode creates
 * documents from the rows in the OrdRecDT data table, and link arrows in matrix 3 open related
 * records. Document creation copies the matrix into the data table and reads the orders. It then
 * resolves document series and consolidation settings, creates the documents and updates the
 * recommendation records. Rows that produced documents are removed, and results are shown through
 * message boxes, an errors form and a created-recommendations form. Link handling reads cell text
 * through GetMatrixValue, which releases each COM object it touches, and cancels the default link
 * action for the three columns it handles.
 */
using CylaLia.Core.Callbacks.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.SAP;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.CreatedRecommendations;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Form type passed to OpenForm when a blanket agreement link is followed; it is cast from
        /// an integer so it can be used where a BoFormObjectEnum is expected.
        /// </summary>
        private const BoFormObjectEnum BlanketAgreementFormObject = (BoFormObjectEnum)1250000025;

        /// <summary>
        /// Runs before the press takes effect, so SetBubbleEvent(false) stops the default handling
        /// of button 1; button 1 in OK mode and button 2 only close the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            var matrix = form.Items.Item("3").Specific as Matrix;
            var dataSource = form.DataSources;
            var dataTable = dataSource.DataTables.Item("OrdRecDT");
            var rows = dataTable.Rows;
            // A value of Y selects the new MRP update routine for recording the outcome; any other
            // value uses the older routine.
            var isNewMrp = dataSource.UserDataSources.Item("IsNewMrp");

            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                var isNewMrpBool = isNewMrp.ValueEx == "Y";
                List<OrderData> orders = null;
                try
                {
                    // Copies edits made in matrix 3 into OrdRecDT before the orders are read,
                    // otherwise unsaved cell changes would be missed.
                    matrix.FlushToDataSource();
                    orders = OrderRecommendationDataTransferer.GetOrders(dataTable);
                    Dictionary<OrderRecommendationDocuments, int> docsSeriesDict;
                    try
                    {
                        // A series lookup failure shows its own message and cancels the press
                        // before any document is created.
                        docsSeriesDict = GetDocumentSeries(form, orders);
                    }
                    catch (Exception exc)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;
                    }

                    Dictionary<OrderRecommendationDocuments, bool> consolidDict;
                    try
                    {
                        consolidDict = GetConsolidationSettings(form);
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_OrderRecommendation_ConsolidationConfigurationCouldNotBeRetrievedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    int docNoTotal = 0;

                    // The expected count is taken before creation so it can be compared with the
                    // count CreateDocuments reports afterwards.
                    int totalNoOfDocumentsToCreate = GetNoOfDocumentsToCreate(orders);

                    int docNoSuccess = 0;

                    List<OrderRecommendationValidator.CreatedDocument> createdDocuments = new List<OrderRecommendationValidator.CreatedDocument>(1);

                    // The returned dictionary maps a recommendation row key to an error text,
                    // where an empty text means that row's document was created; docNoSuccess
                    // counts successes and createdDocuments feeds the summary form.
                    Dictionary<int, string> createdDocsDict = OrderRecommendationValidator.CreateDocuments(orders, out docNoTotal, docsSeriesDict, consolidDict, out docNoSuccess, out createdDocuments);


                    // A mismatch is handled as partial success and the press is cancelled; for
                    // example, 5 expected against 3 reported takes this branch.
                    if (totalNoOfDocumentsToCreate != docNoTotal)
                    {
                        this.SetBubbleEvent(false);
                        OrderRecommendationErrorsForm.ClearErrors();
                        var idList = new List<int>();
                        foreach (var item in createdDocsDict)
                        {
                            // Rows with an empty text succeeded and go into idList; every other
                            // row is shown on the status bar and queued for the errors form, which
                            // was cleared just above.
                            if (string.IsNullOrEmpty(item.Value))
                            {
                                idList.Add(item.Key);
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("CT_DS_MRP_RecommendationRowNoDocumentCouldNotBeCreated", item.Key, item.Value);
                                OrderRecommendationErrorsForm.AddError(CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                    "CT_DS_MRP_RecommendationRowNoDocumentCouldNotBeCreated", item.Key, item.Value));
                            }
                        }

                        // A failure while updating recommendation records is shown and registered,
                        // and the documents already created are still removed from the grid and reported.
                        try
                        {
                            if(isNewMrpBool)
                            {
                                // Only the rows in idList are updated here, whereas the
                                // full-success branch passes all orders.
                                OrderRecommendationValidator.UpdateNewMrpRecommendationData(orders, idList);

                            }
                            else
                            {
                                OrderRecommendationValidator.UpdateRecommendationData(orders, idList);
                            }
                        }
                        catch (Exception exc)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // Update failures are shown and registered, but the grid cleanup and
                            // reporting below still run.
                            ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }

                        // Only the rows in idList are removed from OrdRecDT; the message box shows
                        // the expected total against the number created, e.g. 5 and 3.
                        if (DisposeCreatedOrders(dataTable, idList, false) > 0)
                        {
                            if (ConnectionHolder.Application.MessageBox(string.Format(
                                 CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrdRec_OnlyAFewWereCreatedInfoMessageBox"), totalNoOfDocumentsToCreate, idList.Count), 1, "OK", "", "") == 1)
                            {
                                // If no rows remain the form closes; otherwise the matrix is
                                // reloaded from the trimmed data table so removed rows disappear.
                                if (rows.Count == 0)
                                {
                                    form.Close();
                                }
                                else
                                {
                                    matrix.LoadFromDataSource();
                                }
                            }
                        }

                        // Opened after the loop, so the form shows every message gathered there.
                        FormDispatcher.Dispatch("DORBEFEN_OrdRecErrors").LoadForm();

                        StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_NotAllDocumentsCreated");
                    }
                    else
                    {
                        // Full success leaves the press uncancelled and updates all orders rather
                        // than a subset.
                        StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_CreateSuccess");
                        try
                        {
                            if(isNewMrpBool)
                            {
                                OrderRecommendationValidator.UpdateNewMrpRecommendationData(orders);
                            }
                            else
                            {
                                OrderRecommendationValidator.UpdateRecommendationData(orders);
                            }
                        }
                        catch (Exception exc)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            // As in the partial branch, a failed update is reported and registered
                            // without stopping the cleanup that follows.
                            ExceptionHandler.RegisterError(exc.Message, true, exc);
                        }

                        if (DisposeCreatedOrders(dataTable) > 0)
                        {
                            // The singular text is chosen when exactly one document was expected;
                            // either text is formatted with the success count.
                            if (ConnectionHolder.Application.MessageBox(string.Format(
                                totalNoOfDocumentsToCreate == 1 ? CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrdRec_InfoSingleMessageBox") : CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_OrdRec_InfoMessageBox"), docNoSuccess), 1, "OK", "", "") == 1)
                            {
                                if (rows.Count == 0)
                                {
                                    form.Close();
                                }
                                else
                                {
                                    matrix.LoadFromDataSource();
                                }
                            }
                        }
                    }

                    try
                    {
                        // Runs after both branches; its own catch keeps a summary-form failure
                        // from reaching the outer handler, which would cancel the press.
                        if (createdDocuments.Count > 0)
                        {
                            CreatedRecommendationsForm.LoadData(FormDispatcher.Dispatch("DORBEFEN_CrRecomms").LoadForm(), createdDocuments);
                        }
                    }
                    catch (Exception exc) { ExceptionHandler.RegisterError(exc.Message, true, exc); }
                }
                catch (Exception exc) 
                { 
                    // Any other failure, including one raised while reading orders or creating
                    // documents, is reported as a validation error and cancels the press.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_OrderRecommendation_ValidationException", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc); 
                    SetBubbleEvent(false);
                }

            }
            else if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_OK_MODE)
            {
                form.Close();
            }
            else if (itemEvent.ItemUID == "2")
            {
                form.Close();
            }
        }

        /// <summary>
        /// Reads a cell of matrix 3 as text by walking Items, Specific, Columns, Cells and the
        /// cell's EditText; rowNo is the row reported by the event.
        /// </summary>
        private object GetMatrixValue(Form form, string columnId, int rowNo)
        {
            var items = form.Items;
            var item = items.Item("3");
            var matrix = item.Specific as Matrix;
            var columns = matrix.Columns;
            var column = columns.Item(columnId);
            var cells = column.Cells;
            var cell = cells.Item(rowNo);
            var editText = cell.Specific as EditText;
            try
            {
                return editText.Value;
            }
            finally
            {
                // Released after the value is read, innermost object first, so each COM reference
                // taken above is freed even if reading the value throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cell);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cells);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Only links in matrix 3 are handled, and columns other than the three below keep their
        /// default behaviour.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3")
            {
                Form form = itemEvent.CurrentForm;
                var dataSource = form.DataSources;
                var dataTable = dataSource.DataTables.Item("OrdRecDT");

                if (itemEvent.ColUID == "RevCodeCol") //revision
                {
                    // The revision link opens the details of the code in column 7, not of the
                    // revision value itself.
                    var documentType = GetMatrixValue(form, "7", itemEvent.Row);
                    var docEntry = ((string)documentType);

                    if (!string.IsNullOrEmpty(docEntry))
                    {
                        FormOpener.OpenItemDetails(docEntry);
                    }

                    SetBubbleEvent(false);
                }
                else if (itemEvent.ColUID == "7")
                {
                    // With no revision the default BOM for the code is looked up, otherwise the
                    // BOM of that revision; when neither yields a code, the item master form opens
                    // for the code instead.
                    var routingCode = ((string)GetMatrixValue(form, "7", itemEvent.Row));
                    if (!string.IsNullOrEmpty(routingCode))
                    {
                        var revisionNo = ((string)GetMatrixValue(form, "RevCodeCol", itemEvent.Row));
                        string itemUid = string.Empty;
                        if (string.IsNullOrEmpty(revisionNo))
                        {
                            itemUid = OrderRecommendationValidator.GetBomDefaultCode(routingCode);
                        }
                        else
                        {
                            itemUid = OrderRecommendationValidator.GetBomCode(routingCode, revisionNo);
                        }
                        if (!string.IsNullOrEmpty(itemUid))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_2", itemUid, ProcessForce.API.Core.ObjectTypes.BillOfMaterial, false);
                        }
                        else
                        {
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", routingCode);
                        }
                    }
                    // Cancelled even when the cell is empty, so no default link action runs for
                    // this column.
                    SetBubbleEvent(false);
                }

                else if (itemEvent.ColUID == "1980002022") //blanket agreement id
                {
                    // The finally cancels the default link even when Convert.ToInt32 throws on
                    // text that is not a number.
                    try
                    {
                        var blanketId = ((string)GetMatrixValue(form, "1980002022", itemEvent.Row));
                        // Empty text and "0" both mean no agreement, so nothing opens.
                        if (!string.IsNullOrEmpty(blanketId) && blanketId != "0")
                        {
                            var blanketAgrDocEntry = OrderRecommendationValidator.GetBlanketAgreementId(Convert.ToInt32(blanketId));
                            if (!string.IsNullOrEmpty(blanketAgrDocEntry))
                            {
                                // The lookup result is passed as the key of the form to open; an
                                // empty result opens nothing.
                                ConnectionHolder.Application.OpenForm(BlanketAgreementFormObject, "", blanketAgrDocEntry);
                            }
                        }
                    }
                    finally
                    {
                        SetBubbleEvent(false);
                    }
                }
            }
        }
    }
}
