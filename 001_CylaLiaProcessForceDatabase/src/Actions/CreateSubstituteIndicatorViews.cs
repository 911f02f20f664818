using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// The two views the bill of materials screen reads when an item is picked into a row, to flag the
    /// row as having substitutes: per item, the revisions that have substitute lines (@DORBEFEN_SIT1 of
    /// the item's substitutes record, keyed by ItemCode); per bill of materials (@DORBEFEN_OBOM's Code),
    /// the component item and revision of the substitutes' BOM configuration lines (@DORBEFEN_SIT2,
    /// which hold the bill's item and revision).
    /// </summary>
    [ExecuteInstallAction(4.444)]
    public class CreateSubstituteIndicatorViews : SetupCustomAction
    {
        private const string ItemSql = @"CREATE VIEW ""DORBEFEN_SubstituteIndicator"" AS SELECT
 T0.""Code"" AS ""ItemCode"", T0.""U_Revision"" AS ""Revision""
FROM ""@DORBEFEN_SIT1"" T0";

        private const string BomSql = @"CREATE VIEW ""DORBEFEN_BomSubstituteIndicator"" AS SELECT
 T1.""Code"" AS ""BomCode"", T0.""Code"" AS ""U_ItemCodeIT"", T0.""U_ParentRevCode"" AS ""U_RevisionIT""
FROM ""@DORBEFEN_SIT2"" T0
JOIN ""@DORBEFEN_OBOM"" T1 ON T1.""U_ItemCode"" = T0.""U_BomCode"" AND T1.""U_Revision"" = T0.""U_BomRevCode""";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            var rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rs.DoQuery(ItemSql);
            rs.DoQuery(BomSql);
            return new Result();
        }
    }
}
