/*
 * Defines a stored query that reports @DORBEFEN_OQCT records closed today with U_InvMove 'CP',
 * under a continue-production message with item, revision, unit and batch or serial. The
 * constructor picks the MsSql text or the other dialect from ConnectionHolder.DbType, and both
 * texts keep the same filters.
 */
using CylaLia.Core.DI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Setup.Attributes;
namespace CylaLia.ProcessForce.Database.Alerts.Query.QualityControl
{
    [CylaLia.Core.DI.Setup.Attributes.Install]
    public class QCResult_ContinueProductionQuery : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: QC Result (ContinueProduction)";
        public QCResult_ContinueProductionQuery()
        {
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // Only the date parts of U_Closed and the server clock are compared, so a record
            // closed yesterday at 23:59 drops out today. Batch/Serial uses U_Batch from QCT2 when
            // it is present, otherwise the OSRN DistNumber reached through QCT3 U_SysNumber and
            // the item code. Each pairing of T2 and T3 lines gives its own row.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT
	N'Result of QC TEST. Continue Production: ' [Alert message],
	T1.ItemCode,
	T1.ItemName,
	T0.U_RevCode [Revision Code],
	T0.U_UoM [UoM],
	ISNULL(T2.U_Batch,  T5.""DistNumber"") [Batch/Serial]
FROM
	[@DORBEFEN_OQCT] T0
	INNER JOIN OITM T1 ON T0.U_ItemCode = T1.ItemCode
	LEFT OUTER JOIN [@DORBEFEN_QCT2] T2 ON T0.DocEntry = T2.DocEntry
	LEFT OUTER JOIN [@DORBEFEN_QCT3] T3 ON T0.DocEntry = T3.DocEntry
    LEFT OUTER JOIN OSRN T5 ON T3.""U_SysNumber""= T5.""SysNumber"" and t0.""U_ItemCode""=t5.""ItemCode""
WHERE
	T0.U_Status = 'CL'
	AND T0.U_InvMove IN ('CP')
	AND CONVERT(date,T0.U_Closed) = CONVERT(date,GETDATE())
FOR BROWSE": @"SELECT n'Result of QC TEST. Continue Production: ' AS ""Alert message"", T1.""ItemCode"", T1.""ItemName"", 
    T0.""U_RevCode"" AS ""Revision Code"", T0.""U_UoM"" AS ""UoM"", IFNULL(T2.""U_Batch"",  T5.""DistNumber"") AS ""Batch/Serial"" 
FROM ""@DORBEFEN_OQCT"" T0 
    INNER JOIN OITM T1 ON T0.""U_ItemCode"" = T1.""ItemCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_QCT2"" T2 ON T0.""DocEntry"" = T2.""DocEntry"" 
    LEFT OUTER JOIN ""@DORBEFEN_QCT3"" T3 ON T0.""DocEntry"" = T3.""DocEntry""
    LEFT OUTER JOIN OSRN T5 ON T3.""U_SysNumber""= T5.""SysNumber"" and t0.""U_ItemCode""=t5.""ItemCode"" 
WHERE T0.""U_Status"" = 'CL' AND T0.""U_InvMove"" IN ('CP') AND CAST(T0.""U_Closed"" AS date) = CAST(NOW() AS date)";
        }
    }
}
