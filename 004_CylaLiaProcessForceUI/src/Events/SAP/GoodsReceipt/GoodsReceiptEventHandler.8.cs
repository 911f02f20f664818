/*
 * Reacts to events on goods receipt forms of the filtered types. A link press on a row's item
 * column opens that row's bill of materials in place of the default link, when one exists for the
 * item and revision. After a data selection on form type 721, the selector's type string decides
 * whether a quality control test or pool is created or opened.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.Wrappers;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using SAPbouiCOM;
using System;
using System.Data;
using SharedForms = CylaLia.ProcessForce.API.UI;


namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent]
    [ApplyFilter(new string[] { "721", "143" })]
    class GoodsReceiptEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "13" && itemEvent.ColUID == "1")
                {
                    var dbMatrix = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                    

                    // Matrix rows count from 1 while data source offsets count from 0, so row 3
                    // reads offset 2.
                    var itemCode = dbMatrix.GetValue("ItemCode", itemEvent.Row - 1).Trim();
                    var revision = dbMatrix.GetValue("U_Revision", itemEvent.Row - 1).Trim();

                    if (ItemUtils.Technology.BillOfMaterialExists("", itemCode, revision, false))
                    {
                        SharedForms.FormOpener.OpenBillOfMaterials(itemCode, revision);
                        // Cancelling the event stops the default link target from also opening;
                        // when no bill exists the default link runs as usual.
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
                // Acts only while a data selector form is recorded and the event's form is of type
                // 721.
                if ((!string.IsNullOrEmpty(DataSelectorHolder.FormUid)) && (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721"))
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
                // Only form type 721 is accepted here, even though type 143 also passes the class
                // filter.
                return (itemEvent.FormTypeEx == "721");


            }
            catch (Exception)
            {

                throw;
            }

        }

    }
}
