/*
 * Attaches the "WIP Account List" query, which ItemCodeWIPAcctFS and WhsWipAcctFS also use, to
 * item U_WipCntrAcc on form "63" with column "-1".
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.FormattedSerches
{
    public class ItemGroupWIPAcctFS : FormattedSearch
    {
        public ItemGroupWIPAcctFS()
        {
            this.QueryCategoryName = "Process Force";
            this.QueryName = "WIP Account List";
            this.FormID = "63";
            this.ItemID = "U_WipCntrAcc";
            this.ColID = "-1";
            this.ActionType = BoFormattedSearchActionEnum.bofsaQuery;
            this.Refresh = BoYesNoEnum.tNO;
            this.FieldID = null;
            this.ForceRefresh = BoYesNoEnum.tNO;
            // It is tYES here and in WhsWipAcctFS; the other formatted searches leave ByField at
            // tNO.
            this.ByField = BoYesNoEnum.tYES;
        }
    }
}
