/*
 * Handles link-arrow clicks in a material report grid before the default handling runs. It reads
 * the clicked row from the grid's data table and opens a related form depending on the column.
 * When it opens its own form it turns off event bubbling, so the default link action is
 * suppressed.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;

using String = System.String;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MaterialReport
{
    [EnableEvent("DORBEFEN_CQTMtRpt")]
    class MaterialReportEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// Matrix Link Pressed
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "DocNum")
            {
                Grid materialReport = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                // The visible grid row can differ from the data table row, for example after
                // sorting, so the index is mapped before any value is read.
                int dataRowindex = materialReport.GetDataTableRowIndex(itemEvent.Row);
                int docType = materialReport.DataTable.GetValue("ObjType", dataRowindex);
                // The row's ObjType is cast to a form object type, so a document of any type opens
                // in its own form by DocEntry.
                ConnectionHolder.Application.OpenForm((BoFormObjectEnum)docType, "", materialReport.DataTable.GetValue("DocEntry", dataRowindex).ToString());
                SetBubbleEvent(false);
            }

            if (itemEvent.ColUID == "ItemCode")
            {
                Grid materialReport = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                int dataRowindex = materialReport.GetDataTableRowIndex(itemEvent.Row);
                String itemCode = materialReport.DataTable.GetValue("ItemCode", dataRowindex);
                String Revision = materialReport.DataTable.GetValue("U_Revision", dataRowindex);
                String BOMCode = ItemUtils.Technology.GetBomCode("", itemCode, Revision);
                // If the item and revision have no bill of materials, bubbling stays on and the
                // default link action runs instead.
                if (!String.IsNullOrEmpty(BOMCode))
                {
                    FormOpener.OpenBillOfMaterials(itemCode, Revision, false);
                    SetBubbleEvent(false);
                }
            }

            if (itemEvent.ColUID == "U_Revision")
            {
                // Clicking the revision link opens the item's details, not a revision-specific
                // form.
                Grid materialReport = itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific;
                int dataRowindex = materialReport.GetDataTableRowIndex(itemEvent.Row);
                String itemCode = materialReport.DataTable.GetValue("ItemCode", dataRowindex);
                FormOpener.OpenItemDetails(itemCode);
                SetBubbleEvent(false);
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == itemEvent.FormTypeEx;
        }

    }
}
