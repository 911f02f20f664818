// The ids of the substitutes menu entries and the line right-clicked on each form, which the initializer's
// static constructor sets and its menu handler reads.

using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    partial class BillOfMaterialsContextMenuInitializer
    {
        internal static string SubstitutesSubMenuId;
        internal static string EditSubstitutesMenuId;
        internal static string SubstitutesReportMenuId;

        /// <summary>By form UID: the matrix and the zero-based line of the last right click on a line with a substitute.</summary>
        internal static Dictionary<string, Tuple<string, int>> SubstitutesRowNumbers;
    }
}
