/*
 * Rewrites U_BaseEntry on SBO-sourced @DORBEFEN_OTQY rows from a MOR DocNum to the matching MOR
 * DocEntry, then marks @DORBEFEN_CONFIG.U_UpgrdTRT with 'D'. The flag is read first, so once
 * U_UpgrdTRT holds any non-empty value, Run returns at once without touching OTQY.
 */
using System.Runtime.InteropServices;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.65,false)]
    class FixTimeQuantityRegistrationEntriesDocEntry : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // A null or empty flag means the conversion has not yet been recorded.
            string val = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_UpgrdTRT");
            if(!string.IsNullOrEmpty(val))
                return new Result();

            dynamic recordSet = ConnectionHolder.GetCompany(Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // Only SBO-sourced rows with a non-null U_BaseEntry are updated.
            string query = @"update ""@DORBEFEN_OTQY"" set ""@DORBEFEN_OTQY"".""U_BaseEntry"" = mor.""DocEntry"" from ""@DORBEFEN_OTQY"", ""@DORBEFEN_OMOR"" as mor where ""@DORBEFEN_OTQY"".""U_BaseEntry"" = mor.""DocNum"" and ""@DORBEFEN_OTQY"".""U_SourceType"" = 'SBO' and ""@DORBEFEN_OTQY"".""U_BaseEntry"" is not null";
            // A row with U_BaseEntry 120, matching a MOR with DocNum 120 and DocEntry 118, is
            // updated to 118.
            recordSet.DoQuery(query);

            Marshal.ReleaseComObject(recordSet);
            Marshal.FinalReleaseComObject(recordSet);

            QueryManager queryManager = new QueryManager();
            // The flag is written only after the update has run, and only where it is null; an
            // exception in DoQuery leaves it unset.
            queryManager.CommandText = @"update ""@DORBEFEN_CONFIG"" set ""U_UpgrdTRT""='D' where ""U_UpgrdTRT"" is null";
            queryManager.Execute(string.Empty);

            return new Result();
        }
    }
}
