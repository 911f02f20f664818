/*
 * Runs an install step that rebuilds item revision data through the stored procedure
 * DORBEFEN_UpdateItemRevisionsTable, once it has checked that the item revisions object exists.
 * Any failure, including a missing object, comes back as an error in the Result and not as an
 * exception.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Tools;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.4413)]
    internal class UpdateItemRevisionObjectTable : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            try
            {
                // Without the object the procedure is not called, and the translated message is
                // the only error returned.
                if (!UdoTools.ItemRevisionsObjectExists())
                {
                    var result = new Result();

                    result.Add(new Error(Translation.GetTranslatedMessage("DORBEFEN_ItemDetailsRevisionObjectNotExists")));

                    return result;
                }

                var isHana = ConnectionHolder.DbType == DatabaseType.HANA;

                var recordset = ConnectionHolder.GetCompany().GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;

                try
                {
                    // HANA needs CALL with bracketed arguments and a closing semicolon, while SQL
                    // Server needs EXEC with bare arguments; both forms pass 2 and null.
                    recordset.DoQuery(string.Format("{0} \"DORBEFEN_UpdateItemRevisionsTable\" {1}", isHana ? "CALL" : "EXEC", isHana ? "(2,null);" : "2,null"));
                }
                finally
                {
                    if (recordset != null)
                    {
                        Memory.ReleaseComObject(recordset);
                    }
                }

                return new Result();
            }
            catch (Exception exception)
            {
                var result = new Result();

                result.Add(new Error(exception.Message));

                return result;
            }
        }
    }
}
