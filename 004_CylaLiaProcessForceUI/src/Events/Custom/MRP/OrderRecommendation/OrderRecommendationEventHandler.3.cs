using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;

using SAPbouiCOM;

using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Validators;

using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors;

using CylaLia.ProcessForce.UI.Forms.Custom.MRP.CreatedRecommendations;
using CylaLia.Core.Connection;

using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Matrix matrix = form.Items.Item("3").Specific as Matrix;
            DataTable dt = form.DataSources.DataTables.Item("OrdRecDT");
            DataRows rows = dt.Rows;
            UserDataSource isNewMrp = form.DataSources.UserDataSources.Item("IsNewMrp");

            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                bool isNewMrpRun = isNewMrp.ValueEx == "Y";

                List<OrderData> ordersData = null;
                try
                {
                    // The matrix must be flushed first so edits made in the grid reach OrdRecDT
                    // before the orders are read from it.
                    matrix.FlushToDataSource();
                    ordersData = OrderRecommendationDataTransferer.GetOrders(dt);
                    Dictionary<OrderRecommendationDocuments, int> documentSeries;
                    try
                    {
                        // Series and consolidation settings are resolved before anything is
                        // created, so a configuration problem cancels the click with no document
                        // written.
                        documentSeries = GetDocumentSeries(form, ordersData);
                    }
                    catch (Exception documentSeriesExc)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(documentSeriesExc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        SetBubbleEvent(false);
                        return;
                    }

                    Dictionary<OrderRecommendationDocuments, bool> consolidationSettings;
                    try
                    {
                        consolidationSettings = GetConsolidationSettings(form);
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_OrderRecommendation_ConsolidationConfigurationCouldNotBeRetrievedError");
                        SetBubbleEvent(false);
                        return;
                    }

                    // Create documents
                    int numberOfCreatedDocuments = 0;
                    int noDocumentsToCreate = GetNoOfDocumentsToCreate(ordersData);
                    int noOfMrpLogBoCreated = 0;
                    var createdDocuments = new List<OrderRecommendationValidator.CreatedDocument>();

                    Dictionary<int, string> errors = OrderRecommendationValidator.CreateDocuments(ordersData, out numberOfCreatedDocuments, documentSeries, consolidationSettings, out noOfMrpLogBoCreated, out createdDocuments, isNewMrpRun);

                    // A count mismatch means at least one recommendation failed; the event is
                    // cancelled so the form stays open in update mode with the failed rows kept
                    // for correction.
                    if (noDocumentsToCreate != numberOfCreatedDocuments)
                    {
                        SetBubbleEvent(false);

                        //clear global information about errors encountered during document creation
                        OrderRecommendationErrorsForm.ClearErrors();

                        //collect all failed recommendation row numbers from the error dictionary
                        List<int> failedRowNos = new List<int>();
                        foreach (var error in errors)
                        {
                            // An entry with an empty message marks a failed row to keep on the
                            // form; an entry with text is reported on the status bar and added to
                            // the errors form.
                            if (String.IsNullOrEmpty(error.Value))
                            {
                                //add the current failed recommendation row number into the error set
                                failedRowNos.Add(error.Key);
                            }
                            else
                            {
                                StatusBarTools.DisplayMessage("CT_DS_MRP_RecommendationRowNoDocumentCouldNotBeCreated", error.Key, error.Value);
                                //add errors occured in the particular rows to the global information about these errors
                                OrderRecommendationErrorsForm.AddError(Translation.GetTranslatedMessage("CT_DS_MRP_RecommendationRowNoDocumentCouldNotBeCreated", error.Key, error.Value));
                            }
                        }

                        // Only rows whose row number is not in failedRowNos are removed from the
                        // data table; the message box and matrix reload happen only when something
                        // was actually removed.
                        if (DisposeCreatedOrders(dt, failedRowNos, false) > 0)
                        {
                            if (ConnectionHolder.Application.MessageBox(string.Format(Translation.GetTranslatedMessage("DORBEFEN_OrdRec_OnlyAFewWereCreatedInfoMessageBox"), noDocumentsToCreate, failedRowNos.Count), 1, "OK", "", "") == 1)
                            {
                                // After removal the data table may be empty, in which case there
                                // is nothing left to show and the form is closed instead of
                                // reloading an empty matrix.
                                if (rows.Count == 0)
                                    form.Close();
                                else
                                {
                                    matrix.LoadFromDataSource();
                                    // Passing -1 refreshes cell editability for the whole matrix
                                    // after the reload, since the row positions have changed.
                                    Events.SAP.MRP.OrderRecommendation.OrderRecommendationEventHandler.EnableDisableCells(form, -1);
                                }
                            }
                        }

                        //load form with all the errors
                        FormDispatcher.Dispatch("DORBEFEN_OrdRecErrors").LoadForm();

                        StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_NotAllDocumentsCreated");
                    }
                    else
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_CreateSuccess");
                        // On full success every row is disposed; the message box reports the
                        // number of MRP log objects created, not the number of documents.
                        if (DisposeCreatedOrders(dt) > 0)
                        {
                            // The singular message is chosen from the document count, while the
                            // number shown in the message is noOfMrpLogBoCreated.
                            string InfoMessageBox = numberOfCreatedDocuments == 1 ? "DORBEFEN_OrdRec_InfoSingleMessageBox" : "DORBEFEN_OrdRec_InfoMessageBox";
                            if (ConnectionHolder.Application.MessageBox(String.Format(Translation.GetTranslatedMessage(InfoMessageBox), noOfMrpLogBoCreated), 1, "OK", "", "") == 1)
                            {
                                if (rows.Count == 0)
                                    form.Close();
                                else
                                {
                                    matrix.LoadFromDataSource();
                                    Events.SAP.MRP.OrderRecommendation.OrderRecommendationEventHandler.EnableDisableCells(form, -1);
                                }
                            }
                        }
                    }

                    // The created-documents list is shown for both full and partial success; a
                    // failure here is only logged, so it never undoes or hides the creation
                    // result.
                    try
                    {
                        if (createdDocuments.Count > 0)
                        {
                            Form createdRecommendationForm = FormDispatcher.Dispatch("DORBEFEN_CrRecomms").LoadForm();
                            CreatedRecommendationsForm.LoadData(createdRecommendationForm, createdDocuments);
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }

                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_OrderRecommendation_ValidationException", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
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
        /// Returns the string value of an edit-text cell of matrix "3"; every COM object in the
        /// chain is released in the finally block even when reading the value throws.
        /// </summary>
        private dynamic GetMatrixValue(Form form, string columnId, int rowNo)
        {
            Items items = form.Items;
            Item matrixItem = items.Item("3");
            Matrix candidateMatrix = matrixItem.Specific as Matrix;
            Columns columns = candidateMatrix.Columns;
            Column column = columns.Item(columnId);
            Cells cells = column.Cells;
            Cell cell = cells.Item(rowNo);
            EditText specificCell = cell.Specific as EditText;

            try
            {
                return specificCell.Value;
            }
            finally
            {
                Memory.ReleaseComObject(specificCell);
                Memory.ReleaseComObject(cell);
                Memory.ReleaseComObject(cells);
                Memory.ReleaseComObject(column);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(candidateMatrix);
                Memory.ReleaseComObject(matrixItem);
                Memory.ReleaseComObject(items);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3")
            {
                Form form = itemEvent.CurrentForm;
                DataTable dt = form.DataSources.DataTables.Item("OrdRecDT");
                // The revision column opens the item master for the row's item code, not a
                // revision record.
                if (itemEvent.ColUID == "RevCodeCol")
                {
                    string itemCode = GetMatrixValue(form, "7", itemEvent.Row);
                    if (!string.IsNullOrEmpty(itemCode))
                        FormOpener.OpenItemDetails(itemCode);
                    SetBubbleEvent(false);
                    return;
                }
                if (itemEvent.ColUID == "7")
                {
                    string itemCode = GetMatrixValue(form, "7", itemEvent.Row);
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        string revCode = GetMatrixValue(form, "RevCodeCol", itemEvent.Row);
                        string bomCode = string.Empty;

                        // Without a revision the item's default BOM is used; if no BOM code is
                        // found the standard item master form opens instead.
                        if (string.IsNullOrEmpty(revCode))
                        {
                            bomCode = OrderRecommendationValidator.GetBomDefaultCode(itemCode);
                        }
                        else
                        {
                            bomCode = OrderRecommendationValidator.GetBomCode(itemCode, revCode);
                        }

                        if (!string.IsNullOrEmpty(bomCode))
                            FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.Estimation, false);
                        else
                            ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", itemCode);
                    }

                    SetBubbleEvent(false);
                    return;
                }
                // A blanket agreement number of "0" or empty means no agreement is linked, so
                // nothing is opened.
                if (itemEvent.ColUID == "1980002022")
                {
                    try
                    {
                        string blanketAgreementNo = GetMatrixValue(form, "1980002022", itemEvent.Row).ToString();

                        if (!String.IsNullOrEmpty(blanketAgreementNo) && blanketAgreementNo != "0")
                        {
                            // The displayed agreement number is converted to an internal key
                            // before opening; a non-numeric value makes Convert.ToInt32 throw, and
                            // the finally block still cancels the default link action.
                            var getBlanketAgreementId = OrderRecommendationValidator.GetBlanketAgreementId(Convert.ToInt32(blanketAgreementNo));
                            if (!String.IsNullOrEmpty(getBlanketAgreementId))
                            {
                                ConnectionHolder.Application.OpenForm((BoFormObjectEnum)1250000025, "", getBlanketAgreementId);
                            }
                        }
                    }
                    finally
                    {
                        // The default link behaviour is always suppressed for this column, whether
                        // or not a form was opened or an exception escaped.
                        SetBubbleEvent(false);
                    }
                }
            }
        }
    }

}
