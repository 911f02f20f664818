/*
 * Extends DlhSoft's ITaskItem with ProcessForce data for one chart item. This covers links to the
 * manufacturing order, parent, overlay, next and sister items, as well as resource allocation,
 * setup, queue, run and stock timing, quantities, status, and editing flags. Members declared with
 * get only cannot be set through this interface.
 */
using CylaLia.ProcessForce.API.Tools.MRP.Obj;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    using DlhSoft.Windows.Data;
    using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs;
    using CylaLia.ProcessForce.Gantt.NEW.Data.Presentation;

    using System;
    using System.Collections.Generic;

    public interface IPFTaskItem : ITaskItem
    {
        
        Guid Hash { get; set; }
        
        bool HistoricalData { get; set; }
        
        bool Active { get; set; }

        bool ReschedulingRequired { get; }

        double HeaderActualQuantity { get; }

        double OperationQuantity { get; set; }

        double HeaderQuantity { get; }

        DateTime RequiredDate { get; }

        string ManufacturingItemCode { get; }

        double QuantityPerResource { get; set; }

        bool ExceededRequiredDate { get; set; }

        bool HasShortage { get; set; }

        string MachineCode { get; set; }

        string ResourceCode { get; set; }

        List<IPFTaskItem> RelatedTools { get; set; }

        /// <summary>
        /// ResourceType values start at Machine = 1, so an unset value of 0 names no member.
        /// </summary>
        ResourceType ResourceType { get; set; }

        /// <summary>
        /// The type is written with its full namespace, which keeps it apart from the property of
        /// the same name.
        /// </summary>
        CylaLia.ProcessForce.Gantt.NEW.Data.Presentation.Presentation Presentation { get; set; }

        int ID { get; set; }

        IPFTaskItem MorTask { get; }

        IPFTaskItem ParentOverlayedOperation { get; }

        IPFTaskItem NextOperation { get; }

        /// <summary>
        /// Code is typed object, so it can hold a value of any type.
        /// </summary>
        object Code { get; set; }

        int OverlayID { get; set; }

        IEnumerable<IPFTaskItem> OverlayOpetration { get; }

        bool Freeze { get; set; }

        TimeSpan RunEffort { get; set; }

        DateTime Finish { get; set; }

        TimeSpan QueueDuration { get; set; }

        bool ToolManagmentAffected { get; set; }

        /// <summary>
        /// ManufacturingOrderStatus starts at NotScheduled = 1, so 0 names no member.
        /// </summary>
        ManufacturingOrderStatus ManufacturingOrderStatus { get; set; }

        int Sequence { get; set; }

        bool AffectsOverrideOperation { get; set; }

        List<IPFTaskItem> Childs { get; set; }

        DateTime OperationMaxRunEndTime { get; }

        DateTime RunEndTime { get; }

        /// <summary>
        /// Takes a quantity and returns a DateTime computed from it by the implementation.
        /// </summary>
        DateTime GetOverlapedStartTime(double Quantity);

        TimeSpan OperationStockDuration { get; }

        DateTime StockEndTime { get; set; }

        TimeSpan StockDuration { get; set; }

        DateTime OrginalStartTime { get; }

        DateTime QueueStartTime { get; set; }

        /// <summary>
        /// The kind of change is a TaskItem.ChangeType, so its values come from the TaskItem class,
        /// not from this interface.
        /// </summary>
        void UpdateDependencyLag(TaskItem.ChangeType typeofChange);

        /// <summary>
        /// Uses TaskType from this namespace, whose summary row is MOR = 0, and not the internal
        /// ITaskType of the converters.
        /// </summary>
        TaskType Type { get; set; }

        IEnumerable<IPFTaskItem> SistersExcludedMe { get; }

        TimeSpan SetupEffort { get; set; }

        DateTime RunStartTime { get; set; }

        bool IsSelected { get; set; }

        /// <summary>
        /// The priority arrives as a string, while ManufacturingOrderPriority is an int.
        /// </summary>
        void ChangeMORStatus(string priority);
        
        int ManufacturingOrderPriority { get; set; }

        bool ManufacturingOrderStatusisEditable { get; set; }

        DateTime ManufacturingOrderReqDate { get; }

        string ItemCode { get; }

        string RtgCode { get; }

        string RevisionCode { get; }

        /// <summary>
        /// Takes a ProcessForceDragRole and returns a bool for that kind of drag.
        /// </summary>
        bool CanMove(ProcessForceDragRole typeOfMove);

        void ChangeAllocation(Resource res, CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderResources resourceInformations);

        IPFTaskItem Parent { get; }

        object ExchangeData { get; }

        string ManufacturingOrderDocNumber { get; }

        int ManufacturingOrderDocEntry { get; }

        List<IDocLine> RelatedLines { get; set; }

        bool HasRelatedLines { get; }

        bool WasMoved { get; set; }

        bool HasAdditionalDynamicFields { get; set; }

        bool IsMachine { get; set; }

        int Position { get; set; }

        bool HasCycles { get; set; }

        double CycleCap { get; set; }

        bool LockWholeMO { get; set; }

        int NumberOfResources { get; set; }

        double ReceiptedQuantity { get; set; }

        TimeSpan RunCompleatedEffort { get; set; }

        /// <summary>
        /// RateType starts at FixedSeconds = 1, so an unset value of 0 names no member.
        /// </summary>
        RateType RunRate { get; set; }

        double RunValue { get; set; }
    }
}
