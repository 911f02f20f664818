/*
 * Handles item events on goods receipt forms. A link pressed in column "1" of matrix "13" opens
 * the bill of material for the row's item and revision. Results coming back from the data selector
 * either create a quality control test or pool, using the form's shared QualityControlData, or
 * open an existing one. HandleEvent narrows the handled form types to 721.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Utilities;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using SAPbouiCOM;
using CylaLia.ProcessForce.Shared.Constants;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    /// <summary>
    /// The filter admits forms 721 and 143, but HandleEvent below accepts only 721.
    /// </summary>
    [EnableEvent]
    [ApplyFilter("721", "143")]
    internal class GoodsReceiptEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "13" && itemEvent.ColUID == "1")
                {
                    var dbds = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                    // The matrix row starts at 1, hence Row - 1 for the data source offset. Both
                    // values are trimmed before the bill of material lookup.
                    var itemCode = dbds.GetValue("ItemCode", itemEvent.Row - 1).Trim();
                    var bom = dbds.GetValue("U_Revision", itemEvent.Row - 1).Trim();
                    if (API.Tools.ItemUtils.Technology.BillOfMaterialExists("", itemCode, bom))
                    {
                        var Code = API.Tools.ItemUtils.Technology.GetBomCode("", itemCode, bom);
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", Code, API.Core.ObjectTypes.BillOfMaterial);
                        // Bubbling is turned off only when a bill of material was found, so the
                        // default link action stops only then. Otherwise the default link
                        // behaviour runs as usual.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Selections are processed only while the data selector holder has a form UID.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
            {
                if (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
                {
                    try
                    {
                        // The selection type decides the action. Two separate ifs are used, but
                        // only one type can match a given value.
                        if (evargs.Type == "DORBEFEN_CreateQCT")
                        {
                            QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, GoodsReceiptForm.QualityControlData);
                        }
                        if (evargs.Type == "DORBEFEN_OpenQCT")
                        {
                            QualityControlTestTools.OpenQCTestOrPool(evargs);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures from creating or opening a test are shown as a short error on
                        // the status bar and go no further.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "721";
        }
    }
}
