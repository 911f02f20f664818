/*
 * Fills drop-ship defaults in one DoQuery call. U_EnDrpShip in @DORBEFEN_CONFIG becomes 'N', and
 * U_DflDropShip there and U_DropShipWHS on OBPL become '' when null or empty. Query errors
 * propagate to the caller, while the recordset is still released in finally.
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
    [ExecuteInstallAction(3.751)]
    class SetDefaultDropShipWhsFields : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            var query = string.Empty;
            switch (ConnectionHolder.DbType)
            {
                case DatabaseType.SQL:
                    // Three statements separated by semicolons go as one batch. For U_DflDropShip
                    // and U_DropShipWHS only nulls actually change, since an empty value is
                    // rewritten as empty.
                    query = "update [@DORBEFEN_CONFIG] set U_EnDrpShip = 'N' where isnull(U_EnDrpShip,'') = '';\r\n                              update [@DORBEFEN_CONFIG] set U_DflDropShip = '' where isnull(U_DflDropShip,'') = '';\r\n                              update [OBPL] set U_DropShipWHS = '' where isnull(U_DropShipWHS,'') = '';";
                    break;
                case DatabaseType.SAPHANA:
                    // On SAP HANA the three updates are wrapped in a do begin ... end anonymous
                    // block, so they can also go through a single DoQuery call.
                    query = "do begin update \"@DORBEFEN_CONFIG\" set \"U_EnDrpShip\"='N' where ifnull(\"U_EnDrpShip\",'') = '';\r\n                              update \"@DORBEFEN_CONFIG\" set \"U_DflDropShip\"='' where ifnull(\"U_DflDropShip\",'') = '';\r\n                              update \"OBPL\" set \"U_DropShipWHS\"='' where ifnull(\"U_DropShipWHS\",'') = ''; end;";
                    break;
                default:
                    return new Result();
            }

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
