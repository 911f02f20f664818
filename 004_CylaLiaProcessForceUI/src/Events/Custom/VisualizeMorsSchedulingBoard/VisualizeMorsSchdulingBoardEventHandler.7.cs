/*
 * Keeps the PertChrt ActiveX chart on the DORBEFEN_VisMorSch form current and fitted to the form.
 * Form activation and form resize each look up the chart item, take its hosted
 * VisualizeMorsSchedulingBoardHost and start a task that sleeps briefly before calling Refresh, so
 * the UI event finishes first. On resize the item is first resized relative to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using SAPbouiCOM;
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorsSchedulingBoard
{
    [EnableEvent("DORBEFEN_VisMorSch")]
    public class VisualizeMorsSchdulingBoardEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A hidden form is left alone on activation.
            if (itemEvent.CurrentForm.Visible)
            {
                RefreshPert(itemEvent.CurrentForm);
            }
        }

        private void RefreshPert(SAPbouiCOM.Form frm)
        {
            try
            {
                var item = frm.Items.Item("PertChrt");
                var pertObj = ((ActiveX)item.Specific).Object;
                VisualizeMorsSchedulingBoardHost control = pertObj;

                // Refresh runs on a pool thread after 100 ms. Exceptions inside the task do not
                // reach the empty catch, which covers only lookup, conversion and start.
                var task = new Task(() =>
                {
                    Thread.Sleep(100);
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
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                // Neither the resize nor the refresh happens for a hidden form.
                if (!frm.Visible)
                    return;

                var item = frm.Items.Item("PertChrt");
                // Width and height are the form's minus 35 and minus 100, so a 1000 by 700 form
                // gives a 965 by 600 chart.
                item.Width = frm.Width - 35;
                item.Height = frm.Height - 100;

                var pertObj = ((ActiveX)item.Specific).Object;
                VisualizeMorsSchedulingBoardHost control = pertObj;
                var task = new Task(() =>
                {
                    Thread.Sleep(50);
                    control.Refresh();
                });
                task.Start();
            }
            catch
            { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the DORBEFEN_VisMorSch form type reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_VisMorSch";
        }
    }
}
