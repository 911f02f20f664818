// Written from their caller, the pick documents' data window (PickOrderMessangerEventHandler), which fills
// one of these actions from the window's fields when its OK is pressed and runs it: the goods issue of a pick
// order's picked lines for production or maintenance, the goods receipt of a pick receipt's lines with its
// backflush entries and exits, the delivery of a pick order's lines. Requested.s26pickact.PickDocumentActions.cs
// implements them.
using System;

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnProductionIssue
{
    public interface ICreateGoodsIssueFromPickOrderBasedOnProductionIssue
    {
        int PickOrderID { get; set; }
        string JurnalMemo { get; set; }
        string DocumentMemo { get; set; }
        int JurnalEntrySeries { get; set; }
        int GeExitSeries { get; set; }
        DateTime DocDate { get; set; }
        DateTime TaxDate { get; set; }
        bool DoAction(out object result);
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue
{
    public interface ICreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue
    {
        int PickOrderID { get; set; }
        string JurnalMemo { get; set; }
        string DocumentMemo { get; set; }
        int JurnalEntrySeries { get; set; }
        int GeExitSeries { get; set; }
        DateTime DocDate { get; set; }
        DateTime TaxDate { get; set; }
        bool DoAction(out object result);
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt
{
    public interface ICreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt
    {
        int PickReceiptID { get; set; }
        string JurnalMemo { get; set; }
        string DocumentMemo { get; set; }
        int JurnalEntrySeries { get; set; }
        int GenEntrySeries { get; set; }
        int BackFlushEntrySeries { get; set; }
        int BackFlushExitSeries { get; set; }
        DateTime DocDate { get; set; }
        DateTime TaxDate { get; set; }
        bool DoAction(out object result);
    }
}

namespace CylaLia.ProcessForce.API.Actions.CreateDeliveryFromPickOrder
{
    public interface ICreateDeliveryFromPickOrder
    {
        int PickOrderID { get; set; }
        DateTime DocDate { get; set; }
        DateTime TaxDate { get; set; }
        string DocumentMemo { get; set; }
        int DocumentSeries { get; set; }
        /// <summary>The result is a Dictionary&lt;string, ResultData&gt;: per delivery made, whether it was added and why not.</summary>
        bool DoAction(out object result);
    }

    public class ResultData
    {
        public bool WasDocumentAdded { get; set; }
        public string FailureReason { get; set; }
    }
}

namespace CylaLia.ProcessForce.API.Actions
{
    /// <summary>A document cannot be posted directly: the company's approval procedures apply to it.</summary>
    public class AprovalProceduresEnabledException : Exception
    {
        public AprovalProceduresEnabledException(string message) : base(message) { }
    }

    /// <summary>The company uses settlement accounts, but their settings are not complete.</summary>
    public class SettlementAccountEnabledButNotFullyConfiguredException : Exception
    {
        public SettlementAccountEnabledButNotFullyConfiguredException(string message) : base(message) { }
    }
}
