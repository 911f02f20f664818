/*
 * Handles item events for the item details form. It refreshes an attachment path after a
 * double-click, reloads the form after certain controls change, copies inventory minimum, maximum
 * and purchase-request values into the selected revision row, repositions buttons on resize,
 * switches editability from combo selections and rejects invalid internal lead times. Most
 * handlers build an item details document through UdoFactoryClass, load it from the form, change
 * it or the form's data sources, and write it back. The form is frozen while this happens and
 * unfrozen in a finally block, where several handlers also release the COM objects they took from
 * the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemDetails;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemDetails
{
    partial class ItemDetailsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Acts only on a double-click in the file path column of the attachments matrix. It
        /// reloads the document so the attachment line under the cursor becomes current, then
        /// writes the document back to the form.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "idtAttMtx" && itemEvent.ColUID == "fpathCol")
            {
                Form cForm = itemEvent.CurrentForm;
                try
                {
                    cForm.Freeze(true);
                    // The document starts empty and takes all of its values from the form in the
                    // next step.
                    IItemDetails doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IDT);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(cForm);

                    // The flag is a static member of ItemDetailsForm that is read and cleared
                    // here. The path refresh therefore runs once for each time the flag is set.
                    if (ItemDetailsForm.IsFileDialogDisplayed)
                    {
                        ItemDetailsForm.IsFileDialogDisplayed = false;
                        doc.Attachments.SetCurrentLine(itemEvent.Row - 1);

                        if (!string.IsNullOrEmpty(doc.Attachments.U_FullPath))
                        {
                            // The stored path is cleared and then assigned again with the same
                            // value, so the line ends up holding the path it started with.
                            string path = doc.Attachments.U_FullPath;
                            doc.Attachments.U_FullPath = "";
                            doc.Attachments.U_FullPath = path;
                            // Switching to update mode lets the attachment change be saved.
                            cForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    else
                    {
                        // Without a pending file dialog, only the current line moves and no data
                        // changes.
                        doc.Attachments.SetCurrentLine(itemEvent.Row - 1);
                    }

                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(cForm);
                }
                finally
                {
                    // Runs even if loading throws, so the form is never left frozen.
                    cForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Runs three independent checks rather than an else-if chain, so a single validate event
        /// can trigger more than one of them.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Controls listed in controlsToValidate trigger a full round trip of the document
            // through the form, but only when their value actually changed.
            if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
            {
                Form cForm = itemEvent.CurrentForm;
                // The document is created before the try block, so a failure here is not caught by
                // the catch below.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IDT) as API.Documents.ItemDetails.IItemDetails;
                try
                {
                    cForm.Freeze(true);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(cForm, true);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(cForm);
                }
                catch (Exception ex)
                {
                    // Errors are shown on the status bar under a message key and are not rethrown.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemDetails_FormRefreshError", ex.Message);
                }
                finally
                {
                    cForm.Freeze(false);
                }

            }
            if (itemEvent.ItemChanged)
            {

                // Any of the three inventory text boxes pushes its current values into the
                // revision chosen in the inrevcbx combo.
                if (itemEvent.ItemUID == "invMaxTxt" || itemEvent.ItemUID == "invreqPur" || itemEvent.ItemUID == "invMinTxt")
                {
                    Form form = itemEvent.CurrentForm;
                    API.Documents.ItemDetails.IItemDetails doc = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IDT);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, "header", "idtRevMtx");
                    Items items = form.Items;
                    DataSource ds = form.DataSources;
                    DBDataSources dbds = ds.DBDataSources;
                    DBDataSource rev = dbds.Item("@DORBEFEN_IDT1");
                    Item itemMax = items.Item("invMaxTxt");
                    Item itemMin = items.Item("invMinTxt");
                    Item itemPurReqOn = items.Item("invreqPur");
                    EditText txtMax = itemMax.Specific;
                    EditText txtMin = itemMin.Specific;
                    EditText txtPurReqOn = itemPurReqOn.Specific;
                    Item revitemSelector = items.Item("inrevcbx");
                    ComboBox revSelector = revitemSelector.Specific;

                    Item revMatrix1 = items.Item("idtRevMtx");
                    Matrix rev_matrix = revMatrix1.Specific;
                    try
                    {
                        form.Freeze(true);
                        // rIndex is the position in doc.Revisions and is used as the row offset in
                        // @DORBEFEN_IDT1. For example, if the third revision matches, all three
                        // values are written at offset 2. Every revision whose code matches is
                        // written.
                        int rIndex = 0;
                        foreach (API.Documents.ItemDetails.IItemDetailsRevisions revision in doc.Revisions)
                        {
                            if (revision.U_Code == revSelector.Value)
                            {
                                rev.SetValue("U_ReqStock", rIndex, txtPurReqOn.Value);
                                rev.SetValue("U_MinStock", rIndex, txtMin.Value);
                                rev.SetValue("U_MaxStock", rIndex, txtMax.Value);
                            }
                            rIndex++;
                        }
                        // Reloads the revision matrix from the data source so the new values
                        // appear in its cells.
                        rev_matrix.LoadFromDataSourceEx(true);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Releases each COM object taken above in roughly reverse order. The form
                        // itself is not released here.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(
                            rev_matrix,
                            revMatrix1,
                            revSelector,
                            revitemSelector,
                            txtPurReqOn,
                            txtMin,
                            txtMax,
                            itemPurReqOn,
                            itemMin,
                            itemMax,
                            rev,
                            dbds,
                            ds,
                            items
                        );
                    }
                }
            }
            // Runs on every validate-after event for the listed controls, whether or not the value
            // changed.
            if (planningDataTabControls.Contains(itemEvent.ItemUID))
            {
                SynchronizePanningDataTab(itemEvent.CurrentForm);
            }
        }



        /// <summary>
        /// Resizes the form if it is visible, places the copy-from edit field and its button
        /// relative to the clear button, and reloads the document so the form is refreshed after
        /// the resize.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form cForm = itemEvent.CurrentForm;
            API.Documents.ItemDetails.IItemDetails document = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_IDT) as API.Documents.ItemDetails.IItemDetails;


            // The resizer runs only for a visible form. The button positioning below always runs.
            if (cForm.VisibleEx)
            {
                formresizer.Resize(ref cForm);
            }

            Items items = cForm.Items;
            Item item = items.Item("OgnClrBtn");
            Item item2 = items.Item("OgnCpyFEdt");
            Item item3 = items.Item("OgnCpyFBtn");

            // Any exception raised while positioning or reloading is discarded, so the finally
            // block still releases the objects.
            try
            {
                // The edit field sits 180 font-scaled units to the left of the clear button, and
                // the copy button shares its left edge.
                item2.Left = item.Left - FormTools.UpdateByFontSize(180, 10);
                item3.Left = item2.Left;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(cForm);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(cForm);
            }
            catch { }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item2);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item3);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                // Unlike the validate handler, this one also releases the form object.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cForm);
            }

            return;
        }

        public override void OnComboSelectBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Event for combox change events
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // When ExpEval changes, the type stored in the header row decides whether the template
            // field ExpETmp can be edited.
            if (itemEvent.ItemUID == "ExpEval" && itemEvent.ItemChanged)
            {
                DataSource dataSource = itemEvent.CurrentForm.DataSources;
                DBDataSource pfkEvalTable = dataSource.DBDataSources.Item("@DORBEFEN_OIDT");
                // Reads the header value at row 0 and trims it before comparing.
                string evaluateType = pfkEvalTable.GetValue("U_ExpTyp", 0).Trim();
                try
                {
                    itemEvent.CurrentForm.Freeze(true);
                    // Any type other than "Q", in any letter case, clears the template and locks
                    // ExpETmp. "Q" unlocks it.
                    if (!evaluateType.Equals("Q", StringComparison.InvariantCultureIgnoreCase))
                    {
                        pfkEvalTable.SetValue("U_ExpTmpl", 0, string.Empty);
                        itemEvent.CurrentForm.Items.Item("ExpETmp").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                        itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = false;
                    }
                    else
                    {
                        itemEvent.CurrentForm.Items.Item("ExpETmp").Enabled = true;
                        itemEvent.CurrentForm.Items.Item("ExpETmp")
                        .SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                    }
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pfkEvalTable);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            else if (itemEvent.ItemUID == "OgnDftCbx" && itemEvent.ItemChanged)
            {
                // A new record in add mode is already unsaved, so only other modes are moved to
                // update mode.
                if (itemEvent.CurrentForm.Mode != BoFormMode.fm_ADD_MODE)
                {
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            else if (itemEvent.ItemUID == "inrevcbx" && itemEvent.ItemChanged)
            {
                ItemDetaisGUITools.SetInventoryData(itemEvent.CurrentForm);
            }
            else if (itemEvent.ItemUID == "pldevcbx" && itemEvent.ItemChanged)
            {
                ItemDetaisGUITools.SetPlannigData(itemEvent.CurrentForm);
            }
            // Not gated by ItemChanged, so the planning data tab is synchronized on every
            // combo-select event for these controls.
            if (planningDataTabControls.Contains(itemEvent.ItemUID))
            {
                SynchronizePanningDataTab(itemEvent.CurrentForm);
            }

            // Not gated by ItemChanged either, so selecting DCDTypeCmb always re-evaluates whether
            // DCDPLIdCmb can be edited.
            if (itemEvent.ItemUID == "DCDTypeCmb")
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item itemDCDItem = items.Item("DCDPLIdCmb");
                ComboBox cmbDCD = itemDCDItem.Specific as ComboBox;
                Item itemRmEdit = items.Item("idtRmkTbx");
                try
                {
                    form.Freeze(true);
                    IItemDetails doc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_IDT);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);


                    // Cost types "PL" and "PN" make DCDPLIdCmb editable. Any other type clears its
                    // selection and locks it.
                    if (doc.U_DfltCostType == "PL" ||
                         doc.U_DfltCostType == "PN")
                    {
                        itemDCDItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                    }
                    else
                    {
                        cmbDCD.Select("", BoSearchKey.psk_ByValue);
                        // Moves focus to the remarks box so the combo no longer holds focus when
                        // it is made non-editable.
                        itemRmEdit.Click(BoCellClickType.ct_Regular);
                        itemDCDItem.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                    }



                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemRmEdit);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cmbDCD);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemDCDItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
        }

        /// <summary>
        /// Before validation of the lead time column in the revision matrix, checks the cell text
        /// and cancels validation if it is not valid.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {

            if (itemEvent.ItemUID == "idtRevMtx" && itemEvent.ColUID == "iLeadTime")
            {
                Matrix mtx = itemEvent.CurrentForm.Items.Item("idtRevMtx").Specific as Matrix;
                // Uses the event row as it stands, because matrix cells are addressed by the same
                // 1-based row as the event.
                EditText cell = mtx.Columns.Item("iLeadTime").Cells.Item(itemEvent.Row).Specific as EditText;
                try
                {
                    if (!DateAndTimeConversionsToolClass.ValidateInternalLeadTime(cell.String))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_InternalLeadTimeNotValid"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        // Cancelling the bubble stops validation, so the invalid lead time is not
                        // accepted.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception _Ex)
                {
                    // When the check throws, the error is registered and shown, but validation is
                    // not cancelled.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(_Ex.Message, true, _Ex);
                }
            }
        }
    }
}
