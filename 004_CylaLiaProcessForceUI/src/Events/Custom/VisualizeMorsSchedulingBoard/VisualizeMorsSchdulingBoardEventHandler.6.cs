/*
 * Keeps the hosted chart control on the DORBEFEN_VisMorSch form in step with its window. When the
 * visible form is activated or resized, it finds the "PertChrt" item, resizes it on resize, and
 * starts a delayed Refresh of the hosted control; any exception is discarded.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorsSchedulingBoard
{
    using System;
    using System.Threading.Tasks;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.Gantt.Controls.Pert;

    [EnableEvent("DORBEFEN_VisMorSch")]
    public class VisualizeMorsSchdulingBoardEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.Visible)
                RefreshPert(itemEvent.CurrentForm);
              
        }
        private void RefreshPert(SAPbouiCOM.Form frm)
        {
            // The empty catch below discards any exception from the item lookup, the casts or
            // starting the task, so activation continues.
            try
            {
                var item = frm.Items.Item("PertChrt");
                SAPbouiCOM.ActiveX x = item.Specific;
                VisualizeMorsSchedulingBoardHost control = x.Object;
                // The task starts and the handler returns without waiting; Refresh runs about 100
                // ms later on another thread.
                var task = new System.Threading.Tasks.Task(() => { System.Threading.Thread.Sleep(100); control.Refresh(); });
                task.Start();
            }
            catch { }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                if (!frm.Visible)
                    return;
                var item = frm.Items.Item("PertChrt");
                // Fixed margins: an 800 by 600 form gives a 765 by 500 chart.
                item.Width = frm.Width - 35;
                item.Height = frm.Height - 100;

                SAPbouiCOM.ActiveX x = item.Specific;
                VisualizeMorsSchedulingBoardHost control = x.Object;
                var task = new System.Threading.Tasks.Task(() => { System.Threading.Thread.Sleep(50); control.Refresh(); });
                task.Start();
            }
            catch
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_VisMorSch";
        }
    }
}
