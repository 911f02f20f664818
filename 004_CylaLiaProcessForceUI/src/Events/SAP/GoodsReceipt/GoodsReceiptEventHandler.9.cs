/*
 * Hooks SAP Business One item events on goods receipt forms. A link press on a line in the matrix
 * opens that item's bill of materials in place of the standard link target. Data-selector results
 * for quality control tests are passed on to create or open a test or pool. The attributes filter
 * form types 721 and 143, while HandleEvent accepts only 721.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using ItemUtils = CylaLia.ProcessForce.API.Tools.ItemUtils;
namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent]
    [ApplyFilter("721", "143")]
    class GoodsReceiptEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before SAP handles the link, so cancelling the bubble here stops the standard
        /// navigation.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "13" && itemEvent.ColUID == "1")
                {
                    DBDataSource dbDataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                    // Matrix rows are 1-based and data source offsets are 0-based, so clicking row
                    // 3 reads offset 2.
                    string item_code = dbDataSource.GetValue("ItemCode", itemEvent.Row - 1).Trim();
                    string revision = dbDataSource.GetValue("U_Revision", itemEvent.Row - 1).Trim();

                    // If no bill of materials exists for this code and revision, the event bubbles
                    // on and SAP's own link behaviour applies.
                    if (ItemUtils.Technology.BillOfMaterialExists("", item_code, revision, false))
                    {
                        string bomCode = ItemUtils.Technology.GetBomCode("", item_code, revision);
                        FormOpener.OpenMasterDataForm("DORBEFEN_2", bomCode, ObjectTypes.enBillOfMaterial, false);
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Acts only when a data selector form is recorded and the event comes from a 721
                // form.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
                {
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, GoodsReceiptForm.QualityControlData);
                    }
                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for 721, so 143 events passing the attribute filter are not
                // handled.
                return (itemEvent.FormTypeEx == "721");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
