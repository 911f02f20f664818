/*
 * Carries a manufacturing order with its operations, resources and operation relations in
 * XML-serializable form, and turns them into a linked task graph for scheduling. Initialize gives
 * every operation its parent, its resources and its predecessors. Predecessors are chosen from
 * explicit relations, from an override ID or from operation sequence. Validate rejects an order in
 * which some operation has no resource. Clone and Clean let callers copy the order or release its
 * links.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.Scheduling.Task;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData {
    [Serializable]
    public class ManufacturingOrder : IManufacturingOrderTask, ICloneable {
        public string BomCode { get; set; }

        public DateTime Start { get; set; }

        public int DocEntry { get; set; }

        public int DocNum { get; set; }

        public DateTime RequiredDate { get; set; }

        public Guid Hash { get; set; }

        public string ItemCode { get; set; }

        public string ItemName { get; set; }

        public string RevisionCode { get; set; }

        public string RevisionName { get; set; }

        public string RtgCode { get; set; }

        public string RtgName { get; set; }

        public int Prority { get; set; }

        public ManufacturingOrderStatus Status { get; set; }

        public double Quantity { get; set; }

        public double TotalQuantity { get; set; }

        public double ActualQty { get; set; }

        public bool RequireReschedule { get; set; }

        public bool CanReschedule { get; set; }

        public List<ManufacturingOrderSalesOrders> SalesOrders { get; set; }

        public List<ManufacturingOrderOperation> OperationsData { get; set; }
        
        /// <summary>
        /// Each read builds a new list by filtering OperationsData to IOperationTask. Adding to or
        /// removing from the result leaves OperationsData unchanged, while the elements themselves
        /// are shared. Setting this property throws NotSupportedException.
        /// </summary>
        [XmlIgnore]
        public List<IOperationTask> Operations { get { return OperationsData.OfType<IOperationTask>().ToList(); } set { throw new NotSupportedException();  } }
        public List<ManufacturingOrderResources> Resources { get; set; }
        public List<ManufacturingOrderResourceRelations> Relations { get; set; }

        public bool Freeze { get; set; }
        public int Priority { get; set; }
        [XmlIgnore]
        internal IManufacturingOrderTask Predacessor { get { return null; } set { _predacessor = value; } }
        private IManufacturingOrderTask _predacessor;
        public int DocNumber { get; set; }

        [XmlIgnore]
        public DateTime Finish { get; set; }

        [XmlIgnore]
        IBaseTask IBaseTask.Parent { get; set; }

        [XmlIgnore]
        List<IManufacturingOrderTask> IManufacturingOrderTask.Predacessor { get; set; }
        [XmlIgnore]
        List<IManufacturingOrderTask> IManufacturingOrderTask.Sucessors { get; set; }
        public TaskState TaskState { get; set; }
        public int Level { get; set; }

        /// <summary>
        /// InitializeOperations must run before InitializeResources. The former replaces every
        /// operation's Childs with an empty list, so resources attached first would be lost.
        /// </summary>
        internal void Initialize() {
            InitializeOperations();
            InitializeResources();
        }

        private void InitializeResources() {
            // Each resource goes to the first operation whose OperationID matches. A resource with
            // no matching operation gets no Parent and is in no Childs list.
            foreach (var item in Resources) {
                var operation = OperationsData.FirstOrDefault(p => p.OperationID == item.OperationID);
                if (operation != null) {
                    operation.Childs.Add(item);
                    item.Parent = operation;
                }
            }
        }
        /// <summary>
        /// Throws when the OperationID of any operation appears on no resource, naming those
        /// operations by TextInfo in the message. An order with no operations passes.
        /// </summary>
        public void Validate() {
            var operationsWithoutResources = OperationsData.Where(p => !Resources.Any(k=>k.OperationID == p.OperationID)).Select(p => p.TextInfo).ToArray();
            if (operationsWithoutResources.Any())
                throw new Exception(string.Format("Operations without resoruces {0}", QueryManager.GenerateSqlInStatment(operationsWithoutResources).Value));
            
        }

        private void InitializeOperations() {
            foreach (var oper in Operations) {
                oper.Parent = this;
                var operation = oper as ManufacturingOrderOperation;
                operation.Childs = new List<IResourceTask>();
                var x = new List<IOperationTask>();
                // An operation with an advanced relation but RelationType None gets an empty
                // predecessor list. Every other operation picks its predecessors through one of
                // the three branches below.
                if (oper.RelationType != Scheduling.Task.Realtions.RelationType.None || !operation.HasAdvancedRelation) {
                    if (operation.HasAdvancedRelation) {
                        // Advanced relations: each Relations row whose BaseOperationLine equals
                        // this operation's LineNum adds the operation whose LineNum equals its
                        // RelationLine. Rows that point to no existing line are skipped.
                        foreach (var rel in Relations.Where(p => p.BaseOperationLine == operation.LineNum)) {
                            var pred = Operations.FirstOrDefault(p => (p as ManufacturingOrderOperation).LineNum == rel.RelationLine);
                            if (pred != null)
                                x.Add(pred);
                        }
                    } else if (operation.OperationOverrideID > 0) {
                        // Override: the only predecessor is the operation whose OperationID equals
                        // OperationOverrideID. If none matches, the list stays empty.
                        var pred = Operations.FirstOrDefault(p => (p as ManufacturingOrderOperation).OperationID == operation.OperationOverrideID);
                        if (pred != null)
                            x.Add(pred);
                    } else {
                        // Default: the predecessor is the first operation holding the highest
                        // sequence below this one. For example, with sequences 10, 20, 20 and 30,
                        // the operation at 30 gets the first 20 and the one at 10 gets none.
                        var opers = Operations.Where(p => (p as ManufacturingOrderOperation).OperationSequence < operation.OperationSequence);
                        if (opers.Any()) {
                            var seq = opers.Max(p => (p as ManufacturingOrderOperation).OperationSequence);
                            var pred = Operations.FirstOrDefault(p => (p as ManufacturingOrderOperation).OperationSequence == seq);
                            if (pred != null)
                                x.Add(pred);
                        }
                    }
                }
                oper.Predacessors = x;
            }
        }

        public object Clone() {
           // This is a shallow copy, so the clone shares its lists, operations, resources and
           // relations with this order.
           return this.MemberwiseClone();
        }

        /// <summary>
        /// With recurrentlyAll, Clean first runs on every operation, and each of those in turn
        /// cleans its predecessors. An exception at any step is caught and reported as false.
        /// </summary>
        public bool Clean(bool recurrentlyAll = false) {
            bool success = true;
            try {
                if (recurrentlyAll) {
                    foreach (var operation in Operations) {
                        operation.Clean(recurrentlyAll);
                    }
                    foreach (var operation in _operations ?? new List<IOperationTask>()) {
                        operation.Clean(recurrentlyAll);
                    }
                }
                _operations = null;
                Operations = null;
                Predacessor = null;
            } catch (Exception) {
                success = false;
            }
            return success;
        }

        private List<IOperationTask> _operations;
    }
}
