/*
 * Fills the next routing operation code on BOM11 routing rows that lack one, using one above the
 * highest operation code in BOM12 for the same Code and routing. The statement is written in SQL
 * Server syntax (bracketed names, UPDATE ... FROM), so on HANA the method returns an empty result
 * without running it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    public class UpdateNextRtgOprCodeOnBomRoutingsTabe : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            if (ConnectionHolder.DbType == DatabaseType.HANA)
                return new Result();

            Result result = new Result();

            Recordset recSet = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                // Only rows whose NextRtgOprCode is null are updated, so filled values survive a
                // rerun; operation codes 10, 20 and 30 give 31.
                recSet.DoQuery(@"
                update t0 set t0.U_NextRtgOprCode=t1.[Max] from 
                --select t0.Code,t0.U_RtgCode,t1.* from
                [@DORBEFEN_BOM11] t0 
                inner join (
                select Code, U_rtgcode,max(U_RtgOprCode)+1 [Max] from [@DORBEFEN_BOM12] wher group by Code,U_RtgCode ) t1 on t0.Code=t1.Code and t1.U_RtgCode=t0.U_RtgCode where t0.U_NextRtgOprCode is null");

                return result;
            }
            catch (System.Exception)
            {
                result.Add(new CylaLia.Core.Exceptions.Error(29000001,"Error while Updateing NextRtgOprCode Hierarchy"));
                result.Register("");
                return result;
            }
            finally
            {
                recSet.ReleaseComObject();
            }
        }
    }
}
