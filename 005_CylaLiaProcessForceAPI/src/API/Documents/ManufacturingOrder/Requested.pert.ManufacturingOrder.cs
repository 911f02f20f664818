using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderRoutingOperations
    {
        /// <summary>The order the operation belongs to.</summary>
        int DocEntry { get; }
        ManufacturingOrderOperationStatus U_Status { get; set; }
        int U_TotalSeconds { get; set; }
        DateTime U_OperStartDate { get; set; }
        DateTime U_OperStartTime { get; set; }
        DateTime U_OperEndDate { get; set; }
        DateTime U_OperEndTime { get; set; }
    }

    /// <summary>The order as a scheduling task: its filled routing operations are its operations.</summary>
    public partial class ManufacturingOrder : IManufacturingOrderTask
    {
        private IBaseTask parentTask;
        private List<IOperationTask> operationTasks;
        private List<IManufacturingOrderTask> predacessorOrders;
        private List<IManufacturingOrderTask> sucessorOrders;
        private TaskState taskState;

        List<IOperationTask> IManufacturingOrderTask.Operations
        {
            get { return operationTasks ?? RoutingOperations.Where(p => p.IsRowFilled()).Cast<IOperationTask>().ToList(); }
            set { operationTasks = value; }
        }

        List<IManufacturingOrderTask> IManufacturingOrderTask.Predacessor
        {
            get { return predacessorOrders; }
            set { predacessorOrders = value; }
        }

        List<IManufacturingOrderTask> IManufacturingOrderTask.Sucessors
        {
            get { return sucessorOrders; }
            set { sucessorOrders = value; }
        }

        bool IManufacturingOrderTask.Freeze
        {
            get { return U_Freeze == YesNoType.Yes; }
            set { U_Freeze = value ? YesNoType.Yes : YesNoType.No; }
        }

        int IManufacturingOrderTask.Priority
        {
            get { return U_Priority; }
            set { U_Priority = value; }
        }

        IBaseTask IBaseTask.Parent
        {
            get { return parentTask; }
            set { parentTask = value; }
        }

        int IBaseTask.DocNumber
        {
            get { return DocNum; }
            set { DocNum = value; }
        }

        DateTime IBaseTask.Start
        {
            get { return DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(U_PlannedStartDate, ((IManufacturingOrder)this).U_PlannedStartTime); }
            set { U_PlannedStartDate = value.Date; ((IManufacturingOrder)this).U_PlannedStartTime = value; }
        }

        DateTime IBaseTask.Finish
        {
            get { return DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(U_PlannedEndDate, ((IManufacturingOrder)this).U_PlannedEndTime); }
            set { U_PlannedEndDate = value.Date; ((IManufacturingOrder)this).U_PlannedEndTime = value; }
        }

        TaskState IBaseTask.TaskState
        {
            get { return taskState; }
            set { taskState = value; }
        }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            operationTasks = null;
            return true;
        }
    }

    /// <summary>A routing operation as a scheduling task, tied to the others as RoutingOperationPredacessors tells.</summary>
    public partial class ManufacturingOrderRoutingOperations : IOperationTask
    {
        private IBaseTask parentTask;
        private List<IOperationTask> predacessors;
        private List<IResourceTask> childs = new List<IResourceTask>();
        private RelationType? relationType;
        private TaskState taskState;

        // Not a public property: the bean would take it for the row's own DocEntry column.
        int IManufacturingOrderRoutingOperations.DocEntry
        {
            get { return ((IManufacturingOrder)MasterBean).DocEntry; }
        }

        public ManufacturingOrderOperationStatus U_Status { get { return Get<ManufacturingOrderOperationStatus>(); } set { Set(value); } }
        public int U_TotalSeconds { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_OperStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_OperStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_OperEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_OperEndTime { get { return Get<DateTime>(); } set { Set(value); } }

        List<IOperationTask> IOperationTask.Predacessors
        {
            get { return predacessors ?? (predacessors = FindPredacessors()); }
            set { predacessors = value; }
        }

        private List<IOperationTask> FindPredacessors()
        {
            var order = (IManufacturingOrder)MasterBean;
            return RoutingOperationPredacessors.Find<IManufacturingOrderRoutingOperations>(this,
                order.RoutingOperations.Where(p => p.IsRowFilled()), p => p.U_LineNum, p => p.U_OprSequence,
                U_HasRelations == YesNoType.Yes, U_OprOverlayId,
                order.RoutingOperationRelations.Where(p => p.IsRowFilled() && p.U_BaseLine == U_LineNum).Select(p => p.U_POprLine));
        }

        RelationType IOperationTask.RelationType
        {
            get
            {
                if (relationType.HasValue)
                {
                    return relationType.Value;
                }
                return RoutingOperationPredacessors.RelationOf(U_RelationType, U_OprOverlayId);
            }
            set { relationType = value; }
        }

        List<IResourceTask> IOperationTask.Childs
        {
            get { return childs; }
            set { childs = value; }
        }

        string IOperationTask.TextInfo
        {
            get { return string.Format("{0} ({1})", U_OprCode, U_OprSequence); }
        }

        bool IOperationTask.CanMove()
        {
            return true;
        }

        IBaseTask IBaseTask.Parent
        {
            get { return parentTask ?? MasterBean as IBaseTask; }
            set { parentTask = value; }
        }

        int IBaseTask.DocEntry
        {
            get { return ((IManufacturingOrder)MasterBean).DocEntry; }
            set { ((IManufacturingOrder)MasterBean).DocEntry = value; }
        }

        int IBaseTask.DocNumber
        {
            get { return ((IManufacturingOrder)MasterBean).DocNum; }
            set { ((IManufacturingOrder)MasterBean).DocNum = value; }
        }

        DateTime IBaseTask.Start
        {
            get { return DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(U_OperStartDate, U_OperStartTime); }
            set { U_OperStartDate = value.Date; U_OperStartTime = value; }
        }

        DateTime IBaseTask.Finish
        {
            get { return DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(U_OperEndDate, U_OperEndTime); }
            set { U_OperEndDate = value.Date; U_OperEndTime = value; }
        }

        TaskState IBaseTask.TaskState
        {
            get { return taskState; }
            set { taskState = value; }
        }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            predacessors = null;
            return true;
        }
    }
}
