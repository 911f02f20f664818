using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;

namespace CylaLia.ProcessForce.API.Documents.BillOfMaterials
{
    /// <summary>The bill of materials as a scheduling task: the filled operations of its selected routing are its operations.</summary>
    public partial class BillOfMaterial : IManufacturingOrderTask
    {
        private IBaseTask parentTask;
        private List<IOperationTask> operationTasks;
        private List<IManufacturingOrderTask> predacessorOrders;
        private List<IManufacturingOrderTask> sucessorOrders;
        private bool freeze;
        private int priority;
        private DateTime start;
        private DateTime finish;
        private TaskState taskState;

        /// <summary>The routing (U_RtgCode) whose operations the bill of materials is looked at through.</summary>
        public string SelectedRouting { get; set; }

        List<IOperationTask> IManufacturingOrderTask.Operations
        {
            get
            {
                return operationTasks ?? RoutingOperations
                    .Where(p => p.IsRowFilled() && (SelectedRouting == null || p.U_RtgCode == SelectedRouting))
                    .Cast<IOperationTask>().ToList();
            }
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
            get { return freeze; }
            set { freeze = value; }
        }

        int IManufacturingOrderTask.Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        IBaseTask IBaseTask.Parent
        {
            get { return parentTask; }
            set { parentTask = value; }
        }

        int IBaseTask.DocNumber
        {
            get { return DocEntry; }
            set { DocEntry = value; }
        }

        DateTime IBaseTask.Start
        {
            get { return start; }
            set { start = value; }
        }

        DateTime IBaseTask.Finish
        {
            get { return finish; }
            set { finish = value; }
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

    /// <summary>A routing operation as a scheduling task, tied to the others of its routing as RoutingOperationPredacessors tells.</summary>
    public partial class BillOfMaterialRoutingOperations : IOperationTask
    {
        private IBaseTask parentTask;
        private List<IOperationTask> predacessors;
        private List<IResourceTask> childs = new List<IResourceTask>();
        private RelationType? relationType;
        private DateTime start;
        private DateTime finish;
        private TaskState taskState;

        public int U_OprOverlayId { get { return Get<int>(); } set { Set(value); } }
        public YesNoType U_HasRelations { get { return Get<YesNoType>(); } set { Set(value); } }
        public OperationRelationType U_RelationType { get { return Get<OperationRelationType>(); } set { Set(value); } }

        List<IOperationTask> IOperationTask.Predacessors
        {
            get { return predacessors ?? (predacessors = FindPredacessors()); }
            set { predacessors = value; }
        }

        private List<IOperationTask> FindPredacessors()
        {
            var bom = (IBillOfMaterial)MasterBean;
            return RoutingOperationPredacessors.Find<IBillOfMaterialRoutingOperations>(this,
                bom.RoutingOperations.Where(p => p.IsRowFilled() && p.U_RtgCode == U_RtgCode), p => p.U_LineNum, p => p.U_OprSequence,
                U_HasRelations == YesNoType.Yes, U_OprOverlayId,
                bom.RoutingsOperationRelation.Cast<BillOfMaterialRoutingOperationRelations>()
                    .Where(p => p.IsRowFilled() && p.U_RtgCode == U_RtgCode && p.U_BaseLine == U_LineNum).Select(p => p.U_POprLine));
        }

        RelationType IOperationTask.RelationType
        {
            get { return relationType ?? RoutingOperationPredacessors.RelationOf(U_RelationType, U_OprOverlayId); }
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
            get { return ((IBillOfMaterial)MasterBean).DocEntry; }
            set { ((IBillOfMaterial)MasterBean).DocEntry = value; }
        }

        int IBaseTask.DocNumber
        {
            get { return ((IBillOfMaterial)MasterBean).DocEntry; }
            set { ((IBillOfMaterial)MasterBean).DocEntry = value; }
        }

        DateTime IBaseTask.Start
        {
            get { return start; }
            set { start = value; }
        }

        DateTime IBaseTask.Finish
        {
            get { return finish; }
            set { finish = value; }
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

    public partial class BillOfMaterialRoutingOperationRelations
    {
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public int U_POprLine { get { return Get<int>(); } set { Set(value); } }
        public string U_PhantomOprCode { get { return Get<string>(); } set { Set(value); } }
        // The predecessor's operation code and name as the relation screen shows them (not saved).
        public string OprCode { get; set; }
        public string OprName { get; set; }
    }
}
