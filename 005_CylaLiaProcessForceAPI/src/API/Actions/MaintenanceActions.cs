// The actions the maintenance order's context menu asks the factory for (UdoFactoryClass.CreateAction): an
// adjustment of a document line the order issued and a pick order for the order's issue to maintenance,
// their members as the handler calls them. The adjustment (also the manufacturing order's) is CreateAdjustment
// (Actions/CreateAdjustment/CreateAdjustment.cs), which reverses a manufacturing order's line;
// a maintenance order's refuses, as its series question before it does (its FIFO cost layers are in no file).
// No action of the API implements the pick order (the factory reports it): no file describes the pick order
// made for a maintenance issue.

using CylaLia.ProcessForce.API.Actions.CreateAdjustment.HelpStructures;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;

namespace CylaLia.ProcessForce.API.Actions.CreateAdjustment
{
    public interface ICreateAdjustment
    {
        IMaintenanceOrder MaintenanceOrder { get; set; }
        /// <summary>The manufacturing order whose document line is adjusted (the order screen's adjustment entry).</summary>
        CylaLia.ProcessForce.API.Documents.ManufacturingOrder.IManufacturingOrder ManufacturingOrder { get; set; }
        string ItemCode { get; set; }
        int OperEntry { get; set; }
        int OperLine { get; set; }
        AdjustmentEnums.AdjustmentType AdjustmentType { get; set; }
        bool DoAction(out object newDocEntry);
    }
}

// The namespace every caller names the adjustment's enumerations by.
namespace CylaLia.ProcessForce.API.Actions.CreateAdjustment.HelpStructures
{
    public static class AdjustmentEnums
    {
        /// <summary>The adjusted line's document: a receipt from (R) or an issue for (I) production.</summary>
        public enum AdjustmentType
        {
            RIssueForProduction,
            IIssueForProduction,
            /// <summary>A manufacturing order's goods receipt line (59) corrected down.</summary>
            AdjustmentLess,
            /// <summary>A manufacturing order's goods issue line (60) corrected up.</summary>
            AdjustmentPlus,
        }
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreatePickOrderForMaintenanceIssue
{
    public interface ICreatePickOrderForMaintenanceIssue
    {
        void AddMaintenanceOrderDocEntry(int docEntry);
        bool DoAction(out object newDocEntry);
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The FIFO cost layers of a maintenance order's document line (its type, entry and line), as the
            /// order's adjustment reads them (U_OperType of each layer). No file gives the layers' table or the
            /// query: it refuses.
            /// </summary>
            public static CylaLia.Core.DI.Database.CTRecordset GetFifoLayersForCorrectionMaintenanceOrder(string token, int docEntry, string operType, int operEntry, int operLine)
            {
                throw new System.NotSupportedException("The FIFO cost layers of a maintenance order's documents are in no file of the repository.");
            }
        }
    }
}
