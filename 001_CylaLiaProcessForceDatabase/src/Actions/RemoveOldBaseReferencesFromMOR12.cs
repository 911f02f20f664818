using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(3.751, false)]
    internal class RemoveOldBaseReferencesFromMOR12 : CylaLia.Core.DI.Setup.Actions.SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // Base references with no matching BOM12 operation on all five keys are blanked, the
            // operation number to 0. The NOT EXISTS form runs on both SQL Server and HANA, so this step
            // does not branch by engine.
            string query = @"update ""@DORBEFEN_MOR12"" set ""U_BaseMorCode"" = '', ""U_BaseRevCode"" = '', ""U_BaseRtgCode"" = '', ""U_BaseRtgOprCode"" = 0 where not exists (select 1 from ""@DORBEFEN_BOM12"" bom12 where ""@DORBEFEN_MOR12"".""U_BaseMorCode"" = bom12.""U_BomCode"" and ""@DORBEFEN_MOR12"".""U_BaseRevCode"" = bom12.""U_RevCode"" and ""@DORBEFEN_MOR12"".""U_BaseRtgCode"" = bom12.""U_RtgCode"" and ""@DORBEFEN_MOR12"".""U_BaseRtgOprCode"" = bom12.""U_RtgOprCode"" and ""@DORBEFEN_MOR12"".""U_OprCode"" = bom12.""U_OprCode"")";
            var rs = CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty).GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoRecordset);
            rs.DoQuery(query);
            return new Result();
        }
    }
}
