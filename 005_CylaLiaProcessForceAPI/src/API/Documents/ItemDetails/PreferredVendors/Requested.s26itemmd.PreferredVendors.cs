using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors
{
    public partial interface IPreferredVendors
    {
        /// <summary>Marks the lines of the vendor as default and every other vendor line as not (an empty line stays empty).</summary>
        void SetDefaultVendor(string vendorCode);

        /// <summary>
        /// Whether a save checks the percentages of the vendors' periods. The item master data
        /// screen turns it off for the save that appends its preferred vendor; no file gives the
        /// check itself, so no save makes one (see the README).
        /// </summary>
        bool ValidatePeriodsPercentage { get; set; }
    }

    public partial class PreferredVendors
    {
        public bool ValidatePeriodsPercentage { get; set; } = true;

        public void SetDefaultVendor(string vendorCode)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                rows.SetCurrentLine(i);
                if (!rows.IsFilled)
                {
                    continue;
                }
                rows.U_IsDefault = rows.U_VendorCode == vendorCode ? YesNoType.Yes : YesNoType.No;
            }
        }
    }
}
