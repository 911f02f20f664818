// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// moves the items named to the left position given (the add-on's controls on a client screen that
// the client has narrowed).
using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        public static void SetControlsLeftPosition(Items items, List<string> itemIds, int left)
        {
            foreach (string itemId in itemIds)
            {
                items.Item(itemId).Left = left;
            }
        }
    }
}
