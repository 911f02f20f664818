/*
 * Defines a stored query for batches due for inspection today, returning item code, batch number,
 * revision, warehouse, expiry date and an hh:mm expiry time. The constructor fills the inherited
 * category, description and SQL text. It picks the SQL by ConnectionHolder.DbType: MsSql gets the
 * first string and every other type gets the second, so a filter change must go into both.
 * ExpiryTime reads an integer such as 930 as hours and minutes: 930 / 100 = 9 is padded to 09, and
 * 930 % 100 = 30, giving 09:30.
 */
using CylaLia.Core.DI;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Alerts.Query.QualityControl
{
    /// <summary>
    /// The class only fills inherited properties. DbType is read once in the constructor, so an
    /// instance keeps the dialect it was built with.
    /// </summary>
    [CylaLia.Core.DI.Setup.Attributes.Install]
    public class BatchInspectionDateQuery : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: Batch Inspection Date";
        public BatchInspectionDateQuery()
        {
            // Same text as ProcessForceQueryCategory.ProcessForceCategory, but a separate literal,
            // so changing one leaves the other as it is.
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // A batch qualifies if its in-date or next in-date is today, or if the days since the
            // next in-date are zero or more and a whole multiple of the interval. The interval is
            // the first non-null of T2 (item level), T4 (item group) and config row '1' (T5). A
            // zero or all-null interval fails that branch. With an interval of 30, 60 days matches
            // and 45 does not. Zero-quantity rows and records created today are dropped, and
            // DISTINCT removes repeats from the joins.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT DISTINCT
	T1.U_ItemCode [Item Code],
	T00.DistNumber [Batch Number],
	T1.U_Revision [Revision],
	T0.WhsCode [Warehouse],
	T1.U_ExpiryDate [Expiry Date],
	RIGHT('0'+CAST(T1.U_ExpiryTime / 100 AS NVARCHAR(2)),2) + ':' + RIGHT('0'+CAST(T1.U_ExpiryTime % 100 AS NVARCHAR(2)),2) [ExpiryTime]
	--CAST(T1.U_InDate AS DATE),
	--CAST(T1.U_NxtInDate AS DATE),
	--DATEDIFF(day,T1.U_NxtInDate,GETDATE()) % ISNULL(ISNULL(T2.U_InspDays,T4.U_InspDays),T5.U_InspDays)
FROM
	OBTN T00
	INNER JOIN OBTQ T0 ON T00.ItemCode = T0.ItemCode AND T00.SysNumber = T0.SysNumber
	INNER JOIN [@DORBEFEN_OABT] T1 ON T0.ItemCode = T1.U_ItemCode AND T0.SysNumber = T1.U_SysNumber
	LEFT OUTER JOIN [@DORBEFEN_OIDT] T2 ON T1.U_ItemCode = T2.U_ItemCode AND T2.U_Inherit = 'N'
	INNER JOIN OITM T3 ON T1.U_ItemCode = T3.ItemCode
	LEFT OUTER JOIN OITB T4 ON T4.ItmsGrpCod = T3.ItmsGrpCod AND T4.U_Inherit = 'N'
	LEFT OUTER JOIN [@DORBEFEN_CONFIG] T5 ON T5.Code = '1'
WHERE
	(CAST(T1.U_InDate AS DATE) = CAST(GETDATE() AS DATE) OR CAST(T1.U_NxtInDate AS DATE) = CAST(GETDATE() AS DATE) 
	OR( ISNULL(ISNULL(T2.U_InspDays,T4.U_InspDays),T5.U_InspDays)<>0  and   DATEDIFF(day,T1.U_NxtInDate,GETDATE()) >= 0  and   DATEDIFF(day,T1.U_NxtInDate,GETDATE()) % ISNULL(ISNULL(T2.U_InspDays,T4.U_InspDays),T5.U_InspDays) = 0
	))
	AND T0.Quantity <> 0
	AND DATEDIFF(day,T1.CreateDate,GETDATE()) <> 0
FOR BROWSE": @"SELECT DISTINCT T1.""U_ItemCode"" AS ""Item Code"", T00.""DistNumber"" AS ""Batch Number"", T1.""U_Revision"" AS ""Revision"", 
    T0.""WhsCode"" AS ""Warehouse"", T1.""U_ExpiryDate"" AS ""Expiry Date"", 
    RIGHT('0' || CAST(T1.""U_ExpiryTime"" / 100 AS nvarchar(2)), 2) || ':' || RIGHT('0' || CAST(MOD(T1.""U_ExpiryTime"", 
    100) AS nvarchar(2)), 2) AS ""ExpiryTime"" 
FROM OBTN T00 
    INNER JOIN OBTQ T0 ON T00.""ItemCode"" = T0.""ItemCode"" AND T00.""SysNumber"" = T0.""SysNumber"" 
    INNER JOIN ""@DORBEFEN_OABT"" T1 ON T0.""ItemCode"" = T1.""U_ItemCode"" AND T0.""SysNumber"" = T1.""U_SysNumber"" 
    LEFT OUTER JOIN ""@DORBEFEN_OIDT"" T2 ON T1.""U_ItemCode"" = T2.""U_ItemCode"" AND T2.""U_Inherit"" = 'N' 
    INNER JOIN OITM T3 ON T1.""U_ItemCode"" = T3.""ItemCode"" 
    LEFT OUTER JOIN OITB T4 ON T4.""ItmsGrpCod"" = T3.""ItmsGrpCod"" AND T4.""U_Inherit"" = 'N' 
    LEFT OUTER JOIN ""@DORBEFEN_CONFIG"" T5 ON T5.""Code"" = '1' 
WHERE (CAST(T1.""U_InDate"" AS date) = CAST(NOW() AS date) OR CAST(T1.""U_NxtInDate"" AS date) = CAST(NOW() AS date) OR
   ( IFNULL(IFNULL(T2.""U_InspDays"", T4.""U_InspDays""), T5.""U_InspDays"")<>0   and DAYS_BETWEEN(T1.""U_NxtInDate"", NOW()) >= 0 and Mod(DAYS_BETWEEN(T1.""U_NxtInDate"", NOW()), IFNULL(IFNULL(T2.""U_InspDays"", T4.""U_InspDays""), T5.""U_InspDays"")) = 0
    )) AND T0.""Quantity"" <> 0 AND DAYS_BETWEEN(T1.""CreateDate"", NOW()) <> 0";
        }
    }
}
