/*
 * Handles add, update, delete and load data events for forms of type DORBEFEN_Operation, passing
 * form data through an operation document made by Factory.UdoFactoryClass. The before-add and
 * before-update handlers copy the PerRes grid into @DORBEFEN_OPR3, load the document from the form
 * and cancel the action via SetBubbleEvent(false, message) when validation fails or throws. The
 * before-update handler stores its document in the class's udo field, and the after-update handler
 * reuses it, so the two must run in that order. A "Load" user data source is set to "0" before a
 * load and "2" after an update.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Operation;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    partial class OperationDataEventHandler : ApplicationDataEvent
    {
        public OperationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is frozen for the whole validation and always unfrozen in finally, even
            // when a catch branch cancels the add.
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPR) as IOperation;

                // Resource rows in the PerRes data table are copied into @DORBEFEN_OPR3 before
                // LoadFromForm, so the bean reads the current grid contents.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(frm.DataSources.DataTables.Item("PerRes"), frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3"), new List<string>() { "U_OprRscCode"}, new List<string>() { "U_LineNum" });

                (udo as UIUDOBean).LoadFromForm(frm);

                // A false result cancels the add and shows the document's ErrorDescription;
                // otherwise the event is explicitly allowed to continue.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (UDOException uex)
            {
                // All three catch branches cancel the add with the exception's message; the two
                // specific ones give the same result as the general one.
                SetBubbleEvent(false, uex.Message);
            }
            catch (OperationResourceInvalidCycleValueException oex)
            {
                SetBubbleEvent(false, oex.Message);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done when the add failed, so the form keeps its contents for correction.
            if (businessObjectInfo.ActionSuccess)
            {
                try
                {
                    var frm = businessObjectInfo.CurrentForm;
                    var resCbx = frm.Items.Item("resCbx").Specific as ComboBox;
                    // When the resource combo box has focus, focus is moved to oprCodBox before
                    // its values are removed.
                    if (resCbx.Active)
                    {
                        resCbx.Active = false;
                        (frm.Items.Item("oprCodBox").Specific as EditText).Active = true;
                    }
                    // Values are removed from the highest index down so each removal leaves lower
                    // indexes unchanged; with three values, indexes 2, 1 and 0 are removed in
                    // turn.
                    for (int i = resCbx.ValidValues.Count - 1; i >= 0; i--)
                        resCbx.ValidValues.Remove(i, BoSearchKey.psk_Index);

                    var currentForm = businessObjectInfo.CurrentForm;
                    currentForm.Freeze(true);
                    // A fresh document is built from the just-added form; AfterAdd runs only if
                    // LoadToFormBeforeUpdate succeeds, and always receives true here because of
                    // the outer check.
                    var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPR) as IOperation;
                    try
                    {
                        (udo as UIUDOBean).LoadFromForm(currentForm);
                        if ((udo as UIUDOBean).LoadToFormBeforeUpdate(currentForm))
                            (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch(System.Exception e)
                    {
                        // Failures while reloading or in AfterAdd are only shown on the status
                        // bar; the add itself has already succeeded.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    businessObjectInfo.CurrentForm.Freeze(false);
                }
                catch(System.Exception ex)
                {
                    // Any exception from this block, not only one from clearing the combo box, is
                    // registered with this message.
                    ExceptionHandler.RegisterError("The ValidValues collection of resources related SAPbouiCOM.ComboBox control could not be cleared.",true,ex);
                }
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                frm.Freeze(true);
                // Assigned to the shared field rather than a local, so OnFormDataUpdateAfter can
                // call AfterUpdate on the same validated document.
                udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPR) as IOperation;

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(frm.DataSources.DataTables.Item("PerRes"), frm.DataSources.DBDataSources.Item("@DORBEFEN_OPR3"), new List<string>() { "U_OprRscCode" }, new List<string>() { "U_LineNum" });

                (udo as UIUDOBean).LoadFromForm(frm);

                // Unlike the add handler, success does not call SetBubbleEvent(true); the event is
                // cancelled only on failure.
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(frm))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (UDOException uex)
            {
                SetBubbleEvent(false, uex.Message);
            }
            catch (OperationResourceInvalidCycleValueException oex)
            {
                SetBubbleEvent(false, oex.Message);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the document stored by OnFormDataUpdateBefore; errors here are reported on the
            // status bar and the form is still reloaded afterwards.
            try
            {
                (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Adding fails if "Load" already exists, and that error is ignored, so the data
                // source is there either way.
                frm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            { }
            frm.Freeze(true);
            try
            {
                var resCbx = frm.Items.Item("resCbx").Specific as ComboBox;
                // The selected resource value is remembered because LoadToForm refreshes the form,
                // and it is selected again afterwards when it was not empty.
                var selected = resCbx.Selected == null ? "" : resCbx.Selected.Value;
                (udo as UIUDOBean).LoadToForm(frm);
                // Marks the form as reloaded after an update; the load handlers set "0" before a
                // load.
                frm.DataSources.UserDataSources.Item("Load").Value = "2";
                if (!string.IsNullOrEmpty(selected))
                    resCbx.Select(selected, BoSearchKey.psk_ByValue);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The document is created outside the try, so a failure in CreateDocument is not
            // turned into a cancelled delete.
            var frm = ConnectionHolder.Application.Forms.ActiveForm;
            IOperation udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPR);
            try
            {
                frm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(frm);
                // Deletion is cancelled with the document's ErrorDescription when CanDelete
                // returns false.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                // If "Load" does not exist yet, Item throws, and the catch creates it before
                // setting "0".
                frm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                frm.DataSources.UserDataSources.Item("Load").Value = "0";

            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                // Ensures "Load" exists for the later handlers; an error because it already exists
                // is ignored.
                frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            { }
            var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OPR) as IOperation;
            // Data tables are cleared before LoadFromForm so rows from a previously shown record
            // are not kept.
            UITools.ClearDataTables(frm);
            (udo as UIUDOBean).LoadFromForm(frm);
            if (frm.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // In editable modes, cycle-capacity cells are locked per resource row, and
                // oprCodBox is made non-editable whenever CanDelete returns false.
                SetCapacityCyclesColumnState(frm, udo);
                if (!udo.CanDelete())
                    frm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    frm.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);

            }
            (udo as UIUDOBean).LoadToForm(frm);
            // Loading data can leave the form marked as changed, so editable forms are reset to OK
            // mode.
            if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                frm.Mode = BoFormMode.fm_OK_MODE;
        }

        private void SetCapacityCyclesColumnState(Form frm, IOperation udo)
        {
            // Matrix rows are counted from 1, and the index advances for every resource, including
            // ones with an empty code, so it stays aligned with resource order.
            var rowIndex = 1;
            foreach (var res in udo.OperationResources)
            {
                if (string.IsNullOrEmpty(res.U_RscCode))
                {
                    rowIndex++;
                    continue;
                }
                if (res.U_HasCycles == API.Enumerators.YesNoType.tYES)
                {
                    var matrix = frm.Items.Item("Resources").Specific as Matrix;
                    // The 1-based position is turned into the 0-based column index used by
                    // SetCellEditable; if CycCapCol is the third column, 3 becomes 2.
                    var columnNumber = GetCyclesCapacityColumnNumber(matrix);
                    columnNumber = columnNumber - 1;
                    SetCapacityCyclesFieldState(matrix.CommonSetting, rowIndex, columnNumber);
                }
                rowIndex++;
            }
            
        }

        private void SetCapacityCyclesFieldState(CommonSetting commonSetting, int lineNumber, int columnNumber)
        {
            // Makes just this one cell read-only; other cells in the row and column keep their
            // settings.
            commonSetting.SetCellEditable(lineNumber, columnNumber, false);
        }

        private int GetCyclesCapacityColumnNumber(Matrix matrix)
        {
            // Counts every column in order and returns the 1-based position of the first one whose
            // UniqueID is CycCapCol, or -1 when none matches.
            var colNumber = 0;
            foreach(Column column in matrix.Columns)
            {
                colNumber++;
                if (column.UniqueID == "CycCapCol")
                    return colNumber;
            }
            return -1;
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Operation are handled here.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_Operation");
        }
    }
}
