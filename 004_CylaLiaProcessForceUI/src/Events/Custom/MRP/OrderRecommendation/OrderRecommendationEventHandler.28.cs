/*
 * Handles events on an order-recommendation form whose matrix "3" is bound to the data table
 * "OrdRecDT". A combo pick in that matrix refreshes one row's warehouse and prices. A pick in
 * "yca" builds unsaved manufacturing orders from the table rows, schedules them and opens a
 * scheduling board. Pressing "1" in update mode turns the rows into documents through
 * OrderRecommendationValidator, updates the recommendation data, removes created rows and shows
 * result forms. Link presses in the matrix open item, bill of materials or blanket agreement
 * forms, and COM objects taken from the form are released in finally blocks.
 */
using CylaLia.Core.UI.Forms;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.MORScheduleResults;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.CreatedRecommendations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Formula;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Forms.Models;
using System.Linq;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendationErrors;
using CylaLia;
using CylaLia.Core.SAP;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
	internal partial class OrderRecommendationEventHandler : ApplicationItemEvent
	{
		
		/// <summary>
		/// Resets the "yca" button combo to its caption and its two choices, so it is ready for the
		/// next pick after one has been handled.
		/// </summary>
		private void ReloadCopyToButton(ButtonCombo btn)
		{
			// Removing at index 0 until Count reaches 0 works because each removal shifts the rest
			// down. Removing by a rising index would skip every other entry.
			while (btn.ValidValues.Count != 0)
			{
				btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
			}

			btn.Caption = Translation.GetTranslatedMessage("DORBEFEN_OrderRecYCA");
			// "MOR" and "SMOR" are the exact keys that OnComboSelectAfter switches on, so renaming
			// them here breaks that switch.
			btn.ValidValues.Add("MOR", Translation.GetTranslatedMessage("DORBEFEN_orderRecAllMors"));
			btn.ValidValues.Add("SMOR", Translation.GetTranslatedMessage("DORBEFEN_orderRecSelectedMors"));
		}


		/// <summary>
		/// The guard flag and resize info are set once at construction, before any event reaches
		/// this handler.
		/// </summary>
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
				// Freezing stops the form redrawing during the row refresh. It is paired with
				// Freeze(false) in the outer finally, so the form is unfrozen even when a step
				// throws.
				form.Freeze(true);
				// Only a pick in column "8" of matrix "3" triggers this refresh, and only for the
				// row that changed.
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
						// The flush puts the value just picked into the data table, because the
						// price setters read the table and not the matrix. LoadFromDataSourceEx
						// then shows their results in the matrix.
						MatrixProductionOrders.FlushToDataSource();
                        // Matrix rows start at 1 and data table rows at 0, hence Row - 1: a pick
                        // in matrix row 3 updates table row 2.
                        SetUnitPriceForProductionOrder(DT, itemEvent.Row - 1);
                        SetUnitPriceForPurchaseDocuments(DT, itemEvent.Row - 1);
						MatrixProductionOrders.LoadFromDataSourceEx(false);
					}
					finally
					{
                        // Inner objects are released before the collections they were taken from.
                        Memory.ReleaseComObject(MatrixProductionOrders);
						Memory.ReleaseComObject(ProductionOrderGrid);
						Memory.ReleaseComObject(Items);
                        Memory.ReleaseComObject(DT);
						Memory.ReleaseComObject(DataTables);
						Memory.ReleaseComObject(DataSources);
					}
				}

				// ItemChanged is true only when a value was actually picked, so an unchanged pick
				// opens nothing.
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
                        // GetOrders turns every row of "OrdRecDT" into an OrderData; the switch
                        // below filters that list.
                        List<OrderData> Orders = OrderRecommendationDataTransferer.GetOrders(DT);
                        // int.Parse throws if the series field is empty or not numeric. The outer
                        // catch then shows the error and no board opens.
                        int series = int.Parse(UDSs.Item("ManOrdSrs").Value.Trim());

                        // If Selected matches neither key, this list stays empty and the board is
                        // still opened with no orders.
                        List<OrderData> Orders2 = new List<OrderData>();

            

                        switch (Selected)
                        {
                            // "MOR" keeps every manufacturing-order row. "SMOR" also requires the
                            // row's Create flag to be true, so other order types never reach the
                            // board.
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

                        // The reset runs before the board opens, so the combo is back on its
                        // caption even if opening the board fails.
                        ReloadCopyToButton(YCA);

						Dictionary<OrderRecommendationDocuments, bool> consolidationSettings = GetConsolidationSettings(form);

						// OpenSchedulingBoard catches and reports its own errors, so the outer
						// catch here only sees failures from the steps above.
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
		/// Builds manufacturing order documents in memory from the rows, either one per row or one
		/// per consolidated group, together with their semi-product orders. It schedules them with
		/// a ScheduleManager and passes the results to MORScheduleResultsForm through static
		/// properties before loading that form. The progress bar maximum is lst.Count + 2. Any
		/// exception stops the bar and is registered and displayed.
		/// </summary>
		public void OpenSchedulingBoard(List<OrderData> lst, string parentOrderRecomendataionForm, Dictionary<OrderRecommendationDocuments, bool> config, int series)
		{
			MultiScheduleParameters multiScheduleParameters = new MultiScheduleParameters(string.Empty);
			multiScheduleParameters.FromMRP = true;
			MultiScheduleParameters fakeParameters = new MultiScheduleParameters(string.Empty);
			ProgressBarManager progressBar = new ProgressBarManager(ConnectionHolder.Application, "DORBEFEN_CreateSchedulingReport", lst.Count + 2);
			try
			{
                // This single dictionary is given to every order built below, so all of them share
                // one reference dictionary.
                var referenceDict = new System.Collections.Concurrent.ConcurrentDictionary<string, CylaLia.ProcessForce.API.Documents.BillOfMaterials.IBillOfMaterial>();
				progressBar.SetText($"{1}/{lst.Count + 2}");
				progressBar.NextPosition();
				int counter = 1;

				// The indexer throws if the settings lack the ManufacturingOrder key, and the
				// catch below reports it. When true, rows are consolidated.
				if(config[OrderRecommendationDocuments.ManufacturingOrder])
                {
					// Rows that match on all seven key fields become one order. For example, two
					// rows for the same item, revision, dates, time, lead time and warehouse with
					// quantities 5 and 3 give one order of 8, while a different due time keeps
					// them as two orders.
					var groupedOrders = lst.GroupBy(p => new { p.ItemCode, Revision = p.RevisionCode, p.DueDate, p.DueTime, p.InternalLeadTime, p.OriginalDueDate, p.WarehouseCode })
							   .Select(p => new { Key = p.Key, Items = p.ToArray() });
                    foreach (var g in groupedOrders)
                    {
                        var manufacturingOrder = (ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder)ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ManufacturingOrder);
                        manufacturingOrder.Create = true;
                        manufacturingOrder.ReferenceDictionary = referenceDict;
                        string bomCode = API.Tools.ItemUtils.Technology.GetBomCode("", g.Key.ItemCode, g.Key.Revision);
                        // A group whose item and revision give no BOM code is skipped with no
                        // message, and the progress bar does not advance for it.
                        if (string.IsNullOrEmpty(bomCode))
                        {
                            continue;
                        }
                        manufacturingOrder.U_BOMCode = bomCode;
                        manufacturingOrder.U_Quantity = g.Items.Sum(p => p.Quantity);
                        manufacturingOrder.InternalLeadTime = Core.UI.Tools.DateAndTimeConversionsToolClass
                                        .ConvertLeadTimeToTimeSpan(g.Key.InternalLeadTime);
                        manufacturingOrder.OriginalDeliveryDateTime = g.Key.OriginalDueDate;
                        manufacturingOrder.U_RequiredTime = Core.UI.Tools.DateAndTimeConversionsToolClass
                                        .ConvertTimeStringToDateTimeObject(g.Key.DueTime, new Core.UI.Tools.DateTimeFormattingSapSettings());
                        manufacturingOrder.U_Warehouse = g.Key.WarehouseCode;
                        manufacturingOrder.Series = series;
                        manufacturingOrder.U_SchedulingMtd = API.Documents.ManufacturingOrder.PF_MORSchedulingMthd.Backward;
                        manufacturingOrder.U_RequiredDate = g.Key.DueDate;
                        // StickedObject holds all of the group's source rows, so one order carries
                        // every row it was summed from.
                        manufacturingOrder.StickedObject = g.Items;
                        manufacturingOrder.U_PlannedEndDate = g.Key.DueDate;
                        manufacturingOrder.U_PlannedEndTime = g.Key.DueDate;


                        //Formula refresh
                        if (manufacturingOrder.RecalcRequired())
                            manufacturingOrder.RecalcFormulas();

                        // The semi-product orders are added right after their parent in InputList.
                        var semiProdOrders = manufacturingOrder.GetMorListForSemiProductInternal(true, true, 1);

                        multiScheduleParameters.InputList.Add(manufacturingOrder);
                        multiScheduleParameters.InputList.AddRange(semiProdOrders);

                        progressBar.NextPosition();
						progressBar.SetText($"{(++counter)}/{lst.Count + 2}");
					}
				}
                else
                {
					// Without consolidation each row gets its own order. Unlike the grouped
					// branch, lead time, required time and original delivery date are not set
					// here.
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
						// StickedObject here is a one-element array, the same shape as the grouped
						// branch's g.Items.
						manufacturingOrder.StickedObject = new []{ order };
						manufacturingOrder.U_PlannedEndDate = order.DueDate;
						manufacturingOrder.U_PlannedEndTime = order.DueDate;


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

				// These three calls prepare InputList in this order before Schedule reads it.
				multiScheduleParameters.UpdateParents();
				multiScheduleParameters.CreateLowerlevelChildren();
				multiScheduleParameters.SortMor();
				ScheduleResults scheduleResults = scheduleMgr.Schedule(multiScheduleParameters);

				fakeParameters.UpdateParents();
				fakeParameters.CreateLowerlevelChildren();
				fakeParameters.SortMor();

				// The results list is extended with fakeParameters.InputList after scheduling.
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
				// Errors from stopping the bar are swallowed, so the exception that is registered
				// is the one that caused the failure.
				try
				{
					progressBar.Stop();
					progressBar.Dispose();
				}
				catch { }
				ExceptionHandler.RegisterErrorAndDisplay(Translation.GetTranslatedMessage("DORBEFEN_MRPScheduligBoardOpeningFailed"), true, e);
			}
		}
		
		/// <summary>
		/// Because this runs before the press, SetBubbleEvent(false) cancels the form's own
		/// handling of the button. Every failure path below cancels it so the form stays open.
		/// </summary>
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
            Form form = itemEvent.CurrentForm;
			Matrix ordersMatrix = form.Items.Item("3").Specific as Matrix;
            DataSource DataSources = form.DataSources;
            DataTable DataTable = DataSources.DataTables.Item("OrdRecDT");
            DataRows DTRow = DataTable.Rows;
			UserDataSource oSource = DataSources.UserDataSources.Item("IsNewMrp");
            if(itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_UPDATE_MODE)
            {
				// A "Y" in the IsNewMrp user data source picks the new-MRP update methods over the
				// older ones in both result branches.
				bool isNewMrpSource = oSource.ValueEx == "Y";

				List<OrderData> orders = null;
				try
				{
					// The flush puts the user's matrix edits into the table before GetOrders reads
					// it.
					ordersMatrix.FlushToDataSource();

					orders = OrderRecommendationDataTransferer.GetOrders(DataTable);


					Dictionary<OrderRecommendationDocuments, int> documentSeriesConfig;
					try
					{

						// A failure to get series is shown on the status bar and cancels the press
						// before any document is created.
						documentSeriesConfig = GetDocumentSeries(form, orders);
					}
					catch (Exception e)
					{
						ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
						SetBubbleEvent(false);
						return;
					}
					Dictionary<OrderRecommendationDocuments, bool> consolidationConfig;
					try
					{
						consolidationConfig = GetConsolidationSettings(form);
					}
					catch
					{
						StatusBarTools.DisplayErrorMessage("DORBEFEN_OrderRecommendation_ConsolidationConfigurationCouldNotBeRetrievedError");
						SetBubbleEvent(false);
						return;
					}

                    int docsToCreate = 0;
                    // The expected count is taken before creation. If it differs from docsToCreate
                    // returned by CreateDocuments, the partial-failure branch runs. For example, 5
                    // expected and 3 reported means some rows failed.
                    int notCreatedDocs = GetNoOfDocumentsToCreate(orders);
					int createdDocuments = 0;

					List<OrderRecommendationValidator.CreatedDocument> createdRecommendations = new List<OrderRecommendationValidator.CreatedDocument>(1);


					var validationResult = OrderRecommendationValidator.CreateDocuments(orders, out docsToCreate, documentSeriesConfig, consolidationConfig, out createdDocuments, out createdRecommendations);

					if (notCreatedDocs != docsToCreate)
					{
						//Document has not been created. Remove data from tables. Generate error messages
						SetBubbleEvent(false);
                        // Clearing first means the errors form lists only this press's failures.
                        OrderRecommendationErrorsForm.ClearErrors();

						List<int> successfulDocs = new List<int>();
						// Each result pairs a recommendation row number with a message. An empty
						// message means that row's document was created.
						foreach (var errorPair in validationResult)
						{
							if (string.IsNullOrEmpty(errorPair.Value))
							{
								successfulDocs.Add(errorPair.Key);
							}
							else
							{
								StatusBarTools.DisplayMessage("CT_DS_MRP_RecommendationRowNoDocumentCouldNotBeCreated", errorPair.Key, errorPair.Value);
								OrderRecommendationErrorsForm.AddError(Translation.GetTranslatedMessage("CT_DS_MRP_RecommendationRowNoDocumentCouldNotBeCreated", errorPair.Key, errorPair.Value));
							}
						}

						// A failed data update is shown and registered, but the created rows are
						// still removed from the table below.
						try
						{
							if (isNewMrpSource)
							{
								OrderRecommendationValidator.UpdateNewMrpRecommendationData(orders, successfulDocs);
							}
							else
							{
								OrderRecommendationValidator.UpdateRecommendationData(orders, successfulDocs);
							}
						}
						catch (Exception exc)
						{
							ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
							ExceptionHandler.RegisterError(exc.Message, true, exc);
						}

						// Only rows listed in successfulDocs are removed. The returned count
						// decides whether the summary box is shown.
						int successfulyCreated = DisposeCreatedOrders(DataTable, successfulDocs, false);

						if (successfulyCreated > 0)
						{
							var result = ConnectionHolder.Application.MessageBox(
								string.Format(Translation.GetTranslatedMessage("DORBEFEN_OrdRec_OnlyAFewWereCreatedInfoMessageBox"), notCreatedDocs, successfulDocs.Count)
								, 1, "OK", "", "");
							// The box has one button, so result 1 means it was closed with OK. If
							// no rows remain the form closes; otherwise the matrix is reloaded to
							// show what remains.
							if (result == 1)
							{
								if (DTRow.Count == 0)
								{
									form.Close();
								}
								else
								{
									ordersMatrix.LoadFromDataSource();
								}
							}
						}
						// In the partial branch the errors form always opens, even when no
						// document was created.
						FormDispatcher.Dispatch("DORBEFEN_OrdRecErrors").LoadForm();

                        StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_NotAllDocumentsCreated");
					}
					else
					{
						StatusBarTools.DisplayMessage("DORBEFEN_OrderRecommendation_CreateSuccess");
						try
						{
							if (isNewMrpSource)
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
							ExceptionHandler.RegisterError(exc.Message, true, exc);
						}

						// Removes the created rows from the table. The summary box appears only if
						// at least one row was removed.
						int numOrdersToFilter = DisposeCreatedOrders(DataTable);
						if (numOrdersToFilter > 0)
						{
							var result = ConnectionHolder.Application.MessageBox(
								string.Format(docsToCreate == 1 ? Translation.GetTranslatedMessage("DORBEFEN_OrdRec_InfoSingleMessageBox") : Translation.GetTranslatedMessage("DORBEFEN_OrdRec_InfoMessageBox"), createdDocuments)
								, 1, "OK", "", "");
							if (result == 1)
							{
								if (DTRow.Count == 0)
								{
									form.Close();
								}
								else
								{
									ordersMatrix.LoadFromDataSource();
								}
							}
						}
					}

					try
					{
						// The created-recommendations form opens only when the validator reported
						// at least one document. A failure there is only registered, not shown as
						// a cancelled press.
						if (createdRecommendations.Count > 0)
						{
							CreatedRecommendationsForm.LoadData(FormDispatcher.Dispatch("DORBEFEN_CrRecomms").LoadForm(), createdRecommendations);
						}
					}
					catch(Exception ex)
					{
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					}

				}
				catch (Exception e)
				{
                    // Any other failure in creation is shown, registered, and cancels the press.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_OrderRecommendation_ValidationException", e.Message);
					ExceptionHandler.RegisterError(e.Message, true, e);
					SetBubbleEvent(false);
				}

			}
            else if(itemEvent.ItemUID == "1" && form.Mode == BoFormMode.fm_OK_MODE)
            {
                form.Close();
            }
			else if(itemEvent.ItemUID == "2")
			{
				form.Close();
			}
		}


        #region Get Matrix Value
        /// <summary>
        /// Reads one cell of matrix "3" as an EditText and returns its string value. It expects
        /// columnId to hold edit-text cells, because the cast is done with as.
        /// </summary>
        private object GetMatrixValue(Form form, string columnId, int rowNo)
        {
            Items items = form.Items;
            Item item = items.Item("3");
            Matrix matrix = item.Specific as Matrix;
            Columns columns = matrix.Columns;
            Column column = columns.Item(columnId);
            Cells cells = column.Cells;
            Cell cell = cells.Item(rowNo);
            EditText editText = (cell.Specific as EditText);

            // The value is read inside try, so finally releases every intermediate COM object,
            // innermost first, once the return value is taken.
            try
            {
                return editText.Value;
            }
            finally
            {
                Memory.ReleaseComObject(editText);
                Memory.ReleaseComObject(cell);
                Memory.ReleaseComObject(cells);
                Memory.ReleaseComObject(column);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        #endregion

		/// <summary>
		/// The enum value is cast from a raw number and used only for the blanket agreement link
		/// below.
		/// </summary>
		private const BoFormObjectEnum BlanketAgreementFormObject = (BoFormObjectEnum)1250000025;

		/// <summary>
		/// Each handled column cancels the default link action with SetBubbleEvent(false) and opens
		/// its own target instead. Links in other columns or items keep their default behaviour.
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
					// The revision link opens item details with the value from column "7", not
					// from the revision column.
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
					var routingCode = ((string)GetMatrixValue(form, "7", itemEvent.Row));
					if (!string.IsNullOrEmpty(routingCode))
					{
						var revisionNo = ((string)GetMatrixValue(form, "RevCodeCol", itemEvent.Row));
						string itemUid = string.Empty;
						// Without a revision the default BOM of the item is looked up; with one,
						// the BOM for that revision.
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
							// When no BOM code is found, the item master form opens for the code
							// instead.
							ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_Items, "", routingCode);
						}
					}
					SetBubbleEvent(false);
				}

				else if (itemEvent.ColUID == "1980002022") //blanket agreement id
				{
					try
					{
						var blanketId = ((string)GetMatrixValue(form, "1980002022", itemEvent.Row));
						// Empty and "0" ids open nothing. Convert.ToInt32 throws on a non-numeric
						// id, and the finally below still cancels the default link before the
						// exception leaves this method.
						if (!string.IsNullOrEmpty(blanketId) && blanketId != "0")
						{
							var blanketAgrDocEntry = OrderRecommendationValidator.GetBlanketAgreementId(Convert.ToInt32(blanketId));
							// The form opens only when a document entry is found for the id.
							if (!string.IsNullOrEmpty(blanketAgrDocEntry))
							{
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
