// Replacement of the maker's framework (CylaLia.Core), written from its callers: the operation screen
// empties its grids' data tables before it reads the operation back from the form.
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
    }
}
