/*
 * Undo/redo command for rescheduling a manufacturing order task in the Gantt model. Redo runs the
 * model's Reschedule command on MorTask. Undo removes MorTask and two levels of its children from
 * Model.Tasks, then reloads the order from its exchange data and makes the reloaded task the new
 * MorTask. Errors in either method are written to the event log and are not rethrown.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.API;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Commands;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    class RescheduleCommand : IUICommand
    {
        public TaskItem MorTask { get; set; }
        public List<ManufacturingOrderOperation> Operations { get; set; }
        public List<ManufacturingOrderResources> Resources { get; set; }

        public CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.GantModel Model { get; set; }


        public void Undo()
        {
            try
            {

                List<int> indexes = new List<int>();
                indexes.Add(Model.Tasks.IndexOf(MorTask));

                foreach (var item in MorTask.Childs)
                {
                    indexes.Add(Model.Tasks.IndexOf(item));

                    foreach (var rsc in item.Childs)
                    {
                        indexes.Add(Model.Tasks.IndexOf(rsc));
                    }
                }

                // Removing from the highest index down keeps the remaining indexes valid; removing
                // in ascending order would shift later tasks and delete the wrong ones.
                indexes = indexes.OrderByDescending(p => p).ToList();

                foreach (var item in indexes)
                {
                    Model.Tasks.RemoveAt(item);
                }

                // Storing the reloaded task in MorTask means a later Redo reschedules the task
                // that is now in the model, not the one just removed.
                MorTask = (TaskItem)Model.LoadManufacturingOrder((ManufacturingOrder)MorTask.ExchangeData);


            }
            catch (Exception ex)
            {

                ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }


        }

        public void Redo()
        {
            try
            {


                // Model, MorTask and the model's Reschedule command must be set before this call.
                Model.Reschedule.Execute(MorTask);


            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }


        }
    }
}
