/*
 * Handles item events for the mass-replace summary form. The ok button closes the form, and link
 * presses in the summary grid open a related master-data form for the clicked row. Events are
 * handled here only when the form type matches.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom;


using SAP = CylaLia.ProcessForce.API.Tools.ItemUtils;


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
            var grid = itemEvent.CurrentForm.Items.Item("summary").Specific as SAPbouiCOM.Grid;
            var datatable = grid.DataTable;

            var pRow = itemEvent.Row;
            // Both values come from the pressed row before branching, so each link column works
            // from that row's BOM code and revision.
            var bomCode = datatable.GetValue("bomCode", pRow);
            var bomRev = datatable.GetValue("bomRev", pRow);
            switch (itemEvent.ColUID)
            {
                case "bomCode":
                    // Looks up the bill of operations from code and revision; an empty result
                    // opens nothing.
                    var tech = global::CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetBomCode("", bomCode, bomRev);
                    if (!string.IsNullOrEmpty(tech))
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_2", tech, API.Core.ObjectTypes.ppBillOfOperations);
                    break;

                case "bomRev":
                    // Looks up item details by the BOM code alone; the revision is not passed.
                    string masterDataCode = global::CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetItemDetailCode("", bomCode);
                    if (!string.IsNullOrEmpty(masterDataCode))
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", masterDataCode, API.Core.ObjectTypes.ppItemDetail, false);
                    break;

                default:
                    break;
            }

            // Runs for every column, including unmatched ones, so default link handling is always
            // suppressed.
            SetBubbleEvent(false);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches the same form type named in the attribute above.
            return itemEvent.FormTypeEx.Equals("DORBEFEN_IMSS");
        }
    }
}
