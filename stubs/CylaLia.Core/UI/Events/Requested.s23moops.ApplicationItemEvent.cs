// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the item
// handlers' look-ups of a form's item, a matrix cell and a matrix's selected row.
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.Core.UI.Events
{
    public abstract partial class ApplicationItemEvent
    {
        /// <summary>The item of the open form.</summary>
        protected Item GetItem(string formUID, string itemUID)
        {
            return application.Forms.Item(formUID).Items.Item(itemUID);
        }

        /// <summary>The cell's control in the matrix (rows counted from 1).</summary>
        protected object GetMatrixCell(Matrix matrix, string columnUID, int row)
        {
            return matrix.Columns.Item(columnUID).Cells.Item(row).Specific;
        }

        /// <summary>The first selected row of the form's matrix (counted from 1), or -1 when none is.</summary>
        protected int GetSelectedRow(Form form, string matrixUID)
        {
            return UITools.GetSelectedRow(form, matrixUID);
        }
    }
}
