/*
 * Carries the shortage view's option flags as plain auto-properties with no change notification,
 * so a bound view is not told when one is set. In the shown code,
 * ShortageDetailLine.BuildDetailsLists reads IncludeObsoleteDocuments for two things: to split
 * documents by the company date, and to set the starting balance flag of obsolete rows.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.Gantt.UI.Base;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    public class ShortageConfiguration 
    { 
        public bool OnlyItemsWithShortageTracking { get; set; }
        public bool IncludeObsoleteDocuments { get; set; }
        public bool OnlyForShortageSourceWarehouse { get; set; }

        public bool IncludePurchaseRequests { get; set; }
        public bool IncludePurchaseQuotations { get; set; }
	    public bool IncludePurchaseOrders { get; set; }
	    public bool IncludeBlanketPurchaseAgreements { get; set; }
		public bool IncludeSalesQuotations { get; set; }
	    public bool IncludeSalesOrders { get; set; }
	    public bool IncludeBlanketSalesAgreeements { get; set; }
	    public bool IncludeManufacturingOrders { get; set; }
	    public bool IncludeStockTransferRequests { get; set; }
	    public bool IncludeRecurringORderTransactions { get; set; }
	    public bool IncludeReserveInvoices { get; set; }
	    public bool IncludeMaintananceOrder { get; set; }
    }
}
