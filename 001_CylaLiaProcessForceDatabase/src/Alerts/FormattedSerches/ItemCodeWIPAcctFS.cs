/*
 * Hooks the shared "WIP Account List" query to form "150", item "28", column U_WipCntrAcc; it is
 * the only one of the three WIP searches that names a column instead of "-1".
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.FormattedSerches
{
    public class ItemCodeWIPAcctFS : FormattedSearch
    {
        public ItemCodeWIPAcctFS()
        {
            this.QueryCategoryName = "Process Force";
            this.QueryName = "WIP Account List";
            this.FormID = "150";
            this.ItemID = "28";
            this.ColID = "U_WipCntrAcc";
            this.ActionType = BoFormattedSearchActionEnum.bofsaQuery;
            this.Refresh = BoYesNoEnum.tNO;
            this.FieldID = null;
            this.ForceRefresh = BoYesNoEnum.tNO;
            // ByField stays tNO here, whereas ItemGroupWIPAcctFS and WhsWipAcctFS set it to tYES.
            this.ByField = BoYesNoEnum.tNO;
        }
    }
}
