// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a grid column shown with the client's link arrow (yellow arrow) to the object type given.

using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class GridExtensions
    {
        public static void AddYellowArrowToGrid(this Grid grid, string columnUid, string linkedObjectType)
        {
            var column = grid.Columns.Item(columnUid) as EditTextColumn;
            if (column != null)
            {
                column.LinkedObjectType = linkedObjectType;
            }
        }
    }
}
