/*
 * Handles link presses in the grid of the DORBEFEN_ReceiptShortageDetails form, opening a
 * production order, item details or bill of materials window depending on the clicked column.
 * HandleEvent accepts only that form type, so the link handler never runs for other forms. Every
 * opened target is taken from the same grid row as the click.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReceiptShortageDetails
{
    [EnableEvent("DORBEFEN_ReceiptShortageDetails")]
    internal class ReceiptShortageDetailsEventHanlder : ApplicationItemEvent
    {
        /// <summary>
        /// The grid row index is converted to a DataTable row index so the lookups read the clicked
        /// record even when grid rows are sorted or grouped.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var grid = (itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific as Grid);
            var dataTable = grid.DataTable;
            var rowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
            switch (itemEvent.ColUID)
            {
                // Opens the production order by its DocEntry column, not by the displayed number,
                // and cancels the default link action.
                case "MORDocNum":
                    FormOpener.OpenDocumentForm("DORBEFEN_6", dataTable.GetValue("DocEntry", rowIndex).ToString(), ObjectTypes.ProductionOrder_Object);
                    SetBubbleEvent(false);
                    break;

                // A header revision link opens the header item's master data, not a
                // revision-specific form.
                case "HeaderRevision":
                {
                    var headerItem = dataTable.GetValue("HeaderItem", rowIndex);
                    var headerRevision = dataTable.GetValue("HeaderRevision", rowIndex);
                    FormOpener.OpenItemDetails(headerItem);
                    SetBubbleEvent(false);
                    break;
                }

                case "HeaderItem":
                {
                    var headerItem = dataTable.GetValue("HeaderItem", rowIndex);
                    var headerRevision = dataTable.GetValue("HeaderRevision", rowIndex);
                    // The default link action is cancelled only when a BOM row matches both item
                    // and revision; with no match the code is empty and the event continues.
                    var bomCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OBOM", "Code", new string[] { "U_ItemCode", "U_Revision" }, headerItem, headerRevision);
                    if (!string.IsNullOrEmpty(bomCode))
                    {
                        SetBubbleEvent(false);
                        FormOpener.OpenBillOfMaterials(headerItem, headerRevision);
                    }
                    break;
                }

                // A component revision link opens the required item's master data.
                case "Revision":
                {
                    var item = dataTable.GetValue("RequiredItem", rowIndex);
                    FormOpener.OpenItemDetails(item);
                    SetBubbleEvent(false);
                    break;
                }

                case "RequiredItem":
                {
                    var item = dataTable.GetValue("RequiredItem", rowIndex);
                    var revision = dataTable.GetValue("Revision", rowIndex);
                    // Same lookup as for the header item, using the component's item and revision.
                    var bomCode = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OBOM", "Code", new string[] { "U_ItemCode", "U_Revision" }, item, revision);
                    if (!string.IsNullOrEmpty(bomCode))
                    {
                        SetBubbleEvent(false);
                        FormOpener.OpenBillOfMaterials(item, revision);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Filters on the form type string named in the attribute above.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ReceiptShortageDetails";
        }
    }
}
