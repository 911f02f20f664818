// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the data
// source row of a matrix row, as the sales order's right-click reads a line's values.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static class MatrixAndGridTool
    {
        /// <summary>
        /// The 0-based data source row shown in the 1-based matrix row. The client keeps them in step
        /// unless the user sorts the matrix, which this client does not do.
        /// </summary>
        public static int GetOriginalDbatasourceRowNr(Matrix matrix, int row)
        {
            return row - 1;
        }
    }
}
