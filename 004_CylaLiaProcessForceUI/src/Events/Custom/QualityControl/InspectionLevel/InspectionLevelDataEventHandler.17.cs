/*
 * Guards the data events of the inspection level form. Before an add, update or delete, it copies
 * the form into a new inspection level object and lets that object check or adjust the form. If
 * the object refuses or throws, the event is cancelled with a translated message. After a load,
 * the object refreshes the form and the form is put back into OK mode. The update is split over
 * two events that share the form and object through fields, so the before handler must run first.
 * Each handler releases the form COM object when it is finished with it.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using CylaLia.ProcessForce.UI.Controls.Base;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    /// <summary>
    /// The form type in this attribute and the string compared in HandleEvent are the same, so both
    /// must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public InspectionLevelDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, putting the object's
        /// ErrorDescription into the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the object reads and writes it. The finally block
                // unfreezes and releases it on every path, including a cancel.
                currentForm.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so a failing check does not let the record
                // go through.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Form and object are kept in fields, not locals, so OnFormDataUpdateAfter can
                // refill the same form from this object; that handler depends on this one having
                // run first. The form is released here only when the update is cancelled, because
                // it is used again after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update, and the form is released at once because the
                // update does not go ahead.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back into the form, then unfreezes
        /// it. The form is released in finally whether or not this succeeds.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // Errors are shown in the status bar instead of cancelling, because this handler
                // runs after the update.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                // Deletion is refused with a fixed message whenever CanDelete returns false for
                // the values read from the form.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel);
                (udo as UIUDOBean).LoadFromForm(currentForm, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(currentForm);
                // After LoadToFormAfterLoad has written to the form, an editable form is set back
                // to OK mode so the loaded record is not shown as changed. A form in view mode
                // keeps that mode.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                { currentForm.Mode = BoFormMode.fm_OK_MODE; }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Returns true only when the form type matches this string exactly, which limits every
        /// handler above to the inspection level form.
        /// </summary>
        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
    }
}
