/*
 * Handles item events on the routing form. Pressing a link arrow in the operations matrix or in
 * one of the property and resource grids opens the matching master-data form. Negative overlay
 * values are rejected, matrix loads are skipped while a counter is above zero, and double-clicking
 * the operations matrix header sorts it. ResourcesRowChanged keeps the resource-property grid in
 * step with the selected resource row. Most link handlers read a code from the clicked row and map
 * it through a helper such as GetOperationCode or GetResourceCode. They then open the target form
 * and call SetBubbleEvent(false) so the default link action does not also run.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Data;
using CylaLia.ProcessForce.Finance.Database.Query;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Text;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Variables;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
	partial class RoutingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
	{
		/// <summary>
		/// Pass freeze as false when the caller already holds the form frozen, so this method
		/// neither freezes it again nor unfreezes it too early.
		/// </summary>
		public static void ResourcesRowChanged(SAPbouiCOM.Form frm, int rownum, bool freeze = true)
		{
			try
			{

				// The finally block unfreezes the form on every exit, including the early return
				// for a negative row and any exception.
				if (freeze) frm.Freeze(true);

				DataTable resourcesDT = frm.DataSources.DataTables.Item("OprRPrDT");
				SAPbouiCOM.DBDataSource rtgOprRscDBDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
				Grid rtgRscGrd = frm.Items.Item("rtgRscGrd").Specific as Grid;
				System.Collections.Generic.List<string> propertiesToCopy = new System.Collections.Generic.List<string>() {
			    "U_RtgCode",
				"U_RtgOprCode",
                "U_RtgOprRscCode",
                "U_PrpCode"

			};
				// Writes the property rows currently shown back to @DORBEFEN_RTG4 before the table is
				// cleared, so edits made for the previously selected resource are not lost when
				// the selection moves.
				DataTableDbDataSourceTools.CopyDataTableToDBDataSource(resourcesDT, rtgOprRscDBDataSource, propertiesToCopy);
				resourcesDT.Rows.Clear();
				// A negative rownum leaves the property grid empty once the old rows have been
				// written back.
				if (rownum < 0)
				{
					return;
				}

				// The grid row number is converted to the underlying DataTable row, because the
				// two can differ once the grid is sorted or grouped.
				rownum = rtgRscGrd.GetDataTableRowIndex(rownum);
				object rtgOprCodeObj = rtgRscGrd.DataTable.GetValue("U_RtgOprCode", rownum);
				object rtgOprRscCodeObj = rtgRscGrd.DataTable.GetValue("U_RtgOprRscCode", rownum);

				// Only rows in @DORBEFEN_RTG4 whose operation code and resource code both equal
				// the selected row's values are loaded into the property grid.
				Dictionary<string, string> conditions = new Dictionary<string, string>();
				conditions.Add("U_RtgOprCode", rtgOprCodeObj.ToString());
				conditions.Add("U_RtgOprRscCode", rtgOprRscCodeObj.ToString());

				resourcesDT.Rows.Clear();
				DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(resourcesDT, rtgOprRscDBDataSource, conditions);



				// Names are filled after the copy so that they apply to the rows just loaded.
				FillResourcePrpNames(resourcesDT);
				FillWordCodesNames(resourcesDT);

			}
			finally
			{
				if (freeze)
					frm.Freeze(false);
			}
		}

		public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			// Every item-pressed before-event is routed to SwitchPanel, which receives the event
			// by ref.
			SwitchPanel(ref itemEvent);
		}

		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "rtgOprMtx")
			{
				if (itemEvent.ColUID == "oprCodCol" || itemEvent.ColUID == "oprNamCol")
				{
					string oprCode = ((EditText)((Matrix)itemEvent.CurrentForm.Items.Item("rtgOprMtx").Specific).GetCellSpecific("oprCodCol", itemEvent.Row)).Value;
					if (!string.IsNullOrEmpty(oprCode))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_14", GetOperationCode(oprCode), ObjectTypes.Operation, false);
						// Bubbling is stopped only when the cell holds a code, so an empty cell
						// keeps the default link behaviour.
						SetBubbleEvent(false);
					}
				}
				else if (itemEvent.ColUID == "oprProtCol")
				{
					string testProcedureCode = ((EditText)((Matrix)itemEvent.CurrentForm.Items.Item("rtgOprMtx").Specific).GetCellSpecific("oprProtCol", itemEvent.Row)).Value;
					if (!string.IsNullOrEmpty(testProcedureCode))
					{
						try
						{
							// Bubbling is stopped before the lookup, so the default link still
							// stays suppressed when the query throws and the exception is
							// swallowed.
							SetBubbleEvent(false);

                            // Looks up the Code in @DORBEFEN_OTCL whose U_TestPrclCode equals the
                            // cell value. An empty result opens no form.
                            var testProcedureName = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", testProcedureCode);
                            if (!string.IsNullOrEmpty(testProcedureName))
                            {
                                FormOpener.OpenMasterDataForm("DORBEFEN_51", testProcedureName, ObjectTypes.TestProcedure, false);
                            }

                        }
						catch (Exception)
						{

						}

					}
				}
				else if (itemEvent.ColUID == "oprOvCCol")
				{
					string overlayCode = ((EditText)((Matrix)itemEvent.CurrentForm.Items.Item("rtgOprMtx").Specific).GetCellSpecific("oprOvCCol", itemEvent.Row)).Value;
					if (!string.IsNullOrEmpty(overlayCode))
					{
						// Unlike the operation-code branch, this call passes no object type, and
						// bubbling is stopped even when the cell is empty.
						FormOpener.OpenMasterDataForm("DORBEFEN_14", GetOperationCode(overlayCode), true);
					}
					SetBubbleEvent(false);
				}
			}
			else if (itemEvent.ItemUID == "rtgOPrGrd")
			{
				if (itemEvent.ColUID == "U_PrpCode" || itemEvent.ColUID == "prpNamCol")
				{

					// The "as string" cast yields null for a non-string cell value, which
					// IsNullOrEmpty treats the same as an empty code.
					string prpCode = (itemEvent.CurrentForm.Items.Item("rtgOPrGrd").Specific as Grid).DataTable.GetValue("U_PrpCode", (itemEvent.CurrentForm.Items.Item("rtgOPrGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row)) as string;
					// On the opened form, oprCodBox is disabled so that the operation cannot be
					// changed from there.
					if (!string.IsNullOrEmpty(prpCode))
						FormOpener.OpenMasterDataForm("DORBEFEN_16", GetOperationPropertyCode(prpCode), ObjectTypes.OperationProperty, false).Items.Item("oprCodBox").Enabled = false;

					// Returning here keeps a click in these columns from reaching the U_WordCode
					// check.
					SetBubbleEvent(false);
					return;
				}
				if (itemEvent.ColUID == "U_WordCode")
				{
					Grid grd = itemEvent.CurrentForm.Items.Item("rtgOPrGrd").Specific as Grid;
					int rowInt = grd.GetDataTableRowIndex(itemEvent.Row);
					// GetCodeFor maps the row's word code to its Code in @DORBEFEN_OWRD, which the
					// work-description form is opened with.
					string code = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grd.DataTable.GetValue("U_WordCode", rowInt));
					FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.WorkDescription, false);
					SetBubbleEvent(false);
				}
			}
			else if (itemEvent.ItemUID == "rtgRscGrd")
			{
				if (itemEvent.ColUID == "U_MachineCode")
				{
					string rscCode = (itemEvent.CurrentForm.Items.Item("rtgRscGrd").Specific as Grid).DataTable.GetValue("U_MachineCode", (itemEvent.CurrentForm.Items.Item("rtgRscGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row)) as string;
					if (!string.IsNullOrEmpty(rscCode))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_12", GetResourceCode(rscCode), ObjectTypes.Resource, false);
						SetBubbleEvent(false);
					}
				}


				// This is a separate if, not an else-if, so a U_MachineCode click also passes
				// through the checks below, though neither of them matches that column.
				if (itemEvent.ColUID == "U_RscCode" || itemEvent.ColUID == "rscNamCol")
				{

					string rscCode = (itemEvent.CurrentForm.Items.Item("rtgRscGrd").Specific as Grid).DataTable.GetValue("U_RscCode", (itemEvent.CurrentForm.Items.Item("rtgRscGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row)) as string;
					if (!string.IsNullOrEmpty(rscCode))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_12", GetResourceCode(rscCode), ObjectTypes.Resource, false).Items.Item("rscCodBox").Enabled = false;
						SetBubbleEvent(false);
						return;
					}
				}
				else if (itemEvent.ColUID.Equals("OcrCodeDS"))
				{
					var frm = itemEvent.CurrentForm;
					// The custom chooser bound to CFL_Dim6 opens only when UseMultiDimensions
					// returns 0. Any other result leaves the default handling of the column.
					if (API.Documents.DistributionRules.DistributionRules.UseMultiDimensions() == 0)
					{
						OpenSelectDistributionRuleForm("CFL_Dim6", itemEvent.Row, itemEvent.FormUID, frm, ref itemEvent);
						SetBubbleEvent(false, "");
						return;
					}
				}

			}
			else if (itemEvent.ItemUID == "rtgRPrGrd")
			{
				if (itemEvent.ColUID == "U_PrpCode" || itemEvent.ColUID == "prpNamCol")
				{
					string prpCode = (itemEvent.CurrentForm.Items.Item("rtgRPrGrd").Specific as Grid).DataTable.GetValue("U_PrpCode", (itemEvent.CurrentForm.Items.Item("rtgRPrGrd").Specific as Grid).GetDataTableRowIndex(itemEvent.Row)) as string;
					if (!string.IsNullOrEmpty(prpCode))
						FormOpener.OpenMasterDataForm("DORBEFEN_17", GetResourcePropertyCode(prpCode), ObjectTypes.ResourceProperty, false).Items.Item("rscCodBox").Enabled = false;
					SetBubbleEvent(false);
					return;
				}
				if (itemEvent.ColUID == "U_WordCode")
				{
					Grid grd = itemEvent.CurrentForm.Items.Item("rtgRPrGrd").Specific as Grid;
					int rowInt = grd.GetDataTableRowIndex(itemEvent.Row);
					string code = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grd.DataTable.GetValue("U_WordCode", rowInt));
					FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.WorkDescription, false);
					SetBubbleEvent(false);
					return;
				}
			}
		}

		/// <summary>
		/// An overlay cell reading "-2" converts to -2 and is refused with a status-bar error,
		/// while "0" passes.
		/// </summary>
		public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "rtgOprMtx" && itemEvent.ColUID == "oprOvVCol")
			{
				Form frm = itemEvent.CurrentForm;
				Matrix mtx = frm.Items.Item(itemEvent.ItemUID).Specific as Matrix;
				string strOvV = ((EditText)mtx.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value.Trim();
				double ovV = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.Convert(strOvV);
				if (ovV < 0)
				{
					// Stopping bubbling blocks the validation, so the negative value is not
					// accepted.
					SetBubbleEvent(false);
					CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_BOM_OperationOverlayValueValidation"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					return;
				}
			}
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent pVal)
		{
			var form = pVal.CurrentForm;
			try
			{
				// The "Load" user data source acts as a countdown. With "2" stored, the next two
				// loads are cancelled and the count is lowered to "1" and then "0", after which
				// loads run normally.
				int count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
				// If the stored value cannot be converted, the exception is swallowed and the load
				// goes ahead.
				if (count > 0)
				{
					SetBubbleEvent(false);
					form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
				}
			}
			catch (Exception)
			{
			}
		}

		public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
		{
			string item = itemEvent.ItemUID;
			switch (item)
			{
				case "rtgOprMtx":
					{
						// Row 0 is the column header, so only a header double-click sorts the
						// matrix.
						if (itemEvent.Row == 0)
						{
							// SequenceSortType is passed by ref, so the sort routine can update it
							// and the next header double-click sees the new value.
							CylaLia.ProcessForce.API.UI.Tools.FormTools.SortMatriOrGrid(itemEvent.CurrentForm, itemEvent.ItemUID, itemEvent.ColUID, new List<string>() { "oprSeqCol" }, ref SequenceSortType);
						}
						break;

					}
				default:
					break;
			}
		}

	}
}
