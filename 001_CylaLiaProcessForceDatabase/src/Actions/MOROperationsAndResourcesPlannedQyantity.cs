/*
 * Recomputes planned quantities on manufacturing order rows with four SQL updates. Each update has
 * one text for MSSQL and one for HANA, picked by ConnectionHolder.DbType. The first update sets
 * U_Result on @DORBEFEN_MOR12 operation rows. The next two read that U_Result to fill U_PlannedQty
 * on @DORBEFEN_MOR16 resource rows, split by U_RscType. The last sets zero on rows named in some
 * row's U_BaseRscLine. All four run on one Recordset in that order.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4403,false)]
    public class MOROperationsAndResourcesPlannedQyantity : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string updateOperations;
            string updateMachin;
            string updateLabor;
            string updateOtherReso;
            // Only MSSQL and HANA have statement text. Any other database type returns an empty
            // Result before a recordset is created, so nothing is changed.
            switch (ConnectionHolder.DbType)
            {
                case CylaLia.Core.Connection.DatabaseType.MSSQL:
                    {
                        // U_Result is the first non-null of the linked line's U_Result times
                        // U_Ratio, tried as PH, CP, SC, then IT. If all are null it falls back to
                        // U_Quantity when U_IgnoreYield is 'Y', otherwise U_TotalQty. Only
                        // @DORBEFEN_MOR14 rows with U_InTimeCalc 'Y' and matching routing and
                        // operation codes are joined, and U_ItemType picks which line table
                        // matches U_BaseLine. Example: type 'CP', cp.U_Result 10 and U_Ratio 0.5
                        // give 5; with no matching MOR14 row U_Ratio is null, every product is
                        // null, and the order quantity is used.
                        updateOperations = @"update t1 
	set t1.""U_Result""=
		isnull(ph.""U_Result"" *  t2.""U_Ratio"",
			isnull(cp.""U_Result"" * t2.""U_Ratio"",
				isnull(sc.""U_Result""* t2.""U_Ratio"",
					isnull( it.""U_Result"" *  t2.""U_Ratio"",
																			case t1. ""U_IgnoreYield""
																		when 'Y' then
																		 t0.""U_Quantity""
																		 else
																		 t0.""U_TotalQty""
																		 end
																		 ))))
from ""@DORBEFEN_OMOR"" t0
inner join ""@DORBEFEN_MOR12"" t1 on t0.""DocEntry""=t1.""DocEntry""
left outer join ""@DORBEFEN_MOR14"" t2 on t0.""DocEntry""=t2.""DocEntry"" and t1.""U_RtgOprCode""=t2.""U_RtgOprCode""and t1.""U_OprCode""=t2.""U_OprCode"" and t2.""U_InTimeCalc""='Y'
left outer join ""@DORBEFEN_MOR3"" it on t0.""DocEntry""=it.""DocEntry"" and t2.""U_BaseLine""=it.""U_LineNum"" and t2.""U_ItemType""='IT'
left outer join ""@DORBEFEN_MOR4"" sc on t0.""DocEntry""=sc.""DocEntry"" and t2.""U_BaseLine""=sc.""U_LineNum"" and t2.""U_ItemType""='SC'
left outer join ""@DORBEFEN_MOR1"" cp on t0.""DocEntry""=cp.""DocEntry"" and t2.""U_BaseLine""=cp.""U_LineNum"" and t2.""U_ItemType""='CP'
left outer join ""@DORBEFEN_MOR2"" ph on t0.""DocEntry""=ph.""DocEntry"" and t2.""U_BaseLine""=ph.""U_LineNum"" and t2.""U_ItemType""='PH'";

                        // Non-labor rows get the operation's U_Result divided by the count of 'M'
                        // or 'S' rows with U_BaseRscLine 0 in the same document and routing
                        // operation. Example: U_Result 100 with two such rows gives 50 to each
                        // matched row.
                        updateMachin = @"update t0
set t0.""U_PlannedQty""=t1.""U_Result"" /
    (select count(*)
     from ""@DORBEFEN_MOR16""
     where ""DocEntry""=t1.""DocEntry"" and ""U_RtgOprCode""=t1.""U_RtgOprCode"" and ""U_RscType"" in ('M','S')  and  ""U_BaseRscLine""=0)
from ""@DORBEFEN_MOR16"" t0
inner join ""@DORBEFEN_MOR12"" t1 on t0.""DocEntry""=t1.""DocEntry"" and t1.""U_RtgOprCode""=t0.""U_RtgOprCode""and t1.""U_OprCode""=t0.""U_OprCode"" where t0.""U_RscType""<>'L'
";
                        // Labor rows take the operation's U_Result whole, with no division.
                        updateLabor = @"update t0
set t0.""U_PlannedQty""=t1.""U_Result""
from ""@DORBEFEN_MOR16"" t0
inner join ""@DORBEFEN_MOR12"" t1 on t0.""DocEntry""=t1.""DocEntry"" and t1.""U_RtgOprCode""=t0.""U_RtgOprCode""and t1.""U_OprCode""=t0.""U_OprCode"" where t0.""U_RscType""='L'
";
                        // A self-join within the document sets 0 on each row whose U_LineNum
                        // equals some row's U_BaseRscLine. It must run last, or the two updates
                        // above would overwrite those zeros.
                        updateOtherReso = @"update t0 
set t0.""U_PlannedQty""=0
from ""@DORBEFEN_MOR16"" t0
inner join ""@DORBEFEN_MOR16"" t1 on t0.""DocEntry""=t1.""DocEntry"" and  t0.""U_LineNum""=t1.""U_BaseRscLine""";

                        break;
                    }
                case CylaLia.Core.Connection.DatabaseType.HANA:
                    {
                        // Same logic as the MSSQL text, using ifnull and the HANA UPDATE form that
                        // names the target table directly.
                        updateOperations = @"update ""@DORBEFEN_MOR12"" t1 set ""U_Result""=
 ifnull(ph.""U_Result"" *  t2.""U_Ratio"",ifnull(cp.""U_Result"" * t2.""U_Ratio"",ifnull(sc.""U_Result""* t2.""U_Ratio"",ifnull( it.""U_Result"" *  t2.""U_Ratio"",
case t1. ""U_IgnoreYield"" 
when 'Y' then 
 t0.""U_Quantity""
 else
 t0.""U_TotalQty""
 end
 )))) 
from ""@DORBEFEN_OMOR"" t0
inner join ""@DORBEFEN_MOR12"" t1 on t0.""DocEntry""=t1.""DocEntry""
left outer join ""@DORBEFEN_MOR14"" t2 on t0.""DocEntry""=t2.""DocEntry"" and t1.""U_RtgOprCode""=t2.""U_RtgOprCode""and t1.""U_OprCode""=t2.""U_OprCode"" and t2.""U_InTimeCalc""='Y'
left outer join ""@DORBEFEN_MOR3"" it on t0.""DocEntry""=it.""DocEntry"" and t2.""U_BaseLine""=it.""U_LineNum"" and t2.""U_ItemType""='IT'
left outer join ""@DORBEFEN_MOR4"" sc on t0.""DocEntry""=sc.""DocEntry"" and t2.""U_BaseLine""=sc.""U_LineNum"" and t2.""U_ItemType""='SC'
left outer join ""@DORBEFEN_MOR1"" cp on t0.""DocEntry""=cp.""DocEntry"" and t2.""U_BaseLine""=cp.""U_LineNum"" and t2.""U_ItemType""='CP'
left outer join ""@DORBEFEN_MOR2"" ph on t0.""DocEntry""=ph.""DocEntry"" and t2.""U_BaseLine""=ph.""U_LineNum"" and t2.""U_ItemType""='PH'";

                        updateMachin = @"update ""@DORBEFEN_MOR16"" t0
set ""U_PlannedQty"" = t1.""U_Result"" / (select count(*)
     from ""@DORBEFEN_MOR16""
     where ""DocEntry"" = t1.""DocEntry"" and ""U_RtgOprCode"" = t1.""U_RtgOprCode"" and ""U_RscType"" in ('M', 'S')  and  ""U_BaseRscLine"" = 0)
from ""@DORBEFEN_MOR16"" t0
inner join ""@DORBEFEN_MOR12"" t1 on t0.""DocEntry"" = t1.""DocEntry"" and t1.""U_RtgOprCode"" = t0.""U_RtgOprCode""and t1.""U_OprCode"" = t0.""U_OprCode"" where t0.""U_RscType"" <> 'L'";
                        updateLabor = @"update ""@DORBEFEN_MOR16"" t0
set ""U_PlannedQty""=t1.""U_Result"" 
from ""@DORBEFEN_MOR16"" t0
inner join ""@DORBEFEN_MOR12"" t1 on t0.""DocEntry""=t1.""DocEntry"" and t1.""U_RtgOprCode""=t0.""U_RtgOprCode""and t1.""U_OprCode""=t0.""U_OprCode"" where t0.""U_RscType""='L'";
                        updateOtherReso = @"update t0 set ""U_PlannedQty""=0
from ""@DORBEFEN_MOR16"" t0
inner join ""@DORBEFEN_MOR16"" t1 on t0.""DocEntry""=t1.""DocEntry"" and  t0.""U_LineNum""=t1.""U_BaseRscLine""
 ";

                        break;
                    }
                default:
                    return new Result();
            }
            // No transaction is opened here, so statements that finished before a failure stay
            // applied.
            var rs=ConnectionHolder.GetCompany(Token).GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                rs.DoQuery(updateOperations);
                rs.DoQuery(updateMachin);
                rs.DoQuery(updateLabor);
                rs.DoQuery(updateOtherReso);
            }
            catch(Exception )
            {
                // The exception is rethrown unchanged, and the finally block still releases the
                // COM recordset.
                throw;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
