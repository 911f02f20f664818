/*
 * Replaces the default link-arrow action in the "Rpt" grid of form type DORBEFEN_MorRsRvRpt with
 * custom forms. HandleEvent limits handling to that form type. A click on U_PrpCode opens the
 * resource form whose Code matches in @DORBEFEN_OPRR; a click on Name opens the employee form from
 * the row's U_EmplID.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;

using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderRecorderValue
{
    [EnableEvent("DORBEFEN_MorRsRvRpt")]
    public class MORResourceRecordedValueReportEventhandler : ApplicationItemEvent
	{
		public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
		{
			if (itemEvent.ItemUID == "Rpt" && itemEvent.ColUID == "U_PrpCode")
			{
				try
				{
					SAPbouiCOM.Grid rs = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
					// Maps the clicked grid row to its data table row, so the value read belongs
					// to the clicked line.
					var rowIndex = rs.GetDataTableRowIndex(itemEvent.Row);
					var U_PrpCode = rs.DataTable.GetValue(itemEvent.ColUID, rowIndex);
					var code = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(
                        "",
                        "@DORBEFEN_OPRR",
                        "Code", "U_RscPrpCode", U_PrpCode);
                    FormOpener.OpenMasterDataForm("DORBEFEN_17", code, ObjectTypes.Resource);
					// Cancels the default link action once the custom form is open.
					SetBubbleEvent(false);
					return;
				}
				catch
				{
					// On any failure the event still bubbles, so default link handling runs.
					return;
				}

			}
			else if (itemEvent.ItemUID == "Rpt" && itemEvent.ColUID == "Name")
			{
				try
				{
                    SAPbouiCOM.Grid rs = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                    var rowIndex = rs.GetDataTableRowIndex(itemEvent.Row);
                    // The employee is found by this row's U_EmplID, not by the Name text.
                    var U_EmplID = rs.DataTable.GetValue("U_EmplID", rowIndex);
                    CylaLia.Core.Connection.ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Employee, "", U_EmplID.ToString());
				    SetBubbleEvent(false);
                    return;
				}
				catch
				{
				}
			}
		}

		public override bool HandleEvent(ref PItemEvent itemEvent)
		{
			return itemEvent.FormTypeEx == "DORBEFEN_MorRsRvRpt";
		}
	}
}
