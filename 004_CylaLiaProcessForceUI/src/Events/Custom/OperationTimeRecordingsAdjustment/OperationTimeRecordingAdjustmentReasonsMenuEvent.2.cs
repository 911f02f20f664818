/*
 * Handles the add and delete row entries of the context menu on the "EmplTmeRec" grid of the
 * reasons form. Both branches take the OperationTimeRecAdjustmentReasonModel stored under the
 * form's UniqueID as "Model". Each freezes the form, copies form values into MR.Udo, changes the
 * Reasons collection and writes it back with LoadToForm. The form is unfrozen in finally.
 */
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.OperationTimeRecordingsAdjustment;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsMenuEvent : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                var rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                var MR = (OperationTimeRecAdjustmentReasonModel) CylaLia.Core.UI.Tools.FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                try
                {
                    MR.ReasonForm.Freeze(true);

                    var DT = MR.ReasonForm.DataSources.DataTables.Item("Reasons");
                    // The clicked grid row is a view position; GetDataTableRowIndex maps it to the
                    // row of the "Reasons" data table.
                    var lineNumView = (MR.ReasonForm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(rowNo);
                    // Pulling the form into the UDO first means the new row is added on top of
                    // what is currently shown.
                    MR.LoadFromForm();
                    MR.Udo.Reasons.Add();


                    MR.LoadToForm();
                }
                finally
                {
                    MR.ReasonForm.Freeze(false);
                }
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) ==
                     MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                var MR = (OperationTimeRecAdjustmentReasonModel) CylaLia.Core.UI.Tools.FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                try
                {
                    MR.ReasonForm.Freeze(true);
                    var DT = MR.ReasonForm.DataSources.DataTables.Item("Reasons");
                    var lineNumView = (MR.ReasonForm.Items.Item("EmplTmeRec").Specific as Grid).GetDataTableRowIndex(rowNo);
                    MR.LoadFromForm();
                    // The reason to delete is matched by the U_LineNum held in the clicked data
                    // table row, not by its position.
                    var linenUm = DT.GetValue("U_LineNum", lineNumView);
                    IOperationTimeRecordingAdjustmentReasons matching =
                        MR.Udo.Reasons.FirstOrDefault(p => p.U_LineNum == linenUm);
                    // The row is removed at the matched child's CurrentPos, then the form is
                    // redrawn from the UDO.
                    MR.Udo.Reasons.DelRowAtPos((matching as CylaLia.ProcessForce.API.Core.ChildBeans).CurrentPos);
                    MR.LoadToForm();
                }
                finally
                {
                    MR.ReasonForm.Freeze(false);
                }
            }
        }
    }
}
