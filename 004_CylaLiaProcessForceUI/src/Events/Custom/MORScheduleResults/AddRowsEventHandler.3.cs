/*
 * Creates manufacturing orders from the rows of an add-rows grid and appends them to the schedule
 * model of the form that opened it. Every row except the last must have a required date, or the
 * user gets a warning and the grid focuses the first missing date. Item and revision pairs are
 * resolved to bill of materials codes once each, and the bills are bulk-loaded into one shared
 * production data provider. Each row with a positive quantity becomes an order, along with the
 * semi-product orders derived from it. The parent form is then reloaded from the model and this
 * form is closed.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using static CylaLia.ProcessForce.API.Queries.Query;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools.Schedule;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
	[EnableEvent("DORBEFEN_ADDMORROWS")]
	internal partial class AddRowsEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Reads the "parentForm" resource stored for this form, and the "Model" resource stored
		/// for that parent.
		/// </summary>
		private static void AddRowsToParentForm(SAPbouiCOM.Form form)
		{
			bool allRowsFilled = true;
			// Stays -1 unless the date check finds an empty row.
			int firstNotFilledIndex = -1;
			var dt = form.DataSources.DataTables.Item("Data");

			int rowsCount = dt.Rows.Count;
			// Stops one row before the end, so with 5 rows only rows 0 to 3 are checked for a
			// date.
			for (int i = 0; i < (rowsCount - 1); i++)
			{
				var value = dt.GetValue("ReqDate", i);
				// A null value, DateTime.MinValue or the 1899-12-30 date all count as an empty
				// required date.
				if ((value == null) || value == DateTime.MinValue || value == new DateTime(1899, 12, 30))
				{
					allRowsFilled = false;
					firstNotFilledIndex = i;
					break;
				}
			}
			if (allRowsFilled)
			{
				string parentId = FormDataHolder.GetResource(form.UniqueID, "parentForm");
				var parentForm = ConnectionHolder.Application.Forms.Item(parentId);
				parentForm.DataSources.DataTables.Item("Data");
				ScheduleResultModel model = FormDataHolder.GetResource(parentForm.UniqueID, "Model");
				// Keyed by item code and revision, so two rows with the same pair cause one query.
				Dictionary<Tuple<string, string>, string> bomDictionary = new Dictionary<Tuple<string, string>, string>();
				var productionDataProvider = new ManufacturingOrderProductionDataLoadingProvider(string.Empty);
				for (int i = 0; i < rowsCount; i++)
				{
					string value1 = dt.GetValue("ItemCode", i);
					string value2 = dt.GetValue("Revision", i);
					if (!string.IsNullOrEmpty(value1) & !string.IsNullOrEmpty(value2))
					{
						Tuple<string, string> key = new Tuple<string, string>(value1, value2);
						if (!bomDictionary.ContainsKey(key))
						{
							// Looks up the Code of the @DORBEFEN_OBOM record whose U_ItemCode and
							// U_Revision match the pair.
							var bomCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OBOM", "Code", new[] { "U_ItemCode", "U_Revision" }, key.Item1, key.Item2);
							bomDictionary.Add(key, bomCode);
						}
					}
				}

				// Distinct stops a bill shared by several pairs from being loaded twice. The
				// provider is then given the loaded bills before any order uses it.
				var boms = BulkUdoConverter.GetBulkObjects<string, IBillOfMaterial>(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.BillOfMaterial, bomDictionary.Values.Distinct().ToList());
				productionDataProvider.AddBomsToReferenceDictionary(boms);
				var ProgressBar = new ProgressBarManager(ConnectionHolder.Application, "Saving", rowsCount);
				try
				{
					for (int i = 0; i < rowsCount; i++)
					{
						// For i = 2 with 5 rows, the text ends in "3/5".
						ProgressBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_Processing") + (i + 1) + "/" + rowsCount);
						ManufacturingOrder mor = (ManufacturingOrder)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ManufacturingOrder);
						var itemCode = dt.GetValue("ItemCode", i);
						var revision = dt.GetValue("Revision", i);
						// Rows without an item code or a revision are skipped but still move the
						// progress bar.
						if (!string.IsNullOrEmpty(itemCode) && !string.IsNullOrEmpty(revision))
						{
							var itemName = dt.GetValue("ItemName", i);
							var reqDate = dt.GetValue("ReqDate", i);
							var quantity = dt.GetValue("Quantity", i);
							var rtgCode = dt.GetValue("Routing", i);

							string series = dt.GetValue("Series", i).ToString();

							mor.DataProvider = productionDataProvider;

							int seriesInt;
							// Series is set only when the cell text parses as an integer.
							if (int.TryParse(series, out seriesInt))
								mor.Series = seriesInt;
							Tuple<string, string> key = new Tuple<string, string>(itemCode, revision);
							// A known pair sets the BOM code. Otherwise the item and revision are
							// written directly.
							if (bomDictionary.ContainsKey(key))
								mor.U_BOMCode = bomDictionary[key];
							else
							{
								mor.U_ItemCode = itemCode;
								mor.U_Revision = revision;
							}
							// No order is added to the model unless the quantity is above zero.
							if (quantity != null && quantity > 0)
							{
								mor.Level = 1;
								mor.U_SchedulingMtd = default(PF_MORSchedulingMthd);
								mor.U_Quantity = quantity;
								DateTime requiredDate = DateTime.MinValue;
								// Lead time and delivery time are computed only when a date is
								// present. requiredDate is kept so the semi-product orders can
								// reuse it.
								if (reqDate != null && reqDate != DateTime.MinValue)
								{
									requiredDate = reqDate;
									mor.U_RequiredDate = reqDate;
									mor.U_RequiredTime = reqDate;
									mor.InternalLeadTime = SchedulingQueries.GetValueOfInternalLeadTime(string.Empty, string.Empty, string.Empty, mor.U_ItemCode, mor.U_Revision, mor.U_Warehouse, mor.U_RequiredDate, true, true);
									mor.DeliveryDateTime = mor.U_RequiredDate + mor.InternalLeadTime;
								}

								if (!string.IsNullOrEmpty(rtgCode))
								{
									mor.U_RtgCode = (rtgCode);
								}

								if (!string.IsNullOrEmpty(itemName))
								{
									mor.U_Description = itemName;
								}
								// Zero numbers and the Create flag mark the order as new.
								mor.DocEntry = 0;
								mor.DocNum = 0;
								mor.Create = true;
								mor.U_Status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.Created;
								// Copies grid columns that share a name with a user-defined field
								// of the order. Empty strings, zero numbers and MinValue dates are
								// skipped, so the field keeps its own value.
								foreach (String key1 in ((UDOBean)mor).UDFItems.getUDFNames().ToList())
								{
									var value = dt.GetValue(key1, i);
									if (value != null)
									{
										Type type = value.GetType();
										if ((type.Name.Equals("String") && !string.IsNullOrEmpty(value)) || (type.Name.Equals("Int32") && value != 0) || (type.Name.Equals("Double") && value != 0) || (type.Name.Equals("DateTime") && value != DateTime.MinValue))
											((UDOBean)mor).UDFItems.Item(key1).Value = value;
									}
								}
								model.Results.Results.Add(mor);
								// Child orders for semi-products are built from the new order and
								// added to the results next to it.
								var semiLikePropeties = mor.GetMorListForSemiProductInternal(true, false, 1d);
								model.Results.Results.AddRange(semiLikePropeties);

								foreach (var item in semiLikePropeties)
								{
									// Child orders get the parent's date and quantity only when
									// the row had a required date.
									if (requiredDate != DateTime.MinValue)
									{
										var semiMor = item as ManufacturingOrder;
										semiMor.U_RequiredDate = requiredDate;
										semiMor.U_RequiredTime = requiredDate;
										semiMor.U_Quantity = quantity;
										semiMor.InternalLeadTime = SchedulingQueries.GetValueOfInternalLeadTime(string.Empty, string.Empty, string.Empty, semiMor.U_ItemCode, semiMor.U_Revision, semiMor.U_Warehouse, semiMor.U_RequiredDate, true, true);
									}
									model.UpdateSingleAttachedPropertiesFromAddRows(item as ManufacturingOrder);
								}
								model.UpdateSingleAttachedPropertiesFromAddRows(mor);
							}
						}
						ProgressBar.NextPosition();
					}
					// The parent form is refreshed from the model only after every row has been
					// processed.
					model.LoadToForm(parentForm);
					form.Close();
					ProgressBar.Stop();

				}
				finally
				{
					// Dispose runs even if order creation throws.
					if (ProgressBar != null)
						ProgressBar.Dispose();
				}
			}
			else
			{
				ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PleaseFillRequiredDate"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Warning);

				if (firstNotFilledIndex != -1)
				{
					SAPbouiCOM.Grid grid = form.Items.Item("AddRowGrd").Specific;
					int firstNotFilledReqDateCell = 0;

					// No break, so the last column with UniqueID "ReqDate" wins. If there is none,
					// column 0 is used.
					for (int col = 0; col < grid.Columns.Count; col++)
					{
						if (grid.Columns.Item(col).UniqueID == "ReqDate")
						{
							firstNotFilledReqDateCell = col;
						}
					}
					grid.SetCellFocus(firstNotFilledIndex, firstNotFilledReqDateCell);
				}
			}
		}
	}
}
