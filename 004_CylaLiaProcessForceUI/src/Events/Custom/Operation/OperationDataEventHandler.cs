/*
 * Handles SAP Business One data events for the operation form by building an IOperation document
 * from the form at each stage of add, update, delete and load. Before add and update it copies
 * resource rows from the PerRes data table into @DORBEFEN_OPR3, loads the document from the form
 * and lets the document's checks decide whether the action goes on. Update is split across two
 * events: OnFormDataUpdateBefore stores the document in the udo member and OnFormDataUpdateAfter
 * reuses it, so the before event must run first. A "Load" user data source is set to 0 before a
 * load and to 2 after an update, and after a load cycle capacity cells in the resource matrix are
 * locked per resource.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.Operation;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    [EnableEvent("DORBEFEN_Operation")]
    [ExtremeLogging]
    internal partial class OperationDataEventHandler : ApplicationDataEvent
    {
        public OperationDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before an add is committed, and the result given to SetBubbleEvent lets the add go
        /// on or stops it. The form stays frozen until the finally block, so redraws are held while
        /// it is filled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var app = ConnectionHolder.Application;
            var form = app.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // A fresh document local to this call; nothing from it is kept after the method
                // returns.
                IOperation udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;

                // Rows from the PerRes data table are copied into @DORBEFEN_OPR3 before LoadFromForm,
                // so the saved document contains the assigned resources.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(form.DataSources.DataTables.Item("PerRes"),
                                                    form.DataSources.DBDataSources.Item("@DORBEFEN_OPR3"),
                                                    new List<string> { "U_OprRscCode" },
                                                    new List<string> { "U_LineNum" }
                                                    );

                udo.LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when its checks fail, and its ErrorDescription
                // becomes the message while bubbling false stops the add.
                if (!udo.LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (UDOException ex)
            {
                // All three handlers report the same way, so any exception, the typed ones
                // included, blocks the add with its message.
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
                // Unfreezing in finally keeps the form usable even when copying or loading throws.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs when the add failed, so a rejected add leaves the combo and the form as
            // they were.
            if (businessObjectInfo.ActionSuccess)
            {
                try
                {
                    var form2 = businessObjectInfo.CurrentForm;
                    var resCmb = form2.Items.Item("resCbx").Specific as ComboBox;
                    // If the resource combo has focus, focus is moved to the operation code box
                    // before the combo's values are removed.
                    if (resCmb.Active)
                    {
                        resCmb.Active = false;
                        (form2.Items.Item("oprCodBox").Specific as EditText).Active = true;
                    }

                    // Removing by index from the last entry down keeps the lower indices valid as
                    // the list shrinks; with 3 values, indexes 2, 1 and 0 are removed in turn.
                    for (int i = resCmb.ValidValues.Count - 1; i >= 0; i--)
                    {
                        resCmb.ValidValues.Remove(i, BoSearchKey.psk_Index);
                    }

                    var frm_ = businessObjectInfo.CurrentForm;
                    frm_.Freeze(true);
                    IOperation udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;

                    try
                    {
                        // The document is reloaded from the form after the add, and AfterAdd runs
                        // only if LoadToFormBeforeUpdate returns true. A failure here is shown on
                        // the status bar and does not undo the add.
                        udo.LoadFromForm(frm_);
                        if (udo.LoadToFormBeforeUpdate(frm_))
                            udo.AfterAdd(businessObjectInfo.ActionSuccess);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    businessObjectInfo.CurrentForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    // Any error from the outer block is registered with this fixed combo message,
                    // whichever step failed.
                    Core.Exceptions.ExceptionHandler.RegisterError("The ValidValues collection of resources related SAPbouiCOM.ComboBox control could not be cleared.", true, ex);
                }
            }
        }

        /// <summary>
        /// Unlike the add path, this assigns the udo member instead of a local, because
        /// OnFormDataUpdateAfter reads the same instance. Success leaves bubbling untouched, and
        /// only a failure sets it to false.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var app = ConnectionHolder.Application;
            var form = app.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;

                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(form.DataSources.DataTables.Item("PerRes"),
                                                    form.DataSources.DBDataSources.Item("@DORBEFEN_OPR3"),
                                                    new List<string> { "U_OprRscCode" },
                                                    new List<string> { "U_LineNum" }
                                                    );

                udo.LoadFromForm(form);
                if (!udo.LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (UDOException ex)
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterUpdate is given ActionSuccess, so it runs after failed updates too; its
                // errors go to the status bar and do not stop the reload below.
                udo.AfterUpdate(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }

            frm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The empty catch lets the method go on when Add throws, for example when "Load"
                // already exists.
                frm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {

            }
            frm.Freeze(true);
            try
            {
            ComboBox resourcCmb = frm.Items.Item("resCbx").Specific as ComboBox;
            // The selected resource value is read before LoadToForm and selected again after it.
            // An empty string means nothing was selected, and then nothing is reselected.
            string oldValue = resourcCmb.Selected == null ? "" : resourcCmb.Selected.Value;
            udo.LoadToForm(frm);
            // 2 is written after an update reload, while OnFormDataLoadBefore writes 0.
            frm.DataSources.UserDataSources.Item("Load").Value = "2";
            if (!string.IsNullOrEmpty(oldValue))
            {
                resourcCmb.Select(oldValue, BoSearchKey.psk_ByValue);
            }
            }
            finally
            {
                frm.Freeze(false);
            }

        }

        /// <summary>
        /// Deletion is stopped when CanDelete returns false. The document is created before the try
        /// block, so an exception from CreateDocument is not caught here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var app = ConnectionHolder.Application;
            var form = app.Forms.ActiveForm;
            IOperation udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;

            try
            {
                form.Freeze(true);

                udo.LoadFromForm(form);
                if (!udo.CanDelete())
                    SetBubbleEvent(false, udo.ErrorDescription);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" does not exist yet; the catch then creates it and sets
                // the same 0.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1 + 4);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Makes sure "Load" exists after a load, ignoring any exception from Add.
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            var operationDocument = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;

            UITools.ClearDataTables(form);
            operationDocument.LoadFromForm(form);

            // Cell locking and the editability of the code box are skipped in view mode.
            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                SetCapacityCyclesColumnState(form, operationDocument);

                // The operation code box is editable only while CanDelete returns true for the
                // loaded document.
                if (!operationDocument.CanDelete())
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
                else
                    form.Items.Item("oprCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
            }

            operationDocument.LoadToForm(form);

            if (form.Mode != BoFormMode.fm_VIEW_MODE)
            {
                // Outside view mode, the form is put in OK mode after loading, so the freshly
                // loaded record is not shown as changed.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
        }
        /// <summary>
        /// Walks the resources in collection order, with i as the 1-based matrix row. Rows with an
        /// empty resource code still advance i, so later rows stay aligned: for the resources
        /// [empty, A with cycles], the cycle cell of A on row 2 is locked.
        /// </summary>
        private void SetCapacityCyclesColumnState(Form frm, IOperation udo)
        {
            int i = 1;
            foreach (IOperationResources resource in udo.OperationResources)
            {
                if (String.IsNullOrEmpty(resource.U_RscCode)) { i++; continue; }
                if (resource.U_HasCycles == API.Enumerators.YesNoType.Yes)
                {
                    Matrix matrix = frm.Items.Item("Resources").Specific as Matrix;
                    // GetCyclesCapacityColumnNumber returns a 1-based position, and the prefix
                    // decrement turns it into the 0-based index passed on: a column third in the
                    // list gives 3, then 2.
                    int columnID = GetCyclesCapacityColumnNumber(matrix);
                    SetCapacityCyclesFieldState(matrix.CommonSetting, i, --columnID);
                }
                i++;
            }
        }

        private void SetCapacityCyclesFieldState(CommonSetting commonSetting, int lineNumber, int columnNumber)
        {
            // Only locks the cell; nothing here unlocks cells for resources without cycles.
            commonSetting.SetCellEditable(lineNumber, columnNumber, false);
        }

        /// <summary>
        /// Counts columns from 1 and returns the position of the column whose UniqueID is
        /// "CycCapCol", or -1 when none matches.
        /// </summary>
        private int GetCyclesCapacityColumnNumber(Matrix matrix)
        {
            int order = 0;
            foreach (Column column in matrix.Columns)
            {
                order++;
                if (column.UniqueID.Equals("CycCapCol"))
                    return order;
            }
            return -1;
        }

        /// <summary>
        /// Equals here compares FormTypeEx exactly, with case taken into account.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Operation are handled by this class.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_Operation");
        }
    }
}
