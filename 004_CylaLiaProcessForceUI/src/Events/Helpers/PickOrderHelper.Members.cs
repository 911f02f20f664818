using CylaLia.ProcessForce.API.Documents.PickOrder;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using SAPbobsCOM;
using Form = SAPbouiCOM.Form;
using Grid = SAPbouiCOM.Grid;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        /// <summary>The DocEntry the next pick order gets (on the add-on's connection).</summary>
        public static int GetNextDocEntry()
        {
            return GetNextDocEntry(string.Empty);
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        /// <summary>Whether the bin allocation is the one of the picked serial line (serial.ItmLn: its line number).</summary>
        private static bool snFilter(IPickOrderBinAllocations allocation, dynamic serial)
        {
            return allocation.U_SnAndBnLine == (int)serial.ItmLn;
        }
    }
}

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        /// <summary>
        /// The batch selector's Auto Select: the open quantity of the items grid's row (OpenQty) is
        /// spread over the available batches shown (the bin grid when the line's warehouse has bins and
        /// its item is issued primarily by bins, else the batch grid), in their order, each row up to its
        /// quantity less what the general settings' auto allocation method (U_AABPOMth) deducts (on other
        /// pick orders, allocated, or both; AutoAllocationBatchPickOrderMethodCalculation); those rows are
        /// selected with their quantity and picked (SelectBatchForPick), without the question on batches
        /// wanted on other orders (AutoAllocateClicked).
        /// </summary>
        public static void AutoSelectBatchForPick(Form frm, int pickItemRowNum)
        {
            frm.Freeze(true);
            AutoAllocateClicked = true;
            try
            {
                IPickOrder pOrder = (IPickOrder)FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");
                var dtPickItms = frm.DataSources.DataTables.Item("dtPickItms");
                int lineNum = dtPickItms.GetValue("LineNum", pickItemRowNum);
                for (int i = 0; i < pOrder.RequiredItems.Count; i++)
                {
                    pOrder.RequiredItems.SetCurrentLine(i);
                    if (pOrder.RequiredItems.U_LineNum == lineNum)
                        break;
                }
                bool bins = ItemUtils.CkeckBinEbabledWarehouse(string.Empty, pOrder.RequiredItems.U_SrcWhsCode)
                    && ItemUtils.GetIssuePrimaryByForItem(string.Empty, pOrder.RequiredItems.U_ItemCode) == IssuePrimarilyByEnum.ipbBinLocations;
                Grid grd = frm.Items.Item(bins ? "grdBtch" : "grdBatches").Specific as Grid;
                var dtAvItms = frm.DataSources.DataTables.Item(bins ? "dtBinBat" : "dtBatches");
                double needed = Convert.ToDouble(dtPickItms.GetValue("OpenQty", pickItemRowNum));
                if (needed <= 0)
                {
                    Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TotalNeededisZero"));
                    return;
                }
                string option = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_AABPOMth");
                grd.Rows.SelectedRows.Clear();
                for (int r = 0; r < dtAvItms.Rows.Count && needed > 0; r++)
                {
                    double rowmaxQty = Convert.ToDouble(dtAvItms.GetValue("BatchQty", r));
                    AutoAllocationBatchPickOrderMethodCalculation(bins, Convert.ToDouble(dtAvItms.GetValue("OnPor", r)), bins ? 0 : Convert.ToDouble(dtAvItms.GetValue("AllocQty", r)), ref rowmaxQty, option);
                    double take = Math.Min(rowmaxQty, needed);
                    if (take <= 0)
                        continue;
                    dtAvItms.SetValue("SelBtnQty", r, take);
                    SelectRowInGrid(r, grd);
                    needed -= take;
                }
                SelectBatchForPick(frm, pickItemRowNum);
            }
            finally
            {
                AutoAllocateClicked = false;
                frm.Freeze(false);
            }
        }
    }
}
