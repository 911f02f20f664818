// Written from its callers in this repo: the screens set form.ReportType to the report type
// registered for their form type, so the client offers that type's layouts for printing.
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.UI.Tools
{
    public static partial class ReportTypeTools
    {
        /// <summary>
        /// The code of the report type (RTYP) registered for the form type, the add-on's own
        /// (named addOnName, spaces ignored) first; empty when the form type has none.
        /// </summary>
        public static string GetReportType(string token, string formType, string addOnName)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery(
                    "SELECT \"CODE\" FROM \"RTYP\" WHERE \"FRM_TYPE\" = @p0 " +
                    "ORDER BY CASE WHEN REPLACE(COALESCE(\"ADD_NAME\", ''), ' ', '') = REPLACE(@p1, ' ', '') THEN 0 ELSE 1 END, \"AbsEntry\"",
                    formType, addOnName ?? string.Empty);
                return rs.RecordCount == 0 ? string.Empty : rs.Fields.Item("CODE").Value.ToString();
            }
        }
    }
}
