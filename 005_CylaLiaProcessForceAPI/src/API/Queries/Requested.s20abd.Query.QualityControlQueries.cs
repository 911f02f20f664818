using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Queries.QualityControl;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class QualityControlQueries
        {
            /// <summary>
            /// The SQL text (for the data selector, which takes SQL text only) of the item's test
            /// protocols that apply to a transaction, as QualityControlBaseQueries.CountOfQualityControlTestProtocols
            /// counts them. Columns in the order of the QC test tools' selector captions: whether the
            /// protocol makes a test pool (U_FrqCreatePool, hidden, read by name), the same as the
            /// shown test type, the protocol's code (U_TestPrclCode, read by name) and name, item,
            /// revision and template.
            /// </summary>
            public static string QualityControlTestProtocols(string itemCode, string revisionCode, string operationCode, string transactionTypeField, string businessPartnerTypeField, string businessPartnerCode, bool isPickReceipt)
            {
                var qm = new QueryManager();
                qm.CommandText = "SELECT T0.\"U_FrqCreatePool\", T0.\"U_FrqCreatePool\" AS \"QCTestType\", T0.\"U_TestPrclCode\", T0.\"U_TestPrclName\", " +
                    "T0.\"U_ItemCode\", T0.\"U_RevCode\", T0.\"U_TemplateCode\" FROM \"@DORBEFEN_OTCL\" T0 " +
                    "WHERE T0.\"U_ItemCode\" = @itemCode AND T0." + QualityControlBaseQueries.Column(transactionTypeField) + " = 'Y' " +
                    "AND (@revCode = '' OR IFNULL(T0.\"U_RevCode\", '') = '' OR T0.\"U_RevCode\" = @revCode) " +
                    "AND (@oprCode = '' OR IFNULL(T0.\"U_TrsOprCode\", '') = '' OR T0.\"U_TrsOprCode\" = @oprCode) " +
                    QualityControlBaseQueries.PartnerCondition(businessPartnerTypeField, "@bpCode", isPickReceipt);
                qm.AddParameter("itemCode", itemCode);
                qm.AddParameter("revCode", revisionCode ?? string.Empty);
                qm.AddParameter("oprCode", operationCode ?? string.Empty);
                qm.AddParameter("bpCode", businessPartnerCode ?? string.Empty);
                return qm.GetPreparedSQL();
            }
        }
    }
}
