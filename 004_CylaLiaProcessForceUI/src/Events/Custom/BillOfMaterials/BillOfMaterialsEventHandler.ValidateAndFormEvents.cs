/*
 * Reacts to events on the bill-of-materials form by moving form data through a freshly created
 * bill-of-materials document object and then writing results back to the form. After a bound field
 * is validated, the document is loaded from the form and asked whether formulas need
 * recalculation. If so, it is recalculated and written back. Yield and quantity edits refresh a
 * displayed total quantity, and a yield edit also opens a child form. Its UID is stored in the
 * "ChildForm" user data source so that a later form activation brings it forward again. Tab
 * buttons map to pane levels. Distribution-rule code selection either writes the codes straight to
 * the document or opens a selection form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.ProcessForce.API.Documents.SelectDistributionRule;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.DBTools;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Gantt.General;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.OrderStatus;
using CylaLia.ProcessForce.UI.Events.SapEvents;
using CylaLia.ProcessForce.CapacityCalendarControl.Views;
using CylaLia.ProcessForce.UI.Events.Custom.CapacityDates;
using System.Globalization;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    using static CylaLia.ProcessForce.API.Tools.ItemUtils;
    /// <summary>
    /// Handles item, form and menu events for the bill-of-materials form. HandleEvent restricts it
    /// to forms of type DORBEFEN_OBOMCode.
    /// </summary>
    internal partial class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
      
        /// <summary>
        /// Does nothing unless the item's value changed. Any exception is filtered by the catch
        /// below: formula errors are reported and focused on the form, and everything else is
        /// rethrown.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var frm = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged)
                {
                    // Stays false for items that are neither a matrix nor an edit box, and for
                    // items with no database binding, so the formula pass is skipped for them.
                    bool recalcRequired = false;
                    try
                    {
                        // Freezing stops the form from redrawing while it is read and possibly
                        // rewritten; the finally block unfreezes it even when loading or
                        // recalculation throws.
                        frm.Freeze(true);
                        var bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterial) as IBillOfMaterial;
                        var item = frm.Items.Item(itemEvent.ItemUID);

                        if (item.Type == BoFormItemTypes.it_MATRIX)
                        {
                            Column column = (item.Specific as Matrix).Columns.Item(itemEvent.ColUID);
                            if (!string.IsNullOrEmpty(column.DataBind.TableName) && !string.IsNullOrEmpty(column.DataBind.Alias))
                            {
                                bom.LoadFromForm(frm);
                                recalcRequired = ((IExtendedUDO)bom).RecalcRequired(column.DataBind.TableName, column.DataBind.Alias, itemEvent.Row - 1);
                            }
                        }
                        else if (item.Type == BoFormItemTypes.it_EDIT)
                        {
                            EditText editText = item.Specific as EditText;
                            if (!string.IsNullOrEmpty(editText.DataBind.TableName) && !string.IsNullOrEmpty(editText.DataBind.Alias))
                            {
                                bom.LoadFromForm(frm);
                                // The same Row - 1 conversion is applied for edit boxes as for
                                // matrix cells.
                                recalcRequired = ((IExtendedUDO)bom).RecalcRequired(editText.DataBind.TableName, editText.DataBind.Alias, itemEvent.Row - 1);
                            }
                        }

                        // Recalculation only changes the document object; LoadToForm is what makes
                        // the new values visible.
                        if (recalcRequired)
                        {
                            ((IExtendedUDO)bom).RecalcFormulasNew();
                            bom.LoadToForm(frm);
                        }
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }

                    if (itemEvent.ItemChanged)
                    {
                        // Runs only after a successful change, so the total always reflects the
                        // values that were accepted.
                        if ((itemEvent.ItemUID == "Quantity" || itemEvent.ItemUID == "yield") && itemEvent.ActionSuccess)
                        {
                            UpdateTotalQty(itemEvent.CurrentForm);
                        }
                    }

                    // A yield change hands a fresh copy of the form's document to the
                    // DORBEFEN_UpdateYield form. The copy is stored under "UDO", and "FatherUID"
                    // links the child back to this form. The child's UID is saved in "ChildForm",
                    // which OnFormActivateAfter reads.
                    if (itemEvent.ItemChanged && itemEvent.ItemUID == "yield" && itemEvent.ActionSuccess)
                    {
                        var order = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterial) as IBillOfMaterial;
                        order.LoadFromForm(frm);
                        Form newForm = FormDispatcher.Dispatch("DORBEFEN_UpdateYield").LoadForm();
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = newForm.UniqueID;
                        FormDataHolder.SetResource(newForm.UniqueID, "UDO", order);
                        newForm.DataSources.UserDataSources.Item("FatherUID").Value = FormUID;
                    }

                    // Only one branch of this chain runs. It is either item "190" on the header or
                    // an OcrCodeDS column in one of the three matrices, and it clears that row's
                    // distribution-rule codes.
                    if (itemEvent.ItemUID.Equals("190"))
                    {
                        var currForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesHeader(ObjectTypes.otBillOfMaterial, itemEvent.Row, currForm);
                    }
                    else if (itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        var currForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.otBillOfMaterial, "Items", itemEvent.Row, currForm);
                    }
                    else if (itemEvent.ItemUID.Equals("CoProducts") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        var currForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.otBillOfMaterial, "CoProducts", itemEvent.Row, currForm);
                    }
                    else if (itemEvent.ItemUID.Equals("Scraps") && itemEvent.ColUID.Equals("OcrCodeDS"))
                    {
                        var currForm = application.Forms.Item(itemEvent.FormUID);
                        SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.otBillOfMaterial, "Scraps", itemEvent.Row, currForm);
                    }
                    else if ((itemEvent.ItemUID == "Items" && itemEvent.ColUID == "col_0") || (itemEvent.ItemUID == "CoProducts" && itemEvent.ColUID == "col_0") || (itemEvent.ItemUID == "Scraps" && itemEvent.ColUID == "col_0") || (itemEvent.ItemUID == "Phantoms" && itemEvent.ColUID == "col_0"))
                    {
                        // Editing col_0 in any of the four matrices asks the sequence manager to
                        // replace the sequence number at the zero-based line. The five sections
                        // are reloaded only when it reports a change.
                        var bom = UdoFactoryClass.CreateDocument("", ObjectTypes.otBillOfMaterial) as IBillOfMaterial;
                        try
                        {
                            frm.Freeze(true);
                            bom.LoadFromForm(frm);

                            if (BillOfMaterialsSequenceManager.ReplaceSequenceNo(frm.UniqueID, bom, itemEvent.ItemUID, itemEvent.Row - 1))
                            {
                                (bom as IUIBillOfMaterial).LoadToFormWithoutUIOperations(frm, new string[] 
                                  {
                                    "header"
                                    ,"Items"
                                    ,"CoProducts"
                                    ,"Scraps"
                                    , "Phantoms"
                                  });
                            }
                        }
                        finally
                        {
                            frm.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The direct check is for an exception whose exact type is UDOFormulaException. If
                // it also wraps one, the inner exception is the one reported.
                if (ex.GetType() == typeof(UDOFormulaException))
                {
                    UDOFormulaException edoFormula = (ex.InnerException as UDOFormulaException) ?? (UDOFormulaException)ex;
                    HandleEdoFormulaException(edoFormula, itemEvent.CurrentForm);
                }
                else if (ex.InnerException != null && ex.InnerException.GetType() == typeof(UDOFormulaException))
                {
                    // This branch is reached only when the inner exception is non-null, so the
                    // inner UDOFormulaException is always the one passed on.
                    UDOFormulaException edoFormula = (ex.InnerException != null ? (UDOFormulaException)ex.InnerException : (UDOFormulaException)ex);
                    HandleEdoFormulaException(edoFormula, itemEvent.CurrentForm);
                }
                else
                    throw new Exception(ex.Message, ex);
            }
        }

        

        private void UpdateTotalQty(Form frm)
        {
            DBDataSource dbDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");

            var yield = double.Parse(dbDataSource.GetValue("U_Yield", 0), CultureInfo.InvariantCulture);
            var quantity = double.Parse(dbDataSource.GetValue("U_Quantity", 0), CultureInfo.InvariantCulture);

            // A zero yield would divide by zero, so the total is shown as "0" instead.
            if (yield == 0)
            {
                frm.DataSources.UserDataSources.Item("TotalQty").Value = "0";
                return;
            }

            // Example: quantity 90 and yield 75 give 90 * 100 / 75 = 120.
            var totalQty = quantity * 100 / yield;           
            // The double is formatted by the UI converter before it is stored in the TotalQty data
            // source.
            frm.DataSources.UserDataSources.Item("TotalQty").Value = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.ConvertToUI(totalQty);


        }

        /// <summary>
        /// Shows the formula error in the status bar and, when the error names a field, treats that
        /// field as a matrix UID. It then moves focus to the failing row's "formula" cell,
        /// switching tabs first if that matrix lies on another pane.
        /// </summary>
        void HandleEdoFormulaException(UDOFormulaException ex, Form frm)
        {
            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

            if (string.IsNullOrEmpty(ex.FieldName))
                return;
            var mtx = (Matrix)frm.Items.Item(ex.FieldName).Specific;
            // If no column has the UID "formula", focus falls back to column 0.
            var formulaIdx = 0;
            for (int i = 0; i < mtx.Columns.Count; i++)
            {
                if (mtx.Columns.Item(i).UniqueID == "formula")
                {
                    formulaIdx = i;
                    break;
                }
            }

            // When no matrix information is found for the field, no tab switch or focus change
            // happens; only the status bar message remains.
            var mtxinfo = MtxInfo.GetInformations(ex.FieldName);

            if (mtxinfo != null)
            {
                if (frm.PaneLevel != mtxinfo.PaneLevel)
                {
                    // Clicking the tab button alone does not bring the right pane up here, so
                    // SwitchPanel is also called to set the pane level and settings directly.
                    frm.Items.Item(mtxinfo.ButtonUID).Click();
                    SwitchPanel(mtxinfo.ButtonUID, frm);
                    // The exception's row is zero-based and SetCellFocus is one-based, so the
                    // error row 0 focuses the first matrix row.
                    mtx.SetCellFocus(ex.Row + 1, formulaIdx);

                }
                else
                    mtx.SetCellFocus(ex.Row + 1, formulaIdx);
            }
        }

        /// <summary>
        /// Brings an open child form, such as the yield form, back to the front whenever this form
        /// is activated.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // If there is a child form select it
            DataSource dSource = itemEvent.CurrentForm.DataSources;
            UserDataSources uDSources = dSource.UserDataSources;
            UserDataSource uDSource = uDSources.Item("ChildForm");
            string childForm = uDSource.Value.Trim();

            if (!string.IsNullOrEmpty(childForm))
            {
                Form frm = null;

                // Forms.Item throws when no open form has that UID, for example once the child was
                // closed. The stored UID is then cleared, so later activations skip the lookup.
                try { frm = ConnectionHolder.Application.Forms.Item(childForm); }
                catch { uDSources.Item("ChildForm").Value = string.Empty; }

                if (frm != null)
                    frm.Select();
            }

            // The data source wrappers are COM objects and are released explicitly rather than
            // left to the garbage collector.
            Memory.ReleaseComObject(dSource, uDSources, uDSource);
        }

        /// <summary>
        /// For DORBEFEN_OBOMCode forms, resizing is skipped when the restore helper has disabled
        /// it, when the form is not yet loaded, or when the event is a minimize or maximize. Other
        /// form types are resized using the shared form field as it stands.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "DORBEFEN_OBOMCode")
            {
                if (formRestoreAdjHelper.DisableEventAfterResize ||
          !formRestoreAdjHelper.IsFormLoaded(FormUID) ||
          formRestoreAdjHelper.IsOptMinMax(ref itemEvent))
                    return;
                // The shared form field is refreshed here, so the helper and resizer both work on
                // the form that raised the event.
                form = application.Forms.Item(itemEvent.FormUID);
                formRestoreAdjHelper.OnFormResize(form, ref itemEvent);
                formresizer.Resize(ref form);
                return;
            }
            formresizer.Resize(ref form);
        }


        /// <summary>
        /// Maps a tab button to a pane level: tab_0→1, tab_1→2, tab_2→3, tab_3→4, tab_6→7, tab_8→8,
        /// tabDash→21. For the first five tabs it also names the matrix the Settings window applies
        /// to. This overload also overwrites the shared form field with the event's form.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                form = itemEvent.CurrentForm;
                // The remarks label and box are made visible on each matrix tab, but not on tab_8
                // or the dashboard.
                if (itemEvent.ItemUID == "tab_0")//Attachments
                {
                    form.Freeze(true);
                    form.PaneLevel = 1;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Attachment";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_1")//CoProducts
                {
                    form.Freeze(true);
                    form.PaneLevel = 2;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "CoProducts";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_2")//Phantom
                {
                    form.Freeze(true);
                    form.PaneLevel = 3;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Phantoms";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_3")//Components
                {
                    form.Freeze(true);
                    form.PaneLevel = 4;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Items";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_6")//Scraps
                {
                    form.Freeze(true);
                    form.PaneLevel = 7;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Scraps";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tab_8")
                {
                    // tab_8 only changes the pane; the Settings state and matrix left by the
                    // previous tab stay as they were.
                    form.Freeze(true);
                    form.PaneLevel = 8;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "tabDash")//Dashboard
                {
                    form.Freeze(true);
                    // The dashboard pane has no matrix, so the Settings window is disabled for it.
                    form.PaneLevel = 21;
                    form.Settings.Enabled = false;
                    form.Freeze(false);
                }
            }
            catch (Exception ex) { application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error); }
        }
        /// <summary>
        /// Uses the same tab-to-pane mapping as the overload above, but works on the form passed in
        /// and leaves the shared form field untouched. HandleEdoFormulaException relies on this
        /// overload.
        /// </summary>
        private void SwitchPanel(string ItemUID, Form form)
        {
            try
            {
                if (ItemUID == "tab_0")
                {
                    form.Freeze(true);
                    form.PaneLevel = 1;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Attachment";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_1")
                {
                    form.Freeze(true);
                    form.PaneLevel = 2;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "CoProducts";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_2")
                {
                    form.Freeze(true);
                    form.PaneLevel = 3;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Phantoms";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_3")
                {
                    form.Freeze(true);
                    form.PaneLevel = 4;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Items";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_6")
                {
                    form.Freeze(true);
                    form.PaneLevel = 7;
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "Scraps";
                    form.Items.Item("remLbl").Visible = true;
                    form.Items.Item("remBox").Visible = true;
                    form.Freeze(false);
                }
                else if (ItemUID == "tab_8")
                {
                    form.Freeze(true);
                    form.PaneLevel = 8;
                    form.Freeze(false);
                }
                else if (ItemUID == "tabDash")//Dashboard
                {
                    form.Freeze(true);
                    form.PaneLevel = 21;
                    form.Settings.Enabled = false;
                    form.Freeze(false);
                }
            }
            catch (Exception ex) { application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error); }
        }

        /// <summary>
        /// Removes entries by index 0 repeatedly. The count is captured first because Count shrinks
        /// on each removal; with 3 values, index 0 is removed three times.
        /// </summary>
        public void ClearComboBox(ComboBox comboBox)
        {
            if (comboBox.ValidValues.Count > 0)
            {
                int count = comboBox.ValidValues.Count;
                for (int i = 0; i < count; i++)
                {
                    comboBox.ValidValues.Remove(0, BoSearchKey.psk_Index);
                }
            }
        }
        /// <summary>
        /// Same removal pattern as the ComboBox overload, applied directly to a ValidValues
        /// collection.
        /// </summary>
        public void ClearComboBox(ValidValues comboBox)
        {
            if (comboBox.Count > 0)
            {
                int count = comboBox.Count;
                for (int i = 0; i < count; i++)
                {
                    comboBox.Remove(0, BoSearchKey.psk_Index);
                }
            }
        }
        /// <summary>
        /// Appends the item's revisions to the combo box and reports the first revision as
        /// enumerated through revCode, or empty when there are none. It returns true only when
        /// exactly one revision exists. On any exception the combo box is cleared and false is
        /// returned.
        /// </summary>
        internal static bool GetRevisions(string ItemCode, ComboBox comboBox, out string revCode)
        {
            revCode = string.Empty;
            try
            {
                var dictionary = ItemDetails.GetListOfRevisonsForItem(string.Empty, ItemCode);
                foreach (var pair in dictionary)
                {
                    // Existing valid values are not removed first, so callers that refill the
                    // combo must clear it themselves.
                    comboBox.ValidValues.Add(pair.Key, pair.Value);
                }

                if (dictionary.Count == 0) revCode = string.Empty;
                else revCode = dictionary.First().Key;

                if (dictionary.Count == 1)
                {
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                UITools.ClearComboBox(comboBox);
            }

            return false;
        }

        /// <summary>
        /// Limits this handler to forms whose type is DORBEFEN_OBOMCode.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals(@"DORBEFEN_OBOMCode");
        }


        /// <summary>
        /// Clears the item name user data source when the form's mode changes. Any error, such as
        /// the data source not existing, is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try {
                menuEvent.CurrentForm.DataSources.UserDataSources.Item("ItemNameDs").ValueEx = string.Empty;
            }
            catch { }

        }

        /// <summary>
        /// The empty first argument is passed unchanged, as in the other lookups in this handler.
        /// </summary>
        string GetBillOfMaterialsCode(string itemCode, string revisionCode)
        {
            return Technology.GetBomCode(string.Empty, itemCode, revisionCode);
        }

        /// <summary>
        /// First tries to apply distribution-rule codes already entered in the field. The selection
        /// form DORBEFEN_SDRF is opened only when no codes were entered or applying them failed. It
        /// is given the base form, the row, the object kind and the row's current five codes.
        /// </summary>
        void OpenSelectDistributionRuleForm(string cflUID, int row, string ParentForm, ref PItemEvent itemEvent)
        {
            var currForm = application.Forms.Item(ParentForm);
            var insertedOcrCodes = "";

            if (itemEvent.ItemUID.Equals("190"))
            {
                insertedOcrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromHeader(itemEvent);
            }
            else
            {
                insertedOcrCodes = SelectDistributionRuleEventHandler.GetInsertedOcrCodesFromMatrix(itemEvent);
            }
            // Stays false when ItemUID is none of "190", "Items", "CoProducts" or "Scraps", which
            // forces the selection form to open.
            var cFLHandeleResult = false;
            if (!string.IsNullOrEmpty(insertedOcrCodes))
            {

                if (itemEvent.ItemUID.Equals("190"))
                {
                    cFLHandeleResult = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnHeader(ObjectTypes.otBillOfMaterial, itemEvent.Row, currForm, insertedOcrCodes);
                }
                else if (itemEvent.ItemUID.Equals("Items"))
                {
                    cFLHandeleResult = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.otBillOfMaterial, "Items", itemEvent.Row, currForm, insertedOcrCodes);
                }
                else if (itemEvent.ItemUID.Equals("CoProducts"))
                {
                    cFLHandeleResult = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.otBillOfMaterial, "CoProducts", itemEvent.Row, currForm, insertedOcrCodes);
                }
                else if (itemEvent.ItemUID.Equals("Scraps"))
                {
                    cFLHandeleResult = SelectDistributionRuleEventHandler.SetOcrCodesIntoUdoAndDisplayOnMatrix(ObjectTypes.otBillOfMaterial, "Scraps", itemEvent.Row, currForm, insertedOcrCodes);
                }
            }
            if (string.IsNullOrEmpty(insertedOcrCodes) || !cFLHandeleResult)
            {
                FormDispatcher.Dispatch("DORBEFEN_SDRF").LoadForm();
                // The newly loaded form is taken to be the active form immediately after LoadForm.
                Form opennedForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    opennedForm.Freeze(true);
                    // The base form UID comes from the shared form field, not from the ParentForm
                    // argument.
                    opennedForm.DataSources.UserDataSources.Item("BaseFormDS").ValueEx = form.UniqueID;
                    opennedForm.DataSources.UserDataSources.Item("BaseRowDS").ValueEx = row.ToString();
                    // load OCR COde into Child Form
                    List<string> existingOcrCodes = new List<string>();
                    var bo = UdoFactoryClass.CreateDocument("", ObjectTypes.otBillOfMaterial) as IBillOfMaterial;
                    bo.LoadFromForm(ConnectionHolder.Application.Forms.Item(ParentForm));
                    // An unrecognised choose-from-list UID leaves BaseObjDS unset and passes an
                    // empty code list.
                    switch (cflUID)
                    {
                        case "CFLOcrCodeH":
                            opennedForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.Header.ToString();
                            existingOcrCodes.Add(bo.U_OcrCode);
                            existingOcrCodes.Add(bo.U_OcrCode2);
                            existingOcrCodes.Add(bo.U_OcrCode3);
                            existingOcrCodes.Add(bo.U_OcrCode4);
                            existingOcrCodes.Add(bo.U_OcrCode5);
                            break;
                        case "CFLOcrCodeI":
                            opennedForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.BOMItem.ToString();
                            // Row is one-based on screen, while the document lines are zero-based.
                            bo.Items.SetCurrentLine(row - 1);
                            existingOcrCodes.Add(bo.Items.U_OcrCode);
                            existingOcrCodes.Add(bo.Items.U_OcrCode2);
                            existingOcrCodes.Add(bo.Items.U_OcrCode3);
                            existingOcrCodes.Add(bo.Items.U_OcrCode4);
                            existingOcrCodes.Add(bo.Items.U_OcrCode5);
                            break;
                        case "CFLOcrCodeC":
                            opennedForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.BOMCoProduct.ToString();
                            bo.CoProducts.SetCurrentLine(row - 1);
                            existingOcrCodes.Add(bo.CoProducts.U_OcrCode);
                            existingOcrCodes.Add(bo.CoProducts.U_OcrCode2);
                            existingOcrCodes.Add(bo.CoProducts.U_OcrCode3);
                            existingOcrCodes.Add(bo.CoProducts.U_OcrCode4);
                            existingOcrCodes.Add(bo.CoProducts.U_OcrCode5);
                            break;
                        case "CFLOcrCodeS":
                            opennedForm.DataSources.UserDataSources.Item("BaseObjDS").ValueEx = Objects.BOMScrap.ToString();
                            bo.Scraps.SetCurrentLine(row - 1);
                            existingOcrCodes.Add(bo.Scraps.U_OcrCode);
                            existingOcrCodes.Add(bo.Scraps.U_OcrCode2);
                            existingOcrCodes.Add(bo.Scraps.U_OcrCode3);
                            existingOcrCodes.Add(bo.Scraps.U_OcrCode4);
                            existingOcrCodes.Add(bo.Scraps.U_OcrCode5);
                            break;
                    }

                    // All five code slots are passed as they are, including empty ones, so the
                    // selection form can mark what is already chosen.
                    SelectDistributionRuleEventHandler.LoadDistributionRules(opennedForm, existingOcrCodes.ToArray());

                }
                finally
                {
                    opennedForm.Freeze(false);
                    // Event bubbling is stopped whenever the selection form was opened, even if
                    // filling it threw.
                    SetBubbleEvent(false);
                }
            }
        }
    }
}
