using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// Removes duplicate IDT13 rows, keeping one per Code, parent item, revision and warehouse.
    /// Separate SQL Server and HANA texts are kept.
    /// </summary>
    [ExecuteInstallAction(true)]
    public class FixDuplicatedIDT13Entries : SetupCustomAction
    {
        /// <summary>
        /// Rows are numbered per group, and any row that matches a numbered row past the first on
        /// all five columns, LineId among them, is deleted.
        /// </summary>
        private const string SQlQuery =
            @"WITH CTE AS (
    SELECT ""Code"", ""U_ParentItemCode"", ""U_RevisionCode"", ""U_WhsCode"", ""LineId"",
           ROW_NUMBER() OVER (PARTITION BY ""Code"", ""U_ParentItemCode"", ""U_RevisionCode"", ""U_WhsCode"" ORDER BY ""Code"") as ""row_num""
    FROM ""@DORBEFEN_IDT13""
)
DELETE FROM ""@DORBEFEN_IDT13""
WHERE EXISTS (
    SELECT 1
    FROM CTE
    WHERE CTE.""Code"" = ""@DORBEFEN_IDT13"".""Code""
      AND CTE.""U_ParentItemCode"" = ""@DORBEFEN_IDT13"".""U_ParentItemCode""
      AND CTE.""U_RevisionCode"" = ""@DORBEFEN_IDT13"".""U_RevisionCode""
      AND CTE.""U_WhsCode"" = ""@DORBEFEN_IDT13"".""U_WhsCode""
      AND CTE.""LineId"" = ""@DORBEFEN_IDT13"".""LineId""
      AND CTE.""row_num"" > 1
)";

        /// <summary>
        /// HANA form that matches the five columns, LineId among them, as a tuple against rows
        /// numbered past the first.
        /// </summary>
        private const string HanaQuery = @"DELETE FROM ""@DORBEFEN_IDT13""
WHERE (""Code"", ""U_ParentItemCode"", ""U_RevisionCode"", ""U_WhsCode"", ""LineId"") IN (
    SELECT ""Code"", ""U_ParentItemCode"", ""U_RevisionCode"", ""U_WhsCode"", ""LineId""
    FROM (
             SELECT ""Code"", ""U_ParentItemCode"", ""U_RevisionCode"", ""U_WhsCode"", ""LineId"",
                    ROW_NUMBER() OVER (PARTITION BY ""Code"", ""U_ParentItemCode"", ""U_RevisionCode"", ""U_WhsCode"" ORDER BY ""Code"") as ""row_num""
             FROM ""@DORBEFEN_IDT13""
         ) AS SubQuery
    WHERE ""row_num"" > 1
)";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            QueryManager queryManager = new QueryManager();
            // Any database type other than HANA gets the SQL Server statement.
            if (ConnectionHolder.DbType == Core.Connection.DatabaseType.HANA)
                queryManager.CommandText = HanaQuery;
            else
                queryManager.CommandText = SQlQuery;

            using (queryManager.Execute(string.Empty))
            {
            }

            return new Result();
        }
    }
}
