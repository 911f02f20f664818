/*
 * Opens related records when a link in the grid of the DORBEFEN_ReceiptShortageDetails form is
 * pressed. HandleEvent limits the handler to that form type. OnMatrixLinkPressedBefore then reads
 * the clicked row from the grid's data table and picks a target by column: a manufacturing order,
 * item details or a bill of materials. Wherever it opens a form itself, it calls
 * SetBubbleEvent(false) so the platform's default link action does not also run.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReceiptShortageDetails
{

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReceiptShortageDetails")]
    [PostSharp.Patterns.Diagnostics.Log(AttributeTargetTypeAttributes = PostSharp.Extensibility.MulticastAttributes.Public, AttributeExclude = true)]
    class ReceiptShortageDetailsEventHanlder : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the platform processes the link, so turning off bubbling here replaces the
        /// default navigation rather than adding to it.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.DataTable dataTable = ((SAPbouiCOM.Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).DataTable;
                // Converts the clicked grid row into its data table index, so values come from the
                // record behind that row rather than from its position on screen.
                int rowIndex = ((SAPbouiCOM.Grid)itemEvent.CurrentForm.Items.Item(itemEvent.ItemUID).Specific).GetDataTableRowIndex(itemEvent.Row);

                switch (itemEvent.ColUID)
                {
                    case "MORDocNum":
                        // Opens the order by its DocEntry taken from the row, not by the document
                        // number shown in the clicked column.
                        API.UI.FormOpener.OpenDocumentForm("DORBEFEN_6", dataTable.GetValue("DocEntry", rowIndex).ToString(), API.Core.ObjectTypes.ManufacturingOrderObject);
                        SetBubbleEvent(false);
                        break;
                    // A link on the header revision column opens the header item's details.
                    case "HeaderRevision":
                        {
                            var itemCode = dataTable.GetValue("HeaderItem", rowIndex);
                            var revision = dataTable.GetValue("HeaderRevision", rowIndex);
                            API.UI.FormOpener.OpenItemDetails(itemCode);
                            SetBubbleEvent(false);
                            break;
                        }
                    case "HeaderItem":
                        {
                            var itemCode = dataTable.GetValue("HeaderItem", rowIndex);
                            var revision = dataTable.GetValue("HeaderRevision", rowIndex);
                            // The bill of materials opens only when a row in @DORBEFEN_OBOM matches
                            // both item code and revision. With no match the bubble flag is left
                            // as it was, so the platform's own link handling still runs.
                            var objectCode = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OBOM", "Code", new string[] { "U_ItemCode", "U_Revision" }, itemCode, revision);
                            if (!string.IsNullOrEmpty(objectCode))
                            {
                                SetBubbleEvent(false);
                                API.UI.FormOpener.OpenBillOfMaterials(itemCode, revision);
                                break;
                            }
                            else break;

                        }
                    // A link on the component revision column opens the required component's item
                    // details.
                    case "Revision":
                        {
                            var component = dataTable.GetValue("RequiredItem", rowIndex);
                            API.UI.FormOpener.OpenItemDetails(component);
                            SetBubbleEvent(false);
                            break;
                        }
                    // Follows the same rule as the header item: the bill of materials opens only
                    // for a matching item code and revision, and otherwise the default link
                    // handling continues.
                    case "RequiredItem":
                        {
                            var component = dataTable.GetValue("RequiredItem", rowIndex);
                            var revision = dataTable.GetValue("Revision", rowIndex);
                            var objectCode = Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_OBOM", "Code", new string[] { "U_ItemCode", "U_Revision" }, component, revision);
                            if (!string.IsNullOrEmpty(objectCode))
                            {
                                SetBubbleEvent(false);
                                API.UI.FormOpener.OpenBillOfMaterials(component, revision);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {

                // Rethrows with the original stack trace, so the caller sees the failure
                // unchanged.
                throw;
            }
        }


        /// <summary>
        /// Returns true only for events from the ReceiptShortageDetails form type, so events from
        /// other forms are passed over.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                return (itemEvent.FormTypeEx == "DORBEFEN_ReceiptShortageDetails");
            }
            catch (Exception ex)
            {

                throw;
            }
        }


    }

}
