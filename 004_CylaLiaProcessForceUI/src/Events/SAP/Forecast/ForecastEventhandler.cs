/*
 * Intercepts link presses in column "1" of matrix "11" on form type 65201 and opens the item's
 * bill of materials when one exists for its default revision, instead of the standard link action.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.Forecast
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Tools.ItemUtils;
    using CylaLia.ProcessForce.API.UI;

    using SAPbouiCOM;

    [EnableEvent("65201")]
    internal class ForecastEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "11" && itemEvent.ColUID == "1")
            {
                SAPbouiCOM.Matrix mtx = itemEvent.CurrentForm.Items.Item("11").Specific;
                var itemCode = mtx.GetCellSpecific("1", itemEvent.Row).Value.Trim();
                string error = string.Empty;
                var item = ItemDetails.GetDefaultRevisionForItem(string.Empty, itemCode, out error);

                // When no bill of materials exists, the bubble is left alone and the standard link
                // behaviour runs.
                if (Technology.BillOfMaterialExists("", itemCode, item))
                {
                    item = ItemDetails.GetDefaultRevision("", itemCode).Code;

                    FormOpener.OpenBillOfMaterials(itemCode, item);

                    // Cancelling the bubble stops SAP from also following the default link.
                    SetBubbleEvent(false);
                }
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            return itemEvent.FormType == 65201;
        }
    }
}
