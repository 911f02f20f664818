/*
 * Keeps the PertChrt ActiveX chart on the DORBEFEN_VisMorRel form redrawn and sized to fit the
 * form. Both the activate and the resize handler fetch the chart's hosted
 * VisualizeMorRelationsHost and start a background task that waits briefly and then calls Refresh,
 * so the event returns without waiting for the redraw. Resize sets the item size from the form
 * size before refreshing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using SAPbouiCOM;
using System;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorRelations
{
    [EnableEvent("DORBEFEN_VisMorRel")]
    public class VisualizeMorRelationsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Nothing happens when the form is activated while hidden.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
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
                VisualizeMorRelationsHost control = pertObj;

                // The task waits 100 ms on a pool thread before Refresh. The surrounding catch
                // covers only the item lookup, the conversion and the task start, not exceptions
                // thrown inside the task.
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
                if (!frm.Visible)
                    return;

                var item = frm.Items.Item("PertChrt");
                // The chart keeps a margin of 35 in width and 100 in height, so a form of 800 by
                // 600 gives a chart of 765 by 500.
                item.Width = frm.Width - 35;
                item.Height = frm.Height - 100;

                var pertObj = ((ActiveX)item.Specific).Object;
                VisualizeMorRelationsHost control = pertObj;
                // Resize uses a 50 ms delay, half the one used on activation.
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
            // The handlers above receive events only from the DORBEFEN_VisMorRel form type.
            return itemEvent.FormTypeEx == "DORBEFEN_VisMorRel";
        }
    }
}
