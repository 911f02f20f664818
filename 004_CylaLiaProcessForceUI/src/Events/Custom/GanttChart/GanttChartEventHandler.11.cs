/*
 * Handles the after-event of a choose-from-list on the Gantt chart form. When the list with UID
 * CFLRES returns selected rows, it looks up a resource record for each row's Code. It collects
 * these into a scheduling data package and hands the serialized package to the form's ActiveX
 * Gantt control as alternative resources.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.UI.Forms.Custom.GanttChart;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.GanttChart
{
    [EnableEvent("DORBEFEN_GanttChart")]
    [Log]
    class GanttChartEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFLRES")
            {
                // A null selection returns here, so the base handler is not called in that case.
                if(itemEvent.CFL_Event.SelectedObjects == null)
                {
                    return;
                }

                SchedulingDataPackage package = new SchedulingDataPackage();
                DataTable values = itemEvent.CFL_Event.SelectedObjects;
                package.Resources = new List<EResource>();
                // Resources are added in the selected rows' order, one per row.
                for (int i = 0; i < values.Rows.Count; i++)
                {
                    var val = values.GetValue("Code", i);

                    package.Resources.Add(GantDataPreparer.GetRessourceExcchangeByCode(val));
                }

                ActiveX matrixObject = itemEvent.CurrentForm.Items.Item("gantt").Specific;
                GantXControl control = matrixObject.Object;

                // The task is started but never awaited, so the handler returns before the control
                // has received the package.
                new System.Threading.Tasks.Task(() =>
                {
                    control.AddAlternativeResources(package.Serialize());
                }).Start();
            }

            base.OnChooseFromListAfter(FormUID, ref itemEvent);
        }


        [Log]
        public void SaveManufacturingOrdersToDatabase(SchedulingDataPackage package)
        {


        }
    }

}
