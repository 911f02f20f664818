/*
 * Reacts to edits and activations on a bill-of-materials form whose handler is registered through
 * the EnableEvent attribute. After a changed item is validated, it copies the form into a fresh
 * bill-of-materials document and asks that document whether the edited bound field needs formula
 * recalculation. If it does, it recalculates and writes the result back to the form. It then
 * refreshes the total quantity, opens a yield child form, clears distribution-rule codes, or
 * replaces sequence numbers, depending on which item or column changed. Formula errors are shown
 * on the status bar and focus moves to the failing formula cell. On activation, a recorded child
 * form is brought to the front.
 */
using System;
using System.Globalization;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials
{
    [EnableEvent("DORBEFEN_OBOMCode")]
    internal class BillOfMaterialsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// All work is guarded by ItemChanged. Formula recalculation always runs first, so the
        /// later branches read a form that already holds the recalculated values.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form frm = itemEvent.CurrentForm;
                if (itemEvent.ItemChanged)
                {
                    try
                    {
                        // Freezing stops redraw while the form is read and rewritten. The finally
                        // block unfreezes it even when loading or RecalcRequired throws, so the
                        // form is never left frozen.
                        frm.Freeze(true);
                        bool recalcRequired = false;
                        // A new document is built for each event with an empty key. Its contents
                        // come only from LoadFromForm, so it reflects the form at the moment of
                        // validation.
                        IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterials);
                        Item selectedItem = frm.Items.Item(itemEvent.ItemUID);
                        // Only matrix and edit items are checked. Any other item type leaves
                        // recalcRequired false, so nothing is recalculated.
                        if (selectedItem.Type == BoFormItemTypes.it_MATRIX)
                        {
                            Matrix matrix = (Matrix)selectedItem.Specific;
                            Column column = matrix.Columns.Item(itemEvent.ColUID);
                            // Columns without a bound table and alias are skipped entirely, and
                            // the form is not even loaded into the document.
                            if (!string.IsNullOrEmpty(column.DataBind.TableName) && !string.IsNullOrEmpty(column.DataBind.Alias))
                            {
                                ((UIUDOBean)(object)bom).LoadFromForm(frm);
                                // Row - 1 turns the 1-based matrix row into a 0-based index. For
                                // example, an edit on row 3 is checked at index 2.
                                recalcRequired = bom.RecalcRequired(column.DataBind.TableName, column.DataBind.Alias, itemEvent.Row - 1);
                            }
                        }
                        else if (selectedItem.Type == BoFormItemTypes.it_EDIT)
                        {
                            EditText editTxtItm = (EditText)selectedItem.Specific;
                            if (!string.IsNullOrEmpty(editTxtItm.DataBind.TableName) && !string.IsNullOrEmpty(editTxtItm.DataBind.Alias))
                            {
                                ((UIUDOBean)(object)bom).LoadFromForm(frm);
                                recalcRequired = bom.RecalcRequired(editTxtItm.DataBind.TableName, editTxtItm.DataBind.Alias, itemEvent.Row - 1);
                            }
                        }
                        // LoadToForm runs only after a recalculation, so an edit that affects no
                        // formula leaves the rest of the form untouched.
                        if (recalcRequired)
                        {
                            bom.RecalcFormulasNew();
                            ((UIUDOBean)(object)bom).LoadToForm(frm);
                        }
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }
                    if (itemEvent.ItemChanged)
                    {
                        // The total quantity is recomputed only when the Quantity or yield item
                        // changed and the validation succeeded.
                        if (itemEvent.ItemUID == "Quantity" || (itemEvent.ItemUID == "yield"))
                        {
                            if (itemEvent.ActionSuccess)
                            {
                                UpdateTotalQty(itemEvent.CurrentForm);
                            }
                        }
                    }
                    if (itemEvent.ItemChanged && itemEvent.ItemUID == "yield" && itemEvent.ActionSuccess)
                    {
                        // A separate document snapshot is loaded here and handed to the child form
                        // below, independent of the one used for recalculation.
                        IBillOfMaterial bom = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otBillOfMaterials) as IBillOfMaterial;
                        ((UIUDOBean)(object)bom).LoadFromForm(frm);

                        // The child form's UID is stored in the parent's ChildForm data source so
                        // OnFormActivateAfter can bring it forward later. The document is
                        // registered under the resource name "UDO" for that UID, and FatherUID
                        // links the child back to this form.
                        Form form = FormDispatcher.Dispatch("DORBEFEN_UpdateYield").LoadForm(null);
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("ChildForm").Value = form.UniqueID;
                        FormDataHolder.SetResource(form.UniqueID, "UDO", bom);
                        form.DataSources.UserDataSources.Item("FatherUID").Value = FormUID;
                    }

                    // These branches are exclusive, so only the first match runs. Item "190"
                    // clears header distribution codes, while the OcrCodeDS column in Items,
                    // CoProducts or Scraps clears the codes on the edited row of that matrix.
                    if (itemEvent.ItemUID.Equals("190"))
                    {
                        Form activeForm = application.Forms.Item(itemEvent.FormUID);
                        CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesHeader(ObjectTypes.otBillOfMaterials, itemEvent.Row, activeForm);
                    }
                    else if (((itemEvent.ItemUID.Equals("Items") && itemEvent.ColUID.Equals("OcrCodeDS"))))
                    {
                        Form activeForm = application.Forms.Item(itemEvent.FormUID);
                        CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.otBillOfMaterials, "Items", itemEvent.Row, activeForm);
                    }
                    else if (((itemEvent.ItemUID.Equals("CoProducts") && itemEvent.ColUID.Equals("OcrCodeDS"))))
                    {
                        Form activeForm = application.Forms.Item(itemEvent.FormUID);
                        CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.otBillOfMaterials, "CoProducts", itemEvent.Row, activeForm);
                    }
                    else if (((itemEvent.ItemUID.Equals("Scraps") && itemEvent.ColUID.Equals("OcrCodeDS"))))
                    {
                        Form activeForm = application.Forms.Item(itemEvent.FormUID);
                        CylaLia.ProcessForce.UI.Events.Custom.SelectDistributionRule.SelectDistributionRuleEventHandler.CleanOcrCodesMatrix(ObjectTypes.otBillOfMaterials, "Scraps", itemEvent.Row, activeForm);
                    }
                    else if ((itemEvent.ItemUID == "Items" && itemEvent.ColUID == "col_0") || (itemEvent.ItemUID == "CoProducts" && itemEvent.ColUID == "col_0")
                        || (itemEvent.ItemUID == "Scraps" && itemEvent.ColUID == "col_0") || (itemEvent.ItemUID == "Phantoms" && itemEvent.ColUID == "col_0"))
                    {
                        //Get instance of IBillOfMaterials
                        IBillOfMaterial bom = UdoFactoryClass.CreateDocument("", ObjectTypes.otBillOfMaterials);
                        // Editing col_0 in any of the four matrices tries a sequence-number
                        // replacement. ReplaceSequenceNo gets the form UID, the document, the
                        // matrix name and the 0-based row. Only when it returns true are the
                        // header and the four matrices written back, without UI operations.
                        try
                        {
                            frm.Freeze(true);
                            //Export userfields from form to udo object 
                            ((UIUDOBean)(object)bom).LoadFromForm(frm);

                            //try replace sequence number
                            if (BillOfMaterialsSequenceManager.ReplaceSequenceNo(frm.UniqueID, bom, itemEvent.ItemUID, (itemEvent.Row - 1)))
                            {
                                //if replaced - load new sequence number to form
                                ((IUIBillOfMaterial)(object)bom).LoadToFormWithoutUIOperations(frm, new string[] { "header", "Items", "CoProducts", "Scraps", "Phantoms" });
                            }//else just exit.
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
                // The check compares exact types, so a subclass of UDOFormulaException is not
                // matched here and falls to the inner-exception test or is rethrown.
                if (ex.GetType() == typeof(UDOFormulaException))
                {
                    // When a formula exception wraps another formula exception, the inner one is
                    // reported, because it holds the field and row that failed.
                    UDOFormulaException formulaException = ex.InnerException is UDOFormulaException ? (UDOFormulaException)ex.InnerException : (UDOFormulaException)ex;
                    HandleEdoFormulaException(formulaException, itemEvent.CurrentForm);
                }
                else if (ex.InnerException != null && ex.InnerException.GetType() == typeof(UDOFormulaException))
                {
                    UDOFormulaException formulaException = (UDOFormulaException)ex.InnerException;
                    HandleEdoFormulaException(formulaException, itemEvent.CurrentForm);
                }
                else
                {
                    // Every other exception is rethrown as a plain Exception with the same message
                    // and the original as its inner exception.
                    throw new Exception(ex.Message, ex);
                }
            }
        }
        private void UpdateTotalQty(Form frm)
        {
            DBDataSource dataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OBOM");
            double yield = double.Parse(dataSource.GetValue("U_Yield", 0), System.Globalization.CultureInfo.InvariantCulture);
            double qty = double.Parse(dataSource.GetValue("U_Quantity", 0), System.Globalization.CultureInfo.InvariantCulture);
            // A zero yield writes "0" rather than letting the double division produce infinity.
            if (yield == 0)
            {
                frm.DataSources.UserDataSources.Item("TotalQty").Value = "0";
                return;
            }

            double val = (qty * 100) / yield;
            frm.DataSources.UserDataSources.Item("TotalQty").Value = CylaLia.Core.UI.Tools.Converters.DoubleConverter.Converter.ConvertToUI(val);
        }

        /// <summary>
        /// Shows the formula error briefly on the status bar. When the error names a field, that
        /// field is treated as a matrix and the focus moves to the formula cell of the failing row.
        /// </summary>
        private void HandleEdoFormulaException(UDOFormulaException ex, Form frm)
        {
            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                                                                                    BoMessageTime.bmt_Short,
                                                                                    BoStatusBarMessageType.smt_Error);

            if (string.IsNullOrEmpty(ex.FieldName))
                return;

            //find formula column number:
            Matrix itemMtx = frm.Items.Item(ex.FieldName).Specific as Matrix;

            // If no column has the UID "formula", the index stays 0 and focus lands on the first
            // column.
            int formulacolumn = 0;
            for (int i = 0; i < itemMtx.Columns.Count; i++)
            {
                if (itemMtx.Columns.Item(i).UniqueID == "formula")
                {
                    formulacolumn = i;
                    break;
                }
            }
            // Focus is set only when matrix information exists for the field; with no information
            // the method ends after the status message.
            MatrixAdditionalInformation.MatrixInfo matrixInfo = MtxInfo.GetInformations(ex.FieldName);
            if (matrixInfo != null)
            {
                // If the matrix is on another pane, its pane button is clicked first so the matrix
                // becomes visible. The same column index is passed to SetCellFocus in this
                // branch and the else branch.
                if (frm.PaneLevel != matrixInfo.PaneLevel)
                {
                    // The pane's button is clicked and SwitchPanel is called before focusing, so
                    // the matrix is on the active pane when SetCellFocus runs.
                    frm.Items.Item(matrixInfo.ButtonUID).Click();
                    SwitchPanel(matrixInfo.ButtonUID, frm);

                    // The exception's 0-based row is turned back into the 1-based row that
                    // SetCellFocus expects. For example, row 2 becomes row 3.
                    itemMtx.SetCellFocus((ex.Row + 1), formulacolumn);
                }
                else
                {
                    itemMtx.SetCellFocus((ex.Row + 1), formulacolumn);
                }
            }

        }

        #region OnFormActivateAfter

        /// <summary>
        /// Brings the child form recorded in ChildForm, such as the yield form, back to the front
        /// whenever the parent is activated.
        /// </summary>
        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            DataSource dataSources = itemEvent.CurrentForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource childFormUDS = userDataSources.Item("ChildForm");

            string childUID = childFormUDS.Value.Trim();
            if (!String.IsNullOrEmpty(childUID))
            {
                Form childForm = null;
                try
                {
                    // Forms.Item throws when the UID is no longer open. The catch then clears
                    // ChildForm so later activations skip the lookup.
                    childForm = ConnectionHolder.Application.Forms.Item(childUID);
                }
                catch
                {
                    userDataSources.Item("ChildForm").Value = String.Empty;
                }
                if (childForm != null)
                    childForm.Select();
            }

            // Releases the COM wrappers obtained for the data sources at the start of the method.
            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources, userDataSources, childFormUDS);
        }

        #endregion
    }
}
