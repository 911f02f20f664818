/*
 * Registers an installable alert query that lists batches whose U_WExDate is today or earlier,
 * choosing the SQL dialect from the connection type at construction. The rows come from OBTQ
 * joined to the batch record and item master, giving one row per matching OBTQ row, with warehouse
 * shown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Alerts.Query.QualityControl
{
  [Install]
  public class BatchExpiryDateQuery : Core.DI.Setup.UDO.Model.Query
  {
    public const string QueryName = "Alert: Batch Expiry Date";

    public BatchExpiryDateQuery()
    {
      QueryCategory = "Process Force";
      QueryDescription = QueryName;
      // Any non-MSSQL connection gets the second text. Both variants cast to date before
      // comparing, so a batch expiring later today is already reported.
      QueryString = ConnectionHolder.DbType == DatabaseType.MSSQL ? @"SELECT
	T2.ItemCode [Item Code],
	T1.U_DistNumber [Batch Number],
	T1.U_Revision [Revision Code],
	T1.U_RevisionDesc [Revision Name],
	T0.WhsCode [Warehouse]
FROM
	OBTQ T0
	INNER JOIN [@DORBEFEN_OABT] T1 ON T0.ItemCode = T1.U_ItemCode AND T0.SysNumber = T1.U_SysNumber
	INNER JOIN OITM T2 ON T1.U_ItemCode = T2.ItemCode
WHERE
	CONVERT(date,T1.U_WExDate) <= CONVERT(date,GETDATE())
FOR BROWSE" : @"SELECT T2.""ItemCode"" AS ""Item Code"", T1.""U_DistNumber"" AS ""Batch Number"", T1.""U_Revision"" AS ""Revision Code"", 
    T1.""U_RevisionDesc"" AS ""Revision Name"", T0.""WhsCode"" AS ""Warehouse"" 
FROM OBTQ T0 
    INNER JOIN ""@DORBEFEN_OABT"" T1 ON T0.""ItemCode"" = T1.""U_ItemCode"" AND T0.""SysNumber"" = T1.""U_SysNumber"" 
    INNER JOIN OITM T2 ON T1.""U_ItemCode"" = T2.""ItemCode"" 
WHERE CAST(T1.""U_WExDate"" AS date) <= CAST(NOW() AS date)";
    }
  }
}
