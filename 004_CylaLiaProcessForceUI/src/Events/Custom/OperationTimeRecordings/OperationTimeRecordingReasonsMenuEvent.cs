/*
 * Adds or removes rows in the "EmplTmeRec" reasons grid when its context menu is clicked, by
 * editing the form's model and redrawing the grid from it. Both branches fetch the model stored
 * for the current form and freeze the form while they work. Each branch pulls grid edits into the
 * model, changes the Reasons collection, then reloads the grid.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings;
using System.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using SAPbouiCOM;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_ReasTimeRec")]
    class OperationTimeRecordingReasonsMenuEvent : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is checked before the click; all work happens after it.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                var row = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                // The model is looked up by the form's unique id and the key "Model", so it must
                // already be stored for this form.
                OperationTimeRecReasonModel Model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                try
                {
                    // The finally block unfreezes the form even if a step below throws.
                    Model.ReasonForm.Freeze(true);
                    var TmpTable = Model.ReasonForm.DataSources.DataTables.Item("Reasons");
                    var Matrix = Model.ReasonForm.Items.Item("EmplTmeRec").Specific as Grid;
                    int no = Matrix.GetDataTableRowIndex(row);
                    // Pulling grid edits into the model first keeps them from being overwritten
                    // when LoadToForm redraws the grid.
                    Model.LoadFromForm();
                    Model.Udo.Reasons.Add();
                    Model.LoadToForm();
                }
                finally
                {
                    Model.ReasonForm.Freeze(false);
                }
            }
            else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var row = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                OperationTimeRecReasonModel Model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                try
                {
                    Model.ReasonForm.Freeze(true);
                    var TmpTable = Model.ReasonForm.DataSources.DataTables.Item("Reasons");
                    var Matrix = Model.ReasonForm.Items.Item("EmplTmeRec").Specific as Grid;
                    // The clicked grid row is mapped to its Reasons data table row, where
                    // U_LineNum is read.
                    int no = Matrix.GetDataTableRowIndex(row);
                    Model.LoadFromForm();
                    object linenUm = TmpTable.GetValue("U_LineNum", no);
                    IOperationTimeRecordingReasons orm = Model.Udo.Reasons.FirstOrDefault(p => p.U_LineNum == (dynamic)linenUm);
                    Model.Udo.Reasons.DelRowAtPos((orm as ChildBeans).CurrentPos);
                    Model.LoadToForm();
                }
                finally
                {
                    Model.ReasonForm.Freeze(false);
                }
            }
        }
    }
}
