/*
 * On SQL Server, recalculates resource quantities on manufacturing-order resource lines and the
 * receipted quantity of linked time rows, then fills default values. On SAP HANA it returns an
 * empty Result at once. A temporary scalar function is created, used by the recalculation batch,
 * and then dropped in a finally block, so it does not remain in the schema even when the batch
 * fails. The default-filling updates run only if the recalculation succeeded. All statements share
 * one recordset, which is released at the end.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(1.769, false)]
    public class UpdateResourceQuantiry_ReschedulingRlease : SetupCustomAction
    {
        /// <summary>
        /// Scalar helper used as a divisor guard: it returns 1 for 0 and the input otherwise. For
        /// example, PreventZero(0) = 1 and PreventZero(2.5) = 2.5.
        /// </summary>
        public const string UpdateQuery1 =
            "create function PreventZero(@number numeric(16,9)) returns numeric(16,9)\r\nas begin\r\nif(@number=0)\r\nbegin\r\nreturn 1\r\nend\r\n\r\nelse\r\nbegin\r\nreturn @number\r\nend\r\nreturn 1\r\n\r\nend";

        public const string UpdateQuery2 = "drop function dbo.PreventZero";

        /// <summary>
        /// The first statement covers operations that have at least one 'M' resource line. Each
        /// such line's U_Qty becomes the first non-null PH, SC, CP or IT result linked via MOR14,
        /// else the order's U_Quantity, divided by the count of 'M' lines; for example, 100 with 4
        /// lines gives 25. The next two statements set U_receiptedQty on 'R' rows in OTR1 and ATR1
        /// by run-rate code. PPM with effort 10, 2 resources and run time 30 gives 10*2*30/60 = 10.
        /// MPP with run time 0 divides by 1, and unknown codes give 0.
        /// </summary>
        public const string UpdateQuery =
            "\r\n\r\n \r\nwith cte as (\r\n select Docentry,U_RtgOprCode,U_OprCode,count(*) [ct] from [@DORBEFEN_MOR16] \r\n where U_RscType='M'\r\n group by Docentry,U_RtgOprCode,U_OprCode\r\n )\r\n  \r\n Update  t0 set t0.U_Qty=\r\n isnull(t6.U_Result,Isnull(t5.U_Result,Isnull(t4.U_result,Isnull(t3.U_result,t7.U_Quantity))))/t12.ct\r\nfrom [@DORBEFEN_MOR16] t0\r\ninner join [@DORBEFEN_OMOR] t7 on t0.DocEntry=t7.DocEntry\r\ninner join [@DORBEFEN_MOR12] t1 on t0.DocEntry=t1.DocEntry and t0.U_RtgOprCode=t1.U_RtgOprCode and t0.U_OprCode=t1.U_OprCode\r\nleft outer join [@DORBEFEN_MOR14] t2 on t1.DocEntry=t2.DocEntry and t2.U_OprCode=t1.U_OprCode and t2.U_RtgOprCode=t1.U_RtgOprCode\r\nleft outer join [@DORBEFEN_MOR3] t3 on t3.docentry=t2.DocEntry and t2.U_ItemType=N'IT' and t2.U_InTimeCalc=N'Y' and t2.U_BaseLine=t3.U_LineNum and t2.U_ItemCode=t3.U_ItemCode\r\nleft outer join [@DORBEFEN_MOR4] t5 on t5.docentry=t2.DocEntry and t2.U_ItemType=N'SC' and t2.U_InTimeCalc=N'Y' and t2.U_BaseLine=t5.U_LineNum and t2.U_ItemCode=t5.U_ItemCode\r\nleft outer join [@DORBEFEN_MOR1] t4 on t4.docentry=t2.DocEntry and t2.U_ItemType=N'CP' and t2.U_InTimeCalc=N'Y' and t2.U_BaseLine=t4.U_LineNum and t2.U_ItemCode=t4.U_ItemCode\r\nleft outer join [@DORBEFEN_MOR2] t6 on t6.docentry=t2.DocEntry and t2.U_ItemType=N'PH' and t2.U_InTimeCalc=N'Y' and t2.U_BaseLine=t6.U_LineNum and t2.U_ItemCode=t6.U_ItemCode\r\n--left outer join [@DORBEFEN_OTR1] t11 on t0.DocEntry=t11.U_BaseEntry and t0.U_LineNum=t11.U_BaseLineNum  and t11.U_TimeType=N'R'\r\ninner Join cte t12 on t12.Docentry=t0.docentry and t12.U_RtgOprCode=t0.U_RtgOprCode and t0.U_oprCode=t12.U_OprCode\r\n\r\n\r\n\r\nUPDATE T11 set T11.U_receiptedQty=\r\ncase U_RunRate\r\nwhen 'PPM'then (isnull(t11.U_Effort,0)*t11.U_NrOfResources) * t0.U_RunTime/60\r\nwhen 'PPS' then (isnull(t11.U_Effort,0)*t11.U_NrOfResources) * t0.U_RunTime\r\nwhen 'PPH' then (isnull(t11.U_Effort,0)*t11.U_NrOfResources) * t0.U_RunTime/3600\r\nwhen 'MPP'then  isnull(U_Effort,0)/dbo.PreventZero(U_RunTime)* t11.U_NrOfResources/60\r\nwhen 'SPP' then  isnull(U_Effort,0) /dbo.PreventZero(U_RunTime)* t11.U_NrOfResources\r\nwhen 'HPP' then isnull(U_Effort,0)/dbo.PreventZero(U_RunTime)* t11.U_NrOfResources  /3600\r\nelse 0 end\r\nfrom [@DORBEFEN_MOR16] t0\r\nleft outer join [@DORBEFEN_OTR1] t11 on t0.DocEntry=t11.U_BaseEntry and t0.U_LineNum=t11.U_BaseLineNum  and t11.U_TimeType=N'R'\r\n\r\n\r\n\r\nUPDATE T11 set T11.U_receiptedQty=\r\ncase U_RunRate\r\nwhen 'PPM'then (isnull(t11.U_Effort,0)*t11.U_NrOfResources) * t0.U_RunTime/60\r\nwhen 'PPS' then (isnull(t11.U_Effort,0)*t11.U_NrOfResources) * t0.U_RunTime\r\nwhen 'PPH' then (isnull(t11.U_Effort,0)*t11.U_NrOfResources) * t0.U_RunTime/3600\r\nwhen 'MPP'then  isnull(U_Effort,0)/dbo.PreventZero(U_RunTime)* t11.U_NrOfResources/60\r\nwhen 'SPP' then  isnull(U_Effort,0) /dbo.PreventZero(U_RunTime)* t11.U_NrOfResources\r\nwhen 'HPP' then isnull(U_Effort,0)/dbo.PreventZero(U_RunTime)* t11.U_NrOfResources  /3600\r\nelse 0 end\r\nfrom [@DORBEFEN_MOR16] t0\r\nleft outer join [@DORBEFEN_ATR1] t11 on t0.DocEntry=t11.U_MORDocEntry and t0.U_LineNum=t11.U_MORLineNum and t11.U_TimeType=N'R'\r\n--inner Join cte t12 on t12.Docentry=t0.docentry and t12.U_RtgOprCode=t0.U_RtgOprCode and t0.U_oprCode=t12.U_OprCode \r\n\r\n";

        /// <summary>
        /// Sets U_Active to 'Y' where it is null or holds 'a', because isnull maps null to 'a'
        /// before the comparison.
        /// </summary>
        private const string UpdateRest1 = "update [@DORBEFEN_MOR16] set U_Active='Y' where isnull(U_Active,'a')='a'";
        /// <summary>
        /// Turns null quantities into 0. Rows already holding 0 are rewritten with the same value.
        /// </summary>
        private const string UpdateRest2 = "update [@DORBEFEN_MOR16] set U_Qty=0 where isnull(U_Qty,0)=0";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            if (ConnectionHolder.DbType == DatabaseType.SAP_HANA) return new Result();
            SAPbobsCOM.Recordset rs = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                // Order matters: the function must exist before UpdateQuery and be dropped only
                // after it, whether or not UpdateQuery succeeds.
                rs.DoQuery(UpdateQuery1);
                try
                {
                    rs.DoQuery(UpdateQuery);
                }
                finally
                {
                    // Drops the function created above. If UpdateQuery1 itself failed, this line
                    // is never reached, because the inner try had not started.
                    rs.DoQuery(UpdateQuery2);
                }
                rs.DoQuery(UpdateRest1);
                rs.DoQuery(UpdateRest2);
                return new Result();
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
        }
    }
}
