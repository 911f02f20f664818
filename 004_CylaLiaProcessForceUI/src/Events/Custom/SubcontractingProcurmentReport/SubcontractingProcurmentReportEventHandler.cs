/*
 * Handles link-arrow clicks in the grid of the "DORBEFEN_SubCpRpt" form. Resource and operation
 * codes open their master data forms, and document numbers open the source document. Each handled
 * column cancels the default link action.
 */
using CylaLia.Core.UI.Events;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System.Data;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.SubcontractingProcurmentReport
{
   [EnableEvent("DORBEFEN_SubCpRpt")]
   class SubcontractingProcurmentReportEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            var Matrix = (Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
            // Grid rows can differ from data table rows once the grid is sorted or grouped, so
            // values are read by the mapped index.
            var rowIndex = Matrix.GetDataTableRowIndex(itemEvent.Row);
            var dataTable = Matrix.DataTable;
            switch (itemEvent.ColUID)
            {
                case "U_RscCode":
                    FormOpener.OpenMasterDataForm("DORBEFEN_12", Technology.GetResourceCode(string.Empty, dataTable.GetValue("U_RscCode", rowIndex)), ObjectTypes.Resource);
                    // Cancelling the bubble stops the standard link handling, so only the custom
                    // form opens.
                    SetBubbleEvent(false);
                    break;
                case "U_OprCode":
                    FormOpener.OpenMasterDataForm("DORBEFEN_14", Technology.GetOperationCode(string.Empty, dataTable.GetValue("U_OprCode", rowIndex)), ObjectTypes.Operation);
                    SetBubbleEvent(false);
                    break;
                case "DocNum":
                    // ObjType supplies the form kind and DocEntry the key. Columns not listed keep
                    // default behaviour.
                    var objType = Convert.ToInt32(dataTable.GetValue("ObjType", rowIndex));
                    ConnectionHolder.Application.OpenForm((BoFormObjectEnum)objType, "", dataTable.GetValue("DocEntry", rowIndex).ToString());
                    SetBubbleEvent(false);
                    break;
            }
        }

        /// <summary>
        /// Limits this handler to the report's form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return "DORBEFEN_SubCpRpt" == itemEvent.FormTypeEx;
        }
    }
}
