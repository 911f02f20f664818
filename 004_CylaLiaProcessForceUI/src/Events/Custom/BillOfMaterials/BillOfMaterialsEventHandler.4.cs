/*
 * Runs before the platform handles item events on the bill-of-materials form. Double-clicks on the
 * attachment matrix go to a shared attachment helper, whose results set a flag on the form class
 * and may stop the event. Link-arrow presses in the Items, CoProducts, Scraps and Phantoms
 * matrices load the document from the form, move to the clicked line and, by column, open a nested
 * bill of materials, the item details or the distribution rule selection. Matrix loads are skipped
 * while a counter in the form's "Load" user data source stays positive, and each skip lowers it by
 * one.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.BillOfMaterials;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Tools.ItemUtils;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    /// <summary>
    /// Handles events only for forms of the "DORBEFEN_OBOMCode" type.
    /// </summary>
    [EnableEvent("DORBEFEN_OBOMCode")]
    class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only the "Attachment" matrix is handled; double-clicks on other items bubble unchanged.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "Attachment")
                {
                    bool isFileDialogDisplayed;
                    bool isCanBubbleEventOff;
                    Attachments.AttachmentsMatrixOnDoubleClickBefore("Attachment", "fpathCol",
                        new List<string>() { "col_path", "col_1", "col_2" }, ObjectTypes.otBillOfMaterials, itemEvent,
                        out isFileDialogDisplayed, out isCanBubbleEventOff);
                    // The dialog flag is written to the form class whether or not bubbling is
                    // stopped.
                    BillOfMaterialsForm.IsFileDialogDisplayed = isFileDialogDisplayed;
                    // Default processing is cancelled only when the helper asks for it.
                    if (isCanBubbleEventOff)
                        SetBubbleEvent(false);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Each branch reads the item code and revision of the clicked line from the document, so
        /// the matrix cell text is never parsed directly.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var itemUid = itemEvent.ItemUID;
                var colUid = itemEvent.ColUID;
                var row = itemEvent.Row;
                var form = itemEvent.CurrentForm;
                // An empty document is filled from the open form, so the line values are the
                // form's current ones.
                var Bom =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterials) as
                        IBillOfMaterial;
                ((UIUDOBean)Bom).LoadFromForm(form);
                if (itemUid.Equals("Items"))
                {
                    Bom.Items.SetCurrentLine(--row);
                    string itemCode = Bom.Items.U_ItemCode;
                    string revision = Bom.Items.U_Revision;
                    // A link on col_1 opens the bill of materials only if one exists for that item
                    // and revision. If none exists, no branch runs and the event bubbles as usual.
                    if (colUid.Equals("col_1") && IsItemBillOfMaterials(itemCode, revision))
                    {
                        FormOpener.OpenBillOfMaterials(itemCode, revision);
                        SetBubbleEvent(false);
                    }
                    else if (colUid.Equals("col_3"))
                        FormOpener.OpenItemDetails(itemCode);
                    else if (colUid.Equals("OcrCodeDS"))
                    {
                        var sboApp = this.application.Forms.Item(itemEvent.FormUID);
                        // The unmodified 1-based itemEvent.Row is passed here, not the decremented
                        // local row.
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
                            ObjectTypes.otBillOfMaterials, "Items", itemEvent.Row, sboApp, form.UniqueID, Objects.Items.ToString());
                        SetBubbleEvent(false, "");
                    }
                }
                else if (itemUid.Equals("CoProducts"))
                {
                    // Same column handling as Items, applied to the co-product lines.
                    Bom.CoProducts.SetCurrentLine(--row);
                    string ItemCode = Bom.CoProducts.U_ItemCode;
                    string Revision = Bom.CoProducts.U_Revision;
                    if (colUid.Equals("col_1") && IsItemBillOfMaterials(ItemCode, Revision))
                    {
                        FormOpener.OpenBillOfMaterials(ItemCode, Revision);
                        SetBubbleEvent(false);
                    }
                    else if (colUid.Equals("col_3"))
                        FormOpener.OpenItemDetails(ItemCode);
                    else if (colUid.Equals("OcrCodeDS"))
                    {
                        var sboApp = this.application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
                            ObjectTypes.otBillOfMaterials, "CoProducts", itemEvent.Row, sboApp, form.UniqueID, Objects.CoProducts.ToString());
                        SetBubbleEvent(false, "");
                    }
                }
                else if (itemUid.Equals("Scraps"))
                {
                    // Same column handling as Items, applied to the scrap lines.
                    Bom.Scraps.SetCurrentLine(--row);
                    string ItemCode = Bom.Scraps.U_ItemCode;
                    string Revision = Bom.Scraps.U_Revision;
                    if (colUid.Equals("col_1") && IsItemBillOfMaterials(ItemCode, Revision))
                    {
                        FormOpener.OpenBillOfMaterials(ItemCode, Revision);
                        SetBubbleEvent(false);
                    }
                    else if (colUid.Equals("col_3"))
                        FormOpener.OpenItemDetails(ItemCode);
                    else if (colUid.Equals("OcrCodeDS"))
                    {
                        var sboApp = this.application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowMatrix(
                            ObjectTypes.otBillOfMaterials, "Scraps", itemEvent.Row, sboApp, form.UniqueID, Objects.Scraps.ToString());
                        SetBubbleEvent(false, "");
                    }
                }
                else if (itemUid.Equals("Phantoms"))
                {
                    // Phantom lines handle only col_1 and col_3; they have no distribution rule
                    // column branch.
                    Bom.Phantoms.SetCurrentLine(--row);
                    string ItemCode = Bom.Phantoms.U_ItemCode;
                    string Revision = Bom.Phantoms.U_Revision;
                    if (colUid.Equals("col_1") && IsItemBillOfMaterials(ItemCode, Revision))
                    {
                        FormOpener.OpenBillOfMaterials(ItemCode, Revision);
                        SetBubbleEvent(false);
                    }
                    else if (colUid.Equals("col_3"))
                        FormOpener.OpenItemDetails(ItemCode);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Passes an empty first argument together with the line's item code and revision.
        /// </summary>
        private bool IsItemBillOfMaterials(string itemCode, string revision)
        {
            return ItemUtils.Technology.BillOfMaterialExists(string.Empty, itemCode, revision);
        }

        /// <summary>
        /// The "Load" user data source works as a countdown of matrix loads to skip.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Any exception while reading or writing "Load", for example if the source is
                // absent, is swallowed, so the load goes ahead.
                try
                {
                    int LoadCount = 0;
                    // A non-numeric, zero or negative value lets the load proceed. For a value of
                    // "2", the next two loads are cancelled, the value becomes "1" and then "0",
                    // and later loads run.
                    if (Int32.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out LoadCount) && LoadCount > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (LoadCount - 1).ToString();
                    }
                }
                catch { }

            }
            catch
            {
                throw;
            }
        }


    }
}
