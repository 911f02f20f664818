/*
 * Seeds default cost settings on @DORBEFEN_OIDT and on OITB. Rows whose inheritance flag is null
 * or empty get cost type 'AC' and an empty cost price list, and then the flag is set to 'Y'. The
 * six statements run one by one through separate QueryManager instances. Any exception is turned
 * into an Error in the returned Result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(4.0181)]
    class SetDefaultCostTypeAndPriceListInheritanceFlags : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Order matters here. The flag column is both the filter and the last thing written,
            // so the two value updates must run before it. Otherwise the flag would already be 'Y'
            // and they would match no rows.
            string[] HANA_QUERIES = new string[]
            {
                "UPDATE \"@DORBEFEN_OIDT\" SET \"U_DfltCostType\" = N'AC' WHERE IFNULL(\"U_InhCstTpFromItmGrp\", N'') = N''",
                "UPDATE \"@DORBEFEN_OIDT\" SET \"U_DfltCostPriceList\" = N'' WHERE IFNULL(\"U_InhCstTpFromItmGrp\", N'') = N''",
                "UPDATE \"@DORBEFEN_OIDT\" SET \"U_InhCstTpFromItmGrp\" = N'Y' WHERE IFNULL(\"U_InhCstTpFromItmGrp\", N'') = N''",
                "UPDATE \"OITB\" SET \"U_DfltCostType\" = N'AC' WHERE IFNULL(\"U_InhCstTpFromGenSet\", N'') = N''",
                "UPDATE \"OITB\" SET \"U_DfltCostPriceList\" = N'' WHERE IFNULL(\"U_InhCstTpFromGenSet\", N'') = N''",
                "UPDATE \"OITB\" SET \"U_InhCstTpFromGenSet\" = N'Y' WHERE IFNULL(\"U_InhCstTpFromGenSet\", N'') = N''"
            };
            // These are the same six statements as HANA_QUERIES with ISNULL in place of IFNULL,
            // and the two arrays must stay in step.
            string[] MsSQL_QUERIES = new string[]
            {
                "UPDATE \"@DORBEFEN_OIDT\" SET \"U_DfltCostType\" = N'AC' WHERE ISNULL(\"U_InhCstTpFromItmGrp\", N'') = N''",
                "UPDATE \"@DORBEFEN_OIDT\" SET \"U_DfltCostPriceList\" = N'' WHERE ISNULL(\"U_InhCstTpFromItmGrp\", N'') = N''",
                "UPDATE \"@DORBEFEN_OIDT\" SET \"U_InhCstTpFromItmGrp\" = N'Y' WHERE ISNULL(\"U_InhCstTpFromItmGrp\", N'') = N''",
                "UPDATE \"OITB\" SET \"U_DfltCostType\" = N'AC' WHERE ISNULL(\"U_InhCstTpFromGenSet\", N'') = N''",
                "UPDATE \"OITB\" SET \"U_DfltCostPriceList\" = N'' WHERE ISNULL(\"U_InhCstTpFromGenSet\", N'') = N''",
                "UPDATE \"OITB\" SET \"U_InhCstTpFromGenSet\" = N'Y' WHERE ISNULL(\"U_InhCstTpFromGenSet\", N'') = N''"
            };
            List<String> queryList = new List<String>(ConnectionHolder.DbType == DatabaseType.SAPHANA ? HANA_QUERIES : MsSQL_QUERIES);
            try
            {
                foreach (string query in queryList)
                {
                    var queryManager = new QueryManager();
                    queryManager.CommandText = query;
                    using (queryManager.Execute()) { }

                }
                return new Result();
            }
            catch (Exception e)
            {
                Result result = new Result();
                result.Add(new Error(e.Message));
                return result;
            }
        }
    }
}
