/*
 * Handles combo and checkbox changes on the operation-bind part of a bill of materials technology
 * form. Each handler freezes the form and writes pending operation-bind table edits back to the DB
 * data source. It then rebuilds a bill of materials object from the form and uses it to refill a
 * combo, a grid table or a routing flag. Operation names come from @DORBEFEN_OOPR through one
 * IN-list query over the codes in use. Operation combo values have the form "routing
 * code;operation code", and the handlers later split that value on ';' to read both parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
	public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Builds a map from operation code to operation name, covering only the non-empty
		/// U_OprCode values on the routing operations. With no such codes the map comes back empty.
		/// </summary>
		private Dictionary<string, string> GetOperationNames(IBillOfMaterial bom)
		{
			Dictionary<string, string> operationNames = new Dictionary<string, string>();

			// The query runs only when at least one code exists, so the IN list is never built
			// from an empty set.
			if (bom.RoutingOperations.Any(p => !string.IsNullOrEmpty(p.U_OprCode)))
			{
				QueryManager qm = new QueryManager
				{
					SimpleTableName = "@DORBEFEN_OOPR"
				};

				qm.SetSimpleResultFields("U_OprCode", "U_OprName");
				qm.SetSimpleWhereFields("U_OprCode");
				using (CTRecordset rset =
					qm.ExecuteSimpleParameters("", QueryManager.GenerateSqlInStatment(
						bom.RoutingOperations.Where(p => !string.IsNullOrEmpty(p.U_OprCode))
							.Select(p => p.U_OprCode))))
				{
					// Each pass reads the two result fields at the current row and then advances
					// the cursor, so the field order must match SetSimpleResultFields: code first,
					// then name.
					for (int i = 0; i < rset.RecordCount; i++)
					{
						dynamic code = rset.Fields.Item(0).Value;
						dynamic name = rset.Fields.Item(1).Value;
						// Add throws on a duplicate code, so this relies on U_OprCode being unique
						// in @DORBEFEN_OOPR.
						operationNames.Add(code, name);
						rset.MoveNext();
					}

					// Returning inside the using block still disposes the recordset.
					return operationNames;
				}
			}

			return operationNames;
		}

		private Dictionary<string, string> GetResourceNames(IBillOfMaterial bom)
		{
			Dictionary<string, string> resourceNames = new Dictionary<string, string>();


			if (bom.RoutingOperationResources.Any(p => !string.IsNullOrEmpty(p.U_RscCode)))
			{
				QueryManager qm = new QueryManager
				{
					SimpleTableName = "@DORBEFEN_ORSC"
				};

				qm.SetSimpleResultFields("U_RscCode", "U_RscName");
				qm.SetSimpleWhereFields("U_RscCode");
				using (CTRecordset rset =
					qm.ExecuteSimpleParameters("", QueryManager.GenerateSqlInStatment(
						bom.RoutingOperationResources.Where(p => !string.IsNullOrEmpty(p.U_RscCode))
							.Select(p => p.U_RscCode))))
				{
					for (int i = 0; i < rset.RecordCount; i++)
					{
						dynamic code = rset.Fields.Item(0).Value;
						dynamic name = rset.Fields.Item(1).Value;
						// Add throws on a duplicate code, so this relies on U_RscCode being unique
						// in @DORBEFEN_ORSC.
						resourceNames.Add(code, name);
						rset.MoveNext();
					}

					return resourceNames;
				}
			}

			return resourceNames;
		}

		/// <summary>
		/// Rebuilds the operation combo for the routing chosen in OBPRtgUDS and reloads the in/out
		/// items for the operation held in OBPoprUDS.
		/// </summary>
		private void OperationBindPropertiesComboBoxChanged(SAPbouiCOM.Form form)
		{
			try
			{
				form.Freeze(true);
				// Pending operation-bind edits are saved before the combo and items are rebuilt
				// from the form.
				SaveOperationBindDataTablesToDbDataSource(form, true);

				DataSource dS = form.DataSources;
				DataTables dts = dS.DataTables;

				Items Items = form.Items;
				UserDataSource Cbxuds = (dS.UserDataSources.Item("OBPRtgUDS"));

				UserDataSource oprUDS = (dS.UserDataSources.Item("OBPoprUDS"));

				SAPbouiCOM.ComboBox oCmb = (SAPbouiCOM.ComboBox)Items.Item("OBPoprCbx").Specific;
				// The combo is moved to value "0" before the other entries are cleared. The
				// routing check below treats "0" as meaning no routing.
				oCmb.Select("0", BoSearchKey.psk_ByValue);
				UITools.ClearComboBox(oCmb, "0", "");

				if (Cbxuds.Value != "0")
				{
					var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
					bom.LoadFromForm(form);

					string opr = "";
					int oprSequence = -1;
					// The value has the form "operation;sequence". For example, "R1;3" gives opr
					// "R1" and sequence 3. An empty value keeps opr "" and sequence -1, while a
					// missing or non-numeric second part makes int.Parse or the indexer throw.
					if (!string.IsNullOrEmpty(oprUDS.Value))
					{
						string[] val = oprUDS.Value.Split(';');
						opr = val[0];
						oprSequence = int.Parse(val[1].Trim());
					}

					var operationNames = GetOperationNames(bom);
					(bom as IUIBillOfMaterial).LoadInOutItems(form, opr, oprSequence);

					// operationNames is indexed directly, so an operation code with no row in
					// @DORBEFEN_OOPR throws KeyNotFoundException here; the query above only returns
					// codes that exist.
					var oprs = bom.RoutingOperations.Where(p => p.U_RtgCode == Cbxuds.Value.Trim() && !string.IsNullOrEmpty(p.U_OprCode))
						.Select(p => new {OprVal = p.U_RtgCode + ";" + p.U_RtgOprCode, Name = string.Format("{0} ({1})", operationNames[p.U_OprCode], p.U_OprSequence) , p.U_OprCode, OprSequence = p.U_RtgOprCode.ToString() });

					// Each entry's value is "routing;RtgOprCode" and its text is "name
					// (U_OprSequence)". For example, routing R1 with operation code 2, sequence 10
					// and name Cut gives "R1;2" and "Cut (10)".
					ValidValues fVls = oCmb.ValidValues;
					foreach (var opITem in oprs)
					{
						fVls.Add(opITem.OprVal, opITem.Name);
					}

					// The finally block still unfreezes the form on this early return.
					return;
				}
			}
			finally
			{
				form.Freeze(false);
			}
		}

		/// <summary>
		/// Looks up a single operation name through ItemUtils.Technology, with an empty first
		/// argument.
		/// </summary>
		private static string GetOperationName(string oprCode)
		{
			return ItemUtils.Technology.GetOperationName(string.Empty, oprCode);
		}

		private void OperationBindOperationComboBoxChanged(SAPbouiCOM.Form frm)
		{
			frm.Freeze(true);
			try
			{
				SaveOperationBindDataTablesToDbDataSource(frm, true);

				DataSource dS = frm.DataSources;
				DataTables dts = dS.DataTables;
				UserDataSource ubrt = (dS.UserDataSources.Item("OBRtgUDS"));
				UserDataSource uopr = (dS.UserDataSources.Item("RtgOprDS"));

				Items oItems = frm.Items;
                SAPbouiCOM.Grid gridIN = (SAPbouiCOM.Grid)oItems.Item("OBInptGrd").Specific;
                SAPbouiCOM.Grid gridOut = (SAPbouiCOM.Grid)oItems.Item("OBOutGrd").Specific;
				// Grid selections and both selection tables are cleared first, so an empty
				// operation value leaves the tables empty.
				gridIN.Rows.SelectedRows.Clear();
				gridOut.Rows.SelectedRows.Clear();

				DataTable selItm = dts.Item("OBSelIN");
				DataTable selOtp = dts.Item("OBSelOut");

				selOtp.Rows.Clear();
				selItm.Rows.Clear();

				if (string.IsNullOrEmpty(uopr.Value))
				{
					return;
				}

				string[] val = uopr.Value.Split(';');
				string rtgCode = val[0];
				int oprSequence = -1;
				// TryParse writes 0 into oprSequence when parsing fails, replacing the -1. For
				// example, "R1;x" filters on operation code "0".
				int.TryParse(val[1].Trim(), out oprSequence);

				var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
				bom.LoadFromForm(frm);

				(bom as IUIBillOfMaterial).LoadInOutItems(frm, rtgCode, oprSequence);

				// Rows must match the routing, the operation code and the direction. Only
				// U_Direction changes between the input pass and the output pass.
				Dictionary<string, string> conditions = new Dictionary<string, string>();
				conditions.Add("U_RtgCode", rtgCode);
				conditions.Add("U_RtgOprCode", oprSequence.ToString());

				conditions.Add("U_Direction", "I");

				DataTable oInfoDt = dts.Item("OBSelIN");
				DataTable oOutfoDt = dts.Item("OBSelOut");

				DBDataSource hs = dS.DBDataSources.Item("@DORBEFEN_BOM14");
				oInfoDt.Rows.Clear();
				DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(oInfoDt, hs, conditions, null);
				FillSequenceValues(frm, oInfoDt);

				oOutfoDt.Rows.Clear();
				// The condition is overwritten through the indexer, since calling Add a second
				// time with the same key would throw.
				conditions["U_Direction"] = "O";
				DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(oOutfoDt, hs, conditions, null);
				FillSequenceValues(frm, oOutfoDt);

                SAPbouiCOM.Grid ginIN = (SAPbouiCOM.Grid)oItems.Item("OBSelInGrd").Specific;
                SAPbouiCOM.Grid gOut = (SAPbouiCOM.Grid)oItems.Item("OBSelOutGr").Specific;

				// Only the U_InTimeCalc column of the two selection grids is made editable here.
				ginIN.Columns.Item("U_InTimeCalc").Editable = true;
				gOut.Columns.Item("U_InTimeCalc").Editable = true;
			}
			finally
			{
				frm.Freeze(false);
			}
		}

		/// <summary>
		/// Fills U_Sequence and ItemName for each row whose U_ItemType is CP, SC, PH or IT; rows of
		/// any other type are left as they are. The method loads its own bill of materials from the
		/// form on every call.
		/// </summary>
		private void FillSequenceValues(SAPbouiCOM.Form frm, DataTable SelOtpDT)
		{
			var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
			bom.LoadFromForm(frm);
			int SelOtpCount = SelOtpDT.Rows.Count;
			for (int i = 0; i < SelOtpCount; i++)
			{
				string itemCode = SelOtpDT.GetValue("U_ItemCode", i);
				string itemType = SelOtpDT.GetValue("U_ItemType", i);
				int baseLine = SelOtpDT.GetValue("U_BaseLine", i);
				switch (itemType)
				{
					case "CP":
						Tuple<int, String> cResult = GetSequence(bom, baseLine, itemCode, itemType);
						SelOtpDT.SetValue("U_Sequence", i, cResult.Item1.ToString());
						SelOtpDT.SetValue("ItemName", i, cResult.Item2.ToString());
						break;
					case "SC":
						Tuple<int, String> sResult = GetSequence(bom, baseLine, itemCode, itemType);
						SelOtpDT.SetValue("U_Sequence", i, sResult.Item1.ToString());
						SelOtpDT.SetValue("ItemName", i, sResult.Item2.ToString());
						break;
					case "PH":
						Tuple<int, String> pResult = GetSequence(bom, baseLine, itemCode, itemType);
						SelOtpDT.SetValue("U_Sequence", i, pResult.Item1.ToString());
						SelOtpDT.SetValue("ItemName", i, pResult.Item2.ToString());
						break;
					case "IT":
						Tuple<int, String> iResult = GetSequence(bom, baseLine, itemCode, itemType);
						SelOtpDT.SetValue("U_Sequence", i, iResult.Item1.ToString());
						SelOtpDT.SetValue("ItemName", i, iResult.Item2.ToString());
						break;
				}
			}
		}

		/// <summary>
		/// After an operation change on the properties tab, the input/output item combo is
		/// refilled.
		/// </summary>
		private void OperationBindPropertiesTabOperationComboBoxChanged(SAPbouiCOM.Form frm)
		{
			try
			{
				frm.Freeze(true);
				SaveOperationBindDataTablesToDbDataSource(frm, true);
				FillRoutingIOItemComboBox(frm, null);
			}
			finally
			{
				frm.Freeze(false);
			}
		}

		/// <summary>
		/// After a direction change, the same item combo is refilled. The form is unfrozen in
		/// finally even though this method does not freeze it.
		/// </summary>
		private void OperationBindPropertiesTabDirectionComboBoxChanged(SAPbouiCOM.Form frm)
		{
			try
			{
				SaveOperationBindDataTablesToDbDataSource(frm, true);
				FillRoutingIOItemComboBox(frm, null);
			}
			finally
			{
				frm.Freeze(false);
			}
		}

		/// <summary>
		/// After an item change, the properties table is refilled, and then the code-to-name
		/// columns of OBPprpDT are filled.
		/// </summary>
		private void OperationBindPropertiesTabItemComboBoxChanged(SAPbouiCOM.Form frm)
		{
			try
			{
				frm.Freeze(true);
				SaveOperationBindDataTablesToDbDataSource(frm, true);
				FillRoutingIOPropertiesDataTable(frm);
				FillWordCodesNamesIOProp(frm.DataSources.DataTables.Item("OBPprpDT"));
			}
			finally
			{
				frm.Freeze(false);
			}
		}

		/// <summary>
		/// Makes the clicked routing row the only default. Every routing is set to "N" first, and
		/// then the clicked row is set to "Y".
		/// </summary>
		private bool RoutingIsDefaultChanged(PItemEvent itemEvent)
		{
			var frm = itemEvent.CurrentForm;
			try
			{
				frm.Freeze(true);
				var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterials) as IBillOfMaterial;
				bom.LoadFromForm(frm, itemEvent.ItemUID);
				for (int i = 0; i < bom.Routings.Count; i++)
				{
					bom.Routings.SetCurrentLine(i);
					bom.Routings.U_IsDefault = "N";
				}

				bom.Routings.SetCurrentLine(itemEvent.Row - 1);
				bom.Routings.U_IsDefault = "Y";
				// The changed flags are written back to the form item that raised the event.
				bom.LoadToForm(frm, itemEvent.ItemUID);
				return false;
			}
			finally
			{
				frm.Freeze(false);
			}
		}
	}
}
