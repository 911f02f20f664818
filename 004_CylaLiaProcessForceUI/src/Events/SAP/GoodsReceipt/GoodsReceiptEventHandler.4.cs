/*
 * Handles SAP UI events for goods receipt forms. A link click on an item row in the item matrix
 * opens that item's bill of materials, if one exists, in place of the default link target. Data
 * selector results on form type 721 either create or open a quality control test. HandleEvent
 * reports true only for form type 721.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent]
    [ApplyFilter(new string[] { "721", "143" })]
    internal class GoodsReceiptEventHandler : ApplicationItemEvent
    {
        #region MatrixLinkPressed

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only links in column "1" of matrix "13" are handled; other link clicks go
                // through unchanged.
                if (itemEvent.ItemUID.ToString() == "13" && itemEvent.ColUID.ToString() == "1")
                {
                    DBDataSource items = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");

                    // Matrix rows start at 1 and data source offsets start at 0, so row 1 reads
                    // offset 0.
                    string itemCode = items.GetValue("ItemCode", itemEvent.Row - 1).Trim();
                    string revision = items.GetValue("U_Revision", itemEvent.Row - 1).Trim();

                    if (CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.BillOfMaterialExists("", itemCode, revision, false))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                        // Cancelling the bubble stops the default link action once the bill of
                        // materials form has opened.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        #endregion MatrixLinkPressed

        #region Data Selection

        #region After

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Selection results are ignored unless a selector form UID was recorded, and the
                // form must also be type 721.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                    if (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
                    {
                        if (evargs.Type == "DORBEFEN_CreateQCT")
                            QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, GoodsReceiptForm.QualityControlData);

                        // Each type check runs on its own, so a type that matches neither does
                        // nothing.
                        if (evargs.Type == "DORBEFEN_OpenQCT")
                            QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
            }
            catch
            {
                throw;
            }
        }
        #endregion After
        #endregion Data Selection

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Form type 143 passes the filter attribute but is not reported as handled here.
                return itemEvent.FormTypeEx == "721";
            }
            catch
            {
                throw;
            }
        }
    }
}
