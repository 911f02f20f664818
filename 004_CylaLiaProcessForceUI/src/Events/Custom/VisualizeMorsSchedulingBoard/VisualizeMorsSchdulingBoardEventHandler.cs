/*
 * Reacts to UI events of a single form type, whose item "PertChrt" hosts a
 * VisualizeMorsSchedulingBoardHost ActiveX control. HandleEvent lets an event through only when
 * its form type equals the string in the EnableEvent attribute. On activation and on resize the
 * control is redrawn from a separate task after a short sleep, and a resize first stretches the
 * item to fill the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.CapacityCalendarControl;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Gantt;
using CylaLia.ProcessForce.Gantt.Controls.Pert;
using CylaLia.ProcessForce.Models.Capacity;
using CylaLia.ProcessForce.Models.ProductionOrderWithCapacities;
using CylaLia.ProcessForce.Models.Schedule;
using CylaLia.ProcessForce.Models.Schedule.JobType;
using CylaLia.ProcessForce.Models.StatusCalendar;
using CylaLia.ProcessForce.Scheduling.FlowBased;
using CylaLia.ProcessForce.UI.Factories;
using CylaLia.ProcessForce.UI.WorkOrder;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.VisualizeMorsSchedulingBoard
{
    [EnableEvent("DORBEFEN_VisMorSch")]
    public class VisualizeMorsSchdulingBoardEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Hidden forms are skipped, so no refresh is queued for them.
                if (itemEvent.CurrentForm.Visible)
                {
                    RefreshPert(itemEvent.CurrentForm);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        private void RefreshPert(SAPbouiCOM.Form frm)
        {
            try
            {
                var item = frm.Items.Item("PertChrt");
                // The ActiveX item's Object is cast to the board host; if that cast or the item
                // lookup throws, the empty catch below drops the error and nothing is refreshed.
                var control = (VisualizeMorsSchedulingBoardHost)((SAPbouiCOM.ActiveX)item.Specific).Object;
                // The task is started but not awaited, so the event returns at once and Refresh
                // runs about 100 ms later on a pool thread.
                var t = new Task(() =>
                {
                    System.Threading.Thread.Sleep(100);
                    control.Refresh();
                });
                t.Start();
            }
            catch
            {

            }
        }

        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                if (!frm.Visible) return;


                var item = frm.Items.Item("PertChrt");

                // Fixed margins: an 800 by 600 form gives a 765 by 500 chart item.
                item.Width = frm.Width - 35;
                item.Height = frm.Height - 100;
                try
                {
                // This inner catch ignores failures in getting or refreshing the control, so the
                // new item size still stands.
                var control = (VisualizeMorsSchedulingBoardHost)((SAPbouiCOM.ActiveX)item.Specific).Object;
                var t = new Task(() =>
                {
                    System.Threading.Thread.Sleep(50);
                    control.Refresh();
                });
                t.Start();
                }
                catch { }

            }
            catch (Exception ex)
            {

                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of this type are handled by the overrides above.
                return itemEvent.FormTypeEx == "DORBEFEN_VisMorSch";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
