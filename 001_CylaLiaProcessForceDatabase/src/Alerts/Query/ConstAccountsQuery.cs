/*
 * Defines three installable saved queries over the OACT account table, each setting category,
 * description and SQL text in its constructor for the base Query model to register. All three
 * return account code and name for postable accounts. The cost-account query also filters on
 * ActType, while the contra and WIP queries use identical SQL.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.ProcessForce.API.Queries.SystemQueries;

namespace CylaLia.ProcessForce.Database.Alerts.Query
{
    [Install]
    public class ConstAccountsQuery : Core.DI.Setup.UDO.Model.Query
    {
        public const string CostAcct = "Cost Accounting: Cost Accounts";

        public ConstAccountsQuery()
        {
            QueryCategory = "Process Force";
            QueryDescription = CostAcct;
            // Lists only postable accounts whose ActType is 'E'. The N'Y' literal compares
            // Postable against a Unicode string.
            QueryString = @"SELECT T0.""AcctCode"", T0.""AcctName"" FROM ""OACT"" T0 WHERE T0.""Postable"" = N'Y' AND T0.""ActType"" = 'E'";
        }
    }

    [Install]
    public class CostAccountContraQery : Core.DI.Setup.UDO.Model.Query
    {
        public const string ContrAcct = "Cost Accounting: Contra Account";

        public CostAccountContraQery()
        {
            QueryCategory = "Process Force";
            QueryDescription = ContrAcct;
            // Unlike the cost-account query, this one has no ActType filter, so every postable
            // account is offered.
            QueryString = @"SELECT T0.""AcctCode"", T0.""AcctName"" FROM ""OACT"" T0 WHERE T0.""Postable"" = N'Y'";
        }
    }

    [Install]
    public class WipAcctListQuery : Core.DI.Setup.UDO.Model.Query
    {
        public WipAcctListQuery()
        {
            QueryCategory = "Process Force";
            QueryDescription = WipAcctListQueryName;
            QueryString = @"SELECT T0.""AcctCode"", T0.""AcctName"" FROM ""OACT"" T0 WHERE T0.""Postable"" = N'Y'";
        }

        public const string WipAcctListQueryName = "WIP Account List";
    }
}
