/*
 * Copies DfltWH from OITM into U_WhsCode of @DORBEFEN_TCL3 rows where it is null, matching
 * U_RscCode to ItemCode. Query errors propagate, and the recordset is released in finally.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    class SetResourceWarehouseToDORBEFEN_TCL3FromOITM : SetupCustomAction
    {
        /// <summary>
        /// Rows with no matching OITM item, or whose item has a null DfltWH, keep a null U_WhsCode.
        /// </summary>
        private const string UpdateWhsCode = @"UPDATE t0
SET t0.""U_WhsCode""=t1.""DfltWH"" 
FROM ""@DORBEFEN_TCL3"" t0
INNER JOIN ""OITM"" t1 on t0.""U_RscCode""= t1.""ItemCode""
WHERE t0.""U_WhsCode"" IS NULL";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            { 
                rs.DoQuery(UpdateWhsCode);
                }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
