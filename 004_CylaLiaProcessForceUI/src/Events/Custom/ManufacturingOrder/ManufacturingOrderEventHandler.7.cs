/*
 * Narrows or replaces the choose-from-list that is about to open on the manufacturing order form,
 * chosen by the list's UID. Most cases read values from the form, query the database and call
 * SetConditions so the list shows only valid codes: supplier card type, routing codes, active
 * resources, revisions of a row's item, property word codes, warehouses of a branch and bin
 * locations. Other cases fill the static DataSelectorForm settings, call OpenForm, and then cancel
 * the standard list with SetBubbleEvent(false). Several cases build a fresh IManufacturingOrder
 * and load it from the form to read header or current-line values.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using static CylaLia.ProcessForce.API.Queries.Query;
using Enumerators = CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    [EnableEvent("DORBEFEN_ManufacOrd")]
    internal partial class ManufacturingOrderEventHandler : ApplicationItemEvent
	{
		public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
		{
				// Stored in the class member form, which every case below reads.
				form = itemEvent.CurrentForm;
				var chooseFromListEvent = itemEvent.CFL_Event;

				switch (chooseFromListEvent.ChooseFromListUID)
				{
					#region CFLSuppCode
					case "CFLSuppCode":
						{
							// Only U_ProdType is read from this header-loaded document.
							var mfo = UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
							((UIUDOBean)mfo).LoadFromForm(form, "header");
							var chooseFromList = form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID);

							// For package production, the list keeps only business partners whose
							// CardType is "S". Any other production type gets an empty Conditions
							// object, which lifts the filter.
							var cons = (mfo.U_ProdType ==  Enumerators.ProductionType.pt_Package)?  ChooseFromListConditionTools.AddOrConditions(new[] {"S"},"CardType") : ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);


							chooseFromList.SetConditions(cons);
						}

						break;
					#endregion
					#region CFLParentMor
					case "ParentMorCfl":
						// When the guard flag is set, the selector is skipped, but the standard
						// list is still cancelled below.
						if(!updateClickAfterParentCflGuard)
						{
							var mfo = UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
							((UIUDOBean)mfo).LoadFromForm(form);
							// Candidate parent orders come from the current DocEntry and the
							// header item code.
							var prods = API.Queries.Query.TechnologyQueries.GetAvailableParentMors(mfo.DocEntry, mfo.U_ItemCode);
							DataSelectorForm.AutoCallWhenOneResult = false;
							
							
							DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectionCflTitle");
							
							DataSelectorForm.DataTable = prods;
							DataSelectorForm.MultipleSelection = false;
							DataSelectorForm.InfoMessage = string.Empty;
							DataSelectorForm.FormUid = itemEvent.FormUID;
							// Seven captions, assigned before OpenForm is called.
							DataSelectorForm.GridCaptions = new[]
															{
																Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocEntry"),
																Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorDocNum"),
																Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorItemCode"),
																Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorQuantity"),
																Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocNum"),
																Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorParentMorDocEntry"),
																Translation.GetTranslatedMessage("DORBEFEN_ParentMorSelectorStatus"),
															};
							// Called only after every static DataSelectorForm setting above has
							// been assigned.
							DataSelectorForm.OpenForm(chooseFromListEvent.ChooseFromListUID, itemEvent, true);

						}
						// Runs in both branches, so the built-in list never opens for this UID.
						SetBubbleEvent(false);
						break;
					#endregion
					#region CFLOperation
					case "CFL_OMOR":
					{
						// Codes of phantom BOMs and obsolete BOMs are merged into one exclusion
						// list. Each code becomes Code <> value joined with AND, so A and B give
						// Code<>A AND Code<>B.
						var prohibitedOperations = Query.TechnologyQueries.GetCodesForBomPhantoms(string.Empty);
						prohibitedOperations.AddRange(Query.TechnologyQueries.GetCodesForObsoleteBoms(string.Empty));
						var conditions = ChooseFromListConditionTools.AddConditions(prohibitedOperations, "Code", SAPbouiCOM.BoConditionOperation.co_NOT_EQUAL, BoConditionRelationship.cr_AND);
						form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID).SetConditions(conditions);
					}
						break;
					#endregion
			#region CFLRoutingCODE
					case "RtgCodeCFL": // RtgCodeCFL is the CFL which the user use to select the rauting code, the CFL is populated with the rauting code which are available for the user to choose
					{
						var mfo = UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
						((UIUDOBean)mfo).LoadFromForm(form);
						UdoFactoryClass.CreateDocument("", ObjectTypes.otPlannedOrder);
						// Routings depend on the item, so without an item code the list is
						// cancelled and the case is left.
						if (string.IsNullOrEmpty(mfo.U_ItemCode))
						{
							SetBubbleEvent(false);
							break;
						}
						// Routing codes available for the header item and its revision.
						var routCde = GetAvalibleRouting(mfo.U_ItemCode, mfo.U_Revision);
						// With no routing, the list is cancelled, but conditions are still built
						// from the empty list below.
						if(routCde.Count == 0)
						{
							SetBubbleEvent(false);
						}
						// Populating and applying codes which are available for the user into the rauting code CFL (CFL consist of the routing code)
						var oitemsCpf = form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID);
						var conds = ChooseFromListConditionTools.AddOrConditions(routCde.ToArray(), "U_RtgCode");
						oitemsCpf.SetConditions(conds);

					}
						break;
				#endregion
					#region CFLResourceCode
					case "RscCflN":
					case "RscCflC":
						{
							// GetNextSelectedRow returns the 1-based matrix row of the first
							// selected operation. The -1 turns it into the 0-based DB data source
							// offset.
							var currentRow = (form.Items.Item("Operation").Specific as Matrix).GetNextSelectedRow(0, BoOrderType.ot_SelectionOrder) - 1;
							var dbDataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
							var baseRtgCode = dbDataSource.GetValue("U_BaseRtgCode", currentRow).Trim();
							var oprCode = dbDataSource.GetValue("U_OprCode", currentRow).Trim();
							var baseMorCode = dbDataSource.GetValue("U_BaseMorCode", currentRow).Trim();
							var baseRtgOprCode = dbDataSource.GetValue("U_BaseRtgOprCode", currentRow);
							var baseRevCode = dbDataSource.GetValue("U_BaseRevCode", currentRow).Trim();

							// Alternative resources for this operation row, identified by its base
							// order, revision, routing operation number, routing and operation
							// code.
							var records = Query.TechnologyQueries.GetAlternativeResourcesGant(string.Empty, baseMorCode, baseRevCode, Convert.ToInt32(baseRtgOprCode), baseRtgCode, oprCode);
							if (records.RecordCount == 0)
							{
								// no alternative resources, take the resources assigned to the operation
								records.CleanMemory();
								// The fallback reads U_RscCode from @DORBEFEN_OPR2 filtered by
								// operation code, the same field the loop below reads from either
								// result.
								var operationResources = new QueryManager();
								operationResources.SimpleTableName = "@DORBEFEN_OPR2";
								operationResources.SetSimpleResultFields(new[] { "U_RscCode" });
								operationResources.SetSimpleWhereFields(new[] { "U_OprCode" });
								records = operationResources.ExecuteSimpleParameters(string.Empty, new object[] { oprCode });
							}

							var resourceCodes = new List<string>();
							// The cursor is reset before reading, whichever query produced the
							// records.
							records.MoveFirst();
							while (!records.EoF)
							{
								resourceCodes.Add(records.Fields.Item("U_RscCode").Value.Trim());
								records.MoveNext();
							}
							records.CleanMemory();

							// only active resources
							var activeResources = new List<string>();
							var activeQuery = new QueryManager();
							activeQuery.SimpleTableName = "@DORBEFEN_ORSC";
							activeQuery.SetSimpleWhereFields(new[] { "U_Activity", "U_RscCode" });
							activeQuery.SetSimpleResultFields(new[] { "U_RscCode" });
							// Only codes with U_Activity "A" that are in the collected list are
							// kept. If R1, R2 and R3 are collected and R2 is inactive, the list
							// filters on U_RscCode = R1 OR U_RscCode = R3.
							using (var activeRecords = activeQuery.ExecuteSimpleParameters("", new object[] { "A", QueryManager.GenerateSqlInStatment(resourceCodes) }))
							{
								for (var i = 0; i < activeRecords.RecordCount; i++)
								{
									activeResources.Add(activeRecords.Fields.Item(0).Value.ToString());
									activeRecords.MoveNext();
								}
							}

							form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID).SetConditions(ChooseFromListConditionTools.AddOrConditions(activeResources.ToArray(), "U_RscCode"));
						}
						break;


					#endregion
					#region CFLDistributionRules
					case "CFLOcrCodeH":
					case "CFLOcrCodeI":
					case "CFLOcrCodeC":
					case "CFLOcrCodeS":
					case "CFLOcrCodeR":
						// A result of 0 opens the own distribution rule selector for this row and
						// cancels the standard list. Otherwise the standard list opens unchanged.
						if (API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
						{
							OpenSelectDistributionRuleForm(chooseFromListEvent.ChooseFromListUID, itemEvent.Row, itemEvent.FormUID, ref itemEvent);
							SetBubbleEvent(false, "");
							break;
						}
						API.Documents.DistributionRules.DistributionRules.UseMultiDimensions();
						break;
					#endregion
					#region CFLOperatorOverlayResourceCode
					case "OprOvlCflN":
						{
							
							// The overlay list is replaced by its own selector, and the standard
							// list is cancelled.
							OpenOperationOverlayCFL(itemEvent);

							SetBubbleEvent(false);
						}
						break;
					#endregion
					#region CFLMachineCode
					case "RscMflC":
						{
							// The Machines table is cleared and rebuilt from the resource grid
							// each time the list opens.
							var machineDT = form.DataSources.DataTables.Item("Machines");
							machineDT.Rows.Clear();

							var resourceDT = form.DataSources.DataTables.Item("OprRscGrdDT");

							var pos = 0;
							// The clicked row's line number is written into every output row as
							// LineNum, tying a pick to the row that opened the list.
							object lineNum = resourceDT.GetValue("U_LineNum",itemEvent.Row);
							for (var i = 0; i < resourceDT.Rows.Count; i++)
							{
								//only active
								if(QueryManager.ExecuteSimpleQuery<string>("","@DORBEFEN_ORSC","U_Activity","U_RscCode",resourceDT.GetValue("U_RscCode",i)) == "A")
								{
									var rType = resourceDT.GetValue("U_RscType", i);
								
									// A row is kept only if its type is not "M", its resource code
									// is not empty and U_Active is not "N".
									if (rType != "M")
									{
										// only mapping exists

										object mapping =resourceDT.GetValue("U_RscCode", i);
										if (!string.IsNullOrEmpty((string) mapping))
										{
							
											//check if active for data
											var ok = resourceDT.GetValue("U_Active", i);
											if (ok != "N")
											{

												object resourceName = resourceDT.GetValue("RresourceName", i).Trim();
												object lnm = resourceDT.GetValue("U_LineNum", i);
												// pos counts only kept rows, so Position runs 1, 2,
												// 3 without gaps. If grid rows 0 to 3 exist and row
												// 1 is inactive, rows 0, 2 and 3 get positions 1, 2
												// and 3.
												machineDT.Rows.Add();
												machineDT.SetValue("U_RscCode", pos, mapping);
												machineDT.SetValue("U_LineNum", pos, lnm);
												machineDT.SetValue("Position", pos, pos + 1);
												machineDT.SetValue("LineNum", pos, lineNum);
												machineDT.SetValue("RscName", pos, resourceName);
												pos++;
											}
										}

									}
								}
							}

						
						
							DataSelectorForm.FormUid = itemEvent.FormUID;
							DataSelectorForm.DataTable = machineDT;
							DataSelectorForm.MultipleSelection = false;
							DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_RESOURCEMACHINE_CFL_Title");
							// The last two of the five columns are hidden.
							DataSelectorForm.GridVisibles = new[] {true, true, true, false, false};
							DataSelectorForm.GridCaptions = new[]
															{
																Translation.GetTranslatedMessage("DORBEFEN_RESOURCECODE_CFL"), Translation.GetTranslatedMessage("DORBEFEN_RESOURCENAME_CFL"), Translation.GetTranslatedMessage("DORBEFEN_OPEROVERLAYPosition"),
																"U_LineNum", "Pos"
															};
							// Opened under the key "Machines" rather than the list UID.
							DataSelectorForm.OpenForm("Machines", itemEvent, true);

							SetBubbleEvent(false);
						
						}
						break;
					#endregion
			#region CFLWhsCode
					case "CFL_ItmRev": //conditions set to work with revisions
					case "CFL_ScrRev":
					case "CFL_CopRev":
					case "CFL_PhaRev":
						// The matrix is flushed first so a freshly entered item code is in the
						// data source. Row - 1 converts the 1-based matrix row to the data source
						// offset.
						var itemCode = String.Empty;
						// before editing revision (U_Revision Column) user have to select valid ItemCode in item cell. 
						// Condition set to chosen ItemCode so user can select only revisions assigned to chosen ItemCode,. 
						((Matrix)form.Items.Item(itemEvent.ItemUID).Specific).FlushToDataSource();
						// Each revision list reads the item from its own line table: MOR3 for
						// items, MOR4 for scrap, MOR1 for coproducts and MOR2 for phases.
						switch (chooseFromListEvent.ChooseFromListUID)
						{
							case "CFL_ItmRev":
								itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR3").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
								break;
							case "CFL_ScrRev":
								itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR4").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
								break;
							case "CFL_CopRev":
								itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR1").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
								break;
							case "CFL_PhaRev":
								itemCode = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR2").GetValue("U_ItemCode", itemEvent.Row - 1).Trim();
								break;
						}
						ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, chooseFromListEvent.ChooseFromListUID, itemCode);

						break;
					#endregion
			#region CFL_MOR_OPR_WID_CD 
					case "CFL_MOR_OPR_PRP_WRD_CODE": // CFL to populate the property words code, the CFL widely used in many property words
						// CFL with the code of the property words which belong to the property which are available for the user
						var dt = form.DataSources.DataTables.Item("OperPrpDT");
						// The event row is used directly as the DataTable row index, with no -1
						// offset.
						var prpCode = (string)dt.GetValue("U_PrpCode", (int)chooseFromListEvent.Row);
						var codes = new List<string>();
						using (var dta = TechnologyQueries.GetOperationPropertyWordsCodes("", prpCode))
						{
							for (var i = 0; i < dta.RecordCount; i++)
							{
								codes.Add(dta.Fields.Item("U_WordCode").Value);
								dta.MoveNext();
							}
						}

						// With no word codes, the list is cancelled, yet conditions are still
						// applied.
						if (codes.Count == 0)
						{
							SetBubbleEvent(false);
						}
						// Codes W1 and W2 give U_WordCode = W1 OR U_WordCode = W2.
						form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID).SetConditions(
							ChooseFromListConditionTools.AddConditions(codes.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
						break;
					#endregion
			#region CFL_MOR_OPR_RSC_PRP_WRD_CODE
					case "CFL_MOR_OPR_RSC_PRP_WRD_CODE": // CFL to populate the property words code, the CFL widely used in many property words
						// CFL with the code of the property words which belong to the property which are available for the user
						var dtres = form.DataSources.DataTables.Item("ResPropDT");
						// Same as the operation property case, but the row comes from the resource
						// property table ResPropDT.
						var prpResCode = (string)dtres.GetValue("U_PrpCode", (int)chooseFromListEvent.Row);
						var codesRes = new List<string>();
						using (var dtaRes = TechnologyQueries.GetResourcePropertyWordsCodes("", prpResCode))
						{
							for (var i = 0; i < dtaRes.RecordCount; i++)
							{
								codesRes.Add(dtaRes.Fields.Item("U_WordCode").Value);
								dtaRes.MoveNext();
							}
						}

						// With no word codes, the list is cancelled, yet the empty conditions are
						// still applied.
						if (codesRes.Count == 0)
						{
							SetBubbleEvent(false);
						}
						form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID).SetConditions(
							ChooseFromListConditionTools.AddConditions(codesRes.ToArray(), "U_WordCode", BoConditionOperation.co_EQUAL, BoConditionRelationship.cr_OR));
						break;
					#endregion
			#region CFL MOR_PARENTROUTING
					case "OprCflPrcl":
						{
							var mfo = UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
							((UIUDOBean)mfo).LoadFromForm(form, "header");
							var ln = form.DataSources;
							var dss = ln.DBDataSources;
							var dbDataSource = dss.Item("@DORBEFEN_MOR12");
							// Base order code and operation of the clicked operation row (1-based
							// row, 0-based offset).
							var baseMorCode = dbDataSource.GetValue("U_BaseMorCode",itemEvent.Row - 1).Trim();
							var baseOperation = dbDataSource.GetValue("U_OprCode",itemEvent.Row - 1).Trim();
							try
							{
								// Builds (U_ItemCode = base order code) AND (U_TrsOprCode = base
								// operation). The Relationship is set only on the first condition,
								// since it links to the next one.
								Conditions cond = ConnectionHolder.Application.CreateObject(BoCreatableObjectType.cot_Conditions);

								var itemCondition = cond.Add();
								itemCondition.BracketOpenNum = 1;
								itemCondition.Alias = "U_ItemCode";
								itemCondition.Operation = BoConditionOperation.co_EQUAL;
								itemCondition.CondVal = baseMorCode;
								itemCondition.BracketCloseNum = 1;
								itemCondition.Relationship = BoConditionRelationship.cr_AND;

								var operationCondition = cond.Add();
								operationCondition.BracketOpenNum = 1;
								operationCondition.Alias = "U_TrsOprCode";
								operationCondition.Operation = BoConditionOperation.co_EQUAL;
								operationCondition.CondVal = baseOperation;
								operationCondition.BracketCloseNum = 1;

								form.ChooseFromLists.Item(chooseFromListEvent.ChooseFromListUID).SetConditions(cond);
							}
							finally
							{
								// The data source wrappers are released in finally, so they are
								// freed even if building or setting the conditions throws.
								Memory.ReleaseComObject(new object[] { dbDataSource, dss, ln });
							}
						}
						break;
			#endregion







			#region CFL_15/SO
					case "CFL_15":
						var mor = (API.Documents.ManufacturingOrder.IManufacturingOrder)UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder);
						((UIUDOBean)mor).LoadFromForm(form, "header");

						// When U_AprRDRMO in OADP is "Y" (any case), only confirmed sales orders
						// are offered.
						var financeOnly = QueryManager.ExecuteSimpleQuery<String>("", "OADP", "U_AprRDRMO").Equals("Y",StringComparison.InvariantCultureIgnoreCase);

						var prevMors = new List<int>();
						// A saved order (DocEntry > 0) looks up sales orders for itself and every
						// related order. A new order uses the item codes taken from the document
						// instead.
						if (mor.DocEntry > 0)
						{
							((API.Documents.ManufacturingOrder.ManufacturingOrder)mor).GetListOfMorsWithAllRelationsToCurrentMor(mor.DocEntry,ref prevMors );
							prevMors.Add(mor.DocEntry);
						}
						var getAvailableSalesOrders = mor.DocEntry == 0
							? API.Queries.Query.TechnologyQueries.GetAvailableSalesOrders(GetItemCodesToSalesOrder(mor))
							: API.Queries.Query.TechnologyQueries.GetAvailableSalesOrdersForMORs(prevMors);
						// SQL text is appended, so the filter must come before the ORDER BY added
						// next.
						if(financeOnly)getAvailableSalesOrders += " AND t0.\"Confirmed\" = 'Y'";

						getAvailableSalesOrders += " ORDER BY t0.\"DocNum\",\"Line\"";

						DataSelectorForm.FormUid = itemEvent.FormUID;
						// The selector receives the built SQL text as its data source.
						DataSelectorForm.DataTable = getAvailableSalesOrders;
						// Several sales order lines can be picked at once.
						DataSelectorForm.MultipleSelection = true;
						DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_GANTTChartSalesOrders");
						DataSelectorForm.OpenForm("CFL_15", itemEvent, true);
						SetBubbleEvent(false);
						break;
					#endregion

			#region CFL_Bin
					case "CFL_Bin":
					{
						var items = form.Items;
						var item = items.Item("Items");
						var matrix = item.Specific as Matrix;
						var cols = matrix.Columns;
						// The row comes from the focused cell of the Items matrix. The bin column
						// col_122 of that row supplies the value for the bin location conditions.
						var cell = matrix.GetCellFocus();
						var rowIndex = cell.rowIndex;

						var binLocationCell = cols.Item("col_122").Cells.Item(rowIndex);
						var binLocationColumn = (EditText)binLocationCell.Specific;

						
						ChooseFromListCollection aux= form.ChooseFromLists;
						ChooseFromList chooseFromList =  aux.Item(chooseFromListEvent.ChooseFromListUID);
						try
						{
							chooseFromList.SetConditions(GetBinLocationChooseFromListConditions(binLocationColumn.Value));
						}
						finally
						{
							// Every intermediate COM object is released in finally, from the list
							// down to the items collection.
							Memory.ReleaseComObject(new object[] { chooseFromList, aux, binLocationColumn, binLocationCell, cell, cols, matrix, item, items });
						}
						break;
					}
					#endregion
					case "CFL_WHS":
					{
						ChooseFromListCollection aux = form.ChooseFromLists;
						ChooseFromList chooseFromList =  aux.Item(chooseFromListEvent.ChooseFromListUID);
						try
						{
							var motfo = UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
							((UIUDOBean)motfo).LoadFromForm(form);

							List<string> itmCodes = new List<string>();

							// The branch is derived from the header warehouse. The list then
							// offers only warehouses returned for the header item in that branch,
							// cast to int for the query.
							long branch = ItemUtils.GetBranchCode("", motfo.U_Warehouse);
							using (var records = TechnologyQueries.GetAvailableWarehouses("", motfo.U_ItemCode, (int)branch))
							{
								for (int i = 0; i < records.RecordCount; i++)
								{
									itmCodes.Add(records.Fields.Item("WhsCode").Value.ToString());
									records.MoveNext();
								}
							}

							chooseFromList.SetConditions(ChooseFromListConditionTools.AddOrConditions(itmCodes.ToArray(), "WhsCode"));
							
						}
						finally
						{
							Memory.ReleaseComObject(new object[] { chooseFromList, aux });
						}
						break;
					}
					case "CFL_12":
					{
						ChooseFromListCollection aux = form.ChooseFromLists;
						ChooseFromList chooseFromList =  aux.Item(chooseFromListEvent.ChooseFromListUID);
						try
						{
							
							var oprhelper = UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
							((UIUDOBean)oprhelper).LoadFromForm(form);
							((IUDOChildBean) oprhelper.Items).SetCurrentLine(itemEvent.Row - 1);


							List<string> itmCodes = new List<string>();

							long branch = ItemUtils.GetBranchCode("", oprhelper.Items.U_WhsCode);
							// Warehouses available for the line's item in the branch of the line's
							// warehouse become an OR list on WhsCode.
							using (var records = TechnologyQueries.GetAvailableWarehouses("", oprhelper.Items.U_ItemCode, (int)branch))
							{
								for (int i = 0; i < records.RecordCount; i++)
								{
									itmCodes.Add(records.Fields.Item("WhsCode").Value.ToString());
									records.MoveNext();
								}
							}

							chooseFromList.SetConditions(ChooseFromListConditionTools.AddOrConditions(itmCodes.ToArray(), "WhsCode"));
							
						}
						finally
						{
							Memory.ReleaseComObject(new object[] { chooseFromList, aux });
						}
						break;
					}
					
					
					case "CFL_10":
					{
						ChooseFromListCollection aux = form.ChooseFromLists;
						ChooseFromList chooseFromList =  aux.Item(chooseFromListEvent.ChooseFromListUID);
						try
						{
							var coprod = UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
							((UIUDOBean)coprod).LoadFromForm(form);
							((IUDOChildBean)coprod.Coproducts).SetCurrentLine(itemEvent.Row - 1);
	

							List<string> itmCodes = new List<string>();

							long branch = ItemUtils.GetBranchCode("", coprod.Coproducts.U_WhsCode);
							using (var records = TechnologyQueries.GetAvailableWarehouses("", coprod.Coproducts.U_ItemCode, (int)branch))
							{
								for (int i = 0; i < records.RecordCount; i++)
								{
									itmCodes.Add(records.Fields.Item("WhsCode").Value.ToString());
									records.MoveNext();
								}
							}

							chooseFromList.SetConditions(ChooseFromListConditionTools.AddOrConditions(itmCodes.ToArray(), "WhsCode"));
							
						}
						finally
						{
							Memory.ReleaseComObject(new object[] { chooseFromList, aux });
						}
						break;
					}
					
					case "CFL_13":
					{
						ChooseFromListCollection aux = form.ChooseFromLists;
						ChooseFromList chooseFromList =  aux.Item(chooseFromListEvent.ChooseFromListUID);
						try
						{
							var scraphelper = UdoFactoryClass.CreateDocument("", ObjectTypes.otManufacturingOrder) as API.Documents.ManufacturingOrder.IManufacturingOrder;
							((UIUDOBean)scraphelper).LoadFromForm(form);
							((IUDOChildBean)scraphelper.Scraps).SetCurrentLine(itemEvent.Row - 1);



							List<string> itmCodes = new List<string>();

							long branch = ItemUtils.GetBranchCode("", scraphelper.Scraps.U_WhsCode);
							using (var records = TechnologyQueries.GetAvailableWarehouses("", scraphelper.Scraps.U_ItemCode, (int)branch))
							{
								for (var i = 0; i < records.RecordCount; i++)
								{
									itmCodes.Add(records.Fields.Item("WhsCode").Value.ToString());
									records.MoveNext();
								}
							}

							chooseFromList.SetConditions(ChooseFromListConditionTools.AddOrConditions(itmCodes.ToArray(), "WhsCode"));
							
						}
						finally
						{
							// Only the list objects are released here; the loaded document is not
							// part of this release.
							Memory.ReleaseComObject(new object[] { chooseFromList, aux });
						}
						break;
					}
				}
		}
	}
}
