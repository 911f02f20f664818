/*
 * Customises SAP form type 45: on load it may hide item "8" based on a static flag on the
 * selection criteria handler, and a link press in the matrix opens a batch attributes master data
 * form instead of the default target when a matching record exists.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    class BatchNumberTransactionReportEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        
        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack)
            {
                // Clearing the static flag makes it hide item "8" only once, for the next load of
                // this form.
                BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack = false;
                itemEvent.CurrentForm.Items.Item("8").Visible = false;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Only links in column "2" of matrix "3" are rerouted.
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
            {
                var form = itemEvent.CurrentForm;
                var matrix = (Matrix) form.Items.Item("3").Specific;
                var itemCode = ((EditText) matrix.Columns.Item("1").Cells.Item(itemEvent.Row).Specific).Value.Trim();
                var sysNumber = ((EditText)matrix.Columns.Item("10000052").Cells.Item(itemEvent.Row).Specific).Value.Trim();
                // Finds the Code whose U_ItemCode and U_SysNumber equal the clicked row's values.
                var code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OABT", "Code", new []{"U_ItemCode", "U_SysNumber" }, itemCode, sysNumber);
                // With no match, the event keeps bubbling and the default link behaviour runs.
                if (!string.IsNullOrEmpty(code))
                {
                    FormOpener.OpenMasterDataForm("DORBEFEN_85", code, ObjectTypes.BatchAttributesOABT, false);
                    // Cancels the default link action.
                    SetBubbleEvent(false);
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormType == 45;
        }
    }
}
