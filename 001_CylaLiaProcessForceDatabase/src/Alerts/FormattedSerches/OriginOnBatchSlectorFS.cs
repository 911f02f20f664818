/*
 * Defines the "Origin On Batch Selector" formatted search, which runs that saved query from the
 * "Process Force" category for column U_Origin of item "3" on form "41".
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Alerts.FormattedSerches
{
    /// <summary>
    /// Among the formatted search classes here, only this one carries the Install attribute.
    /// </summary>
    [Install]
    public class OriginOnBatchSlectorFS : FormattedSearch
    {
       

        public OriginOnBatchSlectorFS()
        {
            this.QueryCategoryName = "Process Force";
            this.QueryName = "Origin On Batch Selector";
            this.FormID = "41";
            this.ItemID = "3";
            this.ColID = "U_Origin";
            this.ActionType = BoFormattedSearchActionEnum.bofsaQuery;
            this.Refresh = BoYesNoEnum.tNO;
            this.FieldID = null;
            this.ForceRefresh = BoYesNoEnum.tNO;
            this.ByField = BoYesNoEnum.tNO;
        }
    }
}
