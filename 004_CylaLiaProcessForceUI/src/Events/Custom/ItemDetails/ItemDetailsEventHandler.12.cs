/*
 * Handles item events of the ProcessForce item details form in the SAP Business One UI. The
 * before-press handler checks the pressed item's UID against each known button in turn. It opens
 * linked forms for the item code and for the batch, expiry and serial templates, and drives the
 * attachment matrix through its browse, display and delete buttons. The attachment branches build
 * an item details document from the form with LoadFromForm, read its attachment lines, and write
 * it back with LoadToForm after a delete. The isDisplayAttachment flag ties the display button to
 * presses on the matrix itself, and SetBubbleEvent(false) stops the platform's own handling once a
 * branch has taken the press over.
 */
using CylaLia.Core.Callers.Base;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.DataAccessLayer.Documents.ItemDetails;
using CylaLia.ProcessForce.UI.Forms.CustomFormTabs.ItemDetails;
using CylaLia.ProcessForce.UI.Forms.CustomFormTabs.ItemDetails.Factories;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Linq;
using System.Data;
using CylaLia.Core.ObjectBeans;
using CylaLia.ProcessForce.UI.Enumerators;
using CylaLia.ProcessForce.UI.Shared.Utils;
using PFAttachment = CylaLia.ProcessForce.API.Documents.ItemDetails.IAttachment;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    class ItemDetailsEventHandler : ApplicationItemEvent
    {
        public ItemDetailsEventHandler()
        {
            // Both lists hold control UIDs: controlsToValidate gets the code text box and the
            // revision, attachment, class and property matrices, and planningDataTabControls gets
            // the planning data tab's combo boxes, text boxes and check boxes.
            controlsToValidate = new List<string>();
            controlsToValidate.Add("idtCodTbx");
            controlsToValidate.Add("idtRevMtx");
            controlsToValidate.Add("idtAttMtx");
            controlsToValidate.Add("idtClsMtx");
            controlsToValidate.Add("idtPrpMtx");
            planningDataTabControls = new List<string>()
            {
              "pldplmcbx", "pldprmcbx", "pldorIcbx", "pldOrMTxt", "pldldTTxt", "pldTlDTxt", "pldIltTxt", "pldMiQTxt", "pldMaQTxt", "pldFpDChx", "pldUiPChx",
              "pldIttTxt","pldlvITxt","pldlvsTxt"
            };
            InitializeFormResizeInfo();
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form itemDetailsForm = itemEvent.CurrentForm;
            // Only titles containing '#' are reset to OK mode before the close goes on, which
            // drops the pending-change state the form would otherwise carry into the close.
            if (itemDetailsForm.Title.Contains("#"))
                itemDetailsForm.Mode = BoFormMode.fm_OK_MODE;
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // A press on the attachment matrix is cancelled unless the display button has just set
            // isDisplayAttachment. The flag is not cleared here, so it stays true after a display
            // press until the browse button resets it.
            if (itemEvent.ItemUID == "idtAttMtx" && !isDisplayAttachment)
                SetBubbleEvent(false);

            if (itemEvent.ItemUID.Equals("idtItCLnk"))
            {
                var itemDetailsForm = itemEvent.CurrentForm;
                // The document is created with an empty key and filled only from the form's
                // current data, so unsaved edits are read too.
                var itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetail) as IItemDetails;
                (itemDetails as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemDetailsForm);
                string itemCode = itemDetails.U_ItemCode;
                // The first revision flagged as default is taken; with none flagged the revision
                // is null and the link press still goes on.
                string defaultRevision = itemDetails.Revisions
                                                    .Where(_revision => _revision.U_Default == API.Enumerators.YesNoType.yAsYES)
                                                    .Select(_revision => _revision.U_Code).FirstOrDefault();
                // Items that pass IsItemBillOfMaterials open the bill of materials form with the
                // code and default revision. All others activate menu 3073, take the newly active
                // form, write the code into its item "5" and click its item "1". Either way the
                // original press is cancelled.
                if (this.IsItemBillOfMaterials(itemCode))
                {
                    FormOpener.OpenBillOfMaterials(itemCode, defaultRevision);
                    SetBubbleEvent(false);
                }
                else
                {
                    ConnectionHolder.Application.Menus.Item("3073").Activate();
                    Form newItemDetailsForm = ConnectionHolder.Application.Forms.ActiveForm;
                    (newItemDetailsForm.Items.Item("5").Specific as EditText).Value = itemCode;
                    newItemDetailsForm.Items.Item("1").Click();
                    SetBubbleEvent(false);
                }
            }

            if (itemEvent.ItemUID == "Btchln")
            {
                Form itemDetailsForm = itemEvent.CurrentForm;
                // When U_InheritBatch is exactly "N" the item's own template is read from the DB
                // data source. Any other value, including an empty one, reads the user data source
                // instead.
                string s = itemDetailsForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_InheritBatch",0).Trim();
                string templateId = string.Empty;
                if (s == "N")
                {
                    templateId = itemDetailsForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_BtchTmpl", 0).Trim();
                }
                else
                {
                    templateId = itemDetailsForm.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim();
                }
                // An empty template opens nothing, but the press is still cancelled below.
                if (!string.IsNullOrEmpty(templateId)) 
                    FormOpener.OpenMasterDataForm("DORBEFEN_68", templateId, API.Core.ObjectTypes.BatchTemplate, isFormSharable: false);

                SetBubbleEvent(false);
            }

            if (itemEvent.ItemUID == "ExETnk")
            {
                Form itemDetailsForm = itemEvent.CurrentForm;
                DBDataSource dbds = itemDetailsForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT");
                string templateId = string.Empty;
                // This test is the reverse of the batch and serial branches: only "Y" reads the
                // user data source, and any other value reads the DB data source's U_ExpTmpl.
                if (dbds.GetValue("U_Inherit", 0).Trim() == "Y")
                {
                    templateId = itemDetailsForm.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim();
                }
                else
                {
                    templateId = dbds.GetValue("U_ExpTmpl", 0).Trim();
                }

                if (!string.IsNullOrEmpty(templateId)) FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", templateId, API.Core.ObjectTypes.ExpiryTemplate, isFormSharable: false);

                SetBubbleEvent(false);
            }


            if (itemEvent.ItemUID == "Srlln")
            {
                Form itemDetailsForm = itemEvent.CurrentForm;
                // Same choice as the batch branch: only "N" reads the DB data source's U_SrlTmpl,
                // and any other value reads the user data source.
                string s = itemDetailsForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_InheritSerial", 0).Trim();
                string templateId = string.Empty;
                if (s == "N")
                {
                    templateId = itemDetailsForm.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_SrlTmpl", 0).Trim();
                }
                else
                {
                    templateId = itemDetailsForm.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim();
                }
                if (!string.IsNullOrEmpty(templateId))
                    FormOpener.OpenMasterDataForm("DORBEFEN_69", templateId, API.Core.ObjectTypes.SerialTemplate, isFormSharable: false);
                SetBubbleEvent(false);
            }

            if (itemEvent.ItemUID == "AttBrwBtn")
            {
                Form itemDetailsForm = itemEvent.CurrentForm;
                IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetail);
                (itemDetails as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemDetailsForm);
                Matrix attMAtrix = itemDetailsForm.Items.Item("idtAttMtx").Specific as Matrix;

                // Clearing the flag before the double click lets the guard at the top cancel that
                // click's matrix press.
                isDisplayAttachment = false;

                // Focus and double-click the cell one past the loaded attachments, the blank row
                // at the end of the matrix, so the browse opens on a new line. With 3 attachments
                // and the blank row that is row 4 of the 1-based matrix, the fourth line.
                attMAtrix.SetCellFocus(itemDetails.Attachments.Count, 5);
                attMAtrix.Columns.Item(5).Cells.Item(itemDetails.Attachments.Count).Click(BoCellClickType.ct_Double);
            }

            if (itemEvent.ItemUID == "AttDspBtn")
            {
                Form itemDetailsForm = itemEvent.CurrentForm;
                IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetail);
                (itemDetails as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemDetailsForm);

                // The selected row is 1-based, or -1 when none is chosen, so row minus one is the
                // attachment line index. With one attachment and row 2 selected, 2 - 1 >= 1 and
                // the method returns without displaying anything.
                int selectedRow = GetSelectedRow(itemDetailsForm, "idtAttMtx");
                if (selectedRow == -1 || selectedRow - 1 >= itemDetails.Attachments.Count)
                    return;
                itemDetails.Attachments.SetCurrentLine(selectedRow - 1);
                // A line without a full path returns early, leaving the flag unchanged.
                if (string.IsNullOrEmpty(itemDetails.Attachments.U_FullPath))
                    return;
                Matrix attMAtrix = itemDetailsForm.Items.Item("idtAttMtx").Specific as Matrix;
                // The flag must be set before the click so that the matrix press raised by it
                // passes the guard at the top.
                isDisplayAttachment = true;
                attMAtrix.Columns.Item(5).Cells.Item(selectedRow).Click(BoCellClickType.ct_Regular);
            }

            if (itemEvent.ItemUID == "AttDelBtn")
            {
                Form itemDetailsForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the matrix from redrawing while it is reloaded, and the
                    // finally block unfreezes the form even if loading or deleting throws.
                    itemDetailsForm.Freeze(true);
                    IItemDetails itemDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemDetail);
                    (itemDetails as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(itemDetailsForm);

                    int selectedRow = GetSelectedRow(itemDetailsForm, "idtAttMtx");
                    if (selectedRow != -1 && selectedRow - 1 < itemDetails.Attachments.Count)
                    {
                        itemDetails.Attachments.SetCurrentLine(selectedRow - 1);
                        // Only lines with a non-empty U_AttPath are deleted. The form is then
                        // refilled from the changed document so the matrix drops that row.
                        if (!string.IsNullOrEmpty(itemDetails.Attachments.U_AttPath))
                        {
                            itemDetails.Attachments.DelRowAtPos(selectedRow - 1);
                            (itemDetails as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(itemDetailsForm);

                        }
                    }
                    // The form goes to update mode even when no row was deleted, for example with
                    // nothing selected.
                    itemDetailsForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    itemDetailsForm.Freeze(false);
                }
            }

            if (itemEvent.ItemUID == "OgnCpyFBtn")
            {
                // Copying origins is passed an empty string as its second argument and works on
                // the current form.
                ItemDetailsOrigins.CopyFrom(itemEvent.CurrentForm, string.Empty);
            }

            if (itemEvent.ItemUID == "OgnClrBtn")
            {
                // Clears the origin data on the current form.
                ItemDetailsOrigins.ClearOrigins(itemEvent.CurrentForm);
            }
        }
    }
}
