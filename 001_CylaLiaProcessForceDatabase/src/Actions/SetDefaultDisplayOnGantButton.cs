/*
 * Sets U_GantResXFld in @DORBEFEN_CONFIG to 'DocNum' wherever it is null or empty, using a query
 * written for the connected database type, and returns an empty Result.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(2.200)]
    class SetDefaultDisplayOnGantButton : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            string query = string.Empty;
            // SQL Server gets bracket quoting with isnull, and SAP HANA gets double quotes with
            // ifnull. In both, the WHERE clause keeps any value already set.
            switch (ConnectionHolder.DbType)
            {
                case DatabaseType.SQL:
                    query = "update [@DORBEFEN_CONFIG] set U_GantResXFld = 'DocNum' where isnull(U_GantResXFld,'') = ''";
                    break;
                case DatabaseType.SAPHANA:
                    query = "update \"@DORBEFEN_CONFIG\" set \"U_GantResXFld\"='DocNum' where ifnull(\"U_GantResXFld\",'') = ''";
                    break;
                // Any other database type runs nothing and reports success with an empty Result.
                default:
                    return new Result();
            }

            // Query errors propagate; the recordset is released either way.
            Recordset rsetDocumentsSample = ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                rsetDocumentsSample.DoQuery(query);
            }
            finally
            {
                Memory.ReleaseComObject(rsetDocumentsSample);
            }
            return new Result();
        }
    }
}
