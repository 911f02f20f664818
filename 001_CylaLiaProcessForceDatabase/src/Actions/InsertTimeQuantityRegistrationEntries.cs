/*
 * Backfills the time-quantity table @DORBEFEN_OTQY from the line tables @DORBEFEN_OTR1 and
 * @DORBEFEN_ATR1 during setup. Run picks one of two sets of four INSERT ... SELECT statements by
 * database type and runs them on one recordset, always in the same order: reason-less rows from
 * OTR1, then reason rows from OTR1 with OTR3, then the same pair for ATR1 with ATR3. Each
 * statement inserts only rows that have no matching @DORBEFEN_OTQY row yet, so rows that already
 * have a match are not inserted again. The method returns an empty Result.
 */
using System;
using System.Runtime.InteropServices;

using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;

using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.091)]
    class InsertTimeQuantityRegistrationEntries : SetupCustomAction
    {
        /// <summary>
        /// Takes its company from ConnectionHolder with the action's Token, while the other actions
        /// here pass an empty string or use ConnectionHolder.Company.
        /// </summary>
        public override Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            Recordset recordset1 = ConnectionHolder.GetCompany(Token).GetBusinessObject(BoObjectTypes.BoRecordset);
            // Anti-join: each OTR1 line is matched against OTQY on base entry, base line, time
            // type, source type (the line's Object value), source entry and source line. Only
            // lines with no match (T1.Code IS NULL) are inserted, with null reason code and type,
            // U_EmpID 0 and U_ReceiptedQty as the quantity. The match ignores the reason columns,
            // so a line that already has any OTQY row with those keys, with or without a reason,
            // gets no reason-less row.
            string query = @"INSERT INTO ""@DORBEFEN_OTQY"" (""U_Quantity"", ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_ReasonCode"", ""U_ReasonType"", ""U_SourceType"", ""U_SourceEntry"", ""U_SourceLine"", ""U_EmpID"", ""U_Remarks"")
                SELECT T0.""U_ReceiptedQty"", T0.""U_BaseEntry"", T0.""U_BaseLineNum"", ""U_TimeType"", null, null, t0.""Object"", T0.""DocEntry"", T0.""U_LineNum"", 0, T0.""U_Remarks""
                FROM ""@DORBEFEN_OTR1"" T0 LEFT OUTER JOIN ""@DORBEFEN_OTQY"" T1 ON T0.""U_BaseEntry"" = T1.""U_BaseEntry"" AND T0.""U_BaseLineNum"" = T1.""U_BaseLine"" AND T0.""U_TimeType"" = T1.""U_Type""
                AND T0.""Object"" = T1.""U_SourceType"" AND T0.""DocEntry"" = T1.""U_SourceEntry"" AND T0.""U_LineNum"" = T1.""U_SourceLine""
                WHERE T1.""Code"" IS NULL;";

            // OTR3 is joined to OTR1 on DocEntry only, so every reason row of a document pairs
            // with every line of that document, and each pair carries the line's full
            // U_ReceiptedQty. Example: document 5 with one line, reasons A and B, and no OTQY rows
            // yet gets one reason-less row from the statement above and two rows here, one per
            // reason. This match includes the reason columns, so the reason-less row does not
            // block these rows, but running this statement first would make the one above skip
            // that line.
            string query1 = @"INSERT INTO ""@DORBEFEN_OTQY"" (""U_Quantity"", ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_ReasonCode"", ""U_ReasonType"", ""U_SourceType"", ""U_SourceEntry"", ""U_SourceLine"", ""U_EmpID"", ""U_Remarks"")
	            SELECT T0.""U_ReceiptedQty"", T0.""U_BaseEntry"", T0.""U_BaseLineNum"", ""U_TimeType"", T1.""U_ReasonCode"", T1.""U_ReasonType"", T0.""Object"", T0.""DocEntry"", T0.""U_LineNum"", 0, T0.""U_Remarks""
                FROM ""@DORBEFEN_OTR1"" T0 INNER JOIN ""@DORBEFEN_OTR3"" T1 ON T0.""DocEntry"" = T1.""DocEntry"" LEFT OUTER JOIN ""@DORBEFEN_OTQY"" T2 ON T0.""U_BaseEntry"" = T2.""U_BaseEntry"" AND
                T0.""U_BaseLineNum"" = T2.""U_BaseLine"" AND T0.""U_TimeType"" = T2.""U_Type"" AND T1.""U_ReasonCode"" = T2.""U_ReasonCode"" AND T1.""U_ReasonType"" = T2.""U_ReasonType"" AND
                T0.""Object"" = T2.""U_SourceType"" AND T0.""DocEntry"" = T2.""U_SourceEntry"" AND T0.""U_LineNum"" = T2.""U_SourceLine""
                WHERE T2.""Code"" IS NULL";

            // Same as the first insert, but reads from @DORBEFEN_ATR1. The source type comes from the
            // row's "Object" column, so rows from the two tables stay apart.
            string query2 = @"INSERT INTO ""@DORBEFEN_OTQY"" (""U_Quantity"", ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_ReasonCode"", ""U_ReasonType"", ""U_SourceType"", ""U_SourceEntry"", ""U_SourceLine"", ""U_EmpID"", ""U_Remarks"")
	            SELECT T0.""U_ReceiptedQty"", T0.""U_BaseEntry"", T0.""U_BaseLineNum"", ""U_TimeType"", null, null, t0.""Object"", T0.""DocEntry"", T0.""U_LineNum"", 0, T0.""U_Remarks""
                FROM ""@DORBEFEN_ATR1"" T0 LEFT OUTER JOIN ""@DORBEFEN_OTQY"" T1 ON T0.""U_BaseEntry"" = T1.""U_BaseEntry"" AND T0.""U_BaseLineNum"" = T1.""U_BaseLine"" AND T0.""U_TimeType"" = T1.""U_Type""
                AND T0.""Object"" = T1.""U_SourceType"" AND T0.""DocEntry"" = T1.""U_SourceEntry"" AND T0.""U_LineNum"" = T1.""U_SourceLine""
                WHERE T1.""Code"" IS NULL";

            // Reason-level backfill for @DORBEFEN_ATR1 joined with @DORBEFEN_ATR3. It mirrors query1.
            string query3 = @"INSERT INTO ""@DORBEFEN_OTQY"" (""U_Quantity"", ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_ReasonCode"", ""U_ReasonType"", ""U_SourceType"", ""U_SourceEntry"", ""U_SourceLine"", ""U_EmpID"", ""U_Remarks"")
	            SELECT T0.""U_ReceiptedQty"", T0.""U_BaseEntry"", T0.""U_BaseLineNum"", ""U_TimeType"", T1.""U_ReasonCode"", T1.""U_ReasonType"", T0.""Object"", T0.""DocEntry"", T0.""U_LineNum"", 0, T0.""U_Remarks""
                FROM ""@DORBEFEN_ATR1"" T0 INNER JOIN ""@DORBEFEN_ATR3"" T1 ON T0.""DocEntry"" = T1.""DocEntry"" LEFT OUTER JOIN ""@DORBEFEN_OTQY"" T2 ON T0.""U_BaseEntry"" = T2.""U_BaseEntry"" AND
                T0.""U_BaseLineNum"" = T2.""U_BaseLine"" AND T0.""U_TimeType"" = T2.""U_Type"" AND T1.""U_ReasonCode"" = T2.""U_ReasonCode"" AND T1.""U_ReasonType"" = T2.""U_ReasonType"" AND
                T0.""Object"" = T2.""U_SourceType"" AND T0.""DocEntry"" = T2.""U_SourceEntry"" AND T0.""U_LineNum"" = T2.""U_SourceLine""
                WHERE T2.""Code"" IS NULL";
            // The HANA versions set "Code" explicitly from the @DORBEFEN_OTQY_S sequence. The
            // non-HANA versions leave "Code" out of the column list.
            string queryHana = @"INSERT INTO ""@DORBEFEN_OTQY"" (""Code"", ""U_Quantity"", ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_ReasonCode"", ""U_ReasonType"", ""U_SourceType"", ""U_SourceEntry"", ""U_SourceLine"", ""U_EmpID"", ""U_Remarks"")
                SELECT ""@DORBEFEN_OTQY_S"".NEXTVAL, T0.""U_ReceiptedQty"", T0.""U_BaseEntry"", T0.""U_BaseLineNum"", ""U_TimeType"", null, null, t0.""Object"", T0.""DocEntry"", T0.""U_LineNum"", 0, T0.""U_Remarks""
                FROM ""@DORBEFEN_OTR1"" T0 LEFT OUTER JOIN ""@DORBEFEN_OTQY"" T1 ON T0.""U_BaseEntry"" = T1.""U_BaseEntry"" AND T0.""U_BaseLineNum"" = T1.""U_BaseLine"" AND T0.""U_TimeType"" = T1.""U_Type""
                AND T0.""Object"" = T1.""U_SourceType"" AND T0.""DocEntry"" = T1.""U_SourceEntry"" AND T0.""U_LineNum"" = T1.""U_SourceLine""
                WHERE T1.""Code"" IS NULL;";
            // HANA form of query1, with the same joins and anti-join, and each inserted reason row
            // takes its own Code from the sequence.
            string queryHana1 = @"INSERT INTO ""@DORBEFEN_OTQY"" (""Code"", ""U_Quantity"", ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_ReasonCode"", ""U_ReasonType"", ""U_SourceType"", ""U_SourceEntry"", ""U_SourceLine"", ""U_EmpID"", ""U_Remarks"")
	            SELECT ""@DORBEFEN_OTQY_S"".NEXTVAL, T0.""U_ReceiptedQty"", T0.""U_BaseEntry"", T0.""U_BaseLineNum"", ""U_TimeType"", T1.""U_ReasonCode"", T1.""U_ReasonType"", T0.""Object"", T0.""DocEntry"", T0.""U_LineNum"", 0, T0.""U_Remarks""
                FROM ""@DORBEFEN_OTR1"" T0 INNER JOIN ""@DORBEFEN_OTR3"" T1 ON T0.""DocEntry"" = T1.""DocEntry"" LEFT OUTER JOIN ""@DORBEFEN_OTQY"" T2 ON T0.""U_BaseEntry"" = T2.""U_BaseEntry"" AND
                T0.""U_BaseLineNum"" = T2.""U_BaseLine"" AND T0.""U_TimeType"" = T2.""U_Type"" AND T1.""U_ReasonCode"" = T2.""U_ReasonCode"" AND T1.""U_ReasonType"" = T2.""U_ReasonType"" AND
                T0.""Object"" = T2.""U_SourceType"" AND T0.""DocEntry"" = T2.""U_SourceEntry"" AND T0.""U_LineNum"" = T2.""U_SourceLine""
                WHERE T2.""Code"" IS NULL";

            // HANA form of query2; keep the two in step when either changes, because the branch
            // below runs only one set.
            string queryHana2 = @"INSERT INTO ""@DORBEFEN_OTQY"" (""Code"", ""U_Quantity"", ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_ReasonCode"", ""U_ReasonType"", ""U_SourceType"", ""U_SourceEntry"", ""U_SourceLine"", ""U_EmpID"", ""U_Remarks"")
	            SELECT ""@DORBEFEN_OTQY_S"".NEXTVAL, T0.""U_ReceiptedQty"", T0.""U_BaseEntry"", T0.""U_BaseLineNum"", ""U_TimeType"", null, null, t0.""Object"", T0.""DocEntry"", T0.""U_LineNum"", 0, T0.""U_Remarks""
                FROM ""@DORBEFEN_ATR1"" T0 LEFT OUTER JOIN ""@DORBEFEN_OTQY"" T1 ON T0.""U_BaseEntry"" = T1.""U_BaseEntry"" AND T0.""U_BaseLineNum"" = T1.""U_BaseLine"" AND T0.""U_TimeType"" = T1.""U_Type""
                AND T0.""Object"" = T1.""U_SourceType"" AND T0.""DocEntry"" = T1.""U_SourceEntry"" AND T0.""U_LineNum"" = T1.""U_SourceLine""
                WHERE T1.""Code"" IS NULL";

            // HANA form of query3; the reason columns are again part of the match, so ATR1 reason
            // rows are checked separately from its reason-less rows.
            string queryHana3 = @"INSERT INTO ""@DORBEFEN_OTQY"" (""Code"", ""U_Quantity"", ""U_BaseEntry"", ""U_BaseLine"", ""U_Type"", ""U_ReasonCode"", ""U_ReasonType"", ""U_SourceType"", ""U_SourceEntry"", ""U_SourceLine"", ""U_EmpID"", ""U_Remarks"")
	            SELECT ""@DORBEFEN_OTQY_S"".NEXTVAL, T0.""U_ReceiptedQty"", T0.""U_BaseEntry"", T0.""U_BaseLineNum"", ""U_TimeType"", T1.""U_ReasonCode"", T1.""U_ReasonType"", T0.""Object"", T0.""DocEntry"", T0.""U_LineNum"", 0, T0.""U_Remarks""
                FROM ""@DORBEFEN_ATR1"" T0 INNER JOIN ""@DORBEFEN_ATR3"" T1 ON T0.""DocEntry"" = T1.""DocEntry"" LEFT OUTER JOIN ""@DORBEFEN_OTQY"" T2 ON T0.""U_BaseEntry"" = T2.""U_BaseEntry"" AND
                T0.""U_BaseLineNum"" = T2.""U_BaseLine"" AND T0.""U_TimeType"" = T2.""U_Type"" AND T1.""U_ReasonCode"" = T2.""U_ReasonCode"" AND T1.""U_ReasonType"" = T2.""U_ReasonType"" AND
                T0.""Object"" = T2.""U_SourceType"" AND T0.""DocEntry"" = T2.""U_SourceEntry"" AND T0.""U_LineNum"" = T2.""U_SourceLine""
                WHERE T2.""Code"" IS NULL";

            // Exactly one set runs per call, and both sets keep reason-less rows before reason
            // rows for each source table, which the OTR1 and ATR1 pairs rely on as described at
            // query1.
            if (ConnectionHolder.DbType == Core.Connection.DatabaseType.dt_HANADB)
            {
                recordset1.DoQuery(queryHana);
                recordset1.DoQuery(queryHana1);
                recordset1.DoQuery(queryHana2);
                recordset1.DoQuery(queryHana3);
            }
            else
            {
                recordset1.DoQuery(query);
                recordset1.DoQuery(query1);
                recordset1.DoQuery(query2);
                recordset1.DoQuery(query3);
            }

            // All four statements share this one recordset, which is released after the last of
            // them has run.
            Marshal.ReleaseComObject(recordset1);
            Marshal.FinalReleaseComObject(recordset1);

            // An empty Result comes back once the statements complete; an exception from DoQuery
            // propagates out of Run rather than being reported here.
            return new Result();
        }
    }
}
