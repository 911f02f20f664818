/*
 * Handles item events for form type 45. On load, if the static DisableBack flag on the
 * selection-criteria event handler is set, it clears the flag and hides item "8". On a link press
 * in column "2" of matrix "3", it looks up a Code in @DORBEFEN_OABT by the row's item code and
 * system number, then opens the additional batch details form instead.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Filtering;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionReportSelectionCryteria;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    class BatchNumberTransactionReportEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack)
                {
                    // Clearing the flag before hiding limits the hide to this one load; later
                    // loads show item "8" again.
                    BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack = false;
                    itemEvent.CurrentForm.Items.Item("8").Visible = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try { 
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
            {
                var form = itemEvent.CurrentForm;
                var matrix =  (SAPbouiCOM.Matrix)form.Items.Item("3").Specific;
                var ItemCode = ((SAPbouiCOM.EditText)matrix.Columns.Item("1").Cells.Item(itemEvent.Row).Specific).Value.Trim();
                var SysNumber = ((SAPbouiCOM.EditText)matrix.Columns.Item("10000052").Cells.Item(itemEvent.Row).Specific).Value.Trim();
                var Code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OABT", "Code", new string[] { "U_ItemCode", "U_SysNumber" }, new object[] {ItemCode,SysNumber });
               // A null or empty Code (no matching row) lets the event bubble, so the default link
               // action runs.
               if(!string.IsNullOrEmpty(Code))
                {
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_85", Code, CylaLia.ProcessForce.API.Core.ObjectTypes.AdditionalBatchDetails, false);
                    // Cancelling the bubble stops the default link navigation once the custom form
                    // is open.
                    SetBubbleEvent(false);
                }

            }
            }
            catch (Exception)
            {
                throw;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returning true only for form type 45 keeps this handler to the form named in its
            // EnableEvent attribute.
            return itemEvent.FormType == 45;
        }
    }
}
