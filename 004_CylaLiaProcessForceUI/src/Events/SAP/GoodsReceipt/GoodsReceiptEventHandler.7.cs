/*
 * Redirects link presses in a form's line matrix to the bill of materials for the line's item and
 * revision, and sends data-selector results to quality-control test creation or opening.
 * ApplyFilter names form types 721 and 143, but HandleEvent accepts only 721. The link path reads
 * the IGN1 line data source, and the selection path depends on DataSelectorHolder.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SAP;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent]
    [ApplyFilter(new string[] { "721", "143" })]
    internal class GoodsReceiptEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID=="13" && itemEvent.ColUID=="1")
            {
                var dbDataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                // Matrix rows are 1-based but data source offsets are 0-based, so clicking row 3
                // reads offset 2.
                string itemCode = dbDataSource.GetValue("ItemCode",itemEvent.Row-1).Trim();
                string revision = dbDataSource.GetValue("U_Revision",itemEvent.Row-1).Trim();
            
                // When no bill of materials matches the item and revision, the default link
                // behaviour runs unchanged.
                if (API.Tools.ItemUtils.Technology.BillOfMaterialExists("", itemCode,revision, false))
                {
                    var bomCode = API.Tools.ItemUtils.Technology.GetBomCode("", itemCode,revision);
                    FormOpener.OpenMasterDataForm("DORBEFEN_2",bomCode, ObjectTypes.otBillOfMaterial,false);
                    // Cancels the default link action so that only the bill of materials form
                    // opens.
                    SetBubbleEvent(false);
                }
                
            }
        }

        #region DataSelection

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Acts only while a data selector form UID is recorded and the event's form has type
            // 721.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) &&
                Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, Forms.SAP.GoodsReceipt.GoodsReceiptForm.QualityControlData);
                }

                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }

        #endregion

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var Result = itemEvent.FormTypeEx == "721";
            
            return Result;
        }
    }
}
