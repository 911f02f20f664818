/*
 * Fills missing U_BrowseBy keys on @DORBEFEN_OTQY rows from their linked @DORBEFEN_MOR16 line. The
 * constructor picks the string concatenation operator for the current database type and stores a
 * query template. Run substitutes that operator into the template and executes the result through
 * QueryManager.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using System;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    class UpdateTaskQuantityRegistrationBrowseBy : SetupCustomAction
    {
        /// <summary>
        /// Holds "||" on SAP HANA and "+" otherwise. The value is read from ConnectionHolder when
        /// the instance is constructed.
        /// </summary>
        private string Concat;

        private string Query;

        public override Result Run(CylaLia.Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.CommandText = String.Format(Query, Concat);
            // The using block disposes whatever Execute returns; no rows are read.
            using (queryManager.Execute())
            {
            }
            return new Result();
        }

        public UpdateTaskQuantityRegistrationBrowseBy()
        {
            Concat = ConnectionHolder.DbType == Core.Connection.DatabaseType.SAP_HANA ? "||" : "+";
            // The key is BaseEntry left-padded with zeros to 10 characters, then '_', the
            // operation code, '_' and the resource code. For example, entry 42 with operation 'A'
            // and resource 'B' gives '0000000042_A_B'. The {0} markers are String.Format
            // placeholders, so any literal brace added here would break the formatting.
            Query = @"UPDATE t0
SET ""U_BrowseBy"" = RIGHT('0000000000' {0} CAST(t0.""U_BaseEntry"" AS VARCHAR(10)),10) {0} '_' {0} t1.""U_OprCode"" {0} '_' {0} t1.""U_RscCode""
FROM ""@DORBEFEN_MOR16"" t1
INNER JOIN ""@DORBEFEN_OTQY"" t0 on t0.""U_BaseEntry""=t1.""DocEntry"" and t0.""U_BaseLine""=t1.""U_LineNum"" where ""U_BrowseBy"" is null";
        }
    }
}
