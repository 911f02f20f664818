/*
 * Attaches the "Cost Accounting: Contra Account" query of the "Process Force" category to item
 * U_CT_ContrAcct on form "810", the same form CostCentersAccountFS targets.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.FormattedSerches
{
    public class CostCentersConntrAcctFS : FormattedSearch
    {
        public CostCentersConntrAcctFS()
        {
            this.QueryCategoryName = "Process Force";
            this.QueryName = "Cost Accounting: Contra Account";
            this.FormID = "810";
            this.ItemID = "U_CT_ContrAcct";
            this.ColID = "-1";
            // bofsaQuery makes the search run that saved query; Refresh, ForceRefresh and ByField
            // all stay tNO.
            this.ActionType = BoFormattedSearchActionEnum.bofsaQuery;
            this.Refresh = BoYesNoEnum.tNO;
            this.FieldID = null;
            this.ForceRefresh = BoYesNoEnum.tNO;
            this.ByField = BoYesNoEnum.tNO;
        }
    }
}
