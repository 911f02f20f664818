/*
 * Attaches the shared "WIP Account List" query to item U_WipCntrAcc of form "62", with settings
 * equal to ItemGroupWIPAcctFS apart from the form ID.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.FormattedSerches
{
    public class WhsWipAcctFS : FormattedSearch
    {
        public WhsWipAcctFS()
        {
            this.QueryCategoryName = "Process Force";
            this.QueryName = "WIP Account List";
            this.FormID = "62";
            this.ItemID = "U_WipCntrAcc";
            this.ColID = "-1";
            this.ActionType = BoFormattedSearchActionEnum.bofsaQuery;
            // Refresh and ForceRefresh are both tNO, as in every formatted search here.
            this.Refresh = BoYesNoEnum.tNO;
            this.FieldID = null;
            this.ForceRefresh = BoYesNoEnum.tNO;
            this.ByField = BoYesNoEnum.tYES;
        }
    }

    
}
