/*
 * Defines a stored query for @DORBEFEN_OQCT records closed today whose U_InvMove is 'PS' or 'DS',
 * with a message chosen per row plus item, revision, unit and batch or serial. The constructor
 * sets category, description and SQL text, with the dialect taken from ConnectionHolder.DbType.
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
    public class QCResult_Passed_Destroy_Query : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: QC Result (Passed/ Destroy)";
        public QCResult_Passed_Destroy_Query()
        {
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // The WHERE clause admits only 'PS' and 'DS', so the CASE ELSE branch, the
            // destroy-warehouse message, is reached only for 'DS'. Adding a code to the IN list
            // would also send it to that message. The closed date must equal today's server date.
            // Batch/Serial falls back from QCT2 U_Batch to the OSRN DistNumber.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT
	CASE T0.U_InvMove WHEN 'PS' THEN N'Result of QC TEST. Please move to Normal Warehouse: '
		 ELSE  N'Result of QC TEST. Please move to Destroy Warehouse: ' END [Alert message],
	T1.ItemCode,
	T1.ItemName,
	T0.U_RevCode [Revision Code],
	T0.U_UoM [UoM],
	ISNULL(T2.U_Batch, T5.""DistNumber"") [Batch/Serial]
FROM
	[@DORBEFEN_OQCT] T0
	INNER JOIN OITM T1 ON T0.U_ItemCode = T1.ItemCode
	LEFT OUTER JOIN [@DORBEFEN_QCT2] T2 ON T0.DocEntry = T2.DocEntry
	LEFT OUTER JOIN [@DORBEFEN_QCT3] T3 ON T0.DocEntry = T3.DocEntry
    LEFT OUTER JOIN OSRN T5 ON T3.""U_SysNumber""= T5.""SysNumber"" and t0.""U_ItemCode""=t5.""ItemCode""
WHERE
	T0.U_Status = 'CL'
	AND T0.U_InvMove IN ('PS','DS')
	AND CONVERT(date,T0.U_Closed) = CONVERT(date,GETDATE())
FOR BROWSE": @"SELECT 
    CASE T0.""U_InvMove"" 
        WHEN 'PS' THEN n'Result of QC TEST. Please move to Normal Warehouse: ' 
        ELSE n'Result of QC TEST. Please move to Destroy Warehouse: ' 
    END AS ""Alert message"", T1.""ItemCode"", T1.""ItemName"", T0.""U_RevCode"" AS ""Revision Code"", T0.""U_UoM"" AS ""UoM"", 
    IFNULL(T2.""U_Batch"",  T5.""DistNumber"") AS ""Batch/Serial"" 
FROM ""@DORBEFEN_OQCT"" T0 
    INNER JOIN OITM T1 ON T0.""U_ItemCode"" = T1.""ItemCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_QCT2"" T2 ON T0.""DocEntry"" = T2.""DocEntry"" 
    LEFT OUTER JOIN ""@DORBEFEN_QCT3"" T3 ON T0.""DocEntry"" = T3.""DocEntry"" 
    LEFT OUTER JOIN OSRN T5 ON T3.""U_SysNumber""= T5.""SysNumber"" and t0.""U_ItemCode""=t5.""ItemCode""
WHERE T0.""U_Status"" = 'CL' AND T0.""U_InvMove"" IN ('PS','DS') AND CAST(T0.""U_Closed"" AS date) = CAST(NOW() AS date)";
        }
    }
}
