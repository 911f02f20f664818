/*
 * Helpers for the pick order form's batch allocation, both working on the pick order object kept
 * under "pOrderUdo" for the form's UniqueID. One finds the required item behind a pick-items row,
 * picks the bin or plain batch grid for it and saves that grid's focused cell in
 * availableBatchesActiveCell. The other auto-allocates batches for picked lines, then copies the
 * pick items to the batch creator form.
 */
using Application = CylaLia.Core.CoreGod;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Functions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Windows;
using CylaLia.Core.UI.Windows.WindowsUtils;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using SAPbouiCOM;
using System.Linq;
using CylaLia.ProcessForce.UI.Utils;
using CylaLia.Core.DI.Database.ConditionsManager;
using CylaLia.Core.DI.Database.WhichUsedManager;
using CylaLia.Core.DI.Database.RemoteAttachments;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Forms.WhichUsed;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.SelectedTablesForms;
using CylaLia.Core.Logging;
using CylaLia.ProcessForce.UI.Alerts;
using CylaLia.Core.UI.Alerts;
using CylaLia.Core.DI;
using CylaLia.Core;
using CylaLia.ProcessForce.Security;
using CylaLia.ProcessForce.Security.Modules;
using CylaLia.Core.UI.EventsManager;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.API.PriceUpdateLog;
using CylaLia.ProcessForce.Utils;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickOrderHelper
    {
        public static void RememberActiveCellForBatchForPick(Form frm, int pickItemRowNum)
        {
            // The row's LineNum is matched against each required item's U_LineNum to find the
            // order line.
            var dtPickItms = frm.DataSources.DataTables.Item("dtPickItms");
            int pickItemLineNum = dtPickItms.GetValue("LineNum", pickItemRowNum);
            

            IPickOrder pOrder = FormDataHolder.GetResource(frm.UniqueID, "pOrderUdo");

            // Moves the current line of RequiredItems. If no line matches, the cursor stays on the
            // last line and that line's warehouse and item are used.
            for (int i = 0; i < pOrder.RequiredItems.Count; i++)
            {
                pOrder.RequiredItems.SetCurrentLine(i);

                if (pOrder.RequiredItems.U_LineNum == pickItemLineNum)
                    break;
            }

            var binEnabled = ItemUtils.CkeckBinEbabledWarehouse("", pOrder.RequiredItems.U_SrcWhsCode);
            
            Grid allocationsGridObject = null;

            // "grdBtch" is used only when the item is issued primarily by bin locations and its
            // source warehouse is bin-enabled. Every other case uses "grdBatches".
            if (ItemUtils.GetIssuePrimaryByForItem(string.Empty, pOrder.RequiredItems.U_ItemCode) == IssuePrimarilyByEnum.ipbBinLocations && binEnabled)
            {
                allocationsGridObject = frm.Items.Item("grdBtch").Specific as Grid;
            }
            else
            {
                allocationsGridObject = frm.Items.Item("grdBatches").Specific as Grid;
            }

            // Saved in availableBatchesActiveCell, where other members of this class can read it.
            availableBatchesActiveCell = allocationsGridObject.GetCellFocus();
        }

        internal static void AutoSelectAllgatches(Form currentForm, int v)
        {
            IPickOrder pOrder = FormDataHolder.GetResource(currentForm.UniqueID, "pOrderUdo");
            // Only filled rows with a picked quantity above zero are allocated. Rows with zero or
            // negative quantity are skipped.
            foreach (var reqItem in from IPickOrderRequiredItems r in pOrder.RequiredItems
                                    where (r as ChildBeans).IsRowFilled() && r.U_PickedQty > 0
                                    select r)
            {
                (reqItem as PickOrderRequiredItems).AutoAllocateBatches();
            }
           

            // Runs after every allocation, so the copy holds the new batches.
            CopyPickItemsToBatchCreatorForm(currentForm, pOrder, v, false);
        }
    }
}
