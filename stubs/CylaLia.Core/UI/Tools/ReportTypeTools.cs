// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The report type a screen prints and previews with: the code of the report type (RTYP) that the
// install registered under the screen's form type, as its name or its menu; empty when none is.

using CylaLia.Core.DI.Database;

namespace CylaLia.Core.UI.Tools
{
    public static partial class ReportTypeTools
    {
        /// <summary>The add-on names the callers give as the report type's category.</summary>
        public static class ReportTypeCategory
        {
            public const string ProcessForce = "ProcessForce";
        }

        public static string GetReportType(string token, string formType, string category)
        {
            using (CTRecordset rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT \"CODE\" FROM \"RTYP\" WHERE \"NAME\" = @p0 OR \"MNU_ID\" = @p0 ORDER BY \"AbsEntry\"", formType);
                return rs.RecordCount == 0 ? string.Empty : (string)rs.Fields.Item(0).Value;
            }
        }
    }
}
