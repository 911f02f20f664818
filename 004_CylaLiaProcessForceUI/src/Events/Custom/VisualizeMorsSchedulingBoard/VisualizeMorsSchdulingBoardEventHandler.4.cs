/*
 * Keeps the PertChrt ActiveX chart on DORBEFEN_VisMorSch forms sized and redrawn. When a visible
 * form is activated or resized, the handler reaches the hosted control through the item's ActiveX
 * Object and refreshes it on a background task after a short sleep. Resizing first stretches the
 * item to the form minus fixed margins. Any exception is swallowed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorsSchedulingBoard
{
    [EnableEvent("DORBEFEN_VisMorSch")]
    [PostSharp.Patterns.Diagnostics.Log(AttributeTargetMemberAttributes = PostSharp.Extensibility.MulticastAttributes.Public)]
    public class VisualizeMorsSchdulingBoardEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Hidden forms are skipped, so no refresh happens until a visible form is activated.
            if (itemEvent.CurrentForm.Visible)
            {
                RefreshPert(itemEvent.CurrentForm);
            }
        }

        private void RefreshPert(Form frm)
        {
            try
            {
                var w_rab = frm.Items.Item("PertChrt");
                ActiveX axPlan = w_rab.Specific;
                var control = (CylaLia.ProcessForce.Gantt.Controls.Pert.VisualizeMorsSchedulingBoardHost) axPlan.Object;
                // The task starts and is not awaited, so the handler returns before the 100 ms
                // sleep and redraw finish.
                var task = new Task(() =>
                {
                    System.Threading.Thread.Sleep(100);
                    control.Refresh();
                });
                task.Start();
            }
            catch { }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                if (frm.Visible == false)
                    return;
                var item = frm.Items.Item("PertChrt");
                // For an 800 x 600 form, the chart becomes 765 x 500.
                item.Width = frm.Width - 35;
                item.Height = frm.Height - 100;
                ActiveX axPlan = item.Specific;
                var control = (CylaLia.ProcessForce.Gantt.Controls.Pert.VisualizeMorsSchedulingBoardHost) axPlan.Object;
                var task = new Task(() =>
                {
                    System.Threading.Thread.Sleep(50);
                    control.Refresh();
                });
                task.Start();
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Must match the EnableEvent string, so both need changing together.
            return itemEvent.FormTypeEx == "DORBEFEN_VisMorSch";
        }
    }
}
