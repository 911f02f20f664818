/*
 * Handles the Add and Delete context-menu clicks on the EmplTmeRec grid of the
 * DORBEFEN_ReasTimeRec form, after the click has run. Each branch fetches the form's model, stored
 * under "Model" in FormDataHolder, and freezes the form. It then reads the grid into the model
 * with LoadFromForm, changes the model's Reasons collection, and writes it back with LoadToForm.
 * The menu itself is built on right-click by OperationTimeRecordingReasonsMenuInitializator.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Linq;
using SapBo = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsMenuEvent : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                int rowIndex = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                // The model is keyed by the form's UniqueID, which ties it to this open form
                // instance.
                OperationTimeRecReasonModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");

                try
                {
                    model.ReasonForm.Freeze(true);
                    SapBo.DataTable reasonDt = model.ReasonForm.DataSources.DataTables.Item("Reasons");
                    SapBo.Grid grid = model.ReasonForm.Items.Item("EmplTmeRec").Specific as SapBo.Grid;
                    int currentRowIndex = grid.GetDataTableRowIndex(rowIndex);

                    // Grid edits are read into the model before Reasons changes, so the LoadToForm
                    // that follows writes the user's edits back together with the new row.
                    model.LoadFromForm();

                    model.Udo.Reasons.Add();

                    model.LoadToForm();
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen if loading or the
                    // row change throws.
                    model.ReasonForm.Freeze(false);
                }
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                int rowIndex = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                OperationTimeRecReasonModel model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");

                try
                {
                    model.ReasonForm.Freeze(true);
                    SapBo.DataTable reasonDt = model.ReasonForm.DataSources.DataTables.Item("Reasons");
                    SapBo.Grid grid = model.ReasonForm.Items.Item("EmplTmeRec").Specific as SapBo.Grid;
                    int currentRowIndex = grid.GetDataTableRowIndex(rowIndex);

                    model.LoadFromForm();

                    // The clicked grid row is mapped to its data-table row, and that row's
                    // U_LineNum picks the matching Reasons entry, so the deletion follows the
                    // line's value rather than its on-screen position.
                    dynamic linenUm = reasonDt.GetValue("U_LineNum", currentRowIndex);
                    var item = model.Udo.Reasons.FirstOrDefault(p => p.U_LineNum == linenUm);

                    // DelRowAtPos takes a position in the collection, which is read from
                    // CurrentPos after casting the found entry to ChildBeans.
                    model.Udo.Reasons.DelRowAtPos((item as ChildBeans).CurrentPos);

                    model.LoadToForm();
                }
                finally
                {
                    model.ReasonForm.Freeze(false);
                }
            }
        }
    }
}
