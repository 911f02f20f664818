/*
 * Handles the Add Rows button of a dialog opened from a schedule-results form. It first checks
 * that the dialog's rows carry a required date, then turns each usable row into a new
 * manufacturing order and adds it to the parent form's schedule model, together with the
 * semi-product orders that order generates. The parent form is found through an id stored under
 * "parentForm" in FormDataHolder, and the model is stored under "Model". BOM codes are looked up
 * once per item and revision pair, and the BOM objects are loaded in one bulk call before the
 * per-row loop. When a date is missing, nothing is created and focus moves to the first offending
 * cell.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.CodeGenerators;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Tools.Schedule;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
	[EnableEvent("DORBEFEN_ADDMORROWS")]
	class AddRowsEventHandler : ApplicationItemEvent
    {
		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("AddRows"))
            {
				bool isReqDateEmpty = true;
				int firstErrorRow = -1;
				DataTable dataTbl = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
				var rowCount = dataTbl.Rows.Count;
				// The last data row is left out of the check: with rowCount 3, only rows 0 and 1
				// are tested, and a single-row table passes with nothing tested.
				for (int i = 0; i < rowCount-1; i++)
				{
					// A row passes only when ReqDate is non-null and not the empty date; the first
					// failing row is kept so it can be focused below.
					if (dataTbl.GetValue("ReqDate", i) != null && dataTbl.GetValue("ReqDate", i) != DateTime.MinValue && dataTbl.GetValue("ReqDate", i) != new DateTime(1899, 12, 30))
						continue;
					// isReqDateEmpty is cleared on the first failing row, so it stays true only
					// when every checked row has a usable date.
					isReqDateEmpty = false;
					firstErrorRow = i;
					break;
				}

				if (isReqDateEmpty)
				{
					string parentFormId = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(itemEvent.CurrentForm.UniqueID, "parentForm");
					Form parentForm = ConnectionHolder.Application.Forms.Item(parentFormId);
					DataTable parentFormDataTbl = parentForm.DataSources.DataTables.Item("Data");
					ScheduleResultModel scheduleResult = FormDataHolder.GetResource(parentForm.UniqueID, "Model");
					// bomValues maps each (ItemCode, Revision) pair to its BOM Code, and
					// bomDictionary holds the loaded BOM objects keyed by that Code. The same
					// bomDictionary is handed to every order created below.
					Dictionary<Tuple<string, string>, string> bomValues = new Dictionary<Tuple<string, string>, string>();
					ConcurrentDictionary<string, IBillOfMaterial> bomDictionary = new ConcurrentDictionary<string, IBillOfMaterial>();

					for (int i = 0; i < rowCount; i++)
					{
						var itemCode = (string)dataTbl.GetValue("ItemCode", i);
						var revision = (string)dataTbl.GetValue("Revision", i);
						if (!string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(revision))
						{
							Tuple<string, string> itemKvp = new Tuple<string, string>(itemCode, revision);
							// A pair repeated across rows reuses the first lookup, so each pair is
							// queried once.
							if (!bomValues.ContainsKey(itemKvp))
							{
								var bomCode = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OBOM", "Code", new[] { "U_ItemCode", "U_Revision" }, new[] { itemKvp.Item1, itemKvp.Item2 });
								bomValues.Add(itemKvp, bomCode);
							}
						}
					}

					// Distinct() loads each BOM code once even when several pairs share it, and
					// TryAdd skips a repeated Code instead of throwing.
					foreach (var item in BulkUdoConverter.GetBulkObjects<string, IBillOfMaterial>("",
						ObjectTypes.BillOfMaterial, bomValues.Values.Distinct().ToList()))
					{
						bomDictionary.TryAdd(item.Code, item);
					}

					var progressManager = new ProgressBarManager(ConnectionHolder.Application, "Saving", rowCount);
					// The finally block stops and disposes the progress bar whether the loop
					// completes or throws.
					try
					{
					for (int i = 0; i < rowCount; i++)
					{
						progressManager.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_Processing")}{i + 1}/{rowCount}");

						ManufacturingOrder mo = (ManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
						var itemCodeToSet = dataTbl.GetValue("ItemCode", i);
						var itemNameToSet = dataTbl.GetValue("ItemName", i);
						var revisionToSet = dataTbl.GetValue("Revision", i);
						var reqDateYMD = dataTbl.GetValue("ReqDate", i);
						var quantityToSet = dataTbl.GetValue("Quantity", i);
						var route = dataTbl.GetValue("Routing", i);

						// A row without an item code or revision, or whose quantity is missing or
						// not above zero, creates no order but still advances the progress bar.
						if (!string.IsNullOrEmpty(itemCodeToSet) && !string.IsNullOrEmpty(revisionToSet))
						{
							mo.ReferenceDictionary = bomDictionary;
							Tuple<string, string> itemKey = new Tuple<string, string>(itemCodeToSet, revisionToSet);
							// A known pair sets the BOM code directly; otherwise the raw item code
							// and revision are set instead.
							if (bomValues.ContainsKey(itemKey))
							{
								mo.U_BOMCode = bomValues[itemKey];
							}
							else
							{
								mo.U_ItemCode = (string)itemCodeToSet;
								mo.U_Revision = (string)revisionToSet;
							}

							if (quantityToSet != null && quantityToSet > 0)
							{
								mo.U_SchedulingMtd = PF_MORSchedulingMthd.Backward;
								mo.U_Quantity = quantityToSet;

								//Set dates
								DateTime reqDate = DateTime.MinValue;
								if (reqDateYMD != null && reqDateYMD != DateTime.MinValue)
								{
									reqDate = reqDateYMD;
									mo.U_RequiredDate = reqDateYMD;
									mo.U_RequiredTime = reqDateYMD;
									mo.InternalLeadTime = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetValueOfInternalLeadTime("", "", "", mo.U_ItemCode, mo.U_Revision, mo.U_Warehouse, mo.U_RequiredDate, true, true);
									// Delivery time is the required date plus the lead time just
									// queried for this item, revision, warehouse and date.
									mo.DeliveryDateTime = mo.U_RequiredDate + mo.InternalLeadTime;
								}

								//Routing
								if (!string.IsNullOrEmpty(route))
									mo.U_RtgCode = route;

								if (!string.IsNullOrEmpty(itemNameToSet))
									mo.U_Description = itemNameToSet;

								mo.DocEntry = 0;
								mo.DocNum = 0;
								mo.Create = true;

								mo.U_Status = ManufacturingOrderStatus.ReleasedForMaterialSelection;

								foreach (string column in mo.UDFItems.getUDFNames().ToList())
								{
									var val = dataTbl.GetValue(column, i);
									if (val != null)
									{
										Type valueType = val.GetType();
										// A UDF is copied only when the row value differs from its
										// type's empty value (empty string, zero int or double,
										// DateTime.MinValue); values of any other type are never
										// copied.
										if ((valueType.Name == "String" && !string.IsNullOrEmpty(val))
											|| (valueType.Name == "Int32" && val != 0)
											|| (valueType.Name == "Double" && val != 0)
											|| (valueType.Name == "DateTime" && val != DateTime.MinValue))
											mo.UDFItems.Item(column).Value = val;
									}
								}
								scheduleResult.Results.Results.Add(mo);

								// When the row had a required date, each generated semi-product
								// order gets that same date and its own lead time, but no delivery
								// time is set on it.
								List<IManufacturingOrder> issues = mo.GetMorListForSemiProductInternal(true, false, 1d);
								scheduleResult.Results.Results.AddRange(issues);
								foreach (var problem in issues)
								{
									if (reqDate != DateTime.MinValue)
									{
										var problemMo = problem as ManufacturingOrder;
										problemMo.U_RequiredDate = reqDate;
										problemMo.U_RequiredTime = reqDate;
										problemMo.InternalLeadTime = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetValueOfInternalLeadTime("", "", "", problemMo.U_ItemCode, problemMo.U_Revision, problemMo.U_Warehouse, problemMo.U_RequiredDate, true, true);
									}
									scheduleResult.UpdateSingleAttachedPropertiesFromAddRows(problem as ManufacturingOrder);
								}

								scheduleResult.UpdateSingleAttachedPropertiesFromAddRows(mo);
							}
						}

						progressManager.NextPosition();
					}

					// The parent form is refreshed only after all rows are processed, and the
					// dialog closes last. An exception skips both steps, and the orders already
					// added stay in the model.
					scheduleResult.LoadToForm(parentForm);

					itemEvent.CurrentForm.Close();
					}
					finally
					{
					progressManager.Stop();
					progressManager.Dispose();
					}
				}
				else
				{
					ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_PleaseFillRequiredDate")}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
					if (firstErrorRow != -1)
					{
						SAPbouiCOM.Grid grid = itemEvent.CurrentForm.Items.Item("AddRowGrd").Specific;

						// The index defaults to 0, so focus lands in the first column when no
						// column is named ReqDate.
						int reqDateColNumber = 0;
						for (int i = 0; i < grid.Columns.Count; i++)
						{
							if (grid.Columns.Item(i).UniqueID == "ReqDate")
							{
								reqDateColNumber = i;
							}
						}
						grid.SetCellFocus(firstErrorRow, reqDateColNumber);
					}
				}
			}
        }
        
	}
}
