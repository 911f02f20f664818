/*
 * Handles the UI events of the inspection reading form: it narrows or cancels choose-from-list
 * lookups, copies chosen rows into the record, opens linked records, sets the document number for
 * a series, fills the findings combo and recalculates fields after validation. Most handlers build
 * a fresh inspection reading document with UdoFactoryClass, call LoadFromForm to read the current
 * form values, change fields, and call LoadToForm to write them back. They then switch OK mode to
 * Update mode so the form counts as changed. The aspect point lookup uses the custom DataSelector
 * form instead of the standard list: OnChooseFromListBefore sets DataSelectorType and
 * DataSelectorForm, and OnDataSelectionAfter later reads DataSelectorType to apply the chosen row,
 * so the two must run in that order. COM objects taken from the event or form are released in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using InspectionReadingDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
	/// <summary>
	/// HandleEvent below accepts only events whose FormTypeEx is "DORBEFEN_InspRead", the same id
	/// given to this attribute.
	/// </summary>
	[EnableEvent("DORBEFEN_InspRead")]
	class InspectionReadingEventHandler : ApplicationItemEvent
	{
		public InspectionReadingEventHandler()
		{
			// OnValidateAfter reacts only to changed items listed here; only ValueTbx and
			// AspPntTbx get extra recalculation, while the others just round-trip the document
			// through the form.
			ItemsToValidate = new List<string>(1);
			ItemsToValidate.Add("SeriesCmb");
			ItemsToValidate.Add("MiCodeTbx");
			ItemsToValidate.Add("ValueTbx");
			ItemsToValidate.Add("AspPntTbx");
		}

		/// <summary>
		/// Runs before a choose-from-list opens, either restricting its rows with conditions or
		/// cancelling it with SetBubbleEvent(false) and a status bar message.
		/// </summary>
		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
			ChooseFromListCollection choosefromlistcol = form.ChooseFromLists;

			try
			{
				// The document is read from the form so the lookups can use the MI code entered so
				// far, even before the record is saved.
				IInspectionReading udo = (IInspectionReading) UdoFactoryClass
					.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
				((UIUDOBean) udo).LoadFromForm(form);

				switch (cfl_Event.ChooseFromListUID)
				{
					case "CFLMICodes":
						{
							// The list UID is stored here as well, but OnDataSelectionAfter only
							// acts on "CFL_AspectPoints".
							DataSelectorType = cfl_Event.ChooseFromListUID;
							ChooseFromList cflGanttLegendType = choosefromlistcol.Item(cfl_Event.ChooseFromListUID);
							try
							{

							// When the query returns no MI codes the list is cancelled and a
							// message is shown, so the user never sees an unfiltered list.
							List<string> result = PlantMaintenanceTools.GetData(InspectionReadingResources.GetMiCodesNotInterhited, true);
							if (result.Count == 0)
							{
								SetBubbleEvent(false);
								StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMiCodesAvailable");
								return;
							}
							// The list is limited to rows whose Code is among the returned values;
							// OnChooseFromListAfter reads the same Code column back.
							cflGanttLegendType.SetConditions(PlantMaintenanceTools.GetConditions(result, "Code"));
							}
							finally { Memory.ReleaseComObject(cflGanttLegendType); }
							break;
						}
					case "CFLMainOrders":
						{
							ChooseFromList cflGanttLegendType = choosefromlistcol.Item(cfl_Event.ChooseFromListUID);

							try
							{
								// Maintenance orders are looked up for the current MI code, so
								// without one the list is cancelled and the user is asked to pick
								// an MI code first.
								if (string.IsNullOrEmpty(udo.U_MICode))
								{
									SetBubbleEvent(false);
									StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
									return;
								}
								List<string> result = PlantMaintenanceTools.GetData(InspectionReadingResources.GetMaintenanceOrders, udo.U_MICode, true);
								if (result.Count == 0)
								{
									SetBubbleEvent(false);
									StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_ThereAreNoMaintenanceOrdersInReleaseStatus", udo.U_MICode);
									return;
								}
								// Conditions are built on DocEntry, the key that
								// OnChooseFromListAfter later copies into U_MaintenanceOrder.
								cflGanttLegendType.SetConditions(PlantMaintenanceTools.GetConditions(result, "DocEntry"));

							}
							finally { Memory.ReleaseComObject(cflGanttLegendType); }
							break;
						}
					case "CFL_AspectPoints":
						{
							// Aspect points also belong to an MI code, so the selector is not
							// opened without one.
							if (string.IsNullOrEmpty(udo.U_MICode))
							{
								SetBubbleEvent(false);
								StatusBarTools.DisplayMessage("DORBEFEN_MeterReading_FirstYouNeedToSelectMICode");
								return;
							}

							// Remembers which selector is open so OnDataSelectionAfter can route
							// the returned row to the aspect point fields.
							DataSelectorType = cfl_Event.ChooseFromListUID;
							try
							{
								DataSelectorForm.FormUid = FormUID;
								// Single quotes in the MI code are doubled before it is formatted
								// into the query text, so a code such as AB'1 becomes AB''1 and
								// stays one string literal.
								DataSelectorForm.DataTable = string.Format(MaintainableItemQueries.GetCurrentMIAspectPoints, udo.U_MICode.Replace("'", "''"));
								DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelectorTitle");
								DataSelectorForm.GridCaptions = new string[] {
								CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_CodeColumn"),
								CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_DescriptionColumn"),
								CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_AspectPoints_DataSelector_UomColumn")
								};

								DataSelectorForm.GridVisibles = new bool[] { true, true };

								// The finally always cancels the standard list for this UID, so
								// only the DataSelector form is shown, even if loading it throws.
								FormDispatcher.Dispatch("DataSelector").LoadForm();
							}
							finally { SetBubbleEvent(false); }
							break;
						}
				}
			}
			finally
			{
				// These releases run on every path, including the early returns inside the switch.
				Memory.ReleaseComObject(cfl_Event);
				Memory.ReleaseComObject(choosefromlistcol);
				Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// Runs after a choose-from-list closes and copies the first selected row into the
		/// document, then writes the document back to the form.
		/// </summary>
		public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			ChooseFromListEvent cfl_Event = itemEvent.CFL_Event;
			DataTable selectedObjects = cfl_Event.SelectedObjects;
			
			try
			{
				// In find mode the selection is left to the form itself and nothing is written to
				// the document.
				if (form.Mode == BoFormMode.fm_FIND_MODE)
					return;

				if (selectedObjects == null)
					return;

				DataRows selectedRows = selectedObjects.Rows;

				try
				{
					if (selectedRows.Count == 0)
						return;

					try
					{
						// Freezing makes the several field writes redraw once; the inner finally
						// unfreezes even when a case returns early.
						form.Freeze(true);
						IInspectionReading udo = (IInspectionReading) UdoFactoryClass
							.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
						((UIUDOBean) udo).LoadFromForm(form);

						switch (cfl_Event.ChooseFromListUID)
						{
							case "CFLMICodes":
								{
									// Only row 0 of the selection is used, even when several rows
									// were chosen.
									string miCode = selectedObjects.GetValue("Code", 0).ToString();
									if (string.IsNullOrEmpty(miCode))
										return;

									udo.U_MICode = miCode;
									// Picking a new MI code clears the aspect point and UoM taken
									// from the previous item and puts the reading back to Open
									// status.
									udo.U_AspectPointId = "";
									udo.U_UoM = "";
									udo.U_Status = InspectionReadingStatus.Open;

									((UIUDOBean) udo).LoadToForm(form);

									// Switching OK mode to Update mode marks the record as changed
									// so it gets saved; Add and other modes are left as they are.
									if (form.Mode == BoFormMode.fm_OK_MODE)
										form.Mode = BoFormMode.fm_UPDATE_MODE;
									break;
								}
							case "CFLMainOrders":
								{
									string mainOrderCode = selectedObjects.GetValue("DocEntry", 0).ToString();

									if (string.IsNullOrEmpty(mainOrderCode))
										return;

									udo.U_MaintenanceOrder = mainOrderCode;

									((UIUDOBean) udo).LoadToForm(form);

									if (form.Mode == BoFormMode.fm_OK_MODE)
										form.Mode = BoFormMode.fm_UPDATE_MODE;
									break;
								}
							case "CFLTempMainOrders":
								{
									string selectedTempMainOrder = selectedObjects.GetValue("Code", 0).ToString();

									if (string.IsNullOrEmpty(selectedTempMainOrder))
										return;

									// Choosing a template maintenance order by hand also sets
									// U_Critical to "NO".
									udo.U_Critical = "NO";
									udo.U_TemplateMainOrder = selectedTempMainOrder;

									((UIUDOBean) udo).LoadToForm(form);

									if (form.Mode == BoFormMode.fm_OK_MODE)
										form.Mode = BoFormMode.fm_UPDATE_MODE;
									break;
								}
							case "CFLCheckpoints":
								{
									// All checkpoint columns are read before the empty check; when
									// Code is empty the method returns and none of them is
									// applied.
									var checkCode = selectedObjects.GetValue("Code", 0).ToString();
									var checkScope = selectedObjects.GetValue("U_CheckScope", 0).ToString();
									var type = selectedObjects.GetValue("U_Type", 0).ToString();
									var requiredEntry = selectedObjects.GetValue("U_RequiredEntry", 0).ToString();
									var done = selectedObjects.GetValue("U_Done", 0).ToString();
									var followUp = selectedObjects.GetValue("U_FollowUp", 0).ToString();
									var miCode = selectedObjects.GetValue("U_MICode", 0).ToString();
									var templateMainOrder = selectedObjects.GetValue("U_TemplateMainOrder", 0).ToString();
									var statusMainOrder = selectedObjects.GetValue("U_MainOrderStatus", 0).ToString();
									var priorityMainOrder = selectedObjects.GetValue("U_MainOrderPriority", 0).ToString();

									if (string.IsNullOrEmpty(checkCode))
										return;

									udo.U_CheckCode = checkCode;
									udo.U_CheckScope = checkScope;
									// The flag columns map "Y" to Yes and any other value,
									// including an empty one, to No.
									udo.U_RequiredEntry = requiredEntry == "Y" ? YesNoType.Yes : YesNoType.No;
									udo.U_Done = done == "Y" ? YesNoType.Yes : YesNoType.No;
									udo.U_MICode = miCode;
									udo.U_FollowUp = followUp == "Y" ? YesNoType.Yes : YesNoType.No;
									udo.U_TemplateMainOrder = templateMainOrder;
									udo.U_MainOrderStatus = statusMainOrder;
									udo.U_MainOrderPriority = priorityMainOrder;
									// The finding is cleared because the findings offered in
									// FindingCmb come from the check code, which has just changed.
									udo.U_FindCode = "";

									((UIUDOBean) udo).LoadToForm(form);

									if (form.Mode == BoFormMode.fm_OK_MODE)
										form.Mode = BoFormMode.fm_UPDATE_MODE;
									break;
								}
						}
					}
					finally
					{
						form.Freeze(false);
					}
				}
				finally
				{
					// Rows are released before the table, the event and the form in the outer
					// finally.
					Memory.ReleaseComObject(selectedRows);
				}
			}
			finally
			{
				Memory.ReleaseComObject(selectedObjects);
				Memory.ReleaseComObject(cfl_Event);
				Memory.ReleaseComObject(form);
			}
		}

        /// <summary>
        /// Receives the rows picked in the DataSelector form; data maps a row index to a dictionary
        /// of column name to value.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data) 
        {
            // Acts only when a selector was opened through DataSelectorHolder and the target form
            // is an inspection reading form; otherwise the holder is not disposed here.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid)
                && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_InspRead")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the first entry of the sorted list is applied, and only when it holds
                    // at least one column.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        IInspectionReading udo = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
                        ((UIUDOBean)udo).LoadFromForm(form);

                        switch (DataSelectorType)
                        {
                            case "CFL_AspectPoints":
                                // The column names U_AspectPointId and U_Uom must match the
                                // columns returned by the aspect point query; the values are cast
                                // straight to string.
                                udo.U_AspectPointId = (string)data[data.Keys[0]]["U_AspectPointId"];
                                udo.U_UoM = (string)data[data.Keys[0]]["U_Uom"];

                                ((UIUDOBean)udo).LoadToForm(form);

                                if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                                    form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                                break;
                        }
                    }
                }
                catch (Exception exc)
                {
                    // Errors are registered through ExceptionHandler instead of being thrown, so
                    // the cleanup below still runs.
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    // The selector form and holder are disposed whether or not a row was applied,
                    // so the next selection starts from a clean state.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                    Memory.ReleaseComObject(form);
                }
            }
        }

		/// <summary>
		/// Handles the link arrows beside fields: each one reads the current record and opens the
		/// linked record, or does nothing when the linked field is empty.
		/// </summary>
		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			try
			{
				switch (itemEvent.ItemUID)
				{
					case "MiCodeLnk":
						IInspectionReading udo = (IInspectionReading) UdoFactoryClass
							.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
						((UIUDOBean) udo).LoadFromForm(form);

						if (string.IsNullOrEmpty(udo.U_MICode))
							return;

						FormOpener
							.OpenMasterDataForm("DORBEFEN_MainItem", udo.U_MICode, ObjectTypes.DORBEFEN_UCO_MaintainableItem, false);
						return;

					case "MainOrdLnk":
						var udocmd = (IInspectionReading) UdoFactoryClass
							.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
						((UIUDOBean) udocmd).LoadFromForm(form);

						if (string.IsNullOrEmpty(udocmd.U_MaintenanceOrder))
							return;

						FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", udocmd.U_MaintenanceOrder, ObjectTypes.DORBEFEN_DOC_MaintenanceOrder);
						break;

					case "ChkCodeLnk":
						var udochk = (IInspectionReading) UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
						((UIUDOBean) udochk).LoadFromForm(form);

						if (string.IsNullOrEmpty(udochk.U_CheckCode))
							return;

						FormOpener
							.OpenMasterDataForm("DORBEFEN_TempCheck", udochk.U_CheckCode, ObjectTypes.DORBEFEN_UCO_TempCheck, false);
						break;

					case "TempMOLnk":
						var udotempmo = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
						((UIUDOBean)udotempmo).LoadFromForm(form);

						if (string.IsNullOrEmpty(udotempmo.U_TemplateMainOrder))
							return;

						FormOpener.OpenMasterDataForm("DORBEFEN_MainOrdTemp", udotempmo.U_TemplateMainOrder, ObjectTypes.DORBEFEN_UCO_TempMainOrder, false);
						break;

					case "MoPrtyLnk":
						// The priority link opens the priority form without passing a key from the
						// record.
						FormDispatcher.Dispatch("DORBEFEN_Priority").LoadForm();
                        break;

					case "MoFoUpLnk":
                        var udofoup = (IInspectionReading)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
                        ((UIUDOBean)udofoup).LoadFromForm(form);

                        if (string.IsNullOrEmpty(udofoup.U_FollowUpMaintenanceOrder))
                            return;

                        FormOpener.OpenDocumentForm("DORBEFEN_MainOrd", udofoup.U_FollowUpMaintenanceOrder, ObjectTypes.DORBEFEN_DOC_MaintenanceOrder);
                        break;
				}
			}
			finally
			{
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
			// The base handler runs first, before the checkpoint or Add button logic below.
			base.OnItemPressedAfter(FormUID, ref itemEvent);
			Form form = itemEvent.CurrentForm;

			switch (itemEvent.ItemUID)
			{
				case "ClsChckBtn":
					CloseCheckpoint(form);
					break;

				// Runs only after a successful press of item "1" while the form is in Add mode,
				// then activates menu "1291".
				case "1":
					#region Reset The Documents Page

					try
					{
						form.Freeze(true);
						if (form.Mode != BoFormMode.fm_ADD_MODE)
							return;

						if (!itemEvent.ActionSuccess)
							return;

						var menu = ConnectionHolder.Application.Menus.Item("1291");
						menu.Activate();
					}
					finally { form.Freeze(false); }

					#endregion
					break;

			}
		}

		/// <summary>
		/// "Load" works as a skip counter: while it is positive, each matrix load is cancelled and
		/// the counter goes down by one, so a value of 2 cancels the next two loads and lets the
		/// third run.
		/// </summary>
		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			DataSource datasource = form.DataSources;
			UserDataSources userdatasources = datasource.UserDataSources;
			UserDataSource lp = userdatasources.Item("Load");

			try
			{
				// A value that cannot be converted, such as an empty string, throws here; the
				// empty catch swallows it and the load goes ahead.
				int load = Convert.ToInt32(lp.ValueEx);
				if (load > 0)
				{
					SetBubbleEvent(false);
					lp.ValueEx = (load - 1).ToString();
				}
			}
			catch
			{ }
			finally
			{
				Memory.ReleaseComObject(lp);
				Memory.ReleaseComObject(userdatasources);
				Memory.ReleaseComObject(datasource);
				Memory.ReleaseComObject(form);
			}
		}

		/// <summary>
		/// The findings combo is rebuilt just before it opens so that its values match the check
		/// code currently on the form.
		/// </summary>
		public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;

			switch (itemEvent.ItemUID)
			{
				case "FindingCmb":
					FillFindingsComboBox(form);
					break;
			}
			Memory.ReleaseComObject(form);
		}

		public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			try
			{
				// Combo changes are ignored in find and view modes, where the record is not being
				// edited.
				if (form.Mode == BoFormMode.fm_FIND_MODE)
					return;
				if (form.Mode == BoFormMode.fm_VIEW_MODE)
					return;

				switch (itemEvent.ItemUID)
				{
					case "SeriesCmb":
						#region Series Combobox
						{
							Items items = form.Items;
							Item seriesItem = items.Item("SeriesCmb");
							var seriesComboBox = seriesItem.Specific as ComboBox;
							var selected = seriesComboBox.Selected;
							try
							{
								string strValue = selected.Value;
								IInspectionReading udo = (IInspectionReading) UdoFactoryClass
									.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
								((UIUDOBean) udo).LoadFromForm(form);

								int lseries = 0;
								// A series value that does not parse leaves lseries at 0, which is
								// then stored as the series.
								int.TryParse(strValue, out lseries);
								udo.Series = lseries;

								var seriesItem2 = items.Item("DocNumTbx");
								var ittx = seriesItem2.Specific as EditText;
								try
								{
									EditText edittxt = ittx;
									// The next document number for the chosen series is written
									// straight into the DocNumTbx edit text.
									int lastOrderNumberBySeries =
										DocumentSeriesTools.GetNextDocumentNumber("DORBEFEN_InspectionRead", udo.Series);
									edittxt.Value = lastOrderNumberBySeries.ToString();
								}
								finally
								{
									Memory.ReleaseComObject(ittx);
									Memory.ReleaseComObject(seriesItem2);
								}

								((UIUDOBean) udo).LoadToForm(form);
							}
							finally
							{
								Memory.ReleaseComObject(selected);
								Memory.ReleaseComObject(seriesComboBox);
								Memory.ReleaseComObject(seriesItem);
								Memory.ReleaseComObject(items);
							}
						}
						#endregion
						break;

					case "FindingCmb":
						IInspectionReading findingUdo = (IInspectionReading) UdoFactoryClass
							.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
						((UIUDOBean) findingUdo).LoadFromForm(form);
						((InspectionReadingDocument) findingUdo).SetTemplateMaintenanceOrderFromAspectPointConditions();
						InspectionReadingDocument.UISetFormControls(form, findingUdo);
						break;
				}
			}
			finally { Memory.ReleaseComObject(form); }
		}

		public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;
			try
			{
				form.Freeze(true);

				// Only new records get this round trip through the document; existing records
				// loaded in other modes are left unchanged.
				if (form.Mode == BoFormMode.fm_ADD_MODE)
				{
					IInspectionReading udo = (IInspectionReading) UdoFactoryClass
						.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
					((UIUDOBean) udo).LoadFromForm(form);
					((UIUDOBean) udo).LoadToForm(form); //Set default value for comboboxes
				}
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(form);
			}
		}

		public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
		{
			Form form = itemEvent.CurrentForm;

			// Items not in ItemsToValidate, or not actually changed, skip all work; both branches
			// release the form.
			if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
			{
				try
				{
					form.Freeze(true);

					IInspectionReading udo = (IInspectionReading) UdoFactoryClass
						.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
					((UIUDOBean) udo).LoadFromForm(form);

					switch (itemEvent.ItemUID)
					{
						case "ValueTbx":
						case "AspPntTbx":
							((InspectionReadingDocument) udo).SetTemplateMaintenanceOrderFromAspectPointConditions();
							InspectionReadingDocument.UISetFormControls(form, udo);
							break;
					}

					((UIUDOBean) udo).LoadToForm(form);
				}
				finally
				{
					form.Freeze(false);
					Memory.ReleaseComObject(form);
				}
			}
			else
			{
				Memory.ReleaseComObject(form);
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_InspRead";
		}

		private Dictionary<string, string> GetFindings(string code)
		{
			var retVal = new Dictionary<string, string>();

			QueryManager qm = new QueryManager();

			qm.SimpleTableName = "@DORBEFEN_TCH1";
			qm.SetSimpleResultFields("U_FindCode",
				"U_Description");

			qm.SetSimpleWhereFields("Code",
				"U_Select");

			using (CTRecordset recordSet = qm.ExecuteSimpleParameters(string.Empty, code, "Y"))
			{
				int recordCount = recordSet.RecordCount;
				if (recordCount == 0)
					return retVal;

				for (int i = 0; i < recordCount; i++)
				{
					string key = recordSet.Fields.Item("U_FindCode").Value;
					string value = recordSet.Fields.Item("U_Description").Value;

					// Only the first description is kept for a repeated find code; MoveNext still
					// runs so the loop moves past the duplicate.
					if (!retVal.Keys.Contains(key))
					{
						retVal.Add(key, value);
					}
					recordSet.MoveNext();
				}

				return retVal;
			}
		}

		/// <summary>
		/// Empties FindingCmb and refills it with the findings of the record's check code; with a
		/// blank check code the combo stays empty.
		/// </summary>
		private void FillFindingsComboBox(Form form)
		{
			form.Freeze(true);
			Items items = form.Items;
			Item findingItem = items.Item("FindingCmb");
			var comboBox = findingItem.Specific as ComboBox;
			ValidValues validValues = comboBox.ValidValues;

			try
			{
				int count = validValues.Count;
				if (count > 0)
				{
					// Index 0 is removed count times because each removal shifts the remaining
					// values down; three values are cleared by removing index 0 three times.
					for (int counter = 0; counter < count; counter++)
					{
						validValues.Remove(0, BoSearchKey.psk_Index);
					}
				}
				IInspectionReading udo = (IInspectionReading) UdoFactoryClass
					.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
				((UIUDOBean) udo).LoadFromForm(form);
				if (string.IsNullOrWhiteSpace(udo.U_CheckCode))
					return;

				foreach (var find in GetFindings(udo.U_CheckCode))
				{
					validValues.Add(find.Key.ToString(), find.Value);
				}
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(validValues);
				Memory.ReleaseComObject(comboBox);
				Memory.ReleaseComObject(findingItem);
				Memory.ReleaseComObject(items);
			}
		}

		/// <summary>
		/// Closes the current checkpoint through the document, writes the result to the form,
		/// updates the controls and presses button "1" to save; any exception is shown as a short
		/// error in the status bar.
		/// </summary>
		private static void CloseCheckpoint(Form form)
		{
			form.Freeze(true);
			Items items = form.Items;
			Item saveBtnItem = items.Item("1");

			try
			{
				IInspectionReading udo = (IInspectionReading) UdoFactoryClass
					.CreateDocument("", ObjectTypes.DORBEFEN_UCO_InspectionReading);
				((UIUDOBean)udo).LoadFromForm(form);

				((InspectionReadingDocument)udo).CloseCheckPoint();

				((UIUDOBean) udo).LoadToForm(form);

				InspectionReadingDocument.UISetFormControls(form, udo);

				// Switching to Update mode first makes the following click on "1" save the changed
				// record.
				if (form.Mode == BoFormMode.fm_OK_MODE)
					form.Mode = BoFormMode.fm_UPDATE_MODE;

				saveBtnItem.Click();
			}
			catch (Exception exc)
			{
				ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
			}
			finally
			{
				form.Freeze(false);
				Memory.ReleaseComObject(saveBtnItem);
				Memory.ReleaseComObject(items);
			}
		}
	}
}
