/*
 * Copies each item's ItemName from OITM into U_ItemName of @DORBEFEN_OQCT rows that have none yet,
 * matching U_ItemCode to ItemCode.
 */
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.85140)]
    class SetItemNameToDORBEFEN_OQCTFromOITM : SetupCustomAction
    {
        /// <summary>
        /// Because of the inner join, rows with no matching item code in OITM keep a null name.
        /// Rows that already have a name, even an empty one, are left unchanged.
        /// </summary>
        private const string UpdateSQL = @"update t0 set t0.U_ItemName=t1.ItemName 
from [@DORBEFEN_OQCT] t0 inner join [OITM] t1 on t0.U_ItemCode= t1.ItemCode where t0.U_ItemName is null";
        private const string UpdateHANA = @"update t0 set t0.""U_ItemName""=t1.""ItemName"" 
from ""@DORBEFEN_OQCT"" t0 inner join ""OITM"" t1 on t0.""U_ItemCode""= t1.""ItemCode"" where t0.""U_ItemName"" is null";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            // UpdateHANA is the same statement with double-quoted identifiers instead of brackets.
            var sql = ConnectionHolder.DbType == DatabaseType.SAPHANA ? UpdateHANA : UpdateSQL;
            // The recordset is released after the query, and query errors propagate.
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                rs.DoQuery(sql);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
