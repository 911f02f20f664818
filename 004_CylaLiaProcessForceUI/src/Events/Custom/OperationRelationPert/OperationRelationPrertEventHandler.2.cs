/*
 * Keeps a PERT chart, hosted in the ActiveX item PertChrt on DORBEFEN_ORPert forms, redrawn when a
 * visible form is activated or resized. On resize the item is first sized to the form. Each redraw
 * waits briefly on a background task and then posts Refresh to the chart control with BeginInvoke.
 * Any exception while finding the chart is swallowed without a message.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using CylaLia.ProcessForce.Gantt.Controls.MapExplorer;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using CylaLia.ProcessForce.Gantt.MapExplorer;
using CylaLia.Core.UI.Forms.WindowsForms;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationRelationPert
{
    [EnableEvent("DORBEFEN_ORPert")]
    public class OperationRelationPrertEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Hidden forms are skipped.
            if (itemEvent.CurrentForm.Visible)
            {
                RefreshPert(itemEvent.CurrentForm);
            }
            
        }
        
        void RefreshPert(SAPbouiCOM.Form frm)
        {
            try
            {
                var item = frm.Items.Item("PertChrt");

                var activeX = item.Specific as SAPbouiCOM.ActiveX;
                // If PertChrt is not an ActiveX item, activeX is null, the dereference throws, and
                // the empty catch means no redraw happens.
                OperationMapHost control = activeX.Object;
                


                // The redraw is posted to the chart's thread after a short pause on a background
                // task so the form finishes its own activation before the chart repaints.
                var task = new Task(() => {
                    System.Threading.Thread.Sleep(100);
                    control.BeginInvoke(new Action(control.Refresh));
                });

                task.Start();
            }
            catch
            {
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                if (!frm.Visible)
                {
                    return;
                }

                var item = frm.Items.Item("PertChrt");
                
                // The chart fills the form minus fixed margins. For example, an 800 by 600 form
                // gives a 765 by 500 chart.
                item.Width = frm.Width - 35;
                item.Height = frm.Height - 100;


                var activeX = item.Specific as SAPbouiCOM.ActiveX;
                OperationMapHost control = activeX.Object;

                // The shorter pause here gives the resized item time to settle before the chart is
                // redrawn on its own thread.
                var task = new Task(() => {
                                    System.Threading.Thread.Sleep(50);
                                    control.BeginInvoke(new Action(control.Refresh));
                });

                task.Start();

               
            }
            catch
            {
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Matches the same form type named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_ORPert";
        }

    }
}
