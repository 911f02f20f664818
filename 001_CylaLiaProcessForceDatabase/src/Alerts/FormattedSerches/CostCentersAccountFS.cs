/*
 * Describes a formatted search that runs the saved query "Cost Accounting: Cost Accounts" from the
 * "Process Force" category on item U_CT_Acct5 of form "810", with no automatic refresh.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.FormattedSerches
{
    public class CostCentersAccountFS : FormattedSearch
    {
        public CostCentersAccountFS()
        {
            this.QueryCategoryName = "Process Force";
            this.QueryName = "Cost Accounting: Cost Accounts";
            this.FormID = "810";
            this.ItemID = "U_CT_Acct5";
            this.ColID = "-1";
            this.ActionType = BoFormattedSearchActionEnum.bofsaQuery;
            this.Refresh = BoYesNoEnum.tNO;
            // FieldID stays null in every formatted search class here.
            this.FieldID = null;
            this.ForceRefresh = BoYesNoEnum.tNO;
            this.ByField = BoYesNoEnum.tNO;
        }
    }
}
