/*
 * Changes the origin of existing QC test and protocol rows from manual (or unset) to N'OTH', one
 * table at a time, with a shared QueryManager.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class SetOriginAsOtherInOldQCTests : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // The table names come from this fixed array, which is the only text formatted into
            // the SQL.
            var tables = new string[] { "@DORBEFEN_OQCT", "@DORBEFEN_OQCP" };
            var qm = new QueryManager();

            foreach (string table in tables)
            {
                // COALESCE makes NULL count as N'MAN'. So NULL and N'MAN' become N'OTH', and any
                // other origin is left alone.
                string query = String.Format("UPDATE \"{0}\" SET \"U_Origin\" = N'OTH' WHERE COALESCE(\"U_Origin\", N'MAN') = N'MAN'", table);
                qm.CommandText = query;
                // There is no catch, so a failure on the first table skips the second and
                // propagates.
                using (var statement = qm.Execute(string.Empty)) { }
            }
            return new Result();
        }
    }
}
