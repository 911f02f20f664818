/*
 * Handles link-arrow clicks and one cell validation on the routing form. A link click is routed by
 * item, then column, across the operation matrix and the operation-property, resource and
 * resource-property grids. The clicked row's code is turned into a master-data key by a lookup
 * helper, and the matching master-data form is opened. Bubbling is then turned off so the client's
 * own link handling does not also run. Validation rejects a negative number typed in the matrix's
 * oprOvVCol column.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.Converters;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
	[EnableEvent("DORBEFEN_Routing")]
	internal partial class RoutingEventHandler : ApplicationItemEvent
	{
		/// <summary>
		/// Each handled branch reads the code from the clicked row, maps it to a record key and
		/// opens the form. Clicks on any other item or column return without changing bubbling, so
		/// default handling goes ahead.
		/// </summary>
		public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "rtgOprMtx")
			{
				if (itemEvent.ColUID == "oprCodCol" || itemEvent.ColUID == "oprNamCol")
				{
					// The code is read from oprCodCol even when the name column is clicked, so
					// both columns open the same operation.
					string returnValue = ((EditText)((Matrix)itemEvent.CurrentForm.Items.Item("rtgOprMtx").Specific).GetCellSpecific("oprCodCol", itemEvent.Row)).Value as string;
					if (!string.IsNullOrEmpty(returnValue))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_14", GetOperationCode(returnValue), ObjectTypes.MD_Operation, false);
						// Bubbling is turned off only when a form was opened; an empty cell leaves
						// the default link behaviour in place.
						SetBubbleEvent(false);
						return ;
					}
					return ;
				}
				if (itemEvent.ColUID == "oprProtCol")
				{
					string returnValue2 = ((EditText)((Matrix)itemEvent.CurrentForm.Items.Item("rtgOprMtx").Specific).GetCellSpecific("oprProtCol", itemEvent.Row)).Value as string;
					if (!string.IsNullOrEmpty(returnValue2))
					{
						try
						{
							// This is set before the lookup, so default handling stays off even
							// when no match is found or the query throws. The empty catch then
							// ends the handler.
							SetBubbleEvent(false);
							// Looks up the Code in @DORBEFEN_OTCL whose U_TestPrclCode equals the
							// cell text. An empty result opens nothing.
							string value = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OTCL", "Code", "U_TestPrclCode", (object)returnValue2);
							if (!string.IsNullOrEmpty(value))
							{
								FormOpener.OpenMasterDataForm("DORBEFEN_51", value, ObjectTypes.MD_ProcessCategory, false);
							}
							return ;
						}
						catch
						{
							return ;
						}
					}
					return ;
				}
				if (!(itemEvent.ColUID == "oprOvCCol"))
				{
					return ;
				}
				string returnValue3 = ((EditText)((Matrix)itemEvent.CurrentForm.Items.Item("rtgOprMtx").Specific).GetCellSpecific("oprOvCCol", itemEvent.Row)).Value as string;
				if (!string.IsNullOrEmpty(returnValue3))
				{
					// Unlike the other calls, this one passes only a true flag and no object type.
					FormOpener.OpenMasterDataForm("DORBEFEN_14", GetOperationCode(returnValue3), true);
				}
				SetBubbleEvent(false);
				return ;
			}
			if (itemEvent.ItemUID == "rtgOPrGrd")
			{
				if (itemEvent.ColUID == "U_PrpCode" || itemEvent.ColUID == "prpNamCol")
				{
					string parameterCode = ((Grid)itemEvent.CurrentForm.Items.Item("rtgOPrGrd").Specific).DataTable.GetValue("U_PrpCode", itemEvent.Row) as string;
					if (!string.IsNullOrEmpty(parameterCode))
					{
						// The opened form's oprCodBox is disabled so the linked record's code
						// can't be changed there.
						FormOpener.OpenMasterDataForm("DORBEFEN_16", GetOperationPropertyCode(parameterCode), ObjectTypes.MD_OperationProperty, false).Items.Item("oprCodBox").Enabled = false;
					}
					SetBubbleEvent(false);
					return ;
				}
				if (!(itemEvent.ColUID == "U_WordCode"))
				{
					return ;
				}
				Grid grid = itemEvent.CurrentForm.Items.Item("rtgOPrGrd").Specific as Grid;
				// Converts the grid's visible row into its data-table row, so the value comes from
				// the right record when the two differ.
				int dataTableRowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
				// Resolves the Code in @DORBEFEN_OWRD for the row's U_WordCode. The form is opened
				// without first checking that the result is non-empty.
				string returnValue = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid.DataTable.GetValue("U_WordCode", dataTableRowIndex));
				FormOpener.OpenMasterDataForm("DORBEFEN_34", returnValue, ObjectTypes.MD_Word, false);
				SetBubbleEvent(false);
				return ;
			}
			if (itemEvent.ItemUID == "rtgRscGrd")
			{
				if (itemEvent.ColUID == "U_MachineCode")
				{
					string parameterCode2 = ((Grid)itemEvent.CurrentForm.Items.Item("rtgRscGrd").Specific).DataTable.GetValue("U_MachineCode", itemEvent.Row) as string;
					if (!string.IsNullOrEmpty(parameterCode2))
					{
						// There is no return here, so control falls through to the later column
						// checks, none of which match, and reaches the return below.
						FormOpener.OpenMasterDataForm("DORBEFEN_12", GetResourceCode(parameterCode2), ObjectTypes.MD_Resource, false);
						SetBubbleEvent(false);
					}
				}
				if (itemEvent.ColUID == "U_RscCode" || itemEvent.ColUID == "rscNamCol")
				{
					string parameterCode3 = ((Grid)itemEvent.CurrentForm.Items.Item("rtgRscGrd").Specific).DataTable.GetValue("U_RscCode", itemEvent.Row) as string;
					if (!string.IsNullOrEmpty(parameterCode3))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_12", GetResourceCode(parameterCode3), ObjectTypes.MD_Resource, false).Items.Item("rscCodBox").Enabled = false;
						SetBubbleEvent(false);
						return ;
					}
					return ;
				}
				if (itemEvent.ColUID.Equals("OcrCodeDS"))
				{
					Form currentForm = itemEvent.CurrentForm;
					// The single-dimension chooser, CFL_Dim6, is opened only when
					// UseMultiDimensions returns 0.
					if (DistributionRules.UseMultiDimensions() == 0)
					{
						OpenSelectDistributionRuleForm("CFL_Dim6", itemEvent.Row, itemEvent.FormUID, currentForm, ref itemEvent);
						SetBubbleEvent(false, "");
						return ;
					}
					DistributionRules.UseMultiDimensions();
				}
				return ;
			}
			if (itemEvent.ItemUID == "rtgRPrGrd")
			{
				if (itemEvent.ColUID == "U_PrpCode" || itemEvent.ColUID == "prpNamCol")
				{
					string parameterCode4 = ((Grid)itemEvent.CurrentForm.Items.Item("rtgRPrGrd").Specific).DataTable.GetValue("U_PrpCode", itemEvent.Row) as string;
					if (!string.IsNullOrEmpty(parameterCode4))
					{
						FormOpener.OpenMasterDataForm("DORBEFEN_17", GetResourcePropertyCode(parameterCode4), ObjectTypes.MD_ResourceProperty, false).Items.Item("rscCodBox").Enabled = false;
					}
					SetBubbleEvent(false);
					return ;
				}
				if (!(itemEvent.ColUID == "U_WordCode"))
				{
					return ;
				}
				Grid grid2 = itemEvent.CurrentForm.Items.Item("rtgRPrGrd").Specific as Grid;
				int dataTableRowIndex2 = grid2.GetDataTableRowIndex(itemEvent.Row);
				string returnValue2 = GetCodeFor("@DORBEFEN_OWRD", "U_WordCode", grid2.DataTable.GetValue("U_WordCode", dataTableRowIndex2));
				FormOpener.OpenMasterDataForm("DORBEFEN_34", returnValue2, ObjectTypes.MD_Word, false);
				SetBubbleEvent(false);
			}
		}

		/// <summary>
		/// The trimmed text is converted to a double, and only a value below zero cancels
		/// validation and shows the translated error. For example, "-1" gives -1.0 and is rejected,
		/// while "0" passes.
		/// </summary>
		public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "rtgOprMtx" && itemEvent.ColUID == "oprOvVCol")
			{
				Form form = itemEvent.CurrentForm;
				Matrix matrix = form.Items.Item(itemEvent.ItemUID).Specific;
				string text = ((EditText)matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row)).Value.Trim();
				if (DoubleConverter.Converter.Convert(text) < 0.0)
				{
					SetBubbleEvent(false);
					ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BOM_OperationOverlayValueValidation"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				}
			}
		}
	}
}
