/*
 * Undoable record of one drag edit on a Gantt task, with the kind of edit chosen by its
 * ProcessForceDragRole: start, setup length, queue before start, or stock after finish. It stores
 * boxed before and after values, plus a second pair holding the run start time for setup edits.
 * Undo applies the before value and Redo the after value, using the same rules for each role. When
 * ToolManagmentAffected is set, start and setup edits are copied to the other tasks in
 * RelatedTools. Queue, stock and some start edits then call UpdateDependencyLag with the matching
 * change type.
 */
using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Commands;
using DlhSoft.Windows.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    class TaskMoveAction : IUICommand
    {
        readonly ProcessForceDragRole Role;
        readonly IPFTaskItem TargerObject;
        /// <summary>
        /// Boxed values whose runtime type depends on Role: DateTime for start, queue and stock,
        /// and TimeSpan for setup. Unboxing to any other type throws InvalidCastException.
        /// </summary>
        object ValueFrom;
        object ValueTo;
        /// <summary>
        /// Second pair, read only by UpdateSetup, where both values are unboxed to DateTime as the
        /// run start time.
        /// </summary>
        object Value2From;
        object Value2To;

        /// <summary>
        /// Constructor for roles that need one value pair: start, queue and stock.
        /// </summary>
        public TaskMoveAction(IPFTaskItem target, object value_from, object value_to, ProcessForceDragRole role)
        {
            TargerObject = target;
            ValueFrom = value_from;
            ValueTo = value_to;
            Role = role;
        }

        /// <summary>
        /// Constructor that also takes the run start time pair, which UpdateSetup needs.
        /// </summary>
        public TaskMoveAction(IPFTaskItem target, object value_from, object value_to, object value2_from, object value2_to, ProcessForceDragRole role)
        {
            TargerObject = target;
            ValueFrom = value_from;
            ValueTo = value_to;
            Role = role;
            Value2From = value2_from;
            Value2To = value2_to;
        }



        public void Undo()
        {
            switch (Role)
            {

                case ProcessForceDragRole.UpdateStart:
                    TargerObject.Start = (DateTime)ValueFrom;
                    // Tool-managed tasks move together: every related tool except this task gets
                    // the same start.
                    if (TargerObject.ToolManagmentAffected)
                        foreach (var item in TargerObject.RelatedTools)
                        {
                            if (item != TargerObject)
                                item.Start = (DateTime)ValueFrom;
                        }
                    // Dependency lag is recalculated after a start change only when the task
                    // affects an override operation or at least one sister excludes it; in every
                    // other case only the start values are set.
                    if (TargerObject.AffectsOverrideOperation || TargerObject.SistersExcludedMe.Any())
                        TargerObject.UpdateDependencyLag(TaskItem.ChangeType.Start);
                    break;
                case ProcessForceDragRole.UpdateSetup:
                    // Setup is stored as a length, and Effort is rebuilt as setup plus run. For
                    // example, a 30 min setup with a 2 h run gives Effort 2 h 30 min, with
                    // SetupEffort and RunStartTime set alongside it.
                    var duration = ((TimeSpan)ValueFrom);
                    var runStartTime = (DateTime)Value2From;
                    if (duration >= TimeSpan.Zero)
                    {
                        TargerObject.Effort = duration + TargerObject.RunEffort;
                        TargerObject.SetupEffort = duration;
                        TargerObject.RunStartTime = runStartTime;
                        if (TargerObject.ToolManagmentAffected)
                            foreach (var item in TargerObject.RelatedTools)
                            {
                                if (item != TargerObject)
                                {
                                    // Related tools are given this task's RunEffort, not their
                                    // own.
                                    item.Effort = duration + TargerObject.RunEffort;
                                    item.SetupEffort = duration;
                                    item.RunStartTime = runStartTime;
                                }
                            }
                    }
                    else
                    {
                        // A negative setup length leaves SetupEffort and RunStartTime unchanged
                        // and cuts Effort down to the run effort alone.
                        TargerObject.Effort = TargerObject.RunEffort;
                        if (TargerObject.ToolManagmentAffected)
                            foreach (var item in TargerObject.RelatedTools)
                            {
                                if (item != TargerObject)
                                {
                                    item.Effort = TargerObject.RunEffort;
                                    item.Effort = TargerObject.RunEffort;
                                }
                            }
                    }

                    break;
                case ProcessForceDragRole.UpdateQueue:

                    // Queue time ends at Start. For example, a start of 10:00 with a queue start
                    // of 08:30 gives 1 h 30 min of queue. A queue start later than Start collapses
                    // to zero length at Start.
                    var newStart = ((DateTime)ValueFrom);
                    if (newStart <= TargerObject.Start)
                    {
                        // The duration is measured from Start as it is when Undo runs, not from
                        // the Start at the time the edit was recorded.
                        TargerObject.QueueStartTime = newStart;
                        TargerObject.QueueDuration = TargerObject.Start - newStart;
                    }
                    else
                    {
                        TargerObject.QueueStartTime = TargerObject.Start;
                        TargerObject.QueueDuration = TimeSpan.Zero;
                    }
                    // Lag is updated in both branches, including the clamped one.
                    TargerObject.UpdateDependencyLag(TaskItem.ChangeType.Queue);
                    break;
                case ProcessForceDragRole.UpdateStock:

                    var newFinish = ((DateTime)ValueFrom);
                    // Stock time begins at Finish. For example, a finish of 14:00 with a stock end
                    // of 16:00 gives 2 h of stock. An end before Finish is clamped to Finish, giving
                    // a zero-length stock.
                    if (newFinish >= TargerObject.Finish)
                    {
                        TargerObject.StockEndTime = newFinish;
                        TargerObject.StockDuration = newFinish - TargerObject.Finish;
                    }
                    else
                    {
                        TargerObject.StockEndTime = TargerObject.Finish;
                        TargerObject.StockDuration = TimeSpan.Zero;
                    }
                    TargerObject.UpdateDependencyLag(TaskItem.ChangeType.Stock);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Applies the after values with the same rules as Undo, so a change to one method has to
        /// be mirrored in the other.
        /// </summary>
        public void Redo()
        {
            switch (Role)
            {

                case ProcessForceDragRole.UpdateStart:

                    TargerObject.Start = (DateTime)ValueTo;
                    if (TargerObject.ToolManagmentAffected)
                        foreach (var item in TargerObject.RelatedTools)
                        {
                            if (item != TargerObject)
                                item.Start = (DateTime)ValueTo;
                        }
                    if (TargerObject.AffectsOverrideOperation || TargerObject.SistersExcludedMe.Any())
                        TargerObject.UpdateDependencyLag(TaskItem.ChangeType.Start);
                    break;
                case ProcessForceDragRole.UpdateSetup:


                    var duration = ((TimeSpan)ValueTo);
                    // Value2To must be a boxed DateTime here, which only the six-argument
                    // constructor supplies.
                    var runStartTime = (DateTime)Value2To;

                    if (duration >= TimeSpan.Zero)
                    {
                        TargerObject.Effort = duration + TargerObject.RunEffort;
                        TargerObject.SetupEffort = duration;
                        TargerObject.RunStartTime = runStartTime;

                        if (TargerObject.ToolManagmentAffected)
                            foreach (var item in TargerObject.RelatedTools)
                            {
                                if (item != TargerObject)
                                {
                                    item.Effort = duration + TargerObject.RunEffort;
                                    item.SetupEffort = duration;
                                    item.RunStartTime = runStartTime;
                                }
                            }
                    }
                    else
                    {
                        TargerObject.Effort = TargerObject.RunEffort;
                        if (TargerObject.ToolManagmentAffected)
                            foreach (var item in TargerObject.RelatedTools)
                            {
                                if (item != TargerObject)
                                {
                                    // Related tools again take this task's RunEffort; their
                                    // SetupEffort and RunStartTime stay as they are.
                                    item.Effort = TargerObject.RunEffort;
                                    item.Effort = TargerObject.RunEffort;
                                }
                            }
                    }

                    break;
                case ProcessForceDragRole.UpdateQueue:

                    var newStart = ((DateTime)ValueTo);
                    // Same clamp as in Undo, measured from the task's Start as it is at the moment
                    // of the call.
                    if (newStart <= TargerObject.Start)
                    {
                        TargerObject.QueueStartTime = newStart;
                        TargerObject.QueueDuration = TargerObject.Start - newStart;
                    }
                    else
                    {
                        TargerObject.QueueStartTime = TargerObject.Start;
                        TargerObject.QueueDuration = TimeSpan.Zero;
                    }
                    TargerObject.UpdateDependencyLag(TaskItem.ChangeType.Queue);
                    break;

                case ProcessForceDragRole.UpdateStock:

                    var newFinish = ((DateTime)ValueTo);
                    // Same stock clamp as in Undo, measured from the current Finish, so the result
                    // depends on Finish at the moment Redo runs.
                    if (newFinish >= TargerObject.Finish)
                    {
                        TargerObject.StockEndTime = newFinish;
                        TargerObject.StockDuration = newFinish - TargerObject.Finish;
                    }
                    else
                    {
                        TargerObject.StockEndTime = TargerObject.Finish;
                        TargerObject.StockDuration = TimeSpan.Zero;
                    }
                    // Lag is refreshed in both branches, after StockEndTime and StockDuration have
                    // been set.
                    TargerObject.UpdateDependencyLag(TaskItem.ChangeType.Stock);
                    break;
                default:
                    break;
            }
        }
    }
}
