using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// The functions the client's removal question checks before a project (Projects - Setup) or a distribution
    /// rule is removed: the codes of the bills of materials whose header (@DORBEFEN_OBOM) or component, co-product,
    /// scrap or routing resource lines (@DORBEFEN_BOM1, BOM3, BOM4, BOM16) name the project (U_Project) or the
    /// distribution rule (U_OcrCode to U_OcrCode5). Any row refuses the removal.
    /// </summary>
    [ExecuteInstallAction(4.444)]
    public class CreateBomUseFunctions : SetupCustomAction
    {
        private static string Function(string name, string parameter, string condition)
        {
            string select = string.Empty;
            foreach (string table in new[] { "OBOM", "BOM1", "BOM3", "BOM4", "BOM16" })
            {
                select += (select.Length > 0 ? " UNION " : string.Empty) + @"SELECT ""Code"" FROM ""@DORBEFEN_" + table + @""" WHERE " + condition;
            }
            return @"CREATE FUNCTION """ + name + @""" (IN """ + parameter + @""" NVARCHAR(100)) RETURNS TABLE (""Code"" NVARCHAR(50))
LANGUAGE SQLSCRIPT AS
BEGIN
 RETURN " + select + @";
END";
        }

        public override Result Run(ProgressBarManager progressBar = null)
        {
            var rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rs.DoQuery(Function("DORBEFEN_ProjectInBOM", "Project", @"""U_Project"" = :""Project"""));
            rs.DoQuery(Function("DORBEFEN_DistributionRuleInBOM", "Rule",
                @":""Rule"" IN (""U_OcrCode"", ""U_OcrCode2"", ""U_OcrCode3"", ""U_OcrCode4"", ""U_OcrCode5"")"));
            return new Result();
        }
    }
}
