using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.Scheduling.Informations;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;

namespace CylaLia.ProcessForce.Scheduling.Task
{
    /// <summary>A task of the scheduling tree (order, operation or resource allocation).</summary>
    public interface IBaseTask
    {
        IBaseTask Parent { get; set; }
        int DocEntry { get; set; }
        int DocNumber { get; set; }
        DateTime Start { get; set; }
        DateTime Finish { get; set; }
        TaskState TaskState { get; set; }
        bool Clean(bool recurrentlyAll = false);
    }

    /// <summary>A manufacturing order with its operations and the orders it waits for.</summary>
    public interface IManufacturingOrderTask : IBaseTask
    {
        List<IOperationTask> Operations { get; set; }
        List<IManufacturingOrderTask> Predacessor { get; set; }
        List<IManufacturingOrderTask> Sucessors { get; set; }
        bool Freeze { get; set; }
        int Priority { get; set; }
    }

    /// <summary>An operation of an order: its predecessors and its resource allocations.</summary>
    public interface IOperationTask : IBaseTask
    {
        RelationType RelationType { get; set; }
        List<IOperationTask> Predacessors { get; set; }
        List<IResourceTask> Childs { get; set; }
        string TextInfo { get; }
        bool CanMove();
    }

    /// <summary>The rate values of an allocation (setup, run, stock, queue).</summary>
    public interface ITaskSettings
    {
        double SetupTime { get; set; }
        double RunTime { get; set; }
        double StockTime { get; set; }
        double QueueTime { get; set; }
    }

    /// <summary>A resource allocation of an operation.</summary>
    public interface IResourceTask : IBaseTask, ITaskSettings, ITimes
    {
        TaskStatus Status { get; set; }
        string ResourceCode { get; set; }
        bool Freeze { get; set; }
        ITaskInformations Information { get; set; }
    }

    /// <summary>Information the scheduler attaches to an allocation.</summary>
    public interface ITaskInformations
    {
    }
}
