using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// The view the costed bill of materials screen reads when it expands a resource row: one row per
    /// resource line of a bill of materials' routing operation (@DORBEFEN_BOM16, its rates, times and
    /// cycles) and resource costing of that resource (@DORBEFEN_ORCT, per cost category), keyed by the
    /// bill of materials' item and revision (@DORBEFEN_OBOM, as the screen passes them), with the
    /// costs lines (@DORBEFEN_RCT1) of the queue (QT), setup (ST), run (RT) and stock (TT) time side by
    /// side under their cost type as prefix.
    /// </summary>
    [ExecuteInstallAction(4.444)]
    public class CreateCostedBomResourcesCostingView : SetupCustomAction
    {
        private const string Sql = @"CREATE VIEW ""DORBEFEN_CostedBomResourcesCosting"" AS SELECT
 T1.""U_ItemCode"" AS ""U_BomCode"", T1.""U_Quantity"", T1.""U_Revision"" AS ""U_RevCode"", T0.""U_RtgCode"", T0.""U_OprCode"", T0.""U_RscCode"", T2.""U_CostCategoryCode"",
 T0.""U_QueueRate"", T0.""U_QueueTime"", QT.""U_CostType"" AS ""QTCostType"", QT.""U_HourRate"" AS ""QTHourRate"", QT.""U_FixOH"" AS ""QTFixOH"", QT.""U_VarOH"" AS ""QTVarOH"", QT.""U_Total"" AS ""QTTotal"",
 T0.""U_SetupRate"", T0.""U_SetupTime"", ST.""U_CostType"" AS ""STCostType"", ST.""U_HourRate"" AS ""STHourRate"", ST.""U_FixOH"" AS ""STFixOH"", ST.""U_VarOH"" AS ""STVarOH"", ST.""U_Total"" AS ""STTotal"",
 T0.""U_RunRate"", T0.""U_RunTime"", RT.""U_CostType"" AS ""RTCostType"", RT.""U_HourRate"" AS ""RTHourRate"", RT.""U_FixOH"" AS ""RTFixOH"", RT.""U_VarOH"" AS ""RTVarOH"", RT.""U_Total"" AS ""RTTotal"",
 T0.""U_StockRate"", T0.""U_StockTime"", TT.""U_CostType"" AS ""TTCostType"", TT.""U_HourRate"" AS ""TTHourRate"", TT.""U_FixOH"" AS ""TTFixOH"", TT.""U_VarOH"" AS ""TTVarOH"", TT.""U_Total"" AS ""TTTotal"",
 T0.""U_HasCycles"", T0.""U_CycleCap"", T0.""U_NrOfResources""
FROM ""@DORBEFEN_BOM16"" T0
JOIN ""@DORBEFEN_OBOM"" T1 ON T1.""Code"" = T0.""Code""
JOIN ""@DORBEFEN_ORCT"" T2 ON T2.""U_RscCode"" = T0.""U_RscCode""
LEFT JOIN ""@DORBEFEN_RCT1"" QT ON QT.""Code"" = T2.""Code"" AND QT.""U_CostType"" = 'QT'
LEFT JOIN ""@DORBEFEN_RCT1"" ST ON ST.""Code"" = T2.""Code"" AND ST.""U_CostType"" = 'ST'
LEFT JOIN ""@DORBEFEN_RCT1"" RT ON RT.""Code"" = T2.""Code"" AND RT.""U_CostType"" = 'RT'
LEFT JOIN ""@DORBEFEN_RCT1"" TT ON TT.""Code"" = T2.""Code"" AND TT.""U_CostType"" = 'TT'";

        public override Result Run(ProgressBarManager progressBar = null)
        {
            var rs = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset) as Recordset;
            rs.DoQuery(Sql);
            return new Result();
        }
    }
}
