/*
 * Corrects the display Name of five authorization entries in OUPT, each found by its AbsId. The
 * updates run one after another on one recordset, which is always released.
 */
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class UpdateIncorrectNamesAuthorization : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Each update matches a single AbsId, so an entry that does not exist simply updates
            // no rows and causes no error.
            string query = "update \"OUPT\" set \"Name\"='Document Status Change Wizard'  where \"AbsId\" = 'DORBEFEN_DocStaChaWiz'";
            string query2 = "update \"OUPT\" set \"Name\"='Orderless Production Document'  where \"AbsId\" = 'DORBEFEN_OPRD'";
            string query3 = "update \"OUPT\" set \"Name\"='Weight Document'  where \"AbsId\" = 'DORBEFEN_OWDC'";
            string query4 = "update \"OUPT\" set \"Name\"='Bill of Materials Report or BOM Report'  where \"AbsId\" = 'DORBEFEN_BOMREP'";
            string query5 = "update \"OUPT\" set \"Name\"='Bill of Materials Report - Selection Criteria'  where \"AbsId\" = 'DORBEFEN_BOMREPCR'";
            var rs = CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // There is no catch. A failing statement stops the rest and its exception propagates
            // after finally releases the recordset.
            try
            {
                rs.DoQuery(query);
                rs.DoQuery(query2);
                rs.DoQuery(query3);
                rs.DoQuery(query4);
                rs.DoQuery(query5);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(rs);
            }
            return new Result();
        }
    }
}
