/*
 * Registers an installable alert query that lists batches whose U_WCoDate has been reached,
 * picking the SQL dialect for the connected database type when the object is built. Each row is
 * one OBTQ row matched to its batch record and item. A batch held in several warehouses therefore
 * appears once per warehouse.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Alerts.Query.QualityControl
{
  [Install]
  public class BatchConsumeByQuery : Core.DI.Setup.UDO.Model.Query
  {
    public const string QueryName = "Alert: Batch Consume By";

    public BatchConsumeByQuery()
    {
      QueryCategory = "Process Force";
      QueryDescription = QueryName;
      // DbType is read only here, so it must be set before construction, and any type other than
      // MSSQL gets the quoted-identifier text. Both variants compare dates only, so a U_WCoDate
      // later on the current day already counts as reached.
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
	CONVERT(date,T1.U_WCoDate) <= CONVERT(date,GETDATE())
FOR BROWSE" : @"SELECT T2.""ItemCode"" AS ""Item Code"", T1.""U_DistNumber"" AS ""Batch Number"", T1.""U_Revision"" AS ""Revision Code"", 
    T1.""U_RevisionDesc"" AS ""Revision Name"", T0.""WhsCode"" AS ""Warehouse"" 
FROM OBTQ T0 
    INNER JOIN ""@DORBEFEN_OABT"" T1 ON T0.""ItemCode"" = T1.""U_ItemCode"" AND T0.""SysNumber"" = T1.""U_SysNumber"" 
    INNER JOIN OITM T2 ON T1.""U_ItemCode"" = T2.""ItemCode"" 
WHERE CAST(T1.""U_WCoDate"" AS date) <= CAST(NOW() AS date)";
    }
  }
}
