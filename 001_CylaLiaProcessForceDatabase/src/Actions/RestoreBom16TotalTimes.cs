/*
 * Fills in missing run, setup, queue and stock totals on "@DORBEFEN_BOM16" resource rows as part
 * of setup, picking MS SQL or HANA statement text from the connection's database type. The first
 * statement computes totals for every row except type 'T', using the row's own times and rate
 * codes, the batch size from "@DORBEFEN_OBOM" and a count of default resources in the same
 * operation. The second statement fills 'T' rows by copying totals from an 'M' row of the same
 * operation. The two must run in that order, because the second copies values the first has just
 * written.
 */
namespace CylaLia.ProcessForce.Database.Actions
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Setup.Actions;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.ProgressBars;
    using CylaLia.ProcessForce.API;
    using CylaLia.Core.DI;
    using CylaLia.Core.Connection;
  
    [ExecuteInstallAction(3.2026)]
    class RestoreBom16TotalTimes : SetupCustomAction
    {
        private const string sqlQuery1 =@"update t0 
set ""U_RunTotal"" =case when t0.""U_HasCycles""='N'
then
case  t0.""U_RunRate"" when'FH'
then
 isnull(t0.""U_RunTime"",0)*3600
 when 'FM' then
 isnull(t0.""U_RunTime"",0)*60
 when 'FS' then
 isnull(t0.""U_RunTime"",0)
 when 'SPP' then
 isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1)* isnull(t0.""U_RunTime"",0)
 when 'MPP' then
 isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1)* isnull(t0.""U_RunTime"",0)*60
 when 'HPP' then
 isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1)* isnull(t0.""U_RunTime"",0)*3600
 when 'PPH' then
 (case when isnull(t0.""U_RunTime"",0)=0 then 0
 else
 (isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1)/ isnull(t0.""U_RunTime"",0))*3600
 end)
  
 when 'PPM' then
 (case when isnull(t0.""U_RunTime"",0)=0 then 0
 else
 (isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1)/ isnull(t0.""U_RunTime"",0))*60
 end)
  when 'PPS' then
 (case when isnull(t0.""U_RunTime"",0)=0 then 0
 else
 (isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1)/ isnull(t0.""U_RunTime"",0)) 
 end)
 
  
 else
   isnull(t0.""U_RunTime"",0)
end
 
else -- cyclecap
case  t0.""U_RunRate"" when'FH'
then
 CEILING((isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1) )/isnull(t0.""U_CycleCap"",1))* isnull(t0.""U_RunTime"",0)*3600
 when 'FM' then
 CEILING((isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1) )/isnull(t0.""U_CycleCap"",1))* isnull(t0.""U_RunTime"",0)*60
 when 'FS' then
 CEILING((isnull(t1.""U_BatchSize"",0)/isnull(t2.""Cnt"",1) )/isnull(t0.""U_CycleCap"",1))* isnull(t0.""U_RunTime"",0)
 else 0
 end

end

,""U_SetupTotal""=
case  t0.""U_SetupRate"" when'FH'
then
 isnull(t0.""U_SetupTime"",0)*3600
 when 'FM' then
 isnull(t0.""U_SetupTime"",0)*60
 else
 isnull(t0.""U_SetupTime"",0)
 end ,
""U_QueueTotal""=
case  t0.""U_QueueRate"" when'FH'
then
 isnull(t0.""U_QueueTime"",0)*3600
 when 'FM' then
 isnull(t0.""U_QueueTime"",0)*60
 else
 isnull(t0.""U_QueueTime"",0)
 end ,
 ""U_StockTotal""=
case  t0.""U_StockRate"" when'FH'
then
 isnull(t0.""U_StockTime"",0)*3600
 when 'FM' then
 isnull(t0.""U_StockTime"",0)*60
 else
 isnull(t0.""U_StockTime"",0)
 end
 from ""@DORBEFEN_BOM16""  t0
 inner join ""@DORBEFEN_BOM12"" opr on opr.""Code"" = t0.""Code"" and opr.""U_RtgCode""=t0.""U_RtgCode""and opr.""U_OprCode""=t0.""U_OprCode""and opr.""U_RtgOprCode""=t0.""U_RtgOprCode"" 
 inner join ""@DORBEFEN_OBOM"" t1 on t0.""Code""=t1.""Code""
   left outer join (
      select ""Code"",""U_RtgCode"" ,""U_OprCode"",""U_RtgOprCode"", count(*) ""Cnt"" 
      from ""@DORBEFEN_BOM16"" where ""U_RscType"" not in ('L','T') and   ""U_IsDefault""='Y'
  group by 
    ""Code"",""U_RtgCode"" ,""U_OprCode"",""U_RtgOprCode""
  ) t2 on t2.""Code"" = t0.""Code"" and t2.""U_RtgCode""=t0.""U_RtgCode""and t2.""U_OprCode""=t0.""U_OprCode""and t2.""U_RtgOprCode""=t0.""U_RtgOprCode"" and t0.""U_RscType""<>'L'
  where t0.""U_RscType""<>'T'
and (
t0.""U_RunTotal"" is null or
t0.""U_SetupTotal"" is null or
t0.""U_QueueTotal"" is null or
t0.""U_StockTotal"" is null
)
";

        /// <summary>
        /// Updates only 'T' rows with a null total, again overwriting all four. Each total is taken
        /// from the 'M' row in the same operation whose U_RscCode equals the row's U_MachineCode.
        /// If there is no such row, or its total is null, it falls back to the first 'M' row of the
        /// operation ordered by U_IsDefault descending, so 'Y' comes before 'N'. If the operation
        /// has no 'M' row at all, the totals stay null.
        /// </summary>
        private const string sqlQuery2 = @"
update t0 set  
""U_RunTotal""=
 isnull(t1.""U_RunTotal"",
 (select TOP 1 ""U_RunTotal"" from ""@DORBEFEN_BOM16"" where ""U_RscType""='M' and ""Code""=t0.""Code"" 
 and ""U_RtgCode""=t0.""U_RtgCode""and  ""U_OprCode""=t0.""U_OprCode""and ""U_RtgOprCode""=t0.""U_RtgOprCode"" order by ""U_IsDefault"" desc
 )),
 ""U_SetupTotal""=
isnull(t1.""U_SetupTotal"",
 (select TOP 1 ""U_SetupTotal"" from ""@DORBEFEN_BOM16"" where ""U_RscType""='M' and ""Code""=t0.""Code"" 
 and ""U_RtgCode""=t0.""U_RtgCode""and  ""U_OprCode""=t0.""U_OprCode""and ""U_RtgOprCode""=t0.""U_RtgOprCode"" order by ""U_IsDefault"" desc
 )),
 ""U_QueueTotal""=
 isnull(t1.""U_QueueTotal"",
 (select TOP 1 ""U_QueueTotal"" from ""@DORBEFEN_BOM16"" where ""U_RscType""='M' and ""Code""=t0.""Code"" 
 and ""U_RtgCode""=t0.""U_RtgCode""and  ""U_OprCode""=t0.""U_OprCode""and ""U_RtgOprCode""=t0.""U_RtgOprCode"" order by ""U_IsDefault"" desc
 )),
 ""U_StockTotal""=
 isnull(t1.""U_StockTotal"",
 (select TOP 1 ""U_StockTotal"" from ""@DORBEFEN_BOM16"" where ""U_RscType""='M' and ""Code""=t0.""Code"" 
 and ""U_RtgCode""=t0.""U_RtgCode""and  ""U_OprCode""=t0.""U_OprCode""and ""U_RtgOprCode""=t0.""U_RtgOprCode"" order by ""U_IsDefault"" desc
 )) 
  
  from ""@DORBEFEN_BOM16""  t0
  left outer join ""@DORBEFEN_BOM16"" t1 on t0.""Code""=t1.""Code""
                      and t1.""U_RtgCode""=t0.""U_RtgCode""and t1.""U_OprCode""=t0.""U_OprCode""and t1.""U_RtgOprCode""=t0.""U_RtgOprCode""
                      and t1.""U_RscType""='M' and t0.""U_MachineCode""=t1.""U_RscCode""


  where t0.""U_RscType""='T'
and (
t0.""U_RunTotal"" is null or
t0.""U_SetupTotal"" is null or
t0.""U_QueueTotal"" is null or
t0.""U_StockTotal"" is null
)
";
        /// <summary>
        /// Same computation as sqlQuery1, with ifnull in place of isnull for HANA.
        /// </summary>
        private const string hanaQuery1 = @"
update  t0 
set ""U_RunTotal"" =
case when t0.""U_HasCycles""='N'
then
case  t0.""U_RunRate"" when'FH'
then
 ifnull(t0.""U_RunTime"",0)*3600
 when 'FM' then
 ifnull(t0.""U_RunTime"",0)*60
 when 'FS' then
 ifnull(t0.""U_RunTime"",0)
 when 'SPP' then
 ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1)* ifnull(t0.""U_RunTime"",0)
 when 'MPP' then
 ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1)* ifnull(t0.""U_RunTime"",0)*60
 when 'HPP' then
 ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1)* ifnull(t0.""U_RunTime"",0)*3600
 when 'PPH' then
 (case when ifnull(t0.""U_RunTime"",0)=0 then 0
 else
 (ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1)/ ifnull(t0.""U_RunTime"",0))*3600
 end)
  
 when 'PPM' then
 (case when ifnull(t0.""U_RunTime"",0)=0 then 0
 else
 (ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1)/ ifnull(t0.""U_RunTime"",0))*60
 end)
  when 'PPS' then
 (case when ifnull(t0.""U_RunTime"",0)=0 then 0
 else
 (ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1)/ ifnull(t0.""U_RunTime"",0)) 
 end)
 
  
 else
   ifnull(t0.""U_RunTime"",0)
end
 
else -- cyclecap
case  t0.""U_RunRate"" when'FH'
then
 CEILING((ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1) )/ifnull(t0.""U_CycleCap"",1))* ifnull(t0.""U_RunTime"",0)*3600
 when 'FM' then
 CEILING((ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1) )/ifnull(t0.""U_CycleCap"",1))* ifnull(t0.""U_RunTime"",0)*60
 when 'FS' then
 CEILING((ifnull(t1.""U_BatchSize"",0)/ifnull(t2.""Cnt"",1) )/ifnull(t0.""U_CycleCap"",1))* ifnull(t0.""U_RunTime"",0)
 else 0
 end

end

,""U_SetupTotal""=
case  t0.""U_SetupRate"" when'FH'
then
 ifnull(t0.""U_SetupTime"",0)*3600
 when 'FM' then
 ifnull(t0.""U_SetupTime"",0)*60
 else
 ifnull(t0.""U_SetupTime"",0)
 end ,
""U_QueueTotal""=
case  t0.""U_QueueRate"" when'FH'
then
 ifnull(t0.""U_QueueTime"",0)*3600
 when 'FM' then
 ifnull(t0.""U_QueueTime"",0)*60
 else
 ifnull(t0.""U_QueueTime"",0)
 end ,
 ""U_StockTotal""=
case  t0.""U_StockRate"" when'FH'
then
 ifnull(t0.""U_StockTime"",0)*3600
 when 'FM' then
 ifnull(t0.""U_StockTime"",0)*60
 else
 ifnull(t0.""U_StockTime"",0)
 end
 from ""@DORBEFEN_BOM16""  t0
 inner join ""@DORBEFEN_BOM12"" opr on opr.""Code"" = t0.""Code"" and opr.""U_RtgCode""=t0.""U_RtgCode""and opr.""U_OprCode""=t0.""U_OprCode""and opr.""U_RtgOprCode""=t0.""U_RtgOprCode"" 
 inner join ""@DORBEFEN_OBOM"" t1 on t0.""Code""=t1.""Code""
   left outer join (
      select ""Code"",""U_RtgCode"" ,""U_OprCode"",""U_RtgOprCode"", count(*) ""Cnt"" 
      from ""@DORBEFEN_BOM16"" where ""U_RscType"" not in ('L','T') and   ""U_IsDefault""='Y'
  group by 
    ""Code"",""U_RtgCode"" ,""U_OprCode"",""U_RtgOprCode""
  ) t2 on t2.""Code"" = t0.""Code"" and t2.""U_RtgCode""=t0.""U_RtgCode""and t2.""U_OprCode""=t0.""U_OprCode""and t2.""U_RtgOprCode""=t0.""U_RtgOprCode"" and t0.""U_RscType""<>'L'
  where t0.""U_RscType""<>'T'
and (
t0.""U_RunTotal"" is null or
t0.""U_SetupTotal"" is null or
t0.""U_QueueTotal"" is null or
t0.""U_StockTotal"" is null
)
";

        /// <summary>
        /// HANA form of sqlQuery2, where FIRST_VALUE ordered by U_IsDefault descending picks the
        /// fallback 'M' row that TOP 1 picks on MS SQL.
        /// </summary>
        private const string hanaQuery2 = @"

update t0 set  
""U_RunTotal""=
 ifnull(t1.""U_RunTotal"",
 (select FIRST_VALUE (""U_RunTotal"" ORDER BY  ""U_IsDefault"" desc)  from ""@DORBEFEN_BOM16"" 
 where ""U_RscType""='M' and ""Code""=t0.""Code"" 
 and ""U_RtgCode""=t0.""U_RtgCode""and  ""U_OprCode""=t0.""U_OprCode""and ""U_RtgOprCode""=t0.""U_RtgOprCode""   
 )),
""U_SetupTotal""=
ifnull(t1.""U_SetupTotal"",
 (select FIRST_VALUE (""U_SetupTotal"" ORDER BY  ""U_IsDefault"" desc) from ""@DORBEFEN_BOM16"" where ""U_RscType""='M' and ""Code""=t0.""Code"" 
 and ""U_RtgCode""=t0.""U_RtgCode""and  ""U_OprCode""=t0.""U_OprCode""and ""U_RtgOprCode""=t0.""U_RtgOprCode""  
 )),
 ""U_QueueTotal""=
 ifnull(t1.""U_QueueTotal"",
 (select FIRST_VALUE (""U_QueueTotal"" ORDER BY  ""U_IsDefault"" desc) from ""@DORBEFEN_BOM16"" where ""U_RscType""='M' and ""Code""=t0.""Code"" 
 and ""U_RtgCode""=t0.""U_RtgCode""and  ""U_OprCode""=t0.""U_OprCode""and ""U_RtgOprCode""=t0.""U_RtgOprCode""  
 )),
 ""U_StockTotal""=
 ifnull(t1.""U_StockTotal"",
 (select FIRST_VALUE (""U_StockTotal"" ORDER BY  ""U_IsDefault"" desc) from ""@DORBEFEN_BOM16"" where ""U_RscType""='M' and ""Code""=t0.""Code"" 
 and ""U_RtgCode""=t0.""U_RtgCode""and  ""U_OprCode""=t0.""U_OprCode""and ""U_RtgOprCode""=t0.""U_RtgOprCode""  
 )) 
   from ""@DORBEFEN_BOM16""  t0
  left outer join ""@DORBEFEN_BOM16"" t1 on t0.""Code""=t1.""Code""
                      and t1.""U_RtgCode""=t0.""U_RtgCode""and t1.""U_OprCode""=t0.""U_OprCode""and t1.""U_RtgOprCode""=t0.""U_RtgOprCode""
                      and t1.""U_RscType""='M' and t0.""U_MachineCode""=t1.""U_RscCode""


  where t0.""U_RscType""='T'
and (
t0.""U_RunTotal"" is null or
t0.""U_SetupTotal"" is null or
t0.""U_QueueTotal"" is null or
t0.""U_StockTotal"" is null
)
 ";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            string query1 = string.Empty;
            string query2 = string.Empty;
            // The database type selects which pair of statements runs.
            switch (ConnectionHolder.DbType)
            {
                case CylaLia.Core.Connection.DatabaseType.MsSql:
                    query1 = sqlQuery1;
                    query2 = sqlQuery2;
                    break;
                case CylaLia.Core.Connection.DatabaseType.Hana:
                    query1 = hanaQuery1;
                    query2 = hanaQuery2;
                    break;

                // Any other database type runs neither statement and reports an empty result.
                default:
                    return new Result();
            }

            // One QueryManager executes both statements in sequence, with CommandText swapped
            // between calls.
            var qm = new QueryManager();
            qm.CommandText = query1;
            using (qm.Execute())
            {
                // The second statement is assigned while the first result is still open and runs
                // only at the next Execute. This keeps the 'M' totals written by query1 in place
                // before query2 reads them.
                qm.CommandText = query2;
            }
            // The result of the second update is disposed when the block exits, after the empty
            // Result is returned.
            using (qm.Execute())
            {

                return new Result();
            }


        }
    }
}
