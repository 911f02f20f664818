/*
 * Handles before-events on the bill of materials form. Item presses send the attachment buttons to
 * the shared Attachments helpers, check the header item code for items 1 and 90, and open the
 * distribution rule form or the Items master data form from the link buttons. Combo selections in
 * the issue-type column of the CoProducts and Scraps matrices copy the cell's selection into class
 * fields. Clicks in the sub-item column of the Items matrix are allowed or refused line by line. A
 * handler keeps the default processing from running by calling SetBubbleEvent(false).
 */
using CylaLia.Core.Caching;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Resources;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Utils;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Implementations;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Table;
using CylaLia.ProcessForce.API.Documents.Table.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Table.JobConfirmation;
using CylaLia.ProcessForce.API.Documents.Table.ProductionOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.PlannedActivity;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Events.Custom.ResourceCost;
using CylaLia.Rule;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Item = SAPbouiCOM.Item;
using Matrix = SAPbouiCOM.Matrix;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Acts only when the form type is DORBEFEN_OBOMCode; any exception inside is rethrown
        /// unchanged to the caller.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.FormTypeEx == "DORBEFEN_OBOMCode")
                {
                    if (itemEvent.ItemUID == "Attachment")
                    {
                        
                        // A click on the col_path or fpathCol column of the Attachment matrix is
                        // consumed here, so the default click handling does not run.
                        if (Attachments.AttachmentsMatrixPathColumnsClicked("Attachment", new List<string>() { "col_path", "fpathCol" }, itemEvent))
                        {
                            SetBubbleEvent(false);
                        }
                    }
                    if (itemEvent.ItemUID == "AttBrwBtn")
                    {
                        // These attachment branches do not return, so the switch below still runs
                        // for them and matches no case.
                        Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "Attachment", "fpathCol", ObjectTypes.BillOfMaterial);
                    }
                    else if (itemEvent.ItemUID == "AttDspBtn")
                    {
                        Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "Attachment", "fpathCol", ObjectTypes.BillOfMaterial);
                    }
                    else if (itemEvent.ItemUID == "AttDelBtn")
                    {
                        Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "Attachment", ObjectTypes.BillOfMaterial);
                    }

                    // An empty bean is created on every press on this form; only the cases that
                    // need the header item code fill it from the form.
                    var bom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    var editMode = itemEvent.CurrentForm;
                    // form is a class field and is set before the switch because the PDclnkButt
                    // case passes its UniqueID to the distribution rule dispatcher.
                    form = base.GetApplication().Forms.Item(FormUID);
                    switch (itemEvent.ItemUID)
                    {
                        case "1":
                            // The header is checked only in add mode; in any other mode item 1
                            // passes through untouched.
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                (bom as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, "header");
                                // An empty item code blocks the press and shows translated message
                                // mwi28 in the status bar.
                                if (string.IsNullOrEmpty(bom.U_ItemCode))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("mwi28"), SAPbouiCOM.BoMessageTime.bmt_Medium);
                                    SetBubbleEvent(false);
                                }
                            }
                            break;
                        case "90":
                            (bom as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(editMode, "header");
                            if (string.IsNullOrEmpty(bom.U_ItemCode))
                            {
                                SetBubbleEvent(false);
                                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("mwi28"), SAPbouiCOM.BoMessageTime.bmt_Medium);
                            }
                            break;
                        case "PDclnkButt":

                            var editForm = base.application.Forms.Item(itemEvent.FormUID);
                            // Hands the clicked row, the live form and this form's UniqueID to the
                            // distribution rule handler, which opens the selection form; the press
                            // is then blocked.
                            Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowHeader(ObjectTypes.BillOfMaterial, itemEvent.Row, editForm, form.UniqueID, API.Documents.SelectDistributionRule.Objects.BillOfMaterial.ToString());
                            SetBubbleEvent(false, "");
                            break;
                        case "lnkButton":
                            (bom as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(editMode, "header");
                            if (!string.IsNullOrEmpty(bom.U_ItemCode))
                            {
                                // With an item code present, the standard Items form opens in find
                                // mode, receives the code in its item 5, and has its item 1
                                // clicked to run the search.
                                var ItemMasterDataForm = ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Items, "", "");
                                try
                                {
                                    // Freezing stops redraws while the fields are set; the finally
                                    // block unfreezes even when the lookup throws.
                                    ItemMasterDataForm.Freeze(true);
                                    ItemMasterDataForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                                    (ItemMasterDataForm.Items.Item("5").Specific as SAPbouiCOM.EditText).Value = bom.U_ItemCode;
                                    ItemMasterDataForm.Items.Item("1").Click();
                                }
                                catch (Exception ex)
                                {
                                    // Lookup errors are registered rather than rethrown, so the
                                    // press below is still blocked.
                                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                                }
                                finally
                                {
                                    ItemMasterDataForm.Freeze(false);
                                }
                            }
                            // Blocked whether or not an item code exists, so the link button never
                            // reaches default processing.
                            SetBubbleEvent(false);
                            break;

                    }
                } //end bom
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// Copies the selection of an issueType cell in the CoProducts or Scraps matrix into
        /// comboValue, using class fields that persist between events.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if(itemEvent.ItemUID.Equals("CoProducts") ||
                    itemEvent.ItemUID.Equals("Scraps"))
                {
                    if (itemEvent.ColUID.Equals("issueType"))
                    {
                        var issueTypeItemUID = itemEvent.ItemUID;
                        // On the first event previousItemUID is empty and simply takes the current
                        // matrix UID.
                        if (string.IsNullOrEmpty(previousItemUID))
                        {
                            previousItemUID = issueTypeItemUID;
                        }
                        // A row that differs from the stored rowNumber clears changed, so a fresh
                        // value is captured; this method never sets rowNumber or changed to true
                        // itself.
                        if (rowNumber != itemEvent.Row)
                        {
                            changed = false;
                        }
                        // Switching matrices, for example from CoProducts to Scraps, also clears
                        // changed and remembers the new matrix.
                        if (!previousItemUID.Equals(issueTypeItemUID))
                        {
                            previousItemUID = issueTypeItemUID;
                            changed = false;
                        }

                        if (!changed)
                        {
                            var mtx = GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as Matrix;
                            // An empty combo cell has no selection, so it leaves comboValue as it
                            // was.
                            if(((SAPbouiCOM.ComboBox)GetMatrixCell(mtx, itemEvent.ColUID,
                                itemEvent.Row)).Selected != null)
                            {
                                var value = ((SAPbouiCOM.ComboBox)GetMatrixCell(mtx, itemEvent.ColUID,
                                                                itemEvent.Row)).Selected.Value;
                                var description = ((SAPbouiCOM.ComboBox)GetMatrixCell(mtx, itemEvent.ColUID,
                                itemEvent.Row)).Selected.Description;

                                // Only the value goes into comboValue; the description read above
                                // is not stored.
                                comboValue = value;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Refuses a click in the SubItm column of the Items matrix when the line's item fails the
        /// ItemUtils check, unless the line is already marked as a sub receipt item.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                //BillOfMaterial_Items
                if (itemEvent.ItemUID == "Items" && itemEvent.ColUID == "SubItm" && itemEvent.Row >= 1)
                {
                    try
                    {
                        itemEvent.CurrentForm.Freeze(true);
                        // The whole bill of materials is loaded from the form so the clicked
                        // line's values can be read.
                        IBillOfMaterial BOMRow = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BillOfMaterial);
                        (BOMRow as global::CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemEvent.CurrentForm);
                        (BOMRow.Items as global::CylaLia.ProcessForce.API.Core.IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                        // Lines already flagged as a sub receipt item keep the click; the finally
                        // block still unfreezes the form on this early return.
                        if (BOMRow.Items.U_SubRecepitItem == YesNoType.Yes) return;
                        // When IsNotStockAndPPurchaseItem returns false for the line's item code,
                        // the click is cancelled.
                        if (!ItemUtils.IsNotStockAndPPurchaseItem("", BOMRow.Items.U_ItemCode))
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                    finally
                    {
                        itemEvent.CurrentForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
    }
}
