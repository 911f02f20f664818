/*
 * Handles SAP Business One form data events for the DORBEFEN_InsNcmr form by passing the form
 * through a ProcessForce inspector NCMR document bean made by UdoFactoryClass. Each before-event
 * loads the bean from the form and lets it check or adjust the form. It cancels the event through
 * SetBubbleEvent with a translated message when the bean refuses or an exception is thrown. Update
 * spans two calls: OnFormDataUpdateBefore keeps the form and bean in the shared tempForm and
 * tempUdo fields, and OnFormDataUpdateAfter writes the bean back and releases that form. The other
 * handlers release the COM objects they fetch in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorNcmr;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorNcmr
{
    [EnableEvent("DORBEFEN_InsNcmr")]
    partial class InspectorNcmrDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// PostSharp's Log aspect is excluded from the constructor, so constructing the handler is
        /// not logged.
        /// </summary>
        [Log(AttributeExclude = true)]
        public InspectorNcmrDataEventHandler() : base()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                {
                    // The form stays frozen while the bean reads and rewrites it, and the finally
                    // block always unfreezes it, even on error.
                    currentForm.Freeze(true);
                    // A fresh bean is made for each add, so no state is carried over from an
                    // earlier event on this handler.
                    var tempUdo = UdoFactoryClass.CreateDocument(objectTypes: API.Core.ObjectTypes.PF_InspectorNcmrObject) as IInspectorNcmr;
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(currentForm, true);
                    // LoadToFormBeforeAdd returns false to veto the add. The bean's
                    // ErrorDescription is then placed into the translated AddError message, and
                    // passing false to SetBubbleEvent stops the add.
                    if (!((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm)))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a half-prepared form is never saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing comes before the release because the release gives up this reference
                // to the form.
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }

        }

        /// <summary>
        /// Runs once the record is added and resets the form's unbound fields so the next entry
        /// starts blank.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            DataSources currentDataSources = currentForm.DataSources;
            UserDataSources currentUserDataSources = currentDataSources.UserDataSources;
            try
            {
                // Seven user data sources, whose names are listed below, are cleared in a fixed
                // order. If one name is missing, the exception skips all the later ones.
                currentUserDataSources.Item("InEmpFrDs").ValueEx = "";
                currentUserDataSources.Item("InEmpScDs").ValueEx = "";
                currentUserDataSources.Item("InEmpLsDs").ValueEx = "";
                currentUserDataSources.Item("InGrCodDs").ValueEx = "";
                currentUserDataSources.Item("InGrNamDs").ValueEx = "";
                currentUserDataSources.Item("InGrRmkDs").ValueEx = "";
                currentUserDataSources.Item("InWhsCdDs").ValueEx = "";

            }
            catch (Exception ex)
            {
                // The record is already added, so the error is only shown on the status bar and
                // the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Objects are released in the reverse order they were fetched: child data sources
                // first, then the form.
                Memory.ReleaseComObject(currentUserDataSources);
                Memory.ReleaseComObject(currentDataSources);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Kept in fields instead of locals so OnFormDataUpdateAfter can write the same
                // bean back to the form; this form is released here only when the update is
                // cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                // The bean is kept untyped here. Only its UIUDOBean methods and ErrorDescription
                // are used.
                tempUdo = UdoFactoryClass.CreateDocument(objectTypes: API.Core.ObjectTypes.PF_InspectorNcmrObject);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate vetoes the update.
                // OnFormDataUpdateAfter will not run for it, so the stored form is released here.
                if (!((tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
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
                // tempForm can still be null if reading CurrentForm itself threw.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        /// <summary>
        /// Uses the form and bean stored by OnFormDataUpdateBefore and does not re-read
        /// businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // This is called on both the success and error paths, so the form is not left
                // frozen.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The stored form is released and the field is reset, so the next update starts
                // from a new reference.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(objectTypes: API.Core.ObjectTypes.PF_InspectorNcmrObject) as IInspectorNcmr;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(currentForm, true);

                // CanDelete is checked on the bean loaded from the form. If it refuses, the delete
                // is cancelled, and the outer finally still unfreezes and releases the form.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                // The same seven user data sources are cleared here as after an add, but only once
                // deletion is allowed.
                DataSources currentDataSources = currentForm.DataSources;
                UserDataSources currentUserDataSources = currentDataSources.UserDataSources;
                try
                {
                    currentUserDataSources.Item("InEmpFrDs").ValueEx = "";
                    currentUserDataSources.Item("InEmpScDs").ValueEx = "";
                    currentUserDataSources.Item("InEmpLsDs").ValueEx = "";
                    currentUserDataSources.Item("InGrCodDs").ValueEx = "";
                    currentUserDataSources.Item("InGrNamDs").ValueEx = "";
                    currentUserDataSources.Item("InGrRmkDs").ValueEx = "";
                    currentUserDataSources.Item("InWhsCdDs").ValueEx = "";
                }
                catch { }
                finally { Memory.ReleaseComObject(currentUserDataSources); Memory.ReleaseComObject(currentDataSources); }
            }
            catch (Exception ex)
            {
                // A failure before or during the CanDelete check cancels the delete. Errors from
                // clearing the fields are swallowed by the empty catch and never reach this point.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }

        }
        /// <summary>
        /// Runs after a record is shown on the form, letting the bean fill the form through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(objectTypes: API.Core.ObjectTypes.PF_InspectorNcmrObject) as IInspectorNcmr;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(currentForm, true);
                (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(currentForm);

                // Once the bean has written to the form, the form is put in OK mode unless it is
                // in view mode, which is left unchanged.
                if(currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors only reach the status bar, because the record is already loaded and
                // there is nothing to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing and releasing run here on every path, including when the bean throws.
                currentForm.Freeze(false); Memory.ReleaseComObject(currentForm);
            }
        }
        
        /// <summary>
        /// Only events from the DORBEFEN_InsNcmr form type are handled, matching the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_InsNcmr";
    }
}
