/*
 * Handles item events for the form of type DORBEFEN_IMSS, which is the only form type HandleEvent
 * accepts. The ok button closes the form. A link press in the summary grid opens the master data
 * form for the pressed row's BOM.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom
{
    [EnableEvent("DORBEFEN_IMSS")]
    public class ItemMassReplaceSummaryEventHandler : ApplicationItemEvent
    {



        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("ok"))
            {
                itemEvent.CurrentForm.Close();
            }
        }



        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            DataTable dt = (itemEvent.CurrentForm.Items.Item("summary").Specific as Grid).DataTable;
            int row = itemEvent.Row;
            dynamic bomCode = dt.GetValue("bomCode", row);
            dynamic bomRev = dt.GetValue("bomRev", row);
            if (itemEvent.ColUID.Equals("bomCode"))
            {
                // Both key values come from the pressed row; no form opens if no technology code
                // is found.
                dynamic code = Technology.GetBomCode("", bomCode, bomRev);
                if (!string.IsNullOrEmpty(code))
                    FormOpener.OpenMasterDataForm("DORBEFEN_2", code, ObjectTypes.Technology);
            }
            else if (itemEvent.ColUID.Equals("bomRev"))
            {
                // For the bomRev column only the row's bomCode is passed to find the item detail
                // code.
                string detailCode = ItemDetails.GetItemDetailCode("", bomCode);
                if (!String.IsNullOrEmpty(detailCode))
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", detailCode, ObjectTypes.ItemDetails, false);
            }
            // This also runs when no form was opened, so the bubble flag is cleared on every link
            // press.
            SetBubbleEvent(false);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("DORBEFEN_IMSS");
        }
    }
}
