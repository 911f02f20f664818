/*
 * Handles data events of InspectorNcmr forms by building a fresh InspectorNcmr bean from the
 * factory, filling it from the form, and letting the bean check or rewrite the form around add,
 * update, delete and load. A before-event is cancelled through SetBubbleEvent(false, ...) with a
 * translated message when the bean reports failure or an exception occurs. After-events only show
 * a status bar error, since the action has already happened. UpdateBefore and UpdateAfter share
 * the tempForm and tempUdo fields, so UpdateAfter relies on UpdateBefore having run first and set
 * them. Each handler frees its COM references in finally blocks.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    internal partial class InspectorNcmrDataEventHandler : ApplicationDataEvent
    {
        public InspectorNcmrDataEventHandler()
        {
        }
        /// <summary>
        /// AddBefore event
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the bean reads and writes it, and the finally block
                // unfreezes it on every path, including a cancelled add.
                form.Freeze(true);
                IInspectorNcmr tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptInspectorNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd returns false when the bean rejects the data, and its
                // ErrorDescription becomes part of the message that cancels the add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a partial failure never lets the record
                // be saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form's COM reference is released here so it is freed whether the add went
                // ahead, was cancelled or threw.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// AddAfter event
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            try
            {
                // After a successful add, these seven user data sources are cleared so they are
                // empty once the new record exists.
                userDataSources.Item("InEmpFrDs").ValueEx = "";
                userDataSources.Item("InEmpScDs").ValueEx = "";
                userDataSources.Item("InEmpLsDs").ValueEx = "";
                userDataSources.Item("InGrCodDs").ValueEx = "";
                userDataSources.Item("InGrNamDs").ValueEx = "";
                userDataSources.Item("InGrRmkDs").ValueEx = "";
                userDataSources.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception ex)
            {
                // No SetBubbleEvent here, because the add has already taken place and only a
                // status bar error can be shown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The COM objects are released in the reverse order from the one in which they
                // were taken from the form.
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// UpdateBefore event
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // The form and bean are kept in fields instead of locals because
                // OnFormDataUpdateAfter reuses them. For that reason the form is released here
                // only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                // A new bean is made for each update and kept in tempUdo so that UpdateAfter can
                // write it back to the same form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptInspectorNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update. UpdateAfter then does not get a usable form,
                // so the form is dropped at once.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check covers an exception thrown before tempForm was assigned, such as
                // one from reading CurrentForm.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// UpdateAfter event
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the bean prepared in UpdateBefore back into the form, then unfreezes the
            // form. The catch unfreezes too, so the form is not left frozen on error.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releasing and clearing tempForm here means each update starts without a form
                // reference left over from the previous one.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// DeleteBefore Event
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr inspNc = UdoFactoryClass.CreateDocument("", ObjectTypes.ptInspectorNcmr);
                (inspNc as UIUDOBean).LoadFromForm(form, true);

                // When CanDelete is false the delete is cancelled. The return still passes through
                // the outer finally, which unfreezes and releases the form.
                if (!inspNc.CanDelete())
                { 
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                else
                {
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    // Errors while clearing these fields are ignored, so they never cancel a
                    // delete the bean has already allowed.
                    try
                    {
                        userDataSources.Item("InEmpFrDs").ValueEx = "";
                        userDataSources.Item("InEmpScDs").ValueEx = "";
                        userDataSources.Item("InEmpLsDs").ValueEx = "";
                        userDataSources.Item("InGrCodDs").ValueEx = "";
                        userDataSources.Item("InGrNamDs").ValueEx = "";
                        userDataSources.Item("InGrRmkDs").ValueEx = "";
                        userDataSources.Item("InWhsCdDs").ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// LoadAfter Event
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectorNcmr insNc = UdoFactoryClass.CreateDocument("", ObjectTypes.ptInspectorNcmr);
                (insNc as UIUDOBean).LoadFromForm(form, true);
                
                (insNc as UIUDOBean).LoadToFormAfterLoad(form);
                // After LoadToFormAfterLoad writes to the form, a form not in view mode is set to
                // OK mode, which marks it as unchanged. A view-only form keeps its mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) 
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_InsNcmr are handled, which matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
        }
    }
}
