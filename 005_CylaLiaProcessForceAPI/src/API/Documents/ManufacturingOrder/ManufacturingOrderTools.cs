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
        /// One draft purchase document per vendor of the order's active service (subcontractor, S) resource lines: each
        /// line buys the resource's purchase item (@DORBEFEN_ORSC U_ItemCode) from its vendor (U_VendorCode) for the
        /// quantity the line is scheduled for (U_Qty, else the order's quantity) by the order's required date, and names
        /// the order's resource line as the subcontracting procurement report reads it (U_DocEntry, U_LineNum, U_ItemType
        /// RS). A purchase request has no vendor of its own: its lines name it (LineVendor). A resource without a vendor
        /// or an item, and a document the company refuses, is an error.
        /// </summary>
        public List<int> CreateProcurmentDocumentForService(ProcurmentDocumentType documentType, out List<string> errors)
        {
            errors = new List<string>();
            var entries = new List<int>();
            var lines = new List<Tuple<string, string, IManufacturingOrderRoutingOperationResources>>();
            foreach (var line in RoutingOperationResources.Where(p => p.IsRowFilled() && p.U_RscType == ResourceType.Subcontractor && p.U_Active != YesNoType.No))
            {
                using (var rs = new CylaLia.Core.DI.Database.CTRecordset(Token))
                {
                    rs.DoQuery("SELECT \"U_VendorCode\", \"U_ItemCode\" FROM \"@DORBEFEN_ORSC\" WHERE \"U_RscCode\" = @p0", line.U_RscCode);
                    string vendor = rs.EoF ? null : Convert.ToString(rs.Fields.Item("U_VendorCode").Value);
                    string item = rs.EoF ? null : Convert.ToString(rs.Fields.Item("U_ItemCode").Value);
                    if (string.IsNullOrEmpty(vendor) || string.IsNullOrEmpty(item))
                        errors.Add("The resource " + line.U_RscCode + " has no vendor or purchase item.");
                    else
                        lines.Add(Tuple.Create(vendor, item, line));
                }
            }
            var company = CylaLia.Core.Connection.ConnectionHolder.GetCompany(Token);
            foreach (var vendor in lines.GroupBy(p => p.Item1))
            {
                var draft = (SAPbobsCOM.Documents)company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oDrafts);
                bool order = documentType == ProcurmentDocumentType.PurchaseOrder;
                draft.DocObjectCode = order ? SAPbobsCOM.BoObjectTypes.oPurchaseOrders : SAPbobsCOM.BoObjectTypes.oPurchaseRequest;
                if (order)
                    draft.CardCode = vendor.Key;
                else
                    draft.Requester = company.UserName;
                if (U_RequiredDate != DateTime.MinValue)
                {
                    draft.DocDueDate = U_RequiredDate;
                    draft.RequriedDate = U_RequiredDate;
                }
                foreach (var line in vendor)
                {
                    if (!string.IsNullOrEmpty(draft.Lines.ItemCode))
                        draft.Lines.Add();
                    draft.Lines.ItemCode = line.Item2;
                    draft.Lines.Quantity = line.Item3.U_Qty > 0 ? line.Item3.U_Qty : U_Quantity;
                    if (!order)
                        draft.Lines.LineVendor = vendor.Key;
                    draft.Lines.UserFields.Fields.Item("U_DocEntry").Value = DocEntry;
                    draft.Lines.UserFields.Fields.Item("U_LineNum").Value = line.Item3.U_LineNum;
                    draft.Lines.UserFields.Fields.Item("U_ItemType").Value = "RS";
                }
                if (draft.Add() != 0)
                    errors.Add(company.GetLastErrorDescription());
                else
                    entries.Add(Convert.ToInt32(company.GetNewObjectKey()));
            }
            return entries;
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
