/*
 * Defines a stored query that lists every @DORBEFEN_OQCT record at status 'CR', with a fixed
 * message, item code and name, revision, sample size, unit and batch or serial. No date limits the
 * list, so a record appears on each run until its status changes. The constructor picks the SQL
 * text by ConnectionHolder.DbType.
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
    public class MoveBatchToQCWhsQuery : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: Move Batch to QC Whs";
        public MoveBatchToQCWhsQuery()
        {
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // Batch/Serial takes U_Batch from @DORBEFEN_QCT2 if it is present; otherwise it takes
            // the OSRN DistNumber found through the QCT3 U_SysNumber plus the item code. T2 and T3
            // are both joined on DocEntry alone, so a record with 2 T2 lines and 3 T3 lines yields
            // 6 rows. A record with neither still yields one row with a null Batch/Serial.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT
	N'This batches/serials are going to be QC tested. Please move sample to a specific QC warehouse.' [Alert message],
	T1.ItemCode,
	T1.ItemName,
	T0.U_RevCode [Revision Code],
	T0.U_SampleSize [Sample size],
	T0.U_UoM [UoM],
	ISNULL(T2.U_Batch, T4.DistNumber) [Batch/Serial]
FROM
	[@DORBEFEN_OQCT] T0
	INNER JOIN OITM T1 ON T0.U_ItemCode = T1.ItemCode
	LEFT OUTER JOIN [@DORBEFEN_QCT2] T2 ON T0.DocEntry = T2.DocEntry
	LEFT OUTER JOIN [@DORBEFEN_QCT3] T3 ON T0.DocEntry = T3.DocEntry
	LEFT OUTER JOIN OSRN T4 ON T3.U_SysNumber= T4.SysNumber and t0.U_ItemCode=t4.ItemCode
WHERE
	T0.U_Status = 'CR'
	--AND CONVERT(date,T0.U_Closed) <= CONVERT(date,GETDATE())
FOR BROWSE": @"SELECT  'This batches/serials are going to be QC tested. Please move sample to a specific QC warehouse.' AS ""Alert message"", T1.""ItemCode"", T1.""ItemName"", T0.""U_RevCode"" AS ""Revision Code"", 
    T0.""U_SampleSize"" AS ""Sample size"", T0.""U_UoM"" AS ""UoM"", IFNULL(T2.""U_Batch"", T4.""DistNumber"") AS ""Batch/Serial"" 
FROM ""@DORBEFEN_OQCT"" T0 
    INNER JOIN OITM T1 ON T0.""U_ItemCode"" = T1.""ItemCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_QCT2"" T2 ON T0.""DocEntry"" = T2.""DocEntry"" 
    LEFT OUTER JOIN ""@DORBEFEN_QCT3"" T3 ON T0.""DocEntry"" = T3.""DocEntry"" 
	LEFT OUTER JOIN OSRN T4 ON T3.""U_SysNumber""= T4.""SysNumber"" and t0.""U_ItemCode""=t4.""ItemCode""

WHERE T0.""U_Status"" = 'CR'
 ";
        }
    }
}
