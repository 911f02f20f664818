/*
 * Sets U_PDCRaiseDown in @DORBEFEN_CONFIG to 'N' where it is null or empty, using a recordset from
 * the company returned for Token.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using System;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    class SetDefaultRaiseDownOption : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // COALESCE exists on both SQL Server and SAP HANA, so one query text serves every
            // database type.
            string query = "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_PDCRaiseDown\" = 'N' WHERE COALESCE(\"U_PDCRaiseDown\", '') = ''";
            Recordset rset = ConnectionHolder.GetCompany(Token).GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                rset.DoQuery(query);
            }
            catch (Exception)
            {

            }
            finally
            {
                Memory.ReleaseComObject(rset);
            }

            return new Result();
        }

    }
}
