/*
 * Holds one operation of a manufacturing order: the stored routing data that XML serialization
 * carries, plus scheduling links that it skips. The owning order's initialization fills Parent,
 * Childs and Predacessors. It gives each operation its order, then an empty resource list that its
 * resources are added to, and the operations it follows.
 */
using CylaLia.ProcessForce.Scheduling.Task;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData {
    [Serializable]
    [DebuggerDisplay("Info {TextInfo}")]
    public class ManufacturingOrderOperation : IOperationTask {
        public double OperationQuantity { get; set; }

        public string OperationCode { get; set; }
        public string OperationName { get; set; }
        public int OperationSequence { get; set; }
        public int OperationID { get; set; }
        public Guid Hash { get; set; }

        /// <summary>
        /// When above zero, the owning order takes the operation with this OperationID as the
        /// single predecessor, unless HasAdvancedRelation is set.
        /// </summary>
        public int OperationOverrideID { get; set; }
        public double OverrideValue { get; set; }

      
        public DateTime OperationStartTime { get; set; }

        public DateTime OperationEndDate { get; set; }

        public string BaseMorCode { get; set; }
        public string BaseRevCode { get; set; }
        public string BaseRtgCode { get; set; }
        public int BaseRtgOprCode { get; set; }

        public bool HistoricalData { get; set; }
        public bool IgnoreYield { get; set; }


        /// <summary>
        /// When set, predecessors come from the order's Relations matched on LineNum instead of
        /// from the override or the sequence.
        /// </summary>
        public bool HasAdvancedRelation { get; set; }
        public int LineNum { get; set; }

        /// <summary>
        /// Internal: an operation of the order's routing, whose times the add-on saves from the
        /// chart; External: one the chart shows but whose times stay as stored.
        /// </summary>
        public OperationType OperationType { get; set; }

        [XmlIgnore]
        public string TextInfo { get { return string.Format("{0} ({1})", OperationCode, OperationSequence); } }

        #region IOperationTask
        public Scheduling.Task.Realtions.RelationType RelationType { get; set; }
        [XmlIgnore]
        public List<IOperationTask> Predacessors { get; set; }

        [XmlIgnore]
        public List<IResourceTask> Childs { get; set; }

        [XmlIgnore]
        public IManufacturingOrderTask ManufacturingOrder { get; internal set; }

        public int DocEntry { get; set; }

        public int DocNumber { get; set; }

        [XmlIgnore]
        public DateTime Start { get; set; }

        [XmlIgnore]
        public DateTime Finish { get; set; }

        [XmlIgnore]
        public IBaseTask Parent { get; set; }

        /// <summary>
        /// Every operation reports that it can be moved.
        /// </summary>
        public bool CanMove() {
            return true;
        }
        /// <summary>
        /// With recurrentlyAll, each predecessor cleans its own predecessors in turn before this
        /// list is dropped. Any exception yields false.
        /// </summary>
        public bool Clean(bool recurrentlyAll = false) {
            try {
                if (recurrentlyAll && Predacessors != null) {
                    foreach (var x in Predacessors) {
                        x.Clean(recurrentlyAll);
                    }
                } 
                Predacessors = null;
            } catch (Exception) {
                return false;
            }
            return true;
        }

        public TaskState TaskState { get;set; }
        #endregion
    }
}
