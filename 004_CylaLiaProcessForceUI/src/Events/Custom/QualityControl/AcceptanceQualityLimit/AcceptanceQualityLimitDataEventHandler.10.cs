/*
 * Handles SAP Business One data events for one form type: before add, update and delete, and after
 * update and load. Each handler gets an acceptance-quality-limit object from the factory and fills
 * it from the current form. It then validates the object, writes values back to the form, or
 * checks whether the record may be deleted. A failure passed to SetBubbleEvent with a translated
 * message cancels the add, update or delete. An update is split across two calls that share the
 * form and object stored in fields, so the before-update call must run first; the other handlers
 * keep the form in a local, freeze it while they work and release it in finally.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using IAcceptanceQualityLimit = CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks a new record before it is saved. The object reads the form, then
        /// LoadToFormBeforeAdd applies and checks its data; a false result cancels the add and
        /// shows the object's ErrorDescription in the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form rForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while values are read and written.
                    // The finally block always unfreezes and releases the COM reference, even when
                    // the add is cancelled or throws.
                    rForm.Freeze(true);
                    IAcceptanceQualityLimit aql = UdoFactoryClass.CreateDocument("", (ObjectTypes)139);
                    (aql as UIUDOBean).LoadFromForm(rForm, true);
                    if (!(aql as UIUDOBean).LoadToFormBeforeAdd(rForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", aql.ErrorDescription));
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, so a failed check never lets the record
                    // be saved. The error is also registered and shown in a message box.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
                finally
                {
                    rForm.Freeze(false);
                    Memory.ReleaseComObject(rForm);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            finally
            {
            }
        }

        /// <summary>
        /// First half of an update: it keeps the form and object in fields for
        /// OnFormDataUpdateAfter. A false result from LoadToFormBeforeUpdate or an exception
        /// cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    // The form and the bean are kept in fields rather than locals so that
                    // OnFormDataUpdateAfter can write the same object back to the same form; this
                    // form is released here only when the update is cancelled, because the
                    // after-update handler then does not run.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)139) as IAcceptanceQualityLimit;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    Memory.ReleaseComObject(tempForm);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Second half of an update: it writes the object prepared in OnFormDataUpdateBefore back
        /// to the saved form. It relies on tempUdo and tempForm having been set there for this same
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen in both the success path and the catch path, so an
                    // error in LoadToForm does not leave it frozen.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // The update is already saved at this point, so an error is only shown on the
                    // status bar and registered; nothing is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
                finally
                {
                    // Releases the form reference that the before-update handler stored.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Blocks deletion when CanDelete, on the object built from the form, returns false, and
        /// shows a quality-control message. An exception cancels the delete too.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form rForm = businessObjectInfo.CurrentForm;
                try
                {
                    rForm.Freeze(true);
                    IAcceptanceQualityLimit aql = UdoFactoryClass.CreateDocument("", (ObjectTypes)139);
                    (aql as UIUDOBean).LoadFromForm(rForm, true);
                    if (!aql.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
                finally
                {
                    rForm.Freeze(false);
                    Memory.ReleaseComObject(rForm);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// After a record is loaded, LoadToFormAfterLoad refreshes the form from the object. The
        /// form is then set to OK mode unless it is in view mode; OK mode marks the form as having
        /// no unsaved changes.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form rForm = businessObjectInfo.CurrentForm;
                try
                {
                    rForm.Freeze(true);
                    IAcceptanceQualityLimit Aql = UdoFactoryClass.CreateDocument("", (ObjectTypes)139);
                    (Aql as UIUDOBean).LoadFromForm(rForm, true);
                    (Aql as UIUDOBean).LoadToFormAfterLoad(rForm);
                    if (rForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        rForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // A load error cannot cancel anything, so it is only reported on the status
                    // bar and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showMessageBox: true, exception: ex);
                }
                finally
                {
                    rForm.Freeze(false);
                    Memory.ReleaseComObject(rForm);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx equals the type string used in the EnableEvent attribute are
        /// handled; any other form returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool rResult;
            try
            {
                rResult = businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
            }
            finally
            {
            }
            return rResult;
        }
    }
}
