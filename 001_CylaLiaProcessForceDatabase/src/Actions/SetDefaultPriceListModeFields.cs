/*
 * Overwrites the default price list mode with N'GL' in four places: the configuration table, OITB
 * and "@DORBEFEN_OIDT". It also sets the default cost price list in "@DORBEFEN_OCCT" to N'PP'. All
 * four updates share one recordset.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Menus;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    public class SetDefaultPriceListModeFields : Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // None of these statements has a WHERE clause, so every row is overwritten, including
            // rows that already held a different value.
            const string configQuery = "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_DfltPrMod\" = N'GL'";
            const string basicDataQuery = "UPDATE \"OITB\" SET \"U_DfltPrMod\" = N'GL'"; //GL
            const string technologyQuery = "UPDATE \"@DORBEFEN_OIDT\" SET \"U_DfltPrMod\" = N'GL'"; //GL
            const string calculatingCost = "UPDATE \"@DORBEFEN_OCCT\" SET \"U_DfltCostPriceList\" = N'PP'"; //PP
            SAPbobsCOM.Recordset rs = (SAPbobsCOM.Recordset)ConnectionHolder.GetCompany(Token).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            // There is no catch. The first failing statement skips the rest, and its exception
            // propagates after finally releases the recordset.
            try
            {
                rs.DoQuery(configQuery);
                rs.DoQuery(basicDataQuery);
                rs.DoQuery(technologyQuery);
                rs.DoQuery(calculatingCost);
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }

            return new Result();
        }
    }
}
