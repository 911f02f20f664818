/*
 * Copies the MOR status for creating QC test documents into the per-operation column, using 'NO'
 * when it is null, then sets the original column to 'NO'. Rows whose per-operation column is
 * already filled are skipped, so reruns change nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class UpdateGeneralSettingsMORStateToCreateQCTestForOperation : SetupCustomAction
    {
        string IsNullKeyWord;          

        /// <summary>
        /// SET expressions read the row as it was before the update, so the copy gets the old value
        /// even though the same statement resets it.
        /// </summary>
        private const string UpdateUoM = @"UPDATE t0
SET t0.""U_MORStatusToCreateQCTestDocumentForOperations""={0}(t0.""U_MORStatusToCreateQCTestDocument"", N'NO'), t0.""U_MORStatusToCreateQCTestDocument""=N'NO'
FROM ""@DORBEFEN_CONFIG"" t0
WHERE t0.""U_MORStatusToCreateQCTestDocumentForOperations"" IS NULL";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            Recordset rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;

            try
            {
                rs.DoQuery(string.Format(UpdateUoM, IsNullKeyWord));
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }

            return new Result();
        }

        public UpdateGeneralSettingsMORStateToCreateQCTestForOperation()
        {
            // HANA spells the null-replacement function IFNULL; every other database type gets
            // ISNULL.
            IsNullKeyWord = ConnectionHolder.DbType == DatabaseType.HANA ? "IFNULL" : "ISNULL";
        }

    }
}
