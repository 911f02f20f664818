using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrder
{
    partial class PickOrderForm
    {
        /// <summary>The pick order forms (their UIDs) whose first switch to add mode is still to come (the initializer has numbered them already).</summary>
        internal static Dictionary<string, bool> FirstSwitchOfAddModeState = new Dictionary<string, bool>();

        /// <summary>The required items row (1-based) that the context menu was opened on; -1 when none.</summary>
        internal static int RequiredItemsRowNo = -1;
    }
}
