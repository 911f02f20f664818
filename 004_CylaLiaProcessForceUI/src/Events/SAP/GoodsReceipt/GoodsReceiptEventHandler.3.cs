/*
 * Handles item events on forms of type "721". A press on the link in column "1" of matrix "13"
 * reads that row's item code and revision from the IGN1 data source and opens the matching bill of
 * materials, if there is one, in place of the default link. After a data selection it starts
 * creating or opening a quality control test, depending on the selection type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Logic;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent, ApplyFilter("721",
                              "143")]
    class GoodsReceiptEventHandler : ApplicationItemEvent
    {


        [Log]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "13" && itemEvent.ColUID == "1")
                {
                    DBDataSource IGN1 = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                    // Matrix rows count from 1 but GetValue takes a 0-based offset, so clicking
                    // row 1 reads offset 0.
                    string ItemCode = IGN1.GetValue("ItemCode", itemEvent.Row - 1).Trim();
                    string Revision = IGN1.GetValue("U_Revision", itemEvent.Row - 1).Trim();
                    if (ItemUtils.Technology.BillOfMaterialExists(string.Empty, ItemCode, Revision, false))
                    {
                        FormOpener.OpenBillOfMaterials(ItemCode, Revision, false);
                        // Stops the default link only when a bill of materials was found;
                        // otherwise the normal link target opens.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        [Log]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                // Acts only while a data selector form is recorded and the event's form is of type
                // "721".
                if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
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

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool isMy;
            // Only "721" forms are claimed, even though the class filter also lists "143".
            isMy = itemEvent.FormTypeEx == "721";
            return isMy;
        }
    }
}
