/*
 * Decides whether an item-code and revision pair matches the filter's item code and the revision
 * currently held in xbw.bomUDO.Items.U_Revision, ignoring case under invariant culture.
 */
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.Utility;
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.Utils;
using CylaLia.ProcessForce.UI.FormEntities.BillOfMaterials;
using CylaLia.ProcessForce.UI.MenuItems.BillOfMaterials;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        private sealed partial class RevisionFilter
        {
            /// <summary>
            /// Item1 is compared with itemCode and Item2 with the current revision; it returns true
            /// only when both match.
            /// </summary>
            internal bool IsMatch(Tuple<string, string> p)
            {
                // The non-short-circuit & evaluates both Equals calls every time, so a null Item1
                // or Item2 throws.
                return p.Item1.Equals(itemCode, StringComparison.InvariantCultureIgnoreCase) & p.Item2.Equals(xbw.bomUDO.Items.U_Revision, StringComparison.InvariantCultureIgnoreCase);
            }
        }
    } // End of Class Event Handler
}
