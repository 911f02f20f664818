/*
 * Copies InvntryUom from OITM into U_ItemUoM of @DORBEFEN_OQCT rows where it is null, joining on
 * item code. Errors propagate, and the recordset is released in finally.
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
    class SetItemUoMToDORBEFEN_OQCTFromOITM : SetupCustomAction
    {
        /// <summary>
        /// The same double-quoted text is sent whatever the database type, as there is no
        /// per-database branch here.
        /// </summary>
        private const string UpdateUoM =
            @"UPDATE t0
SET t0.""U_ItemUoM""=t1.""InvntryUom"" 
FROM ""@DORBEFEN_OQCT"" t0
INNER JOIN ""OITM"" t1 on t0.""U_ItemCode""= t1.""ItemCode""
WHERE t0.""U_ItemUoM"" IS NULL";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            { 
                rs.DoQuery(UpdateUoM);
                }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
