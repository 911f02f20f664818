using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ItemDetails.PreferredVendors
{
    /// <summary>The vendor lines of an item's preferred vendors (table DORBEFEN_PVR1); as a collection, the current line.</summary>
    public interface IPreferredVendorsRows : IUDOChildBean, IEnumerable<IPreferredVendorsRows>
    {
        string U_ItemCode { get; set; }
        string U_VendorCode { get; set; }
        YesNoType U_IsDefault { get; set; }
        double U_Percentage { get; set; }
        DateTime U_StartDate { get; set; }
        DateTime U_EndDate { get; set; }
    }
}
