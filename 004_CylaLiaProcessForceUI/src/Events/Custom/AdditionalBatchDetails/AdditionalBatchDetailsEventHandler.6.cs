/*
 * Handles button presses and double-clicks on the form named in the EnableEvent attribute,
 * choosing a branch by the pressed item's ID. Most branches build an AdditionalBatchDetails
 * document from the form's current values through UdoFactoryClass and LoadFromForm. The link
 * branches then open the related item, bill of materials, batch or manufacturing-order form, and
 * the attachment branches act on the attMtx matrix. Matrix rows are counted from 1 while
 * Attachments lines are counted from 0, so every row-to-line step subtracts one.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Forms.Custom.AdditionalBatchDetails;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.AdditionalBatchDetails
{
    /// <summary>
    /// The ItemUID tests below compare against distinct constants, so at most one branch acts on a
    /// single press.
    /// </summary>
    [EnableEvent("DORBEFEN_AdtBtch")]
    public class AdditionalBatchDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Runs before the default press handling; calling SetBubbleEvent(false) here stops that
        /// default processing for the branches that call it.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "RevCLnk")
            {
                // An empty document is created and then filled by LoadFromForm, so it reflects
                // what the form shows rather than a stored record.
                var batchDetails = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (batchDetails as API.Core.UIUDOBean).LoadFromForm(form);

                var itemCode = ItemDetails.GetItemDetailCode(string.Empty, batchDetails.U_ItemCode);
                // The item code is resolved through ItemDetails before opening form DORBEFEN_1,
                // rather than passing U_ItemCode straight through.
                FormOpener.OpenMasterDataForm("DORBEFEN_1", itemCode, API.Core.ObjectTypes.ItemMasterData, false);
                // Cancelling the bubble keeps the link button's own navigation from running in
                // addition to the form opened above.
                SetBubbleEvent(false);

            }

            if (itemEvent.ItemUID.Equals("idtItCLnk"))
            {
                var batchDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (batchDetails as API.Core.UIUDOBean).LoadFromForm(form);
                // A null or empty BOM code for this item and revision sends the user to the menu
                // path in the else branch instead of the bill of materials.
                var bomCode = ItemUtils.Technology.GetBomCode(string.Empty, batchDetails.U_ItemCode, batchDetails.U_Revision);
                if (!String.IsNullOrEmpty(bomCode))
                {
                    FormOpener.OpenBillOfMaterials(batchDetails.U_ItemCode, batchDetails.U_Revision, false);
                }
                else
                {
                    // The form opened by this menu is read as the active form right after
                    // Activate, so field "5" and button "1" belong to that newly opened form.
                    ConnectionHolder.Application.Menus.Item("3073").Activate();
                    SAPbouiCOM.Form _GeneralForm = ConnectionHolder.Application.Forms.ActiveForm;
                    SAPbouiCOM.EditText itmEditText = (SAPbouiCOM.EditText)(_GeneralForm.Items.Item("5").Specific);
                    itmEditText.Value = batchDetails.U_ItemCode;
                    _GeneralForm.Items.Item("1").Click();
                }

                SetBubbleEvent(false);
                // Returning skips the remaining ItemUID checks.
                return;
            }

            if (itemEvent.ItemUID == "SysLnk")
            {
                // Values are read from row 0 of the header data source and trimmed, rather than
                // through the document bean.
                var dbSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OABT");
                var itemCode = dbSource.GetValue("U_ItemCode", 0).Trim();
                var revision = dbSource.GetValue("U_Revision", 0).Trim();
                var distributionNumber = dbSource.GetValue("U_DistNumber", 0).Trim();
                // Only the revision is stored in FormDataHolder; item code and distribution number
                // are typed into the batch form below instead.
                CylaLia.Core.UI.Tools.FormDataHolder.SetResource("additionalBatchDetails", "revision", revision);

                ConnectionHolder.Application.Menus.Item("12290").Activate();
                SAPbouiCOM.Form batchForm = ConnectionHolder.Application.Forms.ActiveForm;
                if (batchForm.Type != 65053)//65053 suppose to be batch master data form, sometimes forms opens on different menus
                {
                    // Returning here skips SetBubbleEvent(false), so the press keeps its default
                    // processing.
                    return;
                }
                try
                {
                    // Freezing suppresses repainting while fields 40 and 62 are filled and item 37
                    // is clicked; the finally block unfreezes and cancels the bubble even if one
                    // of these calls throws.
                    batchForm.Freeze(true);
                    ((SAPbouiCOM.EditText)batchForm.Items.Item("40").Specific).Value = itemCode;
                    ((SAPbouiCOM.EditText)batchForm.Items.Item("62").Specific).Value = distributionNumber;
                    batchForm.Items.Item("37").Click();
                }
                finally
                {
                    batchForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }

            if (itemEvent.ItemUID == "BECLnk")
            {
                var dbSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OABT");
                SAPbouiCOM.LinkedButton linkedButton = (SAPbouiCOM.LinkedButton)form.Items.Item(itemEvent.ItemUID).Specific;
                // U_BaseType must be a numeric string, for example "17" becomes 17 before the cast
                // to BoLinkedObject; non-numeric text makes Convert.ToInt32 throw, and an empty
                // value leaves the button unchanged.
                string objType = dbSource.GetValue("U_BaseType", 0).Trim();
                if (!string.IsNullOrEmpty(objType))
                {
                    var objectType = Convert.ToInt32(objType);
                    // The bubble is not cancelled, so the button's default navigation runs
                    // afterwards with the linked object set here.
                    linkedButton.LinkedObjectType = objType;

                    linkedButton.LinkedObject = (SAPbouiCOM.BoLinkedObject)objectType;
                }
            }

            if (itemEvent.ItemUID == "MECLnk")
            {
                var dbSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OABT");
                // The document entry is passed as read, without trimming.
                FormOpener.OpenDocumentForm("DORBEFEN_6", dbSource.GetValue("U_MnfDocEntry", 0), API.Core.ObjectTypes.ManufacturingOrder);
            }

            if (itemEvent.ItemUID == "AttBrwBtn")
            {
                var form1 = itemEvent.CurrentForm;
                var batchDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (batchDetails as API.Core.UIUDOBean).LoadFromForm(form1);

                // With 3 attachments the code focuses and double-clicks column 5 of matrix row 3,
                // since rows start at 1.
                var mtx = form1.Items.Item("attMtx").Specific as SAPbouiCOM.Matrix;
                mtx.SetCellFocus(batchDetails.Attachments.Count, 5);
                // A simulated double-click raises a matrix double-click event like a user one, so
                // OnDoubleClickBefore can act on it.
                mtx.Columns.Item(5).Cells.Item(batchDetails.Attachments.Count).Click(SAPbouiCOM.BoCellClickType.ct_Double, 0);
            }

            if (itemEvent.ItemUID == "AttDspBtn")
            {
                var form1 = itemEvent.CurrentForm;
                var batchDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                (batchDetails as API.Core.UIUDOBean).LoadFromForm(form1);
                int selectedRow = GetSelectedRow(form1, "attMtx");
                if (selectedRow != -1 && selectedRow - 1 < batchDetails.Attachments.Count)
                {
                    batchDetails.Attachments.SetCurrentLine(selectedRow - 1);

                    if (!string.IsNullOrEmpty(batchDetails.Attachments.U_FullPath))
                    {
                        var mtx1 = form1.Items.Item("attMtx").Specific as SAPbouiCOM.Matrix;
                        // Only lines with a non-empty U_FullPath get the click on column 5.
                        mtx1.Columns.Item(5).Cells.Item(selectedRow).Click(SAPbouiCOM.BoCellClickType.ct_Regular, 0);
                    }
                }
            }

            if (itemEvent.ItemUID == "AttDelBtn")
            {
                var form1 = itemEvent.CurrentForm;
                try
                {
                    form1.Freeze(true);
                    var batchDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                    (batchDetails as API.Core.UIUDOBean).LoadFromForm(form1);
                    int selectedRow = GetSelectedRow(form1, "attMtx");
                    if (selectedRow != -1 && selectedRow - 1 < batchDetails.Attachments.Count)
                    {
                        batchDetails.Attachments.SetCurrentLine(selectedRow - 1);
                        if (!string.IsNullOrEmpty(batchDetails.Attachments.U_FullPath))
                        {
                            // A line is removed only when it has a path, and LoadToForm then
                            // writes the shortened document back into the matrix.
                            batchDetails.Attachments.DelRowAtPos(selectedRow - 1);
                            (batchDetails as API.Core.UIUDOBean).LoadToForm(form1);
                        }
                    }
                    // The form is put into update mode even when no row was deleted.
                    form1.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form1.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Acts only on double-clicks in the fpathCol column of attMtx, before default handling.
        /// </summary>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "attMtx")
            {
                if (itemEvent.ColUID == "fpathCol")
                {
                    var form1 = itemEvent.CurrentForm;
                    try
                    {
                        form1.Freeze(true);
                        var batchDetails = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.AdditionalBatchDetails) as IAdditionalBatchDetails;
                        (batchDetails as API.Core.UIUDOBean).LoadFromForm(form1);

                        // Row is counted from 1, so a Row of 0 or a Row of 4 with 3 attachments
                        // returns at once; the finally block still unfreezes the form.
                        if (itemEvent.Row < 1 || itemEvent.Row - 1 >= batchDetails.Attachments.Count)
                        {
                            return;
                        }
                        batchDetails.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // A line that already has a path is written back to the form and the flag
                        // is left alone; an empty path falls through.
                        if (!string.IsNullOrEmpty(batchDetails.Attachments.U_FullPath))
                        {
                            (batchDetails as API.Core.UIUDOBean).LoadToForm(form1);
                            return;
                        }
                        // The flag is static on the form class, so it is shared by every instance
                        // of that form.
                        AddtitionalBatchDetailsForm.IsFileDialogDisplayed = true;
                    }
                    finally
                    {
                        form1.Freeze(false);
                    }
                }
            }
        }
    }
}
