using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors
{
    /// <summary>An item's preferred vendors (UDO DORBEFEN_OPVR, header DORBEFEN_OPVR, lines DORBEFEN_PVR1).</summary>
    public partial interface IPreferredVendors : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ItemCode { get; set; }
        IPreferredVendorsRows Rows { get; }

        /// <summary>The vendor code of the line marked as default; empty when no line is.</summary>
        string GetDefaultVendorCode();

        /// <summary>Marks the line at the 0-based position as the default vendor and every other line as not.</summary>
        void SetDefaultVendor(int row);
    }
}
