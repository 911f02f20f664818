/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_Operation by routing each
 * add, update, delete and load through an operation document created by UdoFactoryClass.
 * Before-events read the form into that document and run its checks, cancelling the action through
 * SetBubbleEvent(false, message) when a check fails or throws. After-events push results back into
 * the form. OnFormDataUpdateBefore stores its document in the class-level udo so that
 * OnFormDataUpdateAfter calls AfterUpdate on that same object. A short-number user data source
 * named Load is set to 0 before a load and to 2 after an update, and the add, update and delete
 * handlers freeze the form while they work.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Operation;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    partial class OperationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Validates a new operation before it is saved: the form is read into a fresh document,
        /// and LoadToFormBeforeAdd decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is taken here, not businessObjectInfo.CurrentForm, so the
                // freeze, copy and load all act on whatever form is currently in front.
                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    frm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument() as IOperation;

                    // The "PerRes" data table is copied into the "@DORBEFEN_OPR3" data source before
                    // LoadFromForm, so the object read from the form carries the resource period
                    // schedules too. The two lists name the key and line-number columns used for
                    // the copy.
                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(frm.DataSources.DataTables.Item("PerRes"),
                        frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3"),
                        new List<string>() { "U_OprRscCode" }, new List<string>() { "U_LineNum" });
                    (udo as UIUDOBean).LoadFromForm(frm);

                    // A false result cancels the add and shows the document's ErrorDescription;
                    // the early return skips the SetBubbleEvent(true) below, while the finally
                    // block still unfreezes the form.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        return;
                    }
                    SetBubbleEvent(true);
                }
                catch (CylaLia.ProcessForce.API.Core.UDOException ex)
                {
                    // UDOException, OperationResourceInvalidCycleValueException and any other
                    // exception are each handled the same way: the add is cancelled and the
                    // exception message is shown.
                    SetBubbleEvent(false, ex.Message);
                }
                catch (OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                // Rethrows the original exception with its stack trace intact; the outer try adds
                // no handling of its own.
                throw;
            }
        }

        /// <summary>
        /// Runs only when the add succeeded, and resets the resources combo box before running the
        /// document's after-add logic on the saved form.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    try
                    {
                        var frm = businessObjectInfo.CurrentForm;
                        ComboBox comboBox = frm.Items.Item("resCbx").Specific as ComboBox;
                        // The combo box is made inactive by moving focus to the operation code
                        // field, so its values are not cleared while it still has focus.
                        if (comboBox.Active)
                        {
                            comboBox.Active = false;
                            (frm.Items.Item("oprCodBox").Specific as EditText).Active = true;
                        }
                        // Removal goes from the last index down to 0, so each removal leaves the
                        // indexes still to be removed unchanged; for 3 values the indexes removed
                        // are 2, 1 and then 0.
                        for (int i = comboBox.ValidValues.Count - 1; i >= 0; i--)
                        {
                            comboBox.ValidValues.Remove(i, BoSearchKey.psk_Index);
                        }

                        var frm1 = businessObjectInfo.CurrentForm;
                        frm1.Freeze(true);
                        var udo = UdoFactoryClass.CreateDocument() as IOperation;
                        try
                        {
                            (udo as UIUDOBean).LoadFromForm(frm1);
                            // AfterAdd is called only if LoadToFormBeforeUpdate accepts the form
                            // as it is after the save.
                            if ((udo as UIUDOBean).LoadToFormBeforeUpdate(frm1))
                            {
                                (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure here is only shown on the status bar; the add has already
                            // been committed and is not undone.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        // This unfreeze runs even when the inner block fails, because that block
                        // catches every exception; a failure raised earlier goes to the outer
                        // catch instead.
                        businessObjectInfo.CurrentForm.Freeze(false);
                    }
                    catch (Exception ex)
                    {
                        // Reports an error in the combo box reset or the freeze steps without
                        // rethrowing it, so the after-add event ends normally.
                        ExceptionHandler.RegisterError("The ValidValues collection of resources related SAPbouiCOM.ComboBox control could not be cleared.", true, ex);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks an edited operation before it is saved, reading the form again, including the
        /// PerRes period schedules, into a new document.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    frm.Freeze(true);
                    // Unlike the add path, this assigns the class-level udo instead of a local;
                    // OnFormDataUpdateAfter relies on this object being set.
                    udo = UdoFactoryClass.CreateDocument() as IOperation;

                    DataTableDbDataSourceTools.CopyDataTableToDBDataSource(frm.DataSources.DataTables.Item("PerRes"),
                        frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3"),
                        new List<string>() { "U_OprRscCode" }, new List<string>() { "U_LineNum" });
                    (udo as UIUDOBean).LoadFromForm(frm);

                    // Only a failed check calls SetBubbleEvent here; when the check passes, the
                    // event is left as it was.
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                    }
                }
                catch (CylaLia.ProcessForce.API.Core.UDOException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                catch (OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Finishes an update: runs the document's after-update logic, reloads the form from the
        /// document and keeps the resource that was selected in the combo box.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // udo is the document stored by OnFormDataUpdateBefore, and ActionSuccess tells it
                // whether the save succeeded; an error is only shown on the status bar.
                try
                {
                    (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }

                // frm is assigned to the class-level member here, not to a new local.
                frm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Ensures the Load source exists; if Add throws, for example because the
                    // source is already there, the error is ignored.
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                frm.Freeze(true);
                try
                {
                ComboBox resourcesComboBox = frm.Items.Item("resCbx").Specific as ComboBox;
                // The selected value is saved before LoadToForm refills the form, and an empty
                // string means nothing was selected, so nothing is reselected afterwards.
                string selected = resourcesComboBox.Selected == null ? "" : resourcesComboBox.Selected.Value;
                (udo as UIUDOBean).LoadToForm(frm);
                // Load is set to 2 after a reload that follows an update, while
                // OnFormDataLoadBefore sets it to 0.
                frm.DataSources.UserDataSources.Item("Load").Value = "2";
                if (!string.IsNullOrEmpty(selected))
                    resourcesComboBox.Select(selected, BoSearchKey.psk_ByValue);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels a delete when the document read from the form reports through CanDelete that it
        /// cannot be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = ConnectionHolder.Application.Forms.ActiveForm;

                IOperation udo = (dynamic)UdoFactoryClass.CreateDocument();
                try
                {
                    frm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(frm);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, udo.ErrorDescription);
                        // Returning inside the try still runs the finally block, so the form is
                        // unfrozen on every path.
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while loading or checking also cancels the delete, with the
                    // exception message shown.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Resets the Load flag to 0 before a record is loaded into the form.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = businessObjectInfo.CurrentForm;
                try
                {
                    // If the Load source does not exist yet, Item throws; the catch creates it and
                    // then sets the value.
                    frm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    frm.DataSources.UserDataSources.Item("Load").Value = "0";
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Prepares a loaded record: clears the form's data tables, reads the document, then locks
        /// cells and fields before writing the document back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var frm = businessObjectInfo.CurrentForm;
                try
                {
                    frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                var udo = UdoFactoryClass.CreateDocument() as IOperation;

                // Data tables are cleared before LoadFromForm so that no rows from an earlier
                // record are read into the new document.
                UITools.ClearDataTables(frm);
                (udo as UIUDOBean).LoadFromForm(frm);

                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    SetCapacityCyclesColumnState(frm, udo);

                    // The operation code stays editable only while the document can still be
                    // deleted; otherwise it is locked so the code cannot be changed.
                    if (!udo.CanDelete())
                        frm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                    else
                        frm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
                }

                (udo as UIUDOBean).LoadToForm(frm);

                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    // Switches the form to OK mode after loading, so the record is shown as
                    // unchanged; view mode is left as it is.
                    frm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Locks the cycle-capacity cell on each resource matrix row whose resource uses cycles.
        /// The row counter starts at 1 and moves forward for every resource, blank codes included,
        /// so rows stay aligned; for resources A with cycles, a blank one, and B with cycles, rows
        /// 1 and 3 are locked.
        /// </summary>
        private void SetCapacityCyclesColumnState(Form frm, IOperation udo)
        {
            int resourceInMatrixLineNumber = 1;
            foreach (IOperationResources oprRes in udo.OperationResources)
            {
                if (string.IsNullOrEmpty(oprRes.U_RscCode))
                {
                    resourceInMatrixLineNumber++;
                }
                else
                {
                    if (oprRes.U_HasCycles == API.Enumerators.YesNoType.tYES)
                    {
                        Matrix resourceMatrix = frm.Items.Item("Resources").Specific as Matrix;
                        int cyclesCapacityColumnNumber = GetCyclesCapacityColumnNumber(resourceMatrix);
                        // GetCyclesCapacityColumnNumber counts positions from 1, so 1 is
                        // subtracted to get the column index passed to SetCellEditable; a
                        // CycCapCol in third position gives index 2.
                        SetCapacityCyclesFieldState(
                            resourceMatrix.CommonSetting,
                            lineNumber: resourceInMatrixLineNumber, columnNumber: cyclesCapacityColumnNumber - 1);
                    }
                    resourceInMatrixLineNumber++;
                }
            }
        }

        private void SetCapacityCyclesFieldState(CommonSetting commonSetting, int lineNumber, int columnNumber)
        {
            commonSetting.SetCellEditable(lineNumber, columnNumber, false);
        }

        /// <summary>
        /// Returns the 1-based position of the column whose UniqueID is CycCapCol, found by
        /// counting columns in order, or -1 when no column has that ID.
        /// </summary>
        private int GetCyclesCapacityColumnNumber(Matrix matrix)
        {
            int colCount = 0;
            foreach (Column col in matrix.Columns)
            {
                colCount++;
                if (col.UniqueID == "CycCapCol")
                {
                    return colCount;
                }
            }
            return -1;
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from forms of type "DORBEFEN_Operation" reach this handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_Operation");
        }
    }
}
