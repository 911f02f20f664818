/*
 * Undoable command that moves a task from one resource to another. It keeps both resource objects
 * and their exchange-data records. Undo passes the source pair to the task's ChangeAllocation and
 * Redo passes the target pair; each then refreshes the task and its parent in the model. When the
 * command is built with addNewResource set, both methods return at once and change nothing. An
 * exception in either method is written to the event log and not rethrown.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Commands;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using DlhSoft.Windows.Data;
using System;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    class TaskAllocationCommand : IUICommand
    {
        readonly IPFTaskItem TargerObject;
        readonly Model.GantModel Model;
        private Resource ResourceFrom;
        private Resource ResourceTo;
        private ExchangeData.ManufacturingOrderResources ResourceInfoFrom;
        private ExchangeData.ManufacturingOrderResources ResourceInfoTo;
        private bool AddNewResource;

        public TaskAllocationCommand(Model.GantModel model, IPFTaskItem task, 
            ExchangeData.ManufacturingOrderResources resourceFrom, ExchangeData.ManufacturingOrderResources resourceTo,
            Resource resfrom, Resource restTo, bool addNewResource = false)
        {
            Model = model;
            TargerObject = task;
            ResourceFrom = resfrom;
            ResourceTo = restTo;
            ResourceInfoFrom = resourceFrom;
            ResourceInfoTo = resourceTo;
            AddNewResource = addNewResource;
        }

        public void Undo()
        {
            try
            {
                // Commands created for a newly added resource have no effect in either direction.
                if (AddNewResource)
                    return;

                TargerObject.ChangeAllocation(ResourceFrom, ResourceInfoFrom);
                // The task and its parent are each cast with as, so an object that is not a
                // TaskItem is passed on as null.
                Model.RefreshPresentation(TargerObject as TaskItem);
                Model.RefreshPresentation(TargerObject.Parent as TaskItem);
            }
            catch (Exception ex)
            {

                ExceptionHanlder.AddErrorToEventLog($"{ex.Message}",ex);
            }
        }

        public void Redo()
        {
            try
            {
                if (AddNewResource)
                    return;
                // Same steps as Undo, using the target resource and record instead of the source
                // ones.
                TargerObject.ChangeAllocation(ResourceTo, ResourceInfoTo);
                Model.RefreshPresentation(TargerObject as TaskItem);
                Model.RefreshPresentation(TargerObject.Parent as TaskItem);
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog($"{ex.Message}", ex);

            }
        }
    }
}
