// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>Gives the grid column a golden arrow to the object type named.</summary>
        public static void AddYellowArrowToGrid(Grid grid, string columnUID, string linkedObjectType)
        {
            ((EditTextColumn)grid.Columns.Item(columnUID)).LinkedObjectType = linkedObjectType;
        }
    }
}
