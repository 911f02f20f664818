using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationRelationPert
{
    /// <summary>
    /// Events are claimed only for form type "DORBEFEN_ORPert"; HandleEvent below repeats the same
    /// check, so both must change together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ORPert")]
    [Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.*")]
    public class OperationRelationPrertEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ORPert";
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A hidden form is not redrawn.
            if (itemEvent.CurrentForm.Visible) { RefreshPert(itemEvent.CurrentForm); }
        }

        private void RefreshPert(Form frm)
        {
            try
            {
                var mapHost = (OperationMapHost)((ActiveX)frm.Items.Item("PertChrt").Specific).Object;
                var t = new Task(() =>
                {
                    // The redraw is posted to the control's thread after a short pause on a pool thread so this event handler
                    // returns first; the Task is never awaited, so an exception inside it is not
                    // caught by the surrounding try.
                    Thread.Sleep(100);
                    var ctl = (System.Windows.Forms.Control)mapHost;
                    ctl.BeginInvoke((Action)ctl.Refresh);
                });
                t.Start();
            }
            catch { }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                if (!frm.Visible) return;
                var PertChart = frm.Items.Item("PertChrt");
                // The chart keeps fixed margins: a 800 by 600 form gives a 765 by 500 chart.
                PertChart.Width = frm.Width - 35;
                PertChart.Height = frm.Height - 100;

                var mapHost = (OperationMapHost)((ActiveX)PertChart.Specific).Object;
                var t = new Task(() =>
                {
                    Thread.Sleep(50);
                    var ctl = (System.Windows.Forms.Control)mapHost;
                    ctl.BeginInvoke((Action)ctl.Refresh);
                });
                t.Start();
            }
            catch { } 
        }
    }
}
