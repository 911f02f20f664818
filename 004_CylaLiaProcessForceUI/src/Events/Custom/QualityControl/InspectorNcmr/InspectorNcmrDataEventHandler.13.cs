/*
 * Handles data events for the inspector NCMR form, relaying each add, update, delete and load
 * between the form and a document object built by UdoFactoryClass.CreateDocument. Before add,
 * update and delete, the document is filled from the form with LoadFromForm and checked, and a
 * failed check or an exception cancels the event through SetBubbleEvent(false, ...) with a
 * translated message. Update is split across two events that share the tempForm and tempUdo
 * members, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. After load, the
 * handler fills a quantity id column from a database query and saves the form. Every handler
 * releases the COM objects it took in a finally block.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using SAPbouiCOM;
using UdoBean = CylaLia.ProcessForce.API.Core;
using InspectorNcmrDocument = CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr.InspectorNcmr;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    internal class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before a record is added, and cancels the add if the document built from the form
        /// rejects it or an exception is raised.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // The document is typed dynamic so that ErrorDescription can be read late-bound
                // below, while the bean members are reached through casts to UIUDOBean.
                dynamic udo = UdoFactoryClass.CreateDocument(InspectorNcmrDocument.Header.ObjectName);
                // Picks the action mode for the document. Add and OK modes both map to add mode,
                // and any other mode is passed through. For example, fm_OK_MODE gives fm_ADD_MODE
                // and fm_UPDATE_MODE stays fm_UPDATE_MODE.
                var uiBean = (tempForm.Mode != BoFormMode.fm_ADD_MODE) ? (tempForm.Mode != BoFormMode.fm_OK_MODE) ? tempForm.Mode : BoFormMode.fm_ADD_MODE : BoFormMode.fm_ADD_MODE;
                try
                {
                    ((UdoBean.UIUDOBean)udo).Action = (CylaLia.ProcessForce.API.Core.BoFormMode)uiBean;
                }
                catch { }
                ((UdoBean.UIUDOBean)udo).LoadFromForm(tempForm, true);
                // LoadToFormBeforeAdd returning false stops the add and shows the document's
                // ErrorDescription.
                if (!((UdoBean.UIUDOBean)udo).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {

                // Runs on success, failure and cancel alike, so the form is always unfrozen and
                // released.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after a successful add and blanks seven user data sources so that the next entry
        /// starts empty.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form _form = businessObjectInfo.CurrentForm;
            DataSource _dataSource = _form.DataSources;

            UserDataSources _userDataSource = _dataSource.UserDataSources;
            try
            {
                _userDataSource.Item("InEmpFrDs").ValueEx = "";
                _userDataSource.Item("InEmpScDs").ValueEx = "";
                _userDataSource.Item("InEmpLsDs").ValueEx = "";
                _userDataSource.Item("InGrCodDs").ValueEx = "";
                _userDataSource.Item("InGrNamDs").ValueEx = "";
                _userDataSource.Item("InGrRmkDs").ValueEx = "";
                _userDataSource.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception exc)
            {
                // An after event does not cancel anything, so errors here only go to the status
                // bar and the error log.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Releases the COM objects in the reverse order from which they were taken.
                Memory.ReleaseComObject(_userDataSource);
                Memory.ReleaseComObject(_dataSource);
                Memory.ReleaseComObject(_form);
            }
        }

        /// <summary>
        /// Runs before an update and stores the form and document in the shared tempForm and
        /// tempUdo members, which OnFormDataUpdateAfter then reads.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // On success this form stays unreleased so the after-update handler can use it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(InspectorNcmrDocument.Header.ObjectName);
                try
                {
                    ((UdoBean.UIUDOBean)tempUdo).Action = CylaLia.ProcessForce.API.Core.BoFormMode.fm_UPDATE_MODE;
                }
                catch
                {

                }
                ((UdoBean.UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // If the check fails, the update is cancelled, and the form is released and
                // cleared at once because no after-update work is needed.
                if (!((UdoBean.UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                              tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                          exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                // The exception may come before tempForm is assigned, hence the null check before
                // release.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the same form, then
        /// releases it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UdoBean.UIUDOBean)tempUdo).LoadToForm(tempForm);
                // Freeze(false) appears in both branches; the finally block releases tempForm.
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Clearing tempForm keeps a later update from reusing a released COM object.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Runs before a delete. It cancels the delete when the document's CanDelete returns false,
        /// and otherwise clears the same seven user data sources as after an add.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                dynamic udo = UdoFactoryClass.CreateDocument(InspectorNcmrDocument.Header.ObjectName);
                ((UdoBean.UIUDOBean)udo).Action = CylaLia.ProcessForce.API.Core.BoFormMode.fm_DELETE_MODE;
                ((UdoBean.UIUDOBean)udo).LoadFromForm(tempForm, true);
                // The early return still passes through the outer finally, so the form is unfrozen
                // and released.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                DataSource _dataSource = tempForm.DataSources;

                UserDataSources _userDataSource = _dataSource.UserDataSources;
                // Failures while clearing are swallowed, so they never block the delete.
                try
                {
                    _userDataSource.Item("InEmpFrDs").ValueEx = "";
                    _userDataSource.Item("InEmpScDs").ValueEx = "";
                    _userDataSource.Item("InEmpLsDs").ValueEx = "";
                    _userDataSource.Item("InGrCodDs").ValueEx = "";
                    _userDataSource.Item("InGrNamDs").ValueEx = "";
                    _userDataSource.Item("InGrRmkDs").ValueEx = "";
                    _userDataSource.Item("InWhsCdDs").ValueEx = "";
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(_userDataSource);
                    Memory.ReleaseComObject(_dataSource);
                }

            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {

                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after a record loads. It lets the document adjust the form, then links each matrix
        /// row's sub-line id to a document entry.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                dynamic udo = UdoFactoryClass.CreateDocument(InspectorNcmrDocument.Header.ObjectName);
                ((UdoBean.UIUDOBean)udo).LoadFromForm(tempForm, true);
                ((UdoBean.UIUDOBean)udo).LoadToFormAfterLoad(tempForm);

                // Any mode other than view is set to OK so that a freshly loaded record does not
                // appear changed.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;

                #region UpdateSubLineIdRel

                Freeze(true, "", false);
                var matrix = tempForm.Items.Item("MIPN").Specific as SAPbouiCOM.Matrix;
                bool update = false;
                // Matrix rows are numbered from 1, so the loop runs up to and including RowCount.
                for (int i = 1; i <= matrix.RowCount; i++)
                {
                    // Rows whose "#" cell is empty are skipped, as are rows with no sub-line id
                    // below.
                    if (String.IsNullOrEmpty((matrix.Columns.Item("#").Cells.Item(i).Specific as SAPbouiCOM.EditText).Value)) continue;
                    var subLineId = (matrix.Columns.Item("InSLIdCl").Cells.Item(i).Specific as SAPbouiCOM.EditText).Value;

                    if (String.IsNullOrEmpty(subLineId)) continue;

                    // Single quotes in the id are doubled for the SQL literal. For example, A'1
                    // becomes 'A''1'.
                    var subsql = String.Format(@"
SELECT b.""DocEntry""
    FROM ""@DORBEFEN_OQCLN"" a
    LEFT JOIN ""@DORBEFEN_OQCLY"" b ON b.""DocEntry""=a.""DocEntry""
    WHERE a.""Code""='{0}';
", subLineId.Replace("'", "''"));

                    var rs = Program.DiManager.PrepareQuery("");

                    rs.DoQuery(subsql);
                    // When no record matches, the recordset is released and the row is left as it
                    // is.
                    if (rs.RecordCount <= 0)
                    {
                        Memory.ReleaseComObject(rs);
                        continue;
                    }

                    // Only the DocEntry of the first returned record is used.
                    var operSubLineId = rs.Fields.Item("DocEntry").Value.ToString();
                    Memory.ReleaseComObject(rs);

                    // get inspectorNCMRQuantityId
                    (matrix.Columns.Item("InIQtIdCl").Cells.Item(i).Specific as SAPbouiCOM.EditText).Value = operSubLineId;
                    // Marks that at least one cell was written, which triggers the save below.
                    update = true;
                }

                // Writing the cells does not persist by itself. The form is switched to update
                // mode and saved, then set back to OK, so the load does not leave the form marked
                // as changed. This is skipped when nothing changed or the form is already in
                // update or view mode.
                if (update && tempForm.Mode != BoFormMode.fm_UPDATE_MODE && tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    tempForm.Update();
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
                Freeze(false);
                #endregion UpdateSubLineIdRel
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Unfreezes and releases the form even when the load handling failed partway.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is exactly "DORBEFEN_InsNcmr", so other
        /// forms' events are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
