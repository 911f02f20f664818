/*
 * Keeps a PERT chart control on one custom form sized and redrawn. After a visible form is
 * activated or resized, it takes the hosted control from the "PertChrt" item and starts a
 * background task that waits briefly and then calls Refresh. Resizing also stretches that item to
 * fill the form, minus fixed margins. HandleEvent returns true only for that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using SAPbouiCOM;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorRelations
{
    [EnableEvent("DORBEFEN_VisMorRel")]
    public class VisualizeMorRelationsEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CurrentForm.Visible)
                RefreshPert(itemEvent.CurrentForm);
        }

        private void RefreshPert(Form frm)
        {
            try
            {
                var pert = frm.Items.Item("PertChrt");
                ActiveX activex = pert.Specific;
                VisualizeMorRelationsHost control = activex.Object;
                // The task is started but never awaited, so the handler returns at once, and an
                // exception thrown inside the task is not caught by the catch below.
                var task = new Task(() =>
                {
                    System.Threading.Thread.Sleep(100);
                    control.Refresh();
                });

                task.Start();
            }
            catch
            {
                //do nothing
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                if (!form.Visible)
                    return;

                var item = form.Items.Item("PertChrt");
                // Leaves 35 units of width and 100 of height uncovered, so an 800 by 600 form gets
                // a 765 by 500 chart.
                item.Width = form.Width - 35;
                item.Height = form.Height - 100;
                ActiveX activex = item.Specific;
                VisualizeMorRelationsHost control = activex.Object;
                var task = new Task(() =>
                 {
                     System.Threading.Thread.Sleep(50);
                     control.Refresh();
                 });

                task.Start();
            }
            catch
            {
                //do nothing
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_VisMorRel";
        }
    }
}
