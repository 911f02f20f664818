/*
 * Drives an SAP Business One inspection-results form: filter fields in user data sources select
 * which checkpoint rows fill the "InspResDt" data table behind the "InspResMtx" matrix, and matrix
 * edits are written back to maintenance orders. Filter lookups replace the standard
 * choose-from-list with a shared DataSelector form. OnChooseFromListBefore stores the list UID
 * (and, for findings, the matrix row) in DataSelectorType and DataSelectorRowNumber, and
 * OnDataSelectionAfter later reads them to apply the pick. Cell edits are flushed to the data
 * table and the row is marked modified through InspectionResultsTools. When the form is in update
 * mode, pressing item "1" saves rows flagged Update into their maintenance orders. Every COM
 * object taken from the form is released in a finally block.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Custom;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Menu.Adders;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Common;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Common;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionResults {

	/// <summary>
	/// The same form type string is also tested in HandleEvent and OnDataSelectionAfter, so all
	/// three must be changed together.
	/// </summary>
	[EnableEvent("DORBEFEN_InspResults")]
	internal class InspectionResultsEventHandler : ApplicationItemEvent {
		/// <summary>
		/// Only edits to the "Value" column are tracked by OnValidateAfter; other editable columns
		/// mark rows modified through their own press or combo events.
		/// </summary>
		public InspectionResultsEventHandler() {
			ColumnsToValidate = new List<string>();
			ColumnsToValidate.Add("Value");
		}

		#region Events Overrides

		/// <summary>
		/// Applies a standard choose-from-list pick. Find mode and an empty selection are ignored.
		/// The maintainable item list also resets the filters, and any non-empty pick reloads the
		/// results grid.
		/// </summary>
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
			var form = itemEvent.CurrentForm;
			var CFL_Event = itemEvent.CFL_Event;
			var selectedObjects = CFL_Event.SelectedObjects;

			try {
				// These early returns sit inside the outer try, so the event objects are still
				// released.
				if (form.Mode == BoFormMode.fm_FIND_MODE) return;
				if (selectedObjects == null) return;
				var dataRows = selectedObjects.Rows;

				try {
					// With zero selected rows nothing is changed or reloaded, and the finally
					// blocks still release the rows.
					if (dataRows.Count == 0) return;

					try {
						form.Freeze(true);
						string chooseFromListUID = CFL_Event.ChooseFromListUID;
						if (chooseFromListUID == "CFL_MICodes") {
							// Only the first selected row is used, even if the list allowed more
							// than one.
							var selectedCode = selectedObjects.GetValue("Code", 0).ToString();
							// A blank code returns before the reload, but the finally still
							// unfreezes the form.
							if (string.IsNullOrEmpty(selectedCode)) return;

							string MiName = selectedObjects.GetValue("U_Description", 0).ToString();
							var dataSources = form.DataSources;
							var userDataSources = dataSources.UserDataSources;
							var MiCode = userDataSources.Item("MiCode");
							var MiName1 = userDataSources.Item("MiName");
							var CheckpointType = userDataSources.Item("CheckpType");
							var ConfRating = userDataSources.Item("ConfRating");
							var Status = userDataSources.Item("Status");
							var FrAspect = userDataSources.Item("AspctFr");
							var ToAspect = userDataSources.Item("AspctTo");
							var FrPointType = userDataSources.Item("PntTypeFr");
							var ToPointType = userDataSources.Item("PntTypeTo");
							var FrAspectPoint = userDataSources.Item("AspPntFr");
							var ToAspectPoint = userDataSources.Item("AspPntTo");
							var ShowEntries = userDataSources.Item("ShowEnt");

							try {
								MiCode.ValueEx = selectedCode;
								MiName1.ValueEx = MiName;
								// The aspect, point type and aspect point selectors all query by
								// MiCode, so values picked for the previous item are cleared along
								// with the other filters.
								CheckpointType.ValueEx = "";
								ConfRating.ValueEx = "";
								Status.ValueEx = "";
								FrAspect.ValueEx = "";
								ToAspect.ValueEx = "";
								FrPointType.ValueEx = "";
								ToPointType.ValueEx = "";
								FrAspectPoint.ValueEx = "";
								ToAspectPoint.ValueEx = "";
								ShowEntries.ValueEx = "";
							} finally {
								Memory.ReleaseComObject(
									ShowEntries,
									ToAspectPoint,
									FrAspectPoint,
									ToPointType,
									FrPointType,
									ToAspect,
									FrAspect,
									Status,
									ConfRating,
									CheckpointType,
									MiName1,
									MiCode,
									userDataSources,
									dataSources
								);
							}
						}

						// This runs for any choose-from-list UID that reaches this point, not only
						// CFL_MICodes, so the grid always reflects the current filter values.
						InspectionResultsTools.LoadInspectionResults(form);
					} finally {
						form.Freeze(false);
					}
				} finally {
					Memory.ReleaseComObject(dataRows);
				}
			} finally {
				Memory.ReleaseComObject(
					selectedObjects,
					CFL_Event,
					form
				);
			}
		}

		/// <summary>
		/// Applies the row picked in the DataSelector form. DataSelectorType, set when the selector
		/// was opened, decides which field receives the value. Only the first entry of data, at
		/// data.Keys[0], is read.
		/// </summary>
		public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data) {
			// These two returns happen before the try, so the form is not frozen and the selector
			// objects are not disposed on these paths.
			if (string.IsNullOrEmpty(DataSelectorHolder.FormUid)) return;
			if (ConnectionHolder.Application.Forms.Item(FormUid).TypeEx != "DORBEFEN_InspResults") return;
			var form = ConnectionHolder.Application.Forms.Item(FormUid);
			try {
				form.Freeze(true);
				if (data.Count > 0) {
					if (data[data.Keys[0]].Count > 0) {
						bool wasFound = false;

						// Each filter case copies one column of the chosen row into its user data
						// source and sets wasFound so the grid is reloaded with the new filter.
						switch (DataSelectorType) {
							case "CFL_AspectPointsFrom":
								if (data.Count > 0) {
									if (data[data.Keys[0]].Count > 0) {
										var dataSources = form.DataSources;
										var userDataSources = dataSources.UserDataSources;
										var userDataSource = userDataSources.Item("AspPntFr");
										try {
											// A value that is not a string throws
											// InvalidCastException here, which the catch below
											// reports.
											userDataSource.ValueEx = (string)data[data.Keys[0]]["U_AspectPointId"];
										} finally {
											Memory.ReleaseComObject(
												userDataSource,
												userDataSources,
												dataSources
											);
										}
										wasFound = true;
									}
								}
								break;
							case "CFL_AspectPointsTo":
								if (data.Count > 0) {
									if (data[data.Keys[0]].Count > 0) {
										var dataSources = form.DataSources;
										var userDataSources = dataSources.UserDataSources;
										var userDataSource = userDataSources.Item("AspPntTo");
										try {
											userDataSource.ValueEx = (string)data[data.Keys[0]]["U_AspectPointId"];
										} finally {
											Memory.ReleaseComObject(
												userDataSource,
												userDataSources,
												dataSources
											);
										}
										wasFound = true;
									}
								}
								break;
							case "CFL_PointTypesFrom":
								if (data.Count > 0) {
									if (data[data.Keys[0]].Count > 0) {
										var dataSources = form.DataSources;
										var userDataSources = dataSources.UserDataSources;
										var userDataSource = userDataSources.Item("PntTypeFr");
										try {
											userDataSource.ValueEx = (string)data[data.Keys[0]]["U_PointType"];
										} finally {
											Memory.ReleaseComObject(
												userDataSource,
												userDataSources,
												dataSources
											);
										}
										wasFound = true;
									}
								}
								break;
							case "CFL_PointTypesTo":
								if (data.Count > 0) {
									if (data[data.Keys[0]].Count > 0) {
										var dataSources = form.DataSources;
										var userDataSources = dataSources.UserDataSources;
										var userDataSource = userDataSources.Item("PntTypeTo");
										try {
											userDataSource.ValueEx = (string)data[data.Keys[0]]["U_PointType"];
										} finally {
											Memory.ReleaseComObject(
												userDataSource,
												userDataSources,
												dataSources
											);
										}
										wasFound = true;
									}
								}
								break;
							case "CFL_AspectsFrom":
								if (data.Count > 0) {
									if (data[data.Keys[0]].Count > 0) {
										var dataSources = form.DataSources;
										var userDataSources = dataSources.UserDataSources;
										var userDataSource = userDataSources.Item("AspctFr");
										try {
											userDataSource.ValueEx = (string)data[data.Keys[0]]["U_Aspect"];
										} finally {
											Memory.ReleaseComObject(
												userDataSource,
												userDataSources,
												dataSources
											);
										}
										wasFound = true;
									}
								}
								break;
							case "CFL_AspectsTo":
								if (data.Count > 0) {
									if (data[data.Keys[0]].Count > 0) {
										var dataSources = form.DataSources;
										var userDataSources = dataSources.UserDataSources;
										var userDataSource = userDataSources.Item("AspctTo");
										try {
											userDataSource.ValueEx = (string)data[data.Keys[0]]["U_Aspect"];
										} finally {
											Memory.ReleaseComObject(
												userDataSource,
												userDataSources,
												dataSources
											);
										}
										wasFound = true;
									}
								}
								break;
							// Writes the chosen finding into the data table row behind matrix row
							// DataSelectorRowNumber. Matrix rows are 1-based and table rows
							// 0-based, so matrix row 3 maps to table row 2.
							case "CFL_Findings":
								if (data.Count > 0) {
									if (data[data.Keys[0]].Count > 0) {
										var items = form.Items;
										var item = items.Item("InspResMtx");
										var matrix = item.Specific as Matrix;
										var dataSources = form.DataSources;
										var userDataSources = dataSources.UserDataSources;
										var dataTables = dataSources.DataTables;
										var dataTable = dataTables.Item("InspResDt");

										try {
											form.Freeze(true);
											// Flushing first keeps unsaved edits in the other
											// cells, because the matrix is reloaded from the table
											// two lines later.
											matrix.FlushToDataSource();
											var findingCode = (string)data[data.Keys[0]]["U_FindCode"];
											dataTable.SetValue("Finding", DataSelectorRowNumber - 1, findingCode);
											matrix.LoadFromDataSourceEx(false);
											// wasFound stays false in this case, so the grid is
											// not reloaded and the edited row stays in place,
											// marked as modified.
											InspectionResultsTools.SetModifiedRow(form, DataSelectorRowNumber);
										} finally {
											form.Freeze(false);
											Memory.ReleaseComObject(
												dataTable,
												dataTables,
												userDataSources,
												dataSources,
												matrix,
												item,
												items
											);
										}
									}
								}
								break;
							default: break;
						}

						if (wasFound)
							InspectionResultsTools.LoadInspectionResults(form);
					}
				}
			} catch (Exception ex) {
				// Errors are registered rather than rethrown. The finally unfreezes the form and
				// disposes both selector holders on success or failure alike.
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			} finally {
				form.Freeze(false);
				DataSelectorForm.Dispose();
				DataSelectorHolder.Dispose();
				Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// Handles presses before the default action. The item link opens the maintainable item
		/// master data, and item "1" in update mode saves checkpoints itself.
		/// </summary>
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent) {
			var form = itemEvent.CurrentForm;

			try {
				var itemUID = itemEvent.ItemUID;
				switch (itemUID) {
					case "MiCodeLnk":
						var dataSources = form.DataSources;
						var userDataSources = dataSources.UserDataSources;
						var text = userDataSources.Item("MiCode");
						try {
							// A blank item code returns without opening anything; the finally
							// still releases the data sources.
							if (string.IsNullOrEmpty(text.ValueEx)) return;
							FormOpener.OpenMasterDataForm("DORBEFEN_MainItem", text.ValueEx, ObjectTypes.otMaintainableItem);
						} finally {
							Memory.ReleaseComObject(
								text,
								userDataSources,
								dataSources
							);
						}
						break;
					case "1":
						if (form.Mode == BoFormMode.fm_UPDATE_MODE) {
							// Saves flagged rows into their maintenance orders, then reloads the
							// grid so it shows the stored values.
							UpdateChecpoints(form);
							InspectionResultsTools.LoadInspectionResults(form);
							// Turning bubbling off keeps the standard action of item "1" from
							// running after the orders have been written.
							SetBubbleEvent(false);
						}
						break;
					default: break;
				}
			} finally {
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
			base.OnItemPressedAfter(FormUID, ref itemEvent);

			var form = itemEvent.CurrentForm;

			try {
				var itemUID = itemEvent.ItemUID;
				switch (itemUID) {
					case "SelectBtn":
						try {
							form.Freeze(true);
							SelectDeselectResults(form);
							// The save path in OnItemPressedBefore only runs in update mode, so
							// the form is moved out of OK mode after a bulk toggle.
							if (form.Mode == BoFormMode.fm_OK_MODE)
								form.Mode = BoFormMode.fm_UPDATE_MODE;
						} finally {
							form.Freeze(false);
						}
						break;
					case "DateFrTbx":
					case "DateToTbx":
					case "ShwEntCbx":
						// Pressing the date fields or the show-entries checkbox reloads the grid
						// with the current filters.
						InspectionResultsTools.LoadInspectionResults(form);
						break;
					case "InspResMtx":
						var colUID = itemEvent.ColUID;
						switch (colUID) {
							case "Completed":
								// SetRowAsCompleted reads the already toggled cell, so this must
								// stay in the after-press handler. The row is then marked modified
								// using the 1-based matrix row.
								SetRowAsCompleted(form, itemEvent.Row);
								InspectionResultsTools.SetModifiedRow(form, itemEvent.Row);
								break;
							case "Update":
								// The Update checkbox only recomputes the form mode; rows with
								// Update set to "Y" are collected later by UpdateChecpoints.
								InspectionResultsTools.SetFormMode(form);
								break;
							default: break;
						}
						break;
					default: break;
				}
			} finally {
				Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// Handles link arrows in the results matrix. Each case reads the clicked row from the data
		/// table (matrix row minus one). The column names differ from the matrix UIDs, for example
		/// "PntTyp" reads "PointType". A blank value returns with bubbling left on.
		/// </summary>
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
			var form = itemEvent.CurrentForm;
			try {
				if (itemEvent.ItemUID == "InspResMtx") {
					switch (itemEvent.ColUID) {
						case "Aspect": {
								string colUID = "Aspect";
								int rowIndex = itemEvent.Row - 1;
								var dataSources = form.DataSources;
								var dataTables = dataSources.DataTables;
								var dataTable = dataTables.Item("InspResDt");

								try {
									var aspect = dataTable.GetValue(colUID, rowIndex).ToString();
									// For aspects, only the presence of a value is checked before
									// the aspect form is loaded.
									if (string.IsNullOrWhiteSpace(aspect)) return;
									FormDispatcher.Dispatch("DORBEFEN_InsAspect").LoadForm();
									SetBubbleEvent(false);
								}
								finally {
									Memory.ReleaseComObject(
										dataTable,
										dataTables,
										dataSources
									);
								}
							}
							break;

						case "PntTyp": {
								string colUID = "PointType";
								int rowIndex = itemEvent.Row - 1;
								var dataSources = form.DataSources;
								var dataTables = dataSources.DataTables;
								var dataTable = dataTables.Item("InspResDt");

								try {
									var aspectPointType = dataTable.GetValue(colUID, rowIndex).ToString();
									if (string.IsNullOrWhiteSpace(aspectPointType)) return;
									FormDispatcher.Dispatch("DORBEFEN_InsPntType").LoadForm();
									SetBubbleEvent(false);
								}
								finally {
									Memory.ReleaseComObject(
										dataTable,
										dataTables,
										dataSources
									);
								}
							}
							break;

						case "MoDocNum": {
								string colUID = "MoDocEntry";
								int rowIndex = itemEvent.Row - 1;
								var dataSources = form.DataSources;
								var dataTables = dataSources.DataTables;
								var dataTable = dataTables.Item("InspResDt");
								try {
									var MoDocEntry = dataTable.GetValue(colUID, rowIndex).ToString();
									// "0" is treated like a blank order reference, because it does
									// not identify a maintenance order.
									if (string.IsNullOrWhiteSpace(MoDocEntry) || MoDocEntry == "0")
										return;
									FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", MoDocEntry, ObjectTypes.otMaintenanceAction);
									SetBubbleEvent(false);
								}
								finally {
									Memory.ReleaseComObject(
										dataTable,
										dataTables,
										dataSources
									);
								}
							}
							break;

						case "InspDoc": {
								string colUID = "InspDocument";
								int rowIndex = itemEvent.Row - 1;
								var dataSources = form.DataSources;
								var dataTables = dataSources.DataTables;
								var dataTable = dataTables.Item("InspResDt");
								try {
									var InspectionDocId = dataTable.GetValue(colUID, rowIndex).ToString();
									if (string.IsNullOrWhiteSpace(InspectionDocId))
										return;
									FormOpener.OpenDocumentForm("DORBEFEN_InspectionRead", InspectionDocId, ObjectTypes.otInspection);
									SetBubbleEvent(false);
								}
								finally {
									Memory.ReleaseComObject(
										dataTable,
										dataTables,
										dataSources
									);
								}
							}
							break;

						// This case has no braces, so its locals are in the scope of the whole
						// switch section and need names distinct from the braced cases.
						case "MESIPCode":
							string ipColUid = "MESIPCode";
							int idx = itemEvent.Row - 1;
							var dataSourcesMes = form.DataSources;
							var dataTablesMes = dataSourcesMes.DataTables;
							var dataTableMes = dataTablesMes.Item("InspResDt");
							try {
								var MESInspectionPointCode = dataTableMes.GetValue(ipColUid, idx).ToString();
								if (string.IsNullOrWhiteSpace(MESInspectionPointCode))
									return;
								// The row holds the inspection point code, while the opener needs
								// a document key, so the code is resolved to DocEntry through
								// @DORBEFEN_OMIP.
								int MESInspectionPointDocEntry = QueryManager.ExecuteSimpleQuery<int>("", "@DORBEFEN_OMIP", "DocEntry", "Code", MESInspectionPointCode);
								FormOpener.OpenDocumentForm("MESInspectionPoint", MESInspectionPointDocEntry.ToString(), ObjectTypes.otMESInspectionPoint);
								SetBubbleEvent(false);
							}
							finally {
								Memory.ReleaseComObject(
									dataTableMes,
									dataTablesMes,
									dataSourcesMes
								);
							}
							break;
					}
				}
			} finally {
				Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// Replaces the standard choose-from-list with the DataSelector form. It stores the list
		/// UID in DataSelectorType so OnDataSelectionAfter knows which field to fill, and it builds
		/// the selector query from the current item or checkpoint.
		/// </summary>
		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
			var form = itemEvent.CurrentForm;
			var cFL_Event = itemEvent.CFL_Event;

			try {
				string chooseFromListUID = cFL_Event.ChooseFromListUID;
				switch (chooseFromListUID) {
					case "CFL_AspectPointsFrom":
					case "CFL_AspectPointsTo":
						// Both From and To lists share one branch. The stored UID is what later
						// tells OnDataSelectionAfter whether to fill AspPntFr or AspPntTo.
						DataSelectorType = cFL_Event.ChooseFromListUID;
						var dataSources = form.DataSources;
						var userDataSources = dataSources.UserDataSources;
						var userDataSource = userDataSources.Item("MiCode");
						try {
							// These lists depend on a chosen maintainable item. With none chosen,
							// a message is shown and the finally still turns bubbling off, so no
							// list opens at all.
							if (string.IsNullOrWhiteSpace(userDataSource.ValueEx)) {
								StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
								return;
							}

							DataSelectorForm.FormUid = FormUID;
							DataSelectorForm.DataTable =
								string.Format(MaintainableItemQueries.GetCurrentMIAspectPoints, EscapeSqlLiteral(userDataSource.ValueEx));
							DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
							// The two captions line up with the two visible flags set below, one
							// for the code column and one for the description column.
							DataSelectorForm.GridCaptions = new string[2] {
								Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn")
							};
							DataSelectorForm.GridVisibles = new bool[2] {
								true,
								true
							};
							FormDispatcher.Dispatch("DataSelector").LoadForm();
						} finally {
							Memory.ReleaseComObject(
								userDataSource,
								userDataSources,
								dataSources
							);
							SetBubbleEvent(false);
						}
						break;
					case "CFL_PointTypesFrom":
					case "CFL_PointTypesTo":
						DataSelectorType = cFL_Event.ChooseFromListUID;
						var dataSources2 = form.DataSources;
						var userDataSources2 = dataSources2.UserDataSources;
						var userDataSource1 = userDataSources2.Item("MiCode");
						try {
							if (string.IsNullOrWhiteSpace(userDataSource1.ValueEx)) {
								StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
								return;
							}

							DataSelectorForm.FormUid = FormUID;
							DataSelectorForm.DataTable =
								string.Format(MaintainableItemQueries.GetCurrentMIPointTypes, EscapeSqlLiteral(userDataSource1.ValueEx));
							DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_Title");
							DataSelectorForm.GridCaptions = new string[2] {
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Points_PointTypeDescriptionColumn")
							};
							DataSelectorForm.GridVisibles = new bool[2] {
								true,
								true
							};
							FormDispatcher.Dispatch("DataSelector").LoadForm();
						}
						finally {
							Memory.ReleaseComObject(
								userDataSource1,
								userDataSources2,
								dataSources2
							);
							SetBubbleEvent(false);
						}
						break;
					case "CFL_AspectsFrom":
					case "CFL_AspectsTo":
						DataSelectorType = cFL_Event.ChooseFromListUID;
						var dataSources4 = form.DataSources;
						var userDataSources4 = dataSources4.UserDataSources;
						var userDataSource2 = userDataSources4.Item("MiCode");
						try {
							if (string.IsNullOrWhiteSpace(userDataSource2.ValueEx)) {
								StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
								return;
							}

							DataSelectorForm.FormUid = FormUID;
							DataSelectorForm.DataTable =
								string.Format(MaintainableItemQueries.GetCurrentMIAspects, EscapeSqlLiteral(userDataSource2.ValueEx));
							DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_Title");
							// The aspect selector sets seventeen captions, from the aspect code
							// through the minimum and maximum limit columns.
							DataSelectorForm.GridCaptions = new string[17] {
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_AspectDescriptionColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MethodCodeColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_NominalValueColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_UoMColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinCriticalColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinToleranceColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinStdWOColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinPrevWOColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MinExtremeWOColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxCriticalColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxToleranceColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxStdWOColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxPrevWOColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Aspects_MaxExtremeWOColumn")
							};
							FormDispatcher.Dispatch("DataSelector").LoadForm();
						} finally {
							Memory.ReleaseComObject(
								userDataSource2,
								userDataSources4,
								dataSources4
							);
							SetBubbleEvent(false);
						}
					break;
					case "CFL_Findings":
						DataSelectorType = cFL_Event.ChooseFromListUID;
						// The matrix row is kept so that OnDataSelectionAfter writes the finding
						// back into the same row.
						DataSelectorRowNumber = itemEvent.Row;
						var items = form.Items;
						var item = items.Item("InspResMtx");
						var matrix = item.Specific as Matrix;
						var dataSources3 = form.DataSources;
						var userDataSources5 = dataSources3.UserDataSources;
						var dataTables = dataSources3.DataTables;
						var dataTable = dataTables.Item("InspResDt");
						string checkpointCode = "";

						try {
							form.Freeze(true);
							matrix.FlushToDataSource();
							// The row's checkpoint code limits the findings list. It is read after
							// flushing so that the current matrix content is used.
							checkpointCode = (string)dataTable.GetValue("CheckPointCode", DataSelectorRowNumber - 1);
							matrix.LoadFromDataSourceEx(false);
							InspectionResultsTools.SetFormMode(form);
						} finally {
							form.Freeze(false);
							Memory.ReleaseComObject(
								dataTable,
								dataTables,
								userDataSources5,
								dataSources3,
								matrix,
								item,
								items
							);
						}

						if (string.IsNullOrWhiteSpace(checkpointCode)) {
							StatusBarTools.DisplayMessage("DORBEFEN_ContinuousPeriodsChartNoDataDuringInitializationError");
							// This return comes before the try that turns bubbling off, so with a
							// blank checkpoint the event is left to bubble.
							return;
						}

						try {
							DataSelectorForm.FormUid = FormUID;
							DataSelectorForm.DataTable =
								string.Format(MaintainableItemQueries.GetFindings, EscapeSqlLiteral(checkpointCode));
							DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Findings_Title");
							DataSelectorForm.GridCaptions = new string[2] {
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Findings_FindingColumn"),
								Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_DataSelector_Findings_FindingDescriptionColumn")
							};
							FormDispatcher.Dispatch("DataSelector").LoadForm();
						} finally {
							SetBubbleEvent(false);
						}
						break;
					default: break;
				}
			} finally {
				Memory.ReleaseComObject(
					cFL_Event,
					form
				);
			}
		}

		/// <summary>
		/// The three filter combos reload the grid. In the matrix, only the ConfRating column marks
		/// its row as modified.
		/// </summary>
		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent) {
			var form = itemEvent.CurrentForm;

			try {
				var itemUID = itemEvent.ItemUID;
				switch (itemUID) {
					case "CkpTypeCmb":
					case "ConfRatCmb":
					case "StatusCmb":
						InspectionResultsTools.LoadInspectionResults(form);
						break;
					case "InspResMtx":
						// itemUID is reused to hold the column UID of the matrix cell.
						itemUID = itemEvent.ColUID;
						if (itemUID != "ConfRating") break;
						InspectionResultsTools.SetModifiedRow(form, itemEvent.Row);
						break;
					default: break;
				}
			} finally {
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
			// Only cells whose content actually changed, in a column listed in ColumnsToValidate,
			// mark their row as modified.
			if (itemEvent.ItemChanged && ColumnsToValidate.Contains(itemEvent.ColUID)) {
				var form = itemEvent.CurrentForm;
				try {
					InspectionResultsTools.SetModifiedRow(form, itemEvent.Row);
				} finally {
					Memory.ReleaseComObject(form);
				}
			}
		}

		#endregion

		#region Handlers

		/// <summary>
		/// Limits this handler to events from the inspection results form type.
		/// </summary>
		public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_InspResults";
		#endregion

		#region Methods
		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
		/// a'b becomes a''b. Null is returned unchanged.
		/// </summary>
		private static string EscapeSqlLiteral(string value) {
			return value == null ? value : value.Replace("'", "''");
		}
		/// <summary>
		/// Toggles the Completed flag on every row. If any row is not "Y", all rows become "Y";
		/// otherwise all become "N". For example, Y,N,Y becomes Y,Y,Y and Y,Y,Y becomes N,N,N. An
		/// empty table leaves the flag false and changes nothing.
		/// </summary>
		internal void SelectDeselectResults(Form form) {
			var items = form.Items;
			var item = items.Item("InspResMtx");
			var matrix = item.Specific as Matrix;
			var dataSources = form.DataSources;
			var dataTables = dataSources.DataTables;
			var dataTable = dataTables.Item("InspResDt");
			var dataRows = dataTable.Rows;
			try {
				// Flushing first makes the read below see unsaved ticks, and keeps other edits
				// from being lost when the matrix is reloaded.
				matrix.FlushToDataSource();

				bool anyRowIsNotCompleted = false;
				int count = dataRows.Count;
				for (int i = 0; i < count; i++) {
					if (dataTable.GetValue("Completed", i).ToString() != "Y") {
						anyRowIsNotCompleted = true;
						break;
					}
				}

				for (int i = 0; i < count; i++) {
					dataTable.SetValue("Completed", i, anyRowIsNotCompleted ? "Y" : "N");
					// Every row now holds the same value, so this test repeats
					// anyRowIsNotCompleted. Rows that become completed with a blank rating receive
					// the Ok rating.
					if (dataTable.GetValue("Completed", i).ToString() == "Y") {
						bool isConfRatingNull = string.IsNullOrWhiteSpace(dataTable.GetValue("ConfidenceRating", i).ToString());
						if (isConfRatingNull) {
							// The converter turns the Ok enum value into the form stored in the
							// ConfidenceRating column.
							dataTable.SetValue("ConfidenceRating", i, API.Documents.PlantMaintenance.Common.ConfidenceRatingConverter.Convert(API.Documents.PlantMaintenance.Common.ConfidenceRating.Ok));
						}
					}
				}

				matrix.LoadFromDataSourceEx(false);
				// All rows are marked modified because every row's Completed value was rewritten.
				InspectionResultsTools.SetModifiedRows(form);
			} finally {
				Memory.ReleaseComObject(
				dataRows,
				dataTable,
				dataTables,
				dataSources,
				matrix,
				item,
				items
				);
			}
		}
		/// <summary>
		/// Fills in the default Ok rating on a row whose completed box has just been ticked when
		/// its completed box is pressed.
		/// </summary>
		private void SetRowAsCompleted(Form form, int itemEventRow) {
			// The form is frozen before the try, and the early return below still passes through
			// the finally that unfreezes it.
			form.Freeze(true);
			var items = form.Items;
			var item = items.Item("InspResMtx");
			var matrix = item.Specific as Matrix;
			var dataSources = form.DataSources;
			var dataTables = dataSources.DataTables;
			var dataTable = dataTables.Item("InspResDt");
			var dataRows = dataTable.Rows;
			try {
				int rowId = itemEventRow - 1;
				// A row number below 1 means no data row was pressed, so the table is left alone.
				if (rowId < 0) return;
				matrix.FlushToDataSource();

				// Only a row that is now ticked gets a default. Unticking keeps whatever rating
				// the row already has.
				if (dataTable.GetValue("Completed", rowId).ToString() == "Y") {
					bool isConfRatingNull = string.IsNullOrWhiteSpace(dataTable.GetValue("ConfidenceRating", rowId).ToString());
					if (isConfRatingNull) {
						dataTable.SetValue("ConfidenceRating", rowId, API.Documents.PlantMaintenance.Common.ConfidenceRatingConverter.Convert(API.Documents.PlantMaintenance.Common.ConfidenceRating.Ok));
						// The matrix is reloaded only when a rating was actually filled in.
						matrix.LoadFromDataSourceEx(false);
					}
				}
			} finally {
				form.Freeze(false);
				Memory.ReleaseComObject(
					dataRows,
					dataTable,
					dataTables,
					dataSources,
					matrix,
					item,
					items
				);
			}
		}
		/// <summary>
		/// Saves rows whose Update flag is "Y" into their maintenance orders. Rows are grouped by
		/// order number, and rows with a number of zero or less are skipped. Each order is loaded
		/// once, its checklist lines are edited, and it is updated once. For example, rows for
		/// orders 5, 5 and 7 give two updates, with two lines changed on order 5.
		/// </summary>
		private void UpdateChecpoints(Form form) {
			var items = form.Items;
			var item = items.Item("InspResMtx");
			var matrix = item.Specific as Matrix;
			var dataSources = form.DataSources;
			var dataTables = dataSources.DataTables;
			var dataTable = dataTables.Item("InspResDt");
			var dataRows = dataTable.Rows;
			List<InspectionResultsTools.CheckpointData> checkpoints =
				new List<InspectionResultsTools.CheckpointData>();
			try {
				// Flushing first means the Update flags and values read below include edits not
				// yet pushed from the matrix.
				matrix.FlushToDataSource();
				int count = dataRows.Count;
				for (int rowId = 0; rowId < count; rowId++) {
					if (dataTable.GetValue("Update", rowId).ToString() == "Y") {
						checkpoints.Add(InspectionResultsTools.GetCheckpointData(dataTable, rowId));
					}
				}
				List<int> updatedDocuments = new List<int>();
				foreach (var documentNumber in
					checkpoints
					.Where(x => x.MoDocNumber > 0)
					.Select(x => x.MoDocNumber)
					.Distinct()) {
					// Each order has its own try, so a failure on one order is registered and the
					// remaining orders are still processed.
					try {
						IMaintenanceOrder maintenanceOrder = (IMaintenanceOrder)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otMaintenanceAction);
						// GetByKey and Update return 0 on success. Any other result registers the
						// document's ErrorDescription, and that order is not refreshed.
						if (maintenanceOrder.GetByKey(documentNumber.ToString()) == 0) {
							var checkpointsForDocument = checkpoints.Where(x => x.MoDocNumber == documentNumber);
							foreach (var checkpointForDocument in checkpointsForDocument) {
								maintenanceOrder.Checklists.SetCurrentLine(checkpointForDocument.MoCheckpointLineNumber - 1);
								maintenanceOrder.Checklists.U_ConfidenceRating = checkpointForDocument.ConfidenceRatingValue;
								maintenanceOrder.Checklists.U_InspectionValue = checkpointForDocument.Value;
								maintenanceOrder.Checklists.U_Findings = checkpointForDocument.Finding;
								maintenanceOrder.Checklists.U_Completed =
									checkpointForDocument.Completed ? API.Enumerators.YesNoType.Yes : API.Enumerators.YesNoType.No;
							}
							if (maintenanceOrder.Update() == 0) {
								updatedDocuments.Add(documentNumber);
							} else {
								ExceptionHandler.RegisterError(maintenanceOrder.ErrorDescription, true);
							}
						} else {
							ExceptionHandler.RegisterError(maintenanceOrder.ErrorDescription, true);
						}
					} catch (Exception ex) {
						ExceptionHandler.RegisterError(ex.Message, true, ex);
					}
				}
				// Open maintenance order forms are refreshed only on an SBO connection that is not
				// inside a transaction, and only for orders whose update succeeded.
				if (ConnectionHolder.ConType == ConnectionType.SBO &&
					!ConnectionHolder.InTransaction()) {
					foreach (var updatedDocument in updatedDocuments) {
						FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", updatedDocument.ToString(), ObjectTypes.otMaintenanceAction);
					}
				}
			} finally {
				Memory.ReleaseComObject(
				dataRows,
				dataTable,
				dataTables,
				dataSources,
				matrix,
				item,
				items
				);
			}
		}
		#endregion
	}
}
