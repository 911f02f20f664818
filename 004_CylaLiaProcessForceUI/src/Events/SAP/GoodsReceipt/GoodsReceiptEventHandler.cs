/*
 * Reacts to item events on SAP forms of type "721": HandleEvent admits only that type, although
 * the filter attribute also names "143". Pressing a link in column "1" of matrix "13" opens the
 * bill of materials for that row's item and revision when one exists, and cancels the default link
 * action. After a data selection on a 721 form, the selection type decides whether a quality
 * control test or pool is created or opened.
 */
#region using

using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Forms.SAP.GoodsReceipt;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsReceipt
{
    [EnableEvent]
    [ApplyFilter("721", "143")]
    internal class GoodsReceiptEventHandler : ApplicationItemEvent
    {
        #region public override HandleEvent

        [Log()]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool _result;

            #region Form Match

            // Any other form type, including "143", returns false.
            _result = itemEvent.FormTypeEx == "721";

            #endregion

            return _result;
        }

        #endregion

        #region OnMatrixLinkPressedBefore

        [Log()]
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "13" && itemEvent.ColUID == "1")
            {
                var dbDataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("IGN1");
                // Matrix rows count from 1 and data source offsets from 0, so row 3 reads offset
                // 2.
                var itemCode = dbDataSource.GetValue("ItemCode", itemEvent.Row - 1).Trim();
                var revision = dbDataSource.GetValue("U_Revision", itemEvent.Row - 1).Trim();
                // Without a matching bill of materials, the event bubbles on and the default link
                // runs.
                if (ItemUtils.Technology.BillOfMaterialExists("", itemCode, revision, false))
                {
                    FormOpener.OpenBillOfMaterials(itemCode, revision, false);
                    // Stops SAP from also running its own link action, so only the bill of
                    // materials form opens.
                    SetBubbleEvent(false);
                }
            }
        }

        #endregion

        #region OnDataSelectionAfter

        [Log()]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Both a stored selector form UID and a form of type 721 are required.
            if(!(string.IsNullOrEmpty(DataSelectorHolder.FormUid)) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "721")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    // Passes the goods receipt form's static quality control data along with the
                    // selection.
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, GoodsReceiptForm.QualityControlData);
                }
                if (evargs.Type == "DORBEFEN_OpenQCT")
                { 
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }

        #endregion
    }
}
