// Replacement of the maker's framework (CylaLia.Core), written from its callers: the operation screen
// empties its grids' data tables before it reads the operation back from the form; the bill of materials
// screen lets the arrow keys move between the cells of its matrices.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>Removes every row of each data table of the form.</summary>
        public static void ClearDataTables(Form form)
        {
            foreach (DataTable table in form.DataSources.DataTables)
            {
                table.Rows.Clear();
            }
        }

        /// <summary>Lets the arrow keys move the focus between the cells of each matrix named.</summary>
        public static void SetKeyMoveToMatrix(Form form, params string[] matrixUIDs)
        {
            foreach (string matrixUID in matrixUIDs)
            {
                ((Matrix)form.Items.Item(matrixUID).Specific).CommonSetting.EnableArrowKey = true;
            }
        }
    }
}
