// The product's API (CylaLia.ProcessForce.API), written from its callers in this repo: the sales order's
// right-click handler (004 SalesOrderContextMenuEventHandler.2), which makes orders for the document's lines.

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        string U_Project { get; set; }

        /// <summary>Set by a caller that has the order's times worked out anew when it is scheduled (nothing reads it yet).</summary>
        bool RecalculateManufacturingTimes { get; set; }

        void RecalcFormulas();
    }

    public partial class ManufacturingOrder
    {
        public string U_Project { get { return Get<string>(); } set { Set(value); } }

        public bool RecalculateManufacturingTimes { get; set; }
    }
}
