/*
 * Runs before item-press and combo-select events on the bill of materials form and can cancel them
 * with SetBubbleEvent(false). The attachment buttons load a bill of materials document from the
 * form and then act on the matching row of the Attachment matrix: they click its path cell to
 * browse or display, or they delete the row. The header buttons check that the item code is filled
 * before saving, open the distribution rule form, or open the item record in find mode. The shared
 * field isDisplayAttachment lets the display button's own cell click pass, while previousItemUID,
 * rowNumber and changed decide when a combo selection is stored in comboValue.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials.Components;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.Common;
using CylaLia.Core.DataBinding.Utils;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Events.ReplacedConstructors.Matrix;
using CylaLia.Core.UI.Events.ReplacedConstructors.Combo;
using CylaLia.Core.UI.Events.ReplacedConstructors.EditableGrid;
using CylaLia.Core.UI.Events.ReplacedConstructors.EditText;
using CylaLia.Core.UI.Events.ReplacedConstructors.Choose;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A press on the attachment matrix is cancelled unless isDisplayAttachment is
                // true, and only the display branch below sets it, just before it clicks a cell in
                // that matrix.
                if (itemEvent.ItemUID == "Attachment" && !isDisplayAttachment)
                {
                    this.SetBubbleEvent(false);
                }
                if (itemEvent.ItemUID == "AttBrwBtn")
                {
                    var form = itemEvent.CurrentForm;
                    // An empty document is filled from the form so that Attachments reflects the
                    // rows now shown in the matrix.
                    IBillOfMaterial bom = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
                    (bom as UIUDOBean).LoadFromForm(form);
                    SAPbouiCOM.Matrix matrix = form.Items.Item("Attachment").Specific as SAPbouiCOM.Matrix;
                    isDisplayAttachment = false;
                    // Matrix rows are 1-based, so Attachments.Count is the last attachment row;
                    // with three attachments, column 5 of row 3 gets focus and is double-clicked.
                    matrix.SetCellFocus(bom.Attachments.Count, 5);
                    matrix.Columns.Item(5).Cells.Item(bom.Attachments.Count).Click(SAPbouiCOM.BoCellClickType.ct_Double);
                }
                else if (itemEvent.ItemUID == "AttDspBtn")
                {
                    var form = itemEvent.CurrentForm;
                    IBillOfMaterial bom = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
                    (bom as UIUDOBean).LoadFromForm(form);
                    // GetSelectedRow gives -1 when no row is selected.
                    int selectedRow = GetSelectedRow(form, "Attachment");
                    if (selectedRow != -1 && selectedRow - 1 < bom.Attachments.Count)
                    {
                        bom.Attachments.SetCurrentLine(selectedRow - 1);
                        // Only lines that have a full path are displayed; the flag is set first so
                        // the press on the Attachment matrix raised by this click is not
                        // cancelled.
                        if (!string.IsNullOrEmpty(bom.Attachments.U_FullPath))
                        {
                            isDisplayAttachment = true;
                            (form.Items.Item("Attachment").Specific as SAPbouiCOM.Matrix).Columns.Item(5).Cells.Item(selectedRow).Click();
                        }
                    }
                }
                else if (itemEvent.ItemUID == "AttDelBtn")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // The freeze stops redraws while rows are reloaded, and the finally block
                        // unfreezes the form even if loading or deleting throws.
                        form.Freeze(true);
                        IBillOfMaterial bom = (IBillOfMaterial)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial);
                        (bom as UIUDOBean).LoadFromForm(form);
                        int selectedRow = GetSelectedRow(form, "Attachment");
                        if (selectedRow != -1 && selectedRow - 1 < bom.Attachments.Count)
                        {
                            bom.Attachments.SetCurrentLine(selectedRow - 1);
                            // Only lines with an attachment path are deleted; LoadToForm then
                            // writes the shortened collection back into the matrix.
                            if (!string.IsNullOrEmpty(bom.Attachments.U_AttPath))
                            {
                                bom.Attachments.DelRowAtPos(selectedRow - 1);
                                (bom as UIUDOBean).LoadToForm(form);
                            }
                        }
                        // Set in OK mode even when nothing was deleted, so the form is flagged as changed.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                // hdrData is created for every press, but only the "1", "90" and "lnkButton" cases
                // load header data into it.
                IBillOfMaterial hdrData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                SAPbouiCOM.Form CurrentForm = itemEvent.CurrentForm;
                // form is looked up again by FormUID, while CurrentForm comes from the event; the
                // add check reads form, and the other cases use CurrentForm or the event's
                // FormUID.
                form = base.GetApplication().Forms.Item(FormUID);
                if (itemEvent.FormTypeEx == "DORBEFEN_OBOMCode")
                {
                    switch (itemEvent.ItemUID)
                    {
                        case "1":
                            // In add mode, saving without a header item code is blocked and the
                            // translated message "mwi28" is shown as an error.
                            if (form.Mode == SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            {
                                (hdrData as UIUDOBean).LoadFromForm(form, "header");
                                if (string.IsNullOrEmpty(hdrData.U_ItemCode))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("mwi28"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                                    SetBubbleEvent(false);
                                }
                            }
                            break;
                        // Applies the same item code check as the add button, but in any form
                        // mode.
                        case "90":

                            (hdrData as UIUDOBean).LoadFromForm(CurrentForm, "header");
                            if (string.IsNullOrEmpty(hdrData.U_ItemCode))
                            {
                                SetBubbleEvent(false);
                                ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("mwi28"), SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                            }
                            break;
                        case "PDclnkButt":
                            // The row, this form's unique ID and the WorkOrder object name are
                            // passed to the distribution rule handler, and the press is then
                            // cancelled.
                            SAPbouiCOM.Form parentForm = base.application.Forms.Item(itemEvent.FormUID);
                            CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.DispatchDistributionRuleFormFromYellowArrowHeader(
                                ObjectTypes.BillOfMaterial, itemEvent.Row, parentForm, form.UniqueID, Objects.WorkOrder.ToString());
                            SetBubbleEvent(false, "");
                            break;
                        case "lnkButton":
                            (hdrData as UIUDOBean).LoadFromForm(CurrentForm, "header");
                            if (!string.IsNullOrEmpty(hdrData.U_ItemCode))
                            {
                                // Opens the item master data form in find mode, writes the code
                                // into field "5" and presses "1" to run the search.
                                var form_ = ConnectionHolder.Application.OpenForm(SAPbouiCOM.BoFormObjectEnum.fo_Items, "", "");
                                try
                                {
                                    form_.Freeze(true);
                                    form_.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                                    (form_.Items.Item("5").Specific as SAPbouiCOM.EditText).Value = hdrData.U_ItemCode;
                                    form_.Items.Item("1").Click();
                                }
                                catch (Exception err)
                                {
                                    // An error here is only registered, so the press is still
                                    // cancelled below.
                                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(err.Message, true, err);
                                }
                                finally
                                {
                                    form_.Freeze(false);
                                }
                            }
                           
                            // The press is cancelled whether or not the item form was opened.
                            SetBubbleEvent(false);
                            break;
                        default:

                            break;
                    }
                }
            }
            catch (Exception)
            {

                // Rethrowing with a bare throw keeps the original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Records the current issueType selection of the CoProducts or Scraps matrix in comboValue
        /// before the combo change is applied, unless changed already marks the row as handled.
        /// </summary>
        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the issueType column of these two matrices is tracked; every other combo
                // passes through untouched.
                if (itemEvent.ItemUID.Equals("CoProducts") || itemEvent.ItemUID.Equals("Scraps"))
                {
                    if (itemEvent.ColUID.Equals("issueType"))
                    {
                        string itemUID = itemEvent.ItemUID;

                        // On the first tracked event, the current matrix is recorded as the
                        // previous one.
                        if (string.IsNullOrEmpty(previousItemUID))
                            previousItemUID = itemUID;

                        // A row other than rowNumber clears changed; this method reads rowNumber
                        // but never updates it.
                        if (rowNumber != itemEvent.Row)
                            changed = false;

                        // Moving to the other matrix also clears changed, so selections are
                        // tracked per matrix.
                        if (!previousItemUID.Equals(itemUID))
                        {
                            previousItemUID = itemUID;
                            changed = false;
                        }
                        if (!changed)
                        {
                            var form = base.GetItem(itemEvent.FormUID, itemEvent.ItemUID).Specific as SAPbouiCOM.Matrix;
                            // If the combo has no selection, comboValue keeps whatever value it
                            // held before.
                            if (((SAPbouiCOM.ComboBox)GetMatrixCell(form, itemEvent.ColUID, itemEvent.Row)).Selected != null)
                            {
                                string value = ((SAPbouiCOM.ComboBox)GetMatrixCell(form, itemEvent.ColUID, itemEvent.Row)).Selected.Value;
                                string description = ((SAPbouiCOM.ComboBox)GetMatrixCell(form, itemEvent.ColUID, itemEvent.Row)).Selected.Description;
                                comboValue = value;
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {

                // Rethrowing with a bare throw passes the exception on unchanged.
                throw;
            }
        }
    }
}
