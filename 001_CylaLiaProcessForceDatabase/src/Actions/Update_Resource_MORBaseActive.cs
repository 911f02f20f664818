/*
 * On SQL Server, fills the machine-link and base-line columns of manufacturing-order resource
 * lines; on SAP HANA it returns an empty Result immediately. The three updates run in a fixed
 * order through one recordset, which is released in finally even if a query throws.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    class Update_Resource_MORBaseActive : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            if (ConnectionHolder.DbType == DatabaseType.SAP_HANA) return new Result();
            // Self-join: a line whose U_MachineCode matches another line's U_RscCode in the same
            // document and routing operation takes that line's U_LineNum. It must run before
            // Query2, because Query2 replaces with 0 the nulls this query selects on.
            string Query1 = @"update t1 set t1.U_MachineLineNUm=t0.U_lineNum from [@DORBEFEN_MOR16] t0 inner join [@DORBEFEN_MOR16] t1 on t0.docentry=t1.docentry and t0.U_RscCode=t1.U_MachineCode and t1.U_RtgOprCode=t0.U_RtgOprCode where t1.U_MachineLineNUm is null";
            string Query2 = @"update [@DORBEFEN_MOR16] set U_MachineLineNUm=0 where isnull(U_MachineLineNUm,0)=0";
            // Null base resource lines become 0; non-zero values are kept.
            string Query3 = @"update [@DORBEFEN_MOR16] set U_BaseRscLine=0 where isnull(U_BaseRscLine,0)=0";

            SAPbobsCOM.Recordset recordset = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                recordset.DoQuery(Query1);
                recordset.DoQuery(Query2);
                recordset.DoQuery(Query3);
                return new Result();
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }
    }
}
