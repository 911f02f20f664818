/*
 * Corrects two field descriptions in CUFD, replacing 'Manifacturing DocNum' and 'Manifacturing
 * DocEntry' with the 'Manufacturing' spelling. Any failure is swallowed, and an empty Result is
 * always returned.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// Unlike the other actions, this attribute carries only the true flag and no version number.
    /// </summary>
    [ExecuteInstallAction(true)]
    class ChangeMORUdfsDescriptions : SetupCustomAction
    {
        public override Core.Exceptions.Result Run(Core.UI.ProgressBars.ProgressBarManager progressBar = null)
        {
            // Only descriptions that equal the old text exactly are changed, so running this again
            // after the fix changes no rows.
            var query = @"UPDATE ""CUFD"" set ""Descr"" = 'Manufacturing DocNum' WHERE ""Descr"" = 'Manifacturing DocNum'";
            var query2 = @"UPDATE ""CUFD"" set ""Descr"" = 'Manufacturing DocEntry' WHERE ""Descr"" = 'Manifacturing DocEntry'";
            SAPbobsCOM.Recordset recordSet = Core.Connection.ConnectionHolder.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            try
            {
                // If the first update throws, the second is skipped as well, because both share
                // one try.
                recordSet.DoQuery(query);
                recordSet.DoQuery(query2);
            }
            catch
            {
                // sth went wrong, ignore, this is nonCritical :)
            }
            finally
            {
                // The recordset is released whether the updates succeeded or failed.
                Core.DI.Tools.Memory.ReleaseComObject(recordSet);
            }
            return new Core.Exceptions.Result();
        }
    }
}
