/*
 * Defines a stored query that produces one message per @DORBEFEN_ONTR record at status 'CL', built
 * from its DocNum and series name. The constructor chooses the MsSql or the other SQL text from
 * ConnectionHolder.DbType.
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
    public class ClosedNCMRQuery : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: Closed NCMR";
        public ClosedNCMRQuery()
        {
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // With DocNum 15 in series Primary, the message reads "The NCMR 15 (series Primary)
            // ... is closed." U_Closed on or before today keeps a closed record listed on every
            // later day, not only on the day it closed. The inner join to NNM1 drops records whose
            // Series has no match.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT
	N'The NCMR ' + CAST(T0.DocNum AS NVARCHAR(20)) + ' (series ' + CAST(T1.SeriesName AS NVARCHAR(20))+ ') '+ ' is closed.' [Alert message]
FROM
	[@DORBEFEN_ONTR] T0
	INNER JOIN NNM1 T1 ON T0.Series = T1.Series
WHERE
	T0.U_Status = 'CL'
	AND CONVERT(date,T0.U_Closed) <= CONVERT(date,GETDATE())
FOR BROWSE": @"SELECT n'The NCMR ' || CAST(T0.""DocNum"" AS nvarchar(20)) || ' (series ' || CAST(T1.""SeriesName"" AS nvarchar(20)) || ') 
    ' || ' is closed.' AS ""Alert message"" 
FROM ""@DORBEFEN_ONTR"" T0 
    INNER JOIN NNM1 T1 ON T0.""Series"" = T1.""Series"" 
WHERE T0.""U_Status"" = 'CL' AND CAST(T0.""U_Closed"" AS date) <= CAST(NOW() AS date)";
        }
    }
}
