/*
 * Handles item events for the item details form. Before closing, it can switch the form's mode.
 * Before a press, link and button IDs are routed to actions: links read a code from the form's
 * data sources, open the related form and cancel the standard action. Attachment and origin
 * buttons pass the form and matrix IDs to shared helpers. Before a click on the revision matrix's
 * MRP column, the click is cancelled when that row's cell is not enabled.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using form = CylaLia.ProcessForce.UI.Documents.ItemDetailsForm.ItemDetailsForm;
using API = CylaLia.ProcessForce.API;
using PostSharp.Patterns.Diagnostics;
using System.Linq;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    [EnableEvent("DORBEFEN_ItemDetails")]
    internal class ItemDetailsEventHandler : ApplicationItemEvent
    {
        public ItemDetailsEventHandler()
        {
            // Both control ID lists and the resize setup are filled here, so they are in place
            // before any event on this handler runs.
            controlsToValidate = new List<string> { "idtCodTbx", "idtRevMtx", "idtAttMtx", "idtClsMtx", "idtPrpMtx" };
            planningDataTabControls = new List<string> { "pldplmcbx", "pldprmcbx", "pldorIcbx", "pldOrMTxt", "pldldTTxt", "pldTlDTxt", "pldIltTxt", "pldMiQTxt", "pldMaQTxt", "pldFpDChx", "pldUiPChx", "pldIttTxt", "pldlvITxt", "pldlvsTxt", "iltscpcbx", "pldcmwcbx" };
            InitializeFormResizeInfo();
        }
        #region OnFormCloseBefore
        [Event]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form cForm = itemEvent.CurrentForm;
            // Forms whose title contains "#" are put into OK mode just before closing, so the
            // close does not go through the save-changes prompt that add or update mode brings.
            if (cForm.Title.Contains("#"))
            {
                cForm.Mode = BoFormMode.fm_OK_MODE;
            }
        }
        #endregion
        #region OnItemPressedBefore

        [Event]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("idtItCLnk"))
            {
                Form form = itemEvent.CurrentForm;
                // An empty item details document is filled from the form so the item code and
                // revisions can be read from it.
                var itemDetail = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemDetails) as API.Documents.ItemDetails.IItemDetails;
                ((API.Core.UIUDOBean)itemDetail).LoadFromForm(form);
                string itemCode = itemDetail.U_ItemCode;
                // Single throws unless exactly one revision is flagged as default, so this link
                // needs one default revision, no more and no fewer.
                string code = itemDetail.Revisions.Where(_revision => _revision.U_Default == API.Enumerators.YesNoType._yes).Single().U_Code;
                // Items that have a bill of materials open it for the default revision. Other
                // items go through menu 3073 instead: the code is typed into field 5 of the form
                // that becomes active, and item 1 is clicked.
                if (IsItemBillOfMaterials(itemCode))
                {
                    API.UI.FormOpener.OpenBillOfMaterials(itemCode, code, false);
                    SetBubbleEvent(false);
                }
                else
                {
                    ConnectionHolder.Application.Menus.Item("3073").Activate();
                    // This relies on the form opened by the menu being the active form right after
                    // Activate returns.
                    Form f = ConnectionHolder.Application.Forms.ActiveForm;
                    (f.Items.Item("5").Specific as EditText).Value = itemCode;
                    f.Items.Item("1").Click();
                    SetBubbleEvent(false);
                }
            }
            if (itemEvent.ItemUID == "Btchln")
            {
                Form form = itemEvent.CurrentForm;
                // Only the value "N" reads the item's own batch template. Any other value, an
                // empty one included, reads the template held in the user data source.
                string inhertit = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_InheritBatch", 0).Trim();
                string tempid = string.Empty;
                if (inhertit == "N")
                {
                    tempid = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_BtchTmpl", 0).Trim();
                }
                else
                {
                    tempid = form.DataSources.UserDataSources.Item("U_BtchTmpl").Value.Trim();
                }
                // An empty template ID opens nothing, but the press is still cancelled below.
                if (!string.IsNullOrEmpty(tempid))
                {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_68", tempid, API.Core.ObjectTypes.BatchTemplate);
                }
                SetBubbleEvent(false);
            }
            if (itemEvent.ItemUID == "ExELnk")
            {
                Form form = itemEvent.CurrentForm;
                var dataSource = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT");
                string tempid = string.Empty;
                // The test is the reverse of the batch and serial links: only "Y" reads the user
                // data source. So an empty flag here reads the item's own expiry template, while
                // an empty flag on the batch link reads the user data source.
                if (dataSource.GetValue("U_Inherit", 0).Trim() == "Y")
                {
                    tempid = form.DataSources.UserDataSources.Item("U_ExpTmpl").Value.Trim();
                }
                else
                {
                    tempid = dataSource.GetValue("U_ExpTmpl", 0).Trim();
                }
                if (!string.IsNullOrEmpty(tempid))
                {
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_ExpExtTempl", tempid, API.Core.ObjectTypes.DORBEFEN_OEXTMPL);
                }
                SetBubbleEvent(false);
            }
            
                // Same flow as the batch link, using the serial template fields and the serial
                // template form.
                if (itemEvent.ItemUID == "Srlln")
                {
                    var form = itemEvent.CurrentForm;

                    string IsInherit = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_InheritSerial", 0).Trim();
                    string tempid = string.Empty;
                    if (IsInherit == "N")
                    {
                        tempid = form.DataSources.DBDataSources.Item("@DORBEFEN_OIDT").GetValue("U_SrlTmpl", 0).Trim();
                    }
                    else
                    {
                        tempid = form.DataSources.UserDataSources.Item("U_SrlTmpl").Value.Trim();
                    }
                    if (!string.IsNullOrEmpty(tempid))
                    {
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_69", tempid, API.Core.ObjectTypes.SerialTemplate);
                    }
                    SetBubbleEvent(false);
                }

            if (itemEvent.ItemUID == "idtAttMtx")
            {
                // The press is cancelled only when it lands on one of the two path columns.
                // Otherwise the handler returns early; the checks below match other item IDs, so
                // none of them is skipped for this one.
                bool pathClicked = Attachments.AttachmentsMatrixPathColumnsClicked("idtAttMtx", new List<string> { "attFPtCol", "fpathCol" }, itemEvent);
                if (!pathClicked)
                    return;
                SetBubbleEvent(false);
                
            }
            // The attachment and origin buttons leave the event bubbling, so the standard press
            // still runs after the helper.
            if (itemEvent.ItemUID == "AttBrwBtn")
            {
                Attachments.BrowseForAttachmentFile(itemEvent.CurrentForm, "idtAttMtx", "fpathCol", API.Core.ObjectTypes.ItemDetails);
            }
            if (itemEvent.ItemUID == "AttDspBtn")
            {
                Attachments.DisplayAttachmentFile(itemEvent.CurrentForm, "idtAttMtx", "fpathCol", API.Core.ObjectTypes.ItemDetails);
            }
            if (itemEvent.ItemUID == "AttDelBtn")
            {
                Attachments.DeleteAttachmentFile(itemEvent.CurrentForm, "idtAttMtx", API.Core.ObjectTypes.ItemDetails);
            }
            if (itemEvent.ItemUID == "OgnCpyFBtn")
            {
                // CopyFrom gets an empty string as its second argument.
                API.Documents.ItemDetails.ItemDetailsOrigins.CopyFrom(itemEvent.CurrentForm, string.Empty);
            }
            if (itemEvent.ItemUID == "OgnClrBtn")
            {
                API.Documents.ItemDetails.ItemDetailsOrigins.ClearOrigins(itemEvent.CurrentForm);
            }
            
        }
        #endregion
        #region OnClickBefore
        [Event]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The row must be positive, so clicks on the column title are never blocked; only data
            // rows are checked.
            if (itemEvent.Row > 0 &&
                itemEvent.ItemUID == "idtRevMtx"
                && itemEvent.ColUID == "revMrpCol")
            {
                Form cForm = itemEvent.CurrentForm;
                // When IsCellEnabled reports the row's cell as disabled, the click is cancelled so
                // the cell cannot be entered.
                if (!IsCellEnabled(cForm, itemEvent.Row))
                {
                    SetBubbleEvent(false);
                    return;
                }
            }
        }
        #endregion
    }
}
