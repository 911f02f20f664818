/*
 * Adds or deletes reason lines on the reasons grid of an operation time recording adjustment form
 * when the matching context-menu action is clicked. Both actions fetch the form's model stored
 * under "Model", freeze the form, read the form into the model, change the model's Reasons
 * collection, and write the model back to the form.
 */
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.UDOForms;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Relations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core.RelationBuilders;
namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordingsAdjustment
{
    [EnableEvent("DORBEFEN_ReasTimeRecAdj")]
    class OperationTimeRecordingAdjustmentReasonsMenuEvent : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The before-click hook does nothing, so the menu action always proceeds.
        /// </summary>
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.AddRow)
            {
                int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                OperationTimeRecAdjustmentReasonModel Model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                try
                {
                    // The freeze lets the several form updates redraw once; the finally block
                    // unfreezes even if loading fails.
                    Model.ReasonForm.Freeze(true);
                    DataTable Reasons = Model.ReasonForm.DataSources.DataTables.Item("Reasons");
                    Grid po = (Model.ReasonForm.Items.Item("EmplTmeRec").Specific as Grid);
                    int rowIdx = po.GetDataTableRowIndex(rowNo);
                    // The form is read into the model before the new reason is added, because the
                    // form is then rewritten from the model.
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
                int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                OperationTimeRecAdjustmentReasonModel Model = FormDataHolder.GetResource(menuEvent.CurrentForm.UniqueID, "Model");
                try
                {
                    Model.ReasonForm.Freeze(true);
                    DataTable Reasons = Model.ReasonForm.DataSources.DataTables.Item("Reasons");
                    Grid po = (Model.ReasonForm.Items.Item("EmplTmeRec").Specific as Grid);
                    // The visual grid row is converted to its data table row, since sorting can
                    // make the two differ.
                    int rowIdx = po.GetDataTableRowIndex(rowNo);
                    Model.LoadFromForm();
                    // The U_LineNum from that data table row identifies the model's reason; its
                    // CurrentPos is the position passed to DelRowAtPos.
                    var linenUm = Reasons.GetValue("U_LineNum", rowIdx);
                    var currentPos = Model.Udo.Reasons.FirstOrDefault(p => p.U_LineNum == linenUm);
                    Model.Udo.Reasons.DelRowAtPos((currentPos as ChildBeans).CurrentPos);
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
