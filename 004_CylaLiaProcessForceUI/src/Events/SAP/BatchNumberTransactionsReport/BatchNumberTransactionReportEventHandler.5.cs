/*
 * Item-event handler for form type 45 with two jobs. When another handler has raised a one-shot
 * flag, it hides item "8". When a link in matrix "3" column "2" is pressed, it opens a custom
 * master-data form if a matching record exists. The flag is a static on the selection-criteria
 * handler, so that handler must set it before this form loads.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport
{
    [EnableEvent("45")]
    // ReSharper disable once ClassNeverInstantiated.Global
    internal class BatchNumberTransactionReportEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (BatchNumberTransactionReportSelectionCryteria.BatchNumberTransactionReportSelectionCryteriaEventHandler
                .DisableBack)
            {
                // The flag is cleared before the item is hidden, so only the next load is affected
                // and later loads show item "8" again.
                BatchNumberTransactionReportSelectionCryteria.
                    BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack = false;
                itemEvent.CurrentForm.Items.Item("8").Visible = false;
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                SAPbouiCOM.Matrix matrix = (SAPbouiCOM.Matrix) (form.Items.Item("3").Specific);
                string ItemCode = ((SAPbouiCOM.EditText) matrix.Columns.Item("1").Cells.Item(itemEvent.Row).Specific)
                    .Value.Trim();
                string SysNumber = ((SAPbouiCOM.EditText) matrix.Columns.Item("10000052").Cells.Item(itemEvent.Row)
                    .Specific).Value.Trim();
                // Looks up Code in @DORBEFEN_OABT for the clicked row's item code (column "1") and
                // system number (column "10000052"); an empty result means no record, and the
                // default link behaviour then runs untouched.
                string DocEntry =
                    CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OABT", "Code",
                        new string[] {"U_ItemCode", "U_SysNumber"}, new object[] {ItemCode, SysNumber});
                if (!String.IsNullOrEmpty(DocEntry))
                {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_85", DocEntry);
                    // Setting the bubble event to false stops the form's own link target from also
                    // opening.
                    SetBubbleEvent(false);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 45;
        }
    }
}
