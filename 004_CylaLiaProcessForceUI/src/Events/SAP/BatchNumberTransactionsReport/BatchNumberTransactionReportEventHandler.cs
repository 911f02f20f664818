/*
 * Handles events of the form of type 45. On load it may hide item "8" once, driven by a static
 * flag that another handler sets. On a link press in matrix "3" it opens a custom record instead
 * of the default target.
 */
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using Microsoft.CSharp.RuntimeBinder;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchNumberTransactionsReport {
    [EnableEvent("45")]
    internal class BatchNumberTransactionReportEventHandler : ApplicationItemEvent {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) {
            try {
                // The flag is one-shot. It is cleared here so later loads of this form keep item
                // "8" visible unless the flag is set again.
                if (BatchNumberTransactionReportSelectionCryteria.BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack) {
                    BatchNumberTransactionReportSelectionCryteria.BatchNumberTransactionReportSelectionCryteriaEventHandler.DisableBack = false;
                    itemEvent.CurrentForm.Items.Item("8").Visible = false;
                }
            } catch (System.Exception ex) {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) {
            try {
                // Only links in column "2" of matrix "3" are redirected. All other link presses
                // keep their default behaviour.
                if (itemEvent.ItemUID == "3"
                    && itemEvent.ColUID == "2") {
                    Form srcForm = itemEvent.CurrentForm;
                    Matrix matrix = srcForm.Items.Item("3").Specific;
                    string Code = ((EditText)matrix.Columns.Item("1").Cells.Item(itemEvent.Row).Specific).Value.Trim();
                    string Sysnumber = ((EditText)matrix.Columns.Item("10000052").Cells.Item(itemEvent.Row).Specific).Value.Trim();

                    // This finds the Code whose U_ItemCode and U_SysNumber match the row's trimmed
                    // values. An empty result leaves the standard link untouched.
                    string res = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OABT", "Code",
                        new string[] { "U_ItemCode", "U_SysNumber" }, new object[] { Code, Sysnumber });
                    if (!string.IsNullOrEmpty(res)) {
                        FormOpener.OpenMasterDataForm("DORBEFEN_85", res, ObjectTypes.AdditionalBatchDetails, false);
                        // This cancels the default link navigation, so only the custom form opens.
                        SetBubbleEvent(false);
                    }
                }
            } catch (System.Exception ex) {
                throw;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            try {
                // Events from any form type other than 45 are ignored.
                return (itemEvent.FormType == 45);
            } catch (System.Exception ex) {
                throw;
            }
        }
    }
}
