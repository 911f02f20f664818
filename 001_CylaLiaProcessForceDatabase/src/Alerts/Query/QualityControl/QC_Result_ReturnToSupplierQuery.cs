/*
 * Defines a stored query for @DORBEFEN_OQCT records closed today with U_InvMove 'RS', showing a
 * return message, the partner name from U_BpCode, item, revision, unit and batch or serial. The
 * constructor chooses the MsSql or the other SQL dialect from ConnectionHolder.DbType.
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
    public class QC_Result_ReturnToSupplierQuery : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: QC Result (ReturnToSupplier)";
        public QC_Result_ReturnToSupplierQuery()
        {
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // The aliases differ from the sibling queries: here T3 is OCRD and T4 is
            // @DORBEFEN_QCT3, and the OSRN join uses T4. OCRD is outer-joined with no WHERE test
            // on it, so a record whose U_BpCode has no partner is still listed with a null
            // CardName. Only records whose U_Closed date equals today's server date appear.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT
	N'Result of QC TEST. Please return to: ' [Alert message],
	T3.CardName,
	T1.ItemCode,
	T1.ItemName,
	T0.U_RevCode [Revision Code],
	T0.U_UoM [UoM],
	ISNULL(T2.U_Batch, T5.""DistNumber"") [Batch/Serial]
FROM
	[@DORBEFEN_OQCT] T0
	INNER JOIN OITM T1 ON T0.U_ItemCode = T1.ItemCode
	LEFT OUTER JOIN [@DORBEFEN_QCT2] T2 ON T0.DocEntry = T2.DocEntry
	LEFT OUTER JOIN OCRD T3 ON T0.U_BpCode = T3.CardCode
	LEFT OUTER JOIN [@DORBEFEN_QCT3] T4 ON T0.DocEntry = T4.DocEntry
 LEFT OUTER JOIN OSRN T5 ON T4.""U_SysNumber""= T5.""SysNumber"" and t0.""U_ItemCode""=t5.""ItemCode""
WHERE
	T0.U_Status = 'CL'
	AND T0.U_InvMove IN ('RS')
	AND CONVERT(date,T0.U_Closed) = CONVERT(date,GETDATE())
FOR BROWSE": @"SELECT n'Result of QC TEST. Please return to: ' AS ""Alert message"", T3.""CardName"", T1.""ItemCode"", T1.""ItemName"", 
    T0.""U_RevCode"" AS ""Revision Code"", T0.""U_UoM"" AS ""UoM"", IFNULL(T2.""U_Batch"", T5.""DistNumber"") AS ""Batch/Serial"" 
FROM ""@DORBEFEN_OQCT"" T0 
    INNER JOIN OITM T1 ON T0.""U_ItemCode"" = T1.""ItemCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_QCT2"" T2 ON T0.""DocEntry"" = T2.""DocEntry"" 
    LEFT OUTER JOIN OCRD T3 ON T0.""U_BpCode"" = T3.""CardCode"" 
    LEFT OUTER JOIN ""@DORBEFEN_QCT3"" T4 ON T0.""DocEntry"" = T4.""DocEntry"" 
    LEFT OUTER JOIN OSRN T5 ON T4.""U_SysNumber""= T5.""SysNumber"" and t0.""U_ItemCode""=t5.""ItemCode""
WHERE T0.""U_Status"" = 'CL' AND T0.""U_InvMove"" IN ('RS') AND CAST(T0.""U_Closed"" AS date) = CAST(NOW() AS date)";
        }
    }
}
