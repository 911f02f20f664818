/*
 * Defines a stored query that lists @DORBEFEN_ONTR records at status 'CR' under a fixed "created"
 * message, showing document number, creation value, creator code and linked test number. There is
 * no date filter, so each such record reappears on every run. The constructor picks the SQL
 * dialect from ConnectionHolder.DbType.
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
    public class NewNCMRQuery : global::CylaLia.Core.DI.Setup.UDO.Model.Query
    {
        public const string QueryName = "Alert: New NCMR";
        public NewNCMRQuery()
        {
            QueryCategory = "Process Force";
            QueryDescription = QueryName;
            // U_QcTestNo is shown as stored, and a record without one is still listed because the
            // join is outer.
            QueryString = ConnectionHolder.DbType == DatabaseType.MsSql ? @"SELECT
	N'New NCMR has been created:' [Alert message],
	T0.DocNum [NCMR No],
	T0.U_Created [Created],
	T0.U_NcmrCrtCode [Created by],
	T0.U_QcTestNo [QC Test No]
FROM
	[@DORBEFEN_ONTR] T0
	LEFT OUTER JOIN [@DORBEFEN_OQCT] T1 ON T0.U_QcTestNo = T1.DocEntry
WHERE
	T0.U_Status = 'CR'
FOR BROWSE": @"SELECT n'New NCMR has been created:' AS ""Alert message"", T0.""DocNum"" AS ""NCMR No"", T0.""U_Created"" AS ""Created"", 
    T0.""U_NcmrCrtCode"" AS ""Created by"", T0.""U_QcTestNo"" AS ""QC Test No"" 
FROM ""@DORBEFEN_ONTR"" T0 
    LEFT OUTER JOIN ""@DORBEFEN_OQCT"" T1 ON T0.""U_QcTestNo"" = T1.""DocEntry"" 
WHERE T0.""U_Status"" = 'CR'";
        }
    }
}
