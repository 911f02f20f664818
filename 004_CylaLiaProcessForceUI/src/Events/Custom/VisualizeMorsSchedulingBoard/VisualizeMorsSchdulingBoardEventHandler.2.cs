/*
 * Keeps the PERT chart on DORBEFEN_VisMorSch forms sized to the form and redrawn. HandleEvent
 * claims events by form type, and when a visible form is activated or resized, the ActiveX item
 * "PertChrt" is looked up and its hosted control is refreshed on a background task after a short
 * delay. Exceptions thrown before that task starts are swallowed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Threading.Tasks;
using Thread = System.Threading.Thread;

namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorsSchedulingBoard
{
    [EnableEvent("DORBEFEN_VisMorSch")]
    [ExtremeLog]
    public class VisualizeMorsSchdulingBoardEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.Visible)
            {
                RefreshPert(itemEvent.CurrentForm);
            }
        }

        private void RefreshPert(Form frm)
        {
            try
            {
                Item pertItem = frm.Items.Item("PertChrt");

                ActiveX activeX = pertItem.Specific;
                VisualizeMorsSchedulingBoardHost control = activeX.Object;
                // Refresh runs on a thread-pool task after a 100 ms pause instead of inline, so
                // this handler returns without waiting for the redraw.
                Task t = new Task(() =>
                {
                    Thread.Sleep(100);
                    control.Refresh();
                });
                t.Start();
            }
            catch
            {
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var resizedForm = itemEvent.CurrentForm;
                if (!resizedForm.Visible)
                    return;

                Item pertItem = resizedForm.Items.Item("PertChrt");
                // The chart is kept 35 units narrower and 100 shorter than the form; for example,
                // an 800×600 form gives a 765×500 chart.
                pertItem.Width = resizedForm.Width - 35;
                pertItem.Height = resizedForm.Height - 100;

                ActiveX specific = pertItem.Specific;
                VisualizeMorsSchedulingBoardHost control = specific.Object;
                Task t = new Task(() =>
                {
                    // The pause here is 50 ms, half of the one used on activation.
                    Thread.Sleep(50);
                    control.Refresh();
                });
                t.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// The check uses string ==, so only an exact, case-sensitive match of FormTypeEx is
        /// handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_VisMorSch";
        }
    }
}
