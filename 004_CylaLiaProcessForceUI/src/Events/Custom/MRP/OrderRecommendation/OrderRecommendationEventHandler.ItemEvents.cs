/*
 * Handles item events on the order recommendation form. Pressing button "1" in update mode copies
 * matrix "3" into the "OrdRecDT" table, turns its rows into order data, resolves document series
 * and consolidation settings, and creates the recommended documents. When some documents fail, it
 * collects per-row errors, removes rows through DisposeCreatedOrders and opens an error form; any
 * created documents are then listed in a separate form. Link arrows in the matrix open item, bill
 * of materials or blanket agreement forms, and a pick in combo "yca" builds unsaved manufacturing
 * orders, schedules them and hands the results to the scheduling board form through its static
 * properties.
 */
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
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Button "1" in update mode creates documents, button "1" in OK mode closes the form, and
        /// "2" closes it. Each failure path calls SetBubbleEvent(false) before leaving, while the
        /// path where every document is created leaves the flag untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Matrix matrix = form.Items.Item("3").Specific as Matrix;
            DataTable dt = form.DataSources.DataTables.Item("OrdRecDT");
            DataRows rows = dt.Rows;
            // The "IsNewMrp" user data source holds "Y" for a new MRP run, and that flag is passed
            // on to CreateDocuments.
            UserDataSource isNewMrp = form.DataSources.UserDataSources.Item("IsNewMrp");

            if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
                bool isNewMrpRun = isNewMrp.ValueEx == "Y";

                List<OrderData> ordersData = null;
                try
                {
                    // The flush must come first, so that edits made in the matrix, such as ticked
                    // rows, are in the table that GetOrders reads.
                    matrix.FlushToDataSource();
                    ordersData = OrderRecommendationDataTransferer.GetOrders(dt);
                    Dictionary<OrderRecommendationDocuments, int> documentSeries;
                    try
                    {
                        // If series lookup throws, the exception text goes to the status bar and
                        // the press is cancelled before any document is created.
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
                        // Any exception here is replaced by a fixed translated message; the
                        // original exception text is not shown.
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
                    // The expected count is compared with the count reported by CreateDocuments to
                    // choose a branch. With 5 documents expected and 3 created, the
                    // partial-failure branch runs; with 5 and 5, the success branch runs.
                    int noDocumentsToCreate = GetNoOfDocumentsToCreate(ordersData);
                    int noOfMrpLogBoCreated = 0;
                    var createdDocuments = new List<OrderRecommendationValidator.CreatedDocument>();

                    // Returns a dictionary keyed by recommendation row number, filled along with
                    // the created-document count, the MRP log count and the list of created
                    // documents.
                    Dictionary<int, string> errors = OrderRecommendationValidator.CreateDocuments(ordersData, out numberOfCreatedDocuments, documentSeries, consolidationSettings, out noOfMrpLogBoCreated, out createdDocuments, isNewMrpRun);

                    if (noDocumentsToCreate != numberOfCreatedDocuments)
                    {
                        SetBubbleEvent(false);

                        //clear global information about errors encountered during document creation
                        OrderRecommendationErrorsForm.ClearErrors();

                        //collect all failed recommendation row numbers from the error dictionary
                        List<int> failedRowNos = new List<int>();
                        // An entry with an empty message only records its row number in
                        // failedRowNos. An entry with a message is shown on the status bar and
                        // also added to the error list that the errors form displays.
                        foreach (var error in errors)
                        {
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

                        // The failed row numbers are passed with false. The message box opens only
                        // when the call returns more than zero.
                        if (DisposeCreatedOrders(dt, failedRowNos, false) > 0)
                        {
                            // The translated text is formatted with the expected document count
                            // and the number of failed rows. The box has a single "OK" button, so
                            // a confirmation returns 1.
                            if (ConnectionHolder.Application.MessageBox(string.Format(Translation.GetTranslatedMessage("DORBEFEN_OrdRec_OnlyAFewWereCreatedInfoMessageBox"), noDocumentsToCreate, failedRowNos.Count), 1, "OK", "", "") == 1)
                            {
                                // If no rows are left in the table, the form closes. Otherwise the
                                // matrix is reloaded from the table and cell enabling is reapplied
                                // with -1.
                                if (rows.Count == 0)
                                    form.Close();
                                else
                                {
                                    matrix.LoadFromDataSource();
                                    Events.SAP.MRP.OrderRecommendation.OrderRecommendationEventHandler.EnableDisableCells(form, -1);
                                }
                            }
                        }

                        //load form with all the errors
                        FormDispatcher.Dispatch("DORBEFEN_OrdRecErrors").LoadForm();

                        // The errors form is loaded above, and this message is shown, whether or
                        // not any rows were removed.
                        StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_NotAllDocumentsCreated");
                    }
                    else
                    {
                        // Here DisposeCreatedOrders is called with only the table. The message box
                        // key is the singular one when exactly one document was created and the
                        // plural one otherwise. Both keys are formatted with the MRP log count.
                        StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_CreateSuccess");
                        if (DisposeCreatedOrders(dt) > 0)
                        {
                            string InfoMessageBox = numberOfCreatedDocuments == 1 ? "DORBEFEN_OrdRec_InfoSingleMessageBox" : "DORBEFEN_OrdRec_InfoMessageBox";
                            if (ConnectionHolder.Application.MessageBox(String.Format(Translation.GetTranslatedMessage(InfoMessageBox), noOfMrpLogBoCreated), 1, "OK", "", "") == 1)
                            {
                                if (rows.Count == 0)
                                    form.Close();
                                else
                                {
                                    matrix.LoadFromDataSource();
                                    // The same close-or-reload step as in the failure branch, so
                                    // the form never stays open over an empty matrix.
                                    Events.SAP.MRP.OrderRecommendation.OrderRecommendationEventHandler.EnableDisableCells(form, -1);
                                }
                            }
                        }
                    }

                    try
                    {
                        // The created-documents form opens after partial failures as well as after
                        // full success. An error while loading it is only registered and does not
                        // cancel the press.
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
                    // Any other exception, including one thrown by GetOrders or CreateDocuments,
                    // is shown with its message, registered and cancels the press.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_OrderRecommendation_ValidationException", exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                    SetBubbleEvent(false);
                }
            }
            else if (itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_OK_MODE)
            {
                // In OK mode nothing is pending, so the button only closes the form.
                form.Close();
            }
            else if (itemEvent.ItemUID == "2")
            {
                form.Close();
            }
        }

        /// <summary>
        /// Reads the text of one cell in matrix "3" by column id and row. The value is read inside
        /// try so that the finally block passes every intermediate COM object to
        /// Memory.ReleaseComObject, innermost first, even if the read throws.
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

        /// <summary>
        /// Link arrows in columns other than the three handled here, and in other items, get no
        /// special handling.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3")
            {
                Form form = itemEvent.CurrentForm;
                DataTable dt = form.DataSources.DataTables.Item("OrdRecDT");
                // A link on the revision column opens item details for the item code in column
                // "7", not for the revision.
                if (itemEvent.ColUID == "RevCodeCol")
                {
                    string itemCode = GetMatrixValue(form, "7", itemEvent.Row);
                    if (!string.IsNullOrEmpty(itemCode))
                        FormOpener.OpenItemDetails(itemCode);
                    SetBubbleEvent(false);
                    return;
                }
                // The bill of materials code is resolved from the item and revision: an empty
                // revision gives the default code, otherwise the code for that revision. If a code
                // is found, the master data form "DORBEFEN_2" opens as an estimation; otherwise
                // the standard item master form opens for the item.
                if (itemEvent.ColUID == "7")
                {
                    string itemCode = GetMatrixValue(form, "7", itemEvent.Row);
                    if (!string.IsNullOrEmpty(itemCode))
                    {
                        string revCode = GetMatrixValue(form, "RevCodeCol", itemEvent.Row);
                        string bomCode = string.Empty;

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

                    // The bubble flag is cleared even when the item code is empty, so the link
                    // never falls through to default handling.
                    SetBubbleEvent(false);
                    return;
                }
                // An empty blanket agreement number or "0" opens nothing. Convert.ToInt32 throws
                // on text such as "12a", and the finally block still clears the bubble flag before
                // the exception leaves the method.
                if (itemEvent.ColUID == "1980002022")
                {
                    try
                    {
                        string blanketAgreementNo = GetMatrixValue(form, "1980002022", itemEvent.Row).ToString();

                        if (!String.IsNullOrEmpty(blanketAgreementNo) && blanketAgreementNo != "0")
                        {
                            var getBlanketAgreementId = OrderRecommendationValidator.GetBlanketAgreementId(Convert.ToInt32(blanketAgreementNo));
                            if (!String.IsNullOrEmpty(getBlanketAgreementId))
                            {
                                ConnectionHolder.Application.OpenForm((BoFormObjectEnum)1250000025, "", getBlanketAgreementId);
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
    
        // Brought from the repeat .28 (the members only it has: the constructor, the combo handler and the MRP
        // scheduling board opener).
		/// <summary>
		/// Rebuilds the combo's dropdown from scratch so it always offers exactly the two
		/// scheduling choices, "MOR" and "SMOR", and shows its default caption again after a pick.
		/// </summary>
		private void ReloadCopyToButton(ButtonCombo btn)
		{
			// Each removal shifts the remaining entries down, so index 0 is removed repeatedly
			// until the list is empty.
			while (btn.ValidValues.Count != 0)
			{
				btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
			}

			btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_OrderRecYCA");
			btn.ValidValues.Add("MOR", Translation.GetTranslatedMessage("DORBEFEN_orderRecAllMors"));
			btn.ValidValues.Add("SMOR", Translation.GetTranslatedMessage("DORBEFEN_orderRecSelectedMors"));
		}


		public OrderRecommendationEventHandler()
		{
			guardIfAlreadyCheckingTheCell = true;
			InitializeFormResizeInfo();
		}
		/// <summary>
		/// After a combo pick, this either refreshes the warehouse and prices for the changed row,
		/// or opens the scheduling board for the manufacturing orders picked in "yca". Any
		/// exception is shown on the status bar. The form is always unfrozen and released.
		/// </summary>
		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			try
			{
				// The form stays frozen while cells and the matrix are updated. The outer finally
				// always unfreezes it, even after an exception.
				form.Freeze(true);
				// After a change in column "8", the source warehouse is set and prices are
				// recalculated for that row. Matrix rows count from 1 and table rows from 0, so
				// row 3 in the matrix updates table index 2.
				if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "8")
				{
					SetFromWarehouseColumn(form, itemEvent.Row);
					DataSource DataSources = form.DataSources;
					DataTables DataTables = DataSources.DataTables;
                    DataTable DT = DataTables.Item("OrdRecDT");
					Items Items = form.Items;
					Item ProductionOrderGrid = Items.Item("3");
					Matrix MatrixProductionOrders = ProductionOrderGrid.Specific as Matrix;
					try
					{
						MatrixProductionOrders.FlushToDataSource();
                        SetUnitPriceForProductionOrder(DT, itemEvent.Row - 1);
                        SetUnitPriceForPurchaseDocuments(DT, itemEvent.Row - 1);
						// The matrix is reloaded so that the recalculated prices written to the
						// table become visible.
						MatrixProductionOrders.LoadFromDataSourceEx(false);
					}
					finally
					{
                        Memory.ReleaseComObject(MatrixProductionOrders);
						Memory.ReleaseComObject(ProductionOrderGrid);
						Memory.ReleaseComObject(Items);
                        Memory.ReleaseComObject(DT);
						Memory.ReleaseComObject(DataTables);
						Memory.ReleaseComObject(DataSources);
					}
				}

				// Only a real change of selection acts; ReloadCopyToButton below resets the list
				// so that the next pick is seen as a change again.
				if (itemEvent.ItemUID == "yca")
                    if (itemEvent.ItemChanged)
                    {
                        Form oForm;
                        oForm = itemEvent.CurrentForm;
						var YCA = (ButtonCombo)(oForm.Items.Item("yca").Specific);
                        string Selected = YCA.Selected.Value.Trim();

                        DataSource DataSources = form.DataSources;
                        UserDataSources UDSs = DataSources.UserDataSources;
                        DataTable DT = DataSources.DataTables.Item("OrdRecDT");
                        DataRows Rows = DT.Rows;
                        List<OrderData> Orders = OrderRecommendationDataTransferer.GetOrders(DT);
                        // int.Parse throws if the series field is empty or not numeric. The outer
                        // catch then shows the error and no board opens.
                        int series = int.Parse(UDSs.Item("ManOrdSrs").Value.Trim());
                        // The rows have already been copied into Orders, so these table objects
                        // are released before filtering begins.
                        Memory.ReleaseComObject(Rows);
                        Memory.ReleaseComObject(DT);
                        Memory.ReleaseComObject(UDSs);
                        Memory.ReleaseComObject(DataSources);

                        List<OrderData> Orders2 = new List<OrderData>();

            

                        // "MOR" takes every manufacturing order row, and "SMOR" takes only those
                        // marked for creation. With 4 rows, 3 of them manufacturing orders and 2
                        // of those marked, "MOR" gives 3 and "SMOR" gives 2. Any other value
                        // leaves the list empty, and the board is still opened with it.
                        switch (Selected)
                        {
                            case "MOR":
                                foreach (var Od in Orders)
                                    if (Od.OrderType == OrderType.ManufacturingOrder)
                                    {
                                        Orders2.Add(Od);
                                    }
                                break;
                            case "SMOR":
                                foreach (var Od in Orders)
                                    if (Od.OrderType == OrderType.ManufacturingOrder && Od.Create == true)
                                    {
                                        Orders2.Add(Od);
                                    }
                                break;
                        }

                        ReloadCopyToButton(YCA);

						// The consolidation settings decide whether OpenSchedulingBoard groups
						// rows into shared orders.
						Dictionary<OrderRecommendationDocuments, bool> consolidationSettings = GetConsolidationSettings(form);

						OpenSchedulingBoard(Orders2, itemEvent.FormUID, consolidationSettings, series);
					}


					
            }
			catch (Exception e)
			{
				ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
			}
			finally
			{
                form.Freeze(false);
                Memory.ReleaseComObject(form);
			}
		}


		/// <summary>
		/// Builds one unsaved manufacturing order per row, or per group of rows, plus their
		/// semi-product orders. It then schedules them all in one run and loads the results form.
		/// The progress bar is sized at the order count plus 2; for 3 orders the first text is
		/// "1/5".
		/// </summary>
		public void OpenSchedulingBoard(List<OrderData> lst, string parentOrderRecomendataionForm, Dictionary<OrderRecommendationDocuments, bool> config, int series)
		{
			MultiScheduleParameters multiScheduleParameters = new MultiScheduleParameters(string.Empty);
			multiScheduleParameters.FromMRP = true;
			MultiScheduleParameters fakeParameters = new MultiScheduleParameters(string.Empty);
			ProgressBarManager progressBar = new ProgressBarManager(ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", lst.Count + 2);
			try
			{
                // One dictionary is given to every order built in this call, so they all share the
                // same bill of materials objects keyed by string.
                var referenceDict = new System.Collections.Concurrent.ConcurrentDictionary<string, CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial>();
				progressBar.SetText($"{1}/{lst.Count + 2}");
				progressBar.NextPosition();
				int counter = 1;

				// If the settings lack the ManufacturingOrder key, the indexer throws and the
				// catch below registers the error. When the setting is on, rows that share all
				// seven key fields become one order. For example, two rows for the same item with
				// quantities 5 and 7 give one order of 12, carrying both rows.
				if(config[OrderRecommendationDocuments.ManufacturingOrder])
                {
					var groupedOrders = lst.GroupBy(p => new { p.ItemCode, Revision = p.RevisionCode, p.DueDate, p.DueTime, p.InternalLeadTime, p.OriginalDueDate, p.WarehouseCode })
							   .Select(p => new { Key = p.Key, Items = p.ToArray() });
                    foreach (var g in groupedOrders)
                    {
                        var manufacturingOrder = (ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                        manufacturingOrder.Create = true;
                        manufacturingOrder.ReferenceDictionary = referenceDict;
                        string bomCode = API.Tools.ItemUtils.Technology.GetBomCode("", g.Key.ItemCode, g.Key.Revision);
                        // A group without a bill of materials code gets no order and no progress
                        // step.
                        if (string.IsNullOrEmpty(bomCode))
                        {
                            continue;
                        }
                        manufacturingOrder.U_BOMCode = bomCode;
                        manufacturingOrder.U_Quantity = g.Items.Sum(p => p.Quantity);
                        // Only the grouped path sets lead time, original delivery date and
                        // required time; the per-row path below leaves them unset.
                        manufacturingOrder.InternalLeadTime = Core.UI.Tools.DateAndTimeConversionsToolClass
                                        .ConvertLeadTimeToTimeSpan(g.Key.InternalLeadTime);
                        manufacturingOrder.OriginalDeliveryDateTime = g.Key.OriginalDueDate;
                        ((API.Documents.ManufacturingOrder.IManufacturingOrder)manufacturingOrder).U_RequiredTime = Core.UI.Tools.DateAndTimeConversionsToolClass
                                        .ConvertTimeStringToDateTimeObject(g.Key.DueTime, new Core.UI.Tools.DateTimeFormattingSapSettings());
                        manufacturingOrder.U_Warehouse = g.Key.WarehouseCode;
                        manufacturingOrder.Series = series;
                        // Scheduling is backward from the due date, and both the planned end date
                        // and the planned end time are taken from DueDate.
                        manufacturingOrder.U_SchedulingMtd = API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward;
                        manufacturingOrder.U_RequiredDate = g.Key.DueDate;
                        manufacturingOrder.StickedObject = g.Items;
                        manufacturingOrder.U_PlannedEndDate = g.Key.DueDate;
                        ((API.Documents.ManufacturingOrder.IManufacturingOrder)manufacturingOrder).U_PlannedEndTime = g.Key.DueDate;


                        //Formula refresh
                        if (manufacturingOrder.RecalcRequired())
                            manufacturingOrder.RecalcFormulas();

                        // The semi-product orders are added right after their parent, so they
                        // enter the input list in that order.
                        var semiProdOrders = manufacturingOrder.GetMorListForSemiProductInternal(true, true, 1);

                        multiScheduleParameters.InputList.Add(manufacturingOrder);
                        multiScheduleParameters.InputList.AddRange(semiProdOrders);

                        progressBar.NextPosition();
						progressBar.SetText($"{(++counter)}/{lst.Count + 2}");
					}
				}
                else
                {
					// With consolidation off, each row becomes its own order carrying only that
					// row.
					foreach(var order in lst)
                    {
						var manufacturingOrder = (ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
						manufacturingOrder.Create = true;
                        manufacturingOrder.ReferenceDictionary = referenceDict;
						string bomCode = API.Tools.ItemUtils.Technology.GetBomCode("", order.ItemCode, order.RevisionCode);
						if (string.IsNullOrEmpty(bomCode))
						{
							continue;
						}
						manufacturingOrder.U_BOMCode = bomCode;
						manufacturingOrder.U_Quantity = order.Quantity;
						manufacturingOrder.U_Warehouse = order.WarehouseCode;
						manufacturingOrder.Series = series;
						manufacturingOrder.U_SchedulingMtd = API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward;
						manufacturingOrder.U_RequiredDate = order.DueDate;
						manufacturingOrder.StickedObject = new []{ order };
						manufacturingOrder.U_PlannedEndDate = order.DueDate;
						((API.Documents.ManufacturingOrder.IManufacturingOrder)manufacturingOrder).U_PlannedEndTime = order.DueDate;


						//Formula refresh
						if (manufacturingOrder.RecalcRequired())
							manufacturingOrder.RecalcFormulas();

						var semiProdOrders = manufacturingOrder.GetMorListForSemiProductInternal(true, true, 1);

						multiScheduleParameters.InputList.Add(manufacturingOrder);
						multiScheduleParameters.InputList.AddRange(semiProdOrders);

						progressBar.NextPosition();
						progressBar.SetText($"{(++counter)}/{lst.Count + 2}");
					}
				}


				progressBar.NextPosition();
				progressBar.SetText($"{lst.Count + 1}/{lst.Count + 2}");
                //Schedule
                ScheduleManager scheduleMgr = new ScheduleManager(string.Empty);

				// Parents are linked, lower-level children are created and the orders are sorted
				// before Schedule runs, and all of it works on the input list filled above.
				multiScheduleParameters.UpdateParents();
				multiScheduleParameters.CreateLowerlevelChildren();
				multiScheduleParameters.SortMor();
				ScheduleResults scheduleResults = scheduleMgr.Schedule(multiScheduleParameters);

				fakeParameters.UpdateParents();
				fakeParameters.CreateLowerlevelChildren();
				fakeParameters.SortMor();

				scheduleResults.Results.AddRange(fakeParameters.InputList);

				progressBar.NextPosition();
				//Results presentation
				MORScheduleResultsForm.Title = Translation.GetTranslatedMessage("DORBEFEN_SchedulingBoard");
				MORScheduleResultsForm.Mode = CylaLia.ProcessForce.Tools.Schedule.Mode.SemiCreationAdd;
				MORScheduleResultsForm.ResultsToLoad = scheduleResults;
				MORScheduleResultsForm.ParentOrderRecomendationForm = parentOrderRecomendataionForm;
				MORScheduleResultsForm.FromMRP = true;
				MORScheduleResultsForm.MRPData = lst;
				MORScheduleResultsForm.ScheduleMode = "B";
				// The bar is stopped before the board opens; if an exception is thrown, the
				// catch below stops it.
				progressBar.Stop();
				progressBar.Dispose();
                FormDispatcher.Dispatch("DORBEFEN_MORSEMRESH").LoadForm();
			}
			catch (Exception e)
			{
				// Errors from stopping the bar are swallowed, so the original exception is still
				// registered and shown with the translated message.
				try
				{
					progressBar.Stop();
					progressBar.Dispose();
				}
				catch { }
				ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_MRPScheduligBoardOpeningFailed"), true, e);
			}
		}
}

}
