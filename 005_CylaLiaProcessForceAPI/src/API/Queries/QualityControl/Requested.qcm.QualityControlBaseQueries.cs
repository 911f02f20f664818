using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    public partial class QualityControlBaseQueries
    {
        /// <summary>
        /// The quality control tests (DocEntry) of the item made for the transaction document (its
        /// DocEntry in U_MnfOrder) of the transaction type; with a serial number's system number
        /// (above 0), the tests of the item that hold that serial number instead. No row when there
        /// is none.
        /// </summary>
        public CTRecordset QCTestExistsForTransactionType(string token, string itemCode, int docEntry, string transType, int serialSysNumber)
        {
            var rs = new CTRecordset(token);
            if (serialSysNumber > 0)
            {
                rs.DoQuery("SELECT T0.\"DocEntry\" FROM \"@DORBEFEN_OQCT\" T0 WHERE T0.\"U_ItemCode\" = @p0 " +
                    "AND EXISTS (SELECT 1 FROM \"@DORBEFEN_QCT3\" T1 WHERE T1.\"DocEntry\" = T0.\"DocEntry\" AND T1.\"U_SysNumber\" = @p1)",
                    itemCode, serialSysNumber);
            }
            else
            {
                rs.DoQuery("SELECT \"DocEntry\" FROM \"@DORBEFEN_OQCT\" WHERE \"U_ItemCode\" = @p0 AND \"U_MnfOrder\" = @p1 AND \"U_TransType\" = @p2",
                    itemCode, docEntry, transType ?? string.Empty);
            }
            return rs;
        }
    }
}
