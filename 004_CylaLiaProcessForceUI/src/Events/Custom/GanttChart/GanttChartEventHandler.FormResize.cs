/*
 * Lays out a visible Gantt form again after it is resized, then redraws its embedded Gantt control
 * after a short delay on a background task. HandleEvent limits this handling to forms of one type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using SAPbouiCOM;
using System;
using System.Threading.Tasks;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    internal partial class GanttChartEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Hidden forms are skipped, so neither layout nor redraw runs.
                if (form.Visible == false)
                    return;
                formresizer.Resize(ref form);

                // The "gantt" item must host an ActiveX whose object is a GantXControl, or the
                // cast throws and the empty catch swallows it.
                var item = form.Items.Item("gantt");
                ActiveX axItem = item.Specific;
                GantXControl gantControl = axItem.Object;
                var resizeAction = () =>
                {
                    System.Threading.Thread.Sleep(50);
                    gantControl.BeginInvoke(gantControl.Refresh);
                };
                // The wait runs on a background task and the redraw is posted to the control's thread, so the resize handler returns at once.
                Task task = new Task(resizeAction);
                task.Start();
            }
            catch { }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // True only when the event's form type equals FormType.
            return itemEvent.FormTypeEx == FormType;
        }
    }
}
