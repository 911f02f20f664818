using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Common.RoutingOperationRelations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;

namespace CylaLia.ProcessForce.API.Documents.Routing
{
    // The routing as the operation relations screen edits it (004's RoutingOperationRelationManager, opened
    // from the routing screen's operations): its filled operations are the tasks whose possible predecessors
    // the screen offers, an operation line (numbered by its LineId) carries the relation settings, and the
    // relation lines (DORBEFEN_RTG5) name the operation (U_BaseLine) and the one it waits for (U_POprLine).
    public partial class Routing : IManufacturingOrderTask
    {
        private List<IOperationTask> operationTasks;
        private IBaseTask parentTask;
        private int docEntry;
        private DateTime start, finish;
        private TaskState taskState;

        List<IOperationTask> IManufacturingOrderTask.Operations
        {
            get { return operationTasks ?? Operations.Cast<ChildBeans>().Where(p => p.IsRowFilled()).Cast<IOperationTask>().ToList(); }
            set { operationTasks = value; }
        }

        List<IManufacturingOrderTask> IManufacturingOrderTask.Predacessor { get; set; }
        List<IManufacturingOrderTask> IManufacturingOrderTask.Sucessors { get; set; }
        bool IManufacturingOrderTask.Freeze { get; set; }
        int IManufacturingOrderTask.Priority { get; set; }
        IBaseTask IBaseTask.Parent { get { return parentTask; } set { parentTask = value; } }
        int IBaseTask.DocEntry { get { return docEntry; } set { docEntry = value; } }
        int IBaseTask.DocNumber { get; set; }
        DateTime IBaseTask.Start { get { return start; } set { start = value; } }
        DateTime IBaseTask.Finish { get { return finish; } set { finish = value; } }
        TaskState IBaseTask.TaskState { get { return taskState; } set { taskState = value; } }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            operationTasks = null;
            return true;
        }
    }

    public partial class RoutingOperations : IBaseOperationRelation, IOperationTask
    {
        private List<IOperationTask> predacessors;
        private IBaseTask parentTask;
        private List<IResourceTask> childs = new List<IResourceTask>();
        private RelationType? relationType;
        private DateTime start, finish;
        private TaskState taskState;

        int IBaseOperationRelation.U_LineNum { get { return ((IRoutingOperations)this).U_LineNum; } set { ((IRoutingOperations)this).U_LineNum = value; } }

        YesNoType IBaseOperationRelation.U_HasRelations
        {
            get { return (YesNoType)(FieldValueConverter.ToFieldType(U_HasRelations, typeof(YesNoType)) ?? YesNoType.No); }
            set { U_HasRelations = (string)FieldValueConverter.ToDatabase(value); }
        }

        OperationRelationType IBaseOperationRelation.U_RelationType
        {
            get { return (OperationRelationType)(FieldValueConverter.ToFieldType(U_RelationType, typeof(OperationRelationType)) ?? OperationRelationType.None); }
            set { U_RelationType = (string)FieldValueConverter.ToDatabase(value); }
        }

        /// <summary>The operations of the routing this one waits for: those its relation lines name, as the scheduling board ties them.</summary>
        List<IOperationTask> IOperationTask.Predacessors
        {
            get
            {
                var routing = (IRouting)MasterBean;
                int line = ((IRoutingOperations)this).U_LineNum;
                return predacessors ?? RoutingOperationPredacessors.Find(this, routing.Operations.Cast<RoutingOperations>().Where(p => p.IsRowFilled()),
                    p => ((IRoutingOperations)p).U_LineNum, p => p.U_OprSequence, U_HasRelations == "Y", U_OprOverlayId,
                    routing.Relations.Cast<IRoutingOperationRelationsHelper>().Where(p => p.U_BaseLine == line).Select(p => p.U_POprLine));
            }
            set { predacessors = value; }
        }

        RelationType IOperationTask.RelationType
        {
            get { return relationType ?? RoutingOperationPredacessors.RelationOf(((IBaseOperationRelation)this).U_RelationType, U_OprOverlayId); }
            set { relationType = value; }
        }

        List<IResourceTask> IOperationTask.Childs { get { return childs; } set { childs = value; } }
        string IOperationTask.TextInfo { get { return string.Format("{0} ({1})", U_OprCode, U_OprSequence); } }
        bool IOperationTask.CanMove() { return true; }
        IBaseTask IBaseTask.Parent { get { return parentTask ?? MasterBean as IBaseTask; } set { parentTask = value; } }
        int IBaseTask.DocEntry { get; set; }
        int IBaseTask.DocNumber { get; set; }
        DateTime IBaseTask.Start { get { return start; } set { start = value; } }
        DateTime IBaseTask.Finish { get { return finish; } set { finish = value; } }
        TaskState IBaseTask.TaskState { get { return taskState; } set { taskState = value; } }

        bool IBaseTask.Clean(bool recurrentlyAll)
        {
            predacessors = null;
            return true;
        }
    }

    public partial class RoutingRelations : IRoutingOperationRelationsHelper
    {
        protected override IEnumerable<string> DisplayFields
        {
            get { return new[] { "OprCode" }; }
        }

        public string OprCode { get { return Get<string>(); } }

        int IRoutingOperationRelationsHelper.U_LineNum { get { return ((IUDOChildBean)this).U_LineNum; } set { ((IUDOChildBean)this).U_LineNum = value; } }

        int IRoutingOperationRelationsHelper.U_POprLine
        {
            get { int line; return int.TryParse(U_POprLine, out line) ? line : 0; }
            set { U_POprLine = value == 0 ? null : value.ToString(); }
        }

        /// <summary>
        /// Readies the operation's lines for its relation grid: each line named by a number of its own (as
        /// the grid's pick finds it back), its predecessor's operation code shown, and one empty line of
        /// the operation to pick the next predecessor into.
        /// </summary>
        public void FillLinesForOperation(int operationLineNum)
        {
            var lines = Childs.Cast<IRoutingOperationRelationsHelper>().ToList();
            if (!lines.Any(p => p.U_BaseLine == operationLineNum && p.U_POprLine == 0))
            {
                if (Count == 0 || Childs[Count - 1].IsRowFilled()) Add(); else SetCurrentLine(Count - 1);
                U_BaseLine = operationLineNum;
            }
            NumberLines();
            var operations = ((IRouting)MasterBean).Operations;
            foreach (RoutingRelations line in Childs)
            {
                int predecessor = ((IRoutingOperationRelationsHelper)line).U_POprLine;
                line.FieldDictionary["OprCode"].Value = operations.Where(p => p.U_LineNum == predecessor).Select(p => p.U_OprCode).FirstOrDefault();
            }
        }

        IEnumerator<IRoutingOperationRelationsHelper> IEnumerable<IRoutingOperationRelationsHelper>.GetEnumerator()
        {
            return Childs.Cast<IRoutingOperationRelationsHelper>().ToList().GetEnumerator();
        }
    }
}
