using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Enumerators;

// What the order screen's right click (004 ManufacturingOrderContextMenuEventHandler .7, .9, .13) asks of the
// order beside its fields: whether rescheduling left every task frozen and the purchase documents for its
// subcontracted (service) resources (its phantom explosion and semi-product orders are written beside the order).
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>Makes the purchase documents (drafts) of the order's service (subcontracting) resources; gives their DocEntries and the errors met.</summary>
        List<int> CreateProcurmentDocumentForService(ProcurmentDocumentType documentType, out List<string> errors);
    }

    public partial class ManufacturingOrder
    {
        /// <summary>Whether every resource line of the order is frozen (U_Freeze), so scheduling moved none; false for an order without lines.</summary>
        public bool AllTaskAreFreeze
        {
            get
            {
                var lines = RoutingOperationResources.Where(p => p.IsRowFilled()).Cast<ManufacturingOrderRoutingOperationResources>().ToList();
                return lines.Count > 0 && lines.All(p => p.U_Freeze == YesNoType.Yes);
            }
        }

        /// <summary>
        /// No file tells which vendor, item, price and quantity a service resource's purchase document
        /// takes, so this refuses.
        /// </summary>
        public List<int> CreateProcurmentDocumentForService(ProcurmentDocumentType documentType, out List<string> errors)
        {
            throw new NotSupportedException("No file of the repository describes the purchase documents of a manufacturing order's service resources.");
        }
    }
}

namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>The purchase document made for a manufacturing order's service resources.</summary>
    public enum ProcurmentDocumentType
    {
        PurchaseOrder,
        PurchaseRequest,
    }
}

namespace CylaLia.ProcessForce.API.Scheduling
{
    public partial class ScheduleManager
    {
        /// <summary>FillReceiptedQtyOnMor with the time recordings of the order itself (TaskStatusHelper.GetTaskStatusForMors).</summary>
        public static bool FillReceiptedQtyOnMor(ref Documents.ManufacturingOrder.IManufacturingOrder mor)
        {
            return FillReceiptedQtyOnMor(ref mor, Helpers.TaskStatusHelper.GetTaskStatusForMors(mor.Token, new[] { mor.DocEntry }));
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecording
{
    public partial interface IOperationTimeRecording
    {
        void UpdateJournalReferences();
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>Whether a resource line of the order has no run time (U_RunTime 0 or empty).</summary>
            public static bool IsThereAnyResourceWithRunTimeZeroAtSpecMor(string token, int docEntry)
            {
                using (var rs = new CylaLia.Core.DI.Database.CTRecordset(token))
                {
                    rs.DoQuery("SELECT COUNT(*) AS \"Cnt\" FROM \"@DORBEFEN_MOR16\" T0 WHERE T0.\"DocEntry\" = @p0 AND COALESCE(T0.\"U_RunTime\", 0) = 0", docEntry);
                    return Convert.ToInt32(rs.Fields.Item("Cnt").Value) > 0;
                }
            }

            /// <summary>Whether a resource line of the bill's routings has no run time (U_RunTime 0 or empty).</summary>
            public static bool IsThereAnyResourceWithRunTimeZeroAtSpecBom(string token, string bomCode)
            {
                using (var rs = new CylaLia.Core.DI.Database.CTRecordset(token))
                {
                    rs.DoQuery("SELECT COUNT(*) AS \"Cnt\" FROM \"@DORBEFEN_BOM16\" T0 WHERE T0.\"U_BomCode\" = @p0 AND COALESCE(T0.\"U_RunTime\", 0) = 0", bomCode);
                    return Convert.ToInt32(rs.Fields.Item("Cnt").Value) > 0;
                }
            }
        }
    }
}
