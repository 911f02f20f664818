/*
 * Keeps the "PertChrt" ActiveX chart on the "DORBEFEN_VisMorSch" form in step with that form. When
 * a visible form activates or resizes, the handlers fetch the hosted chart object and refresh it
 * on a background task after a short pause; a resize first stretches the chart to the form size
 * minus fixed margins. HandleEvent limits all of this to that form type, and lookup or cast errors
 * are silently swallowed.
 */
using System;
using System.Threading.Tasks;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorsSchedulingBoard
{
    [EnableEvent("DORBEFEN_VisMorSch")]
    public class VisualizeMorsSchdulingBoardEventHandler : ApplicationItemEvent
    {
        [Extreme]
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.Visible) RefreshPert(itemEvent.CurrentForm);
        }

        private void RefreshPert(Form frm)
        {
            try
            {
                var pertChart = frm.Items.Item("PertChrt");
                ActiveX activeX = pertChart.Specific;
                var visMorSch = (VisualizeMorsSchedulingBoardHost) activeX.Object;
                // The refresh runs on a thread-pool task after 100 ms, so the handler returns
                // without waiting for the chart.
                Task task = new Task(() =>
                {
                    System.Threading.Thread.Sleep(100);
                    visMorSch.Refresh();
                });
                task.Start();
            }
            catch
            {
            }
        }

        [Extreme]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                // A hidden form is left untouched.
                if (!frm.Visible) return;
                var pertChart = frm.Items.Item("PertChrt");

                // A form 800 wide and 600 high gives a chart 765 wide and 500 high.
                pertChart.Width = frm.Width - 35;
                pertChart.Height = frm.Height - 100;
                ActiveX activeX = pertChart.Specific;
                var visMorSch = (VisualizeMorsSchedulingBoardHost) activeX.Object;
                Task task = new Task(() =>
                {
                    System.Threading.Thread.Sleep(50);
                    visMorSch.Refresh();
                });
                task.Start();
            }
            catch
            {
            }
        }

        [Extreme]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_VisMorSch";
        }
    }
}
