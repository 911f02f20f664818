/*
 * Handles the add, update, delete and load data events of the inspector group form. The add,
 * update, delete and load-after handlers each build an inspector group object from the factory,
 * fill it from the form, and then have it validate the data or refill the form. When a
 * before-event fails, the handler passes false to SetBubbleEvent with a translated message. Update
 * is split across two calls that share the tempForm and tempUdo fields: before-update fills them
 * and after-update consumes them, so the two must run in that order for the same form.
 */
using System;
using CylaLia.Core.Events.Arguments;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler()
        {

        }

        /// <summary>
        /// Builds an object from the form's current data and asks it to prepare the add; if
        /// LoadToFormBeforeAdd returns false, the add is stopped and the message carries the
        /// object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing holds back redraws while the object reads and writes fields, and
                    // the finally block unfreezes the form on both the success and the error path.
                    form.Freeze(true);

                    // A new local object is made for every add attempt, so nothing from an earlier
                    // attempt carries over.
                    IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo .ErrorDescription));
                    }
                }
                catch (Exception oEx)
                {
                    // An exception also stops the add, but the message shows the exception text
                    // instead of ErrorDescription, and the error is registered as well.
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", oEx.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                }
                finally
                {
                    form.Freeze(false);
                    // The form is released after it is unfrozen, so neither the form nor
                    // businessObjectInfo.CurrentForm's wrapper should be used after this point.
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Keeps the form and the loaded object in fields rather than locals, because the
        /// after-update step reuses them to refill the form. This form is released here only when
        /// the update is cancelled, unlike in the other handlers.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Assigned to the field before anything can throw, so the catch block can find and
                // release it.
                tempForm = businessObjectInfo.CurrentForm;

                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // On failure the form is released and the field cleared, so no stale form
                // reference is left for a later event.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check covers an exception thrown before tempForm was assigned, or one
                // thrown after the failure branch had already cleared it.
                if (tempForm != null)
                {
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }
        /// <summary>
        /// Refills the form from the object stored by before-update, then releases the form and
        /// clears the field in finally whether or not the refill succeeded.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened here, so errors are only shown on the status bar
                // instead of stopping the event.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    // Deletion is decided solely by CanDelete on the object loaded from the form;
                    // this message takes no argument, unlike the exception message below.
                    if (!udo.CanDelete())
                    {
                        this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (Exception oEx)
                {
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", oEx.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);

                    // For example, a form in add or update mode after LoadToFormAfterLoad filled
                    // its fields is reset to OK mode, while a form in view mode stays in view
                    // mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception oEx)
                {
                    // The load has already completed, so a failure here is reported on the status
                    // bar and registered, and the event is not stopped.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", oEx.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(oEx.Message, true, oEx);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles only events from forms whose FormTypeEx is exactly "DORBEFEN_InspectorGrp".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
