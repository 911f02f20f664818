/*
 * Handles item events for the pick receipt form. A matrix link press opens the linked goods
 * receipt for rows of one object type. A change to a validated item reloads the form by loading
 * its data into a new pick receipt document and writing it back while the form is frozen. A change
 * in the distribution rule column cleans that row's codes. Resizes go through a restore helper and
 * a resizer, and private helpers check a query result, rebuild the copy-from options and read the
 * form mode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Tools.Generic;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickReceipt
{
    [EnableEvent("DORBEFEN_PickReceipt")]
    partial class PickReceiptEventHandler : ApplicationItemEvent
    {
        private bool CheckIfToUseDataSelectorForMORS()
        {
            // Any returned row means true; the using block disposes the recordset before either
            // return.
            using (var rs = Query.PickAndPackQueries.CheckIfToUseDataSelectorForMORS(string.Empty))
            {
                if (rs.RecordCount > 0)
                    return true;
            }
            return false;
        }
        private void ReloadCopyToButton(ButtonCombo btn)
        {
            // Removing index 0 until the count reaches zero clears every option, so repeated calls
            // do not stack duplicate entries.
            while (btn.ValidValues.Count > 0)
            {
                btn.ValidValues.Remove(0, BoSearchKey.psk_Index);
            }
            btn.Caption = "Copy From";
            // Each code, such as MOR_FG, is the stored selection value and is shown with a
            // translated description, while the caption above stays a fixed literal.
            btn.ValidValues.Add("MOR_FG", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_FG"));
            btn.ValidValues.Add("MOR_CP", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_CP"));
            btn.ValidValues.Add("MOR_SC", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_SC"));
            btn.ValidValues.Add("MOR_ALL", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_ALL"));
            btn.ValidValues.Add("MOR_OPR", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_PICKRECEIPT_COPY_FROM_OPERATIONS"));
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "preRqIMtx" && itemEvent.ColUID == "rqIBDECol")
            {
                var form = itemEvent.CurrentForm as Form;
                // The object type comes from the combo box in the same row as the pressed link
                // cell.
                var objType = (((form.Items.Item(itemEvent.ItemUID).Specific as Matrix).GetCellSpecific("rqIBDTCol", itemEvent.Row)) as ComboBox).Selected.Value;
                EditText editText = (((form.Items.Item(itemEvent.ItemUID).Specific as Matrix).GetCellSpecific("rqIBDECol", itemEvent.Row)) as EditText);
                Column col = (form.Items.Item(itemEvent.ItemUID).Specific as Matrix).Columns.Item(itemEvent.ColUID);
                LinkedButton btn = ((LinkedButton)col.ExtendedObject);
                string code = editText.Value.Trim();
                // Only this object type opens a goods receipt form, using the trimmed cell value
                // as its key; for other types nothing is opened.
                if (objType == "999000001")
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6", code, ObjectTypes.GoodsReceipt);
                }
                // The column's linked object is set to none after every press on this column,
                // whatever the object type.
                btn.LinkedObject = BoLinkedObject.lf_None;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;

                // Find mode skips the reload, so search criteria are not run through the document.
                if (form.Mode == BoFormMode.fm_FIND_MODE)
                    return;
                try
                {
                    // Freezing keeps the form from redrawing between reading and writing, and the
                    // finally block unfreezes it even when loading fails.
                    form.Freeze(true);
                    var document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PickReceipt) as IPickReceipt;
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Failures are shown in the status bar and not rethrown, so the validate event
                    // still completes.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            // This check is separate from the one above, so both blocks can run for the same
            // event.
            if (itemEvent.ItemChanged && itemEvent.ItemUID.Equals("preRqIMtx") && itemEvent.ColUID.Equals("OcrCodeDS"))
            {
                var frm = base.application.Forms.Item(itemEvent.FormUID);
                SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.PickReceipt, itemEvent.ItemUID, itemEvent.Row, frm);
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When the helper's flag is set, the whole resize handling is skipped.
            if (formRestoreAdjHelper.DisableEventAfterResize)
                return;
            Form frm = itemEvent.CurrentForm;

            formRestoreAdjHelper.OnFormResize(frm, ref itemEvent);
            // The resizer runs only for a visible form, though the restore helper is called either
            // way.
            if (frm.Visible)
                formresizer.Resize(ref frm);
        }
        private BoFormMode getMode(Form frm)
        {
            try
            {
                return frm.Mode;
            }
            catch (Exception)
            {

                // If reading Mode throws, find mode is returned as the fallback.
                return BoFormMode.fm_FIND_MODE;
            }
        }

    }
}
