/*
 * Marks each row in QCT3 whose U_IsSample is null as a sample by setting it to 'Y'; rows that
 * already have a value keep it.
 */
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class UpdateIsSampleFieldInQCT3 : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string q1 = @"UPDATE ""@DORBEFEN_QCT3"" SET ""U_IsSample"" = N'Y' WHERE ""U_IsSample"" IS NULL";
            Recordset rs = ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            try
            {
                rs.DoQuery(q1);
            }

            catch(Exception)
            {
                // The exception is rethrown unchanged, so failures reach the caller; the finally
                // block still releases the recordset.
                throw;
            }

            finally
            {
                Memory.ReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
