// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>The number of rows of the form's matrix given (its caller tests a clicked row against it:
        /// a row past it, as the new empty row, has no line behind it).</summary>
        public static int GetMatrixColCount(Form form, string matrixUid)
        {
            return ((Matrix)form.Items.Item(matrixUid).Specific).RowCount;
        }
    }
}
