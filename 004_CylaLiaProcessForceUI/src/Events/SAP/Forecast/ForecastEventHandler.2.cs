/*
 * On forecast form 65201, a link press on column "1" of matrix "11" opens that row's item as a
 * bill of materials at its default revision, when one exists. In that case it cancels the event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Events;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using SAPbouiCOM;
using Item = SAPbouiCOM.Item;
namespace CylaLia.ProcessForce.UI.Events.SAP.Forecast
{
    [EnableEvent("65201")]
    class ForecastEventHandler:ApplicationItemEvent
    {
         public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
             
            if(itemEvent.ItemUID == "11" &&  itemEvent.ColUID =="1")
            {
                Matrix grid = (Matrix)itemEvent.CurrentForm.Items.Item("11").Specific;
              
                var itemCode = grid.GetCellSpecific("1", itemEvent.Row).Value.Trim();
                var revision = string.Empty;
                // The revision out value is not used. The details returned here feed only the
                // existence check below.
                var details = ItemDetails.GetDefaultRevisionForItem(string.Empty, itemCode, out revision);

                if(Technology.BillOfMaterialExists("", itemCode, details))
                {
                    // Before the form opens, details is replaced with the Code of the item's
                    // default revision.
                    details = ItemDetails.GetDefaultRevision("",itemCode).Code;
                    FormOpener.OpenBillOfMaterials(itemCode, details);
                    // Turning bubbling off keeps the standard link action from also running.
                    this.SetBubbleEvent(false);
                }
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormType == 65201;
        }
    }
}
