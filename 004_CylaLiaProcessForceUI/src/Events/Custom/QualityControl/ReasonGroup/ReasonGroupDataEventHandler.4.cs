/*
 * Handles data events for the reason group form: before add, update and delete, and after load, it
 * builds a reason group document from the form and lets that document check or adjust the form. A
 * failed check, or any caught exception, sets the bubble event to false with a translated message.
 * Update spans two events: the before handler keeps the form and document in fields, and the after
 * handler writes the document back, unfreezes and releases the form. Handlers that catch
 * exceptions register them with throwException set.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent(FormTypeEx: "DORBEFEN_ReasonGrp")]
    [Log]
    internal class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        public ReasonGroupDataEventHandler()
        { }

        /// <summary>
        /// Freezes the form, then asks the document to validate or adjust it; a false result stops
        /// the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.FormUID.Form();
            try
            {
                form.Freeze(true);
                IReasonGroup Udo = ((IReasonGroup)UdoFactoryClass.CreateDocument(type: ObjectTypes.QualityControlReasonGroup));
                ((UIUDOBean)(object)Udo).LoadFromForm(form);
                if (!((UIUDOBean)(object)Udo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)(object)Udo).ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The bubble event and message are set first, since RegisterError with
                // throwException set may not return.
                ExceptionHandler.RegisterError(e.Message, throwException: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// Hold state between OnFormDataUpdateBefore and OnFormDataUpdateAfter; tempForm is static,
        /// so it is shared across all instances of this handler.
        /// </summary>
        IReasonGroup tempUdo;
        static SAPbouiCOM.Form tempForm;

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike add and delete, this form is not frozen here, or released unless cancelled,
                // because OnFormDataUpdateAfter keeps using it; the form is only unfrozen there.
                tempForm = businessObjectInfo.FormUID.Form();
                tempUdo = ((IReasonGroup)UdoFactoryClass.CreateDocument(type: ObjectTypes.QualityControlReasonGroup));
                ((UIUDOBean)(object)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)(object)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)(object)tempUdo).ErrorDescription));
                    // On a rejected update the stored form is released and the field cleared at
                    // once.
                    tempForm.ReleaseComObject();
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // tempForm can still be null here if reading the form itself threw.
                if (tempForm != null)
                    tempForm.ReleaseComObject();
                tempForm = null;
                ExceptionHandler.RegisterError(e.Message, throwException: true, exception: e);
            }
        }

        /// <summary>
        /// Relies on the fields set by OnFormDataUpdateBefore; it pushes the document's values back
        /// into the form after the update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)(object)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // Unfreezing is repeated in both branches rather than placed in finally, where the
                // form is released.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, throwException: true, exception: e);
            }
            finally
            {
                // Releasing and clearing here leaves the static field empty between updates.
                tempForm.ReleaseComObject();
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.FormUID.Form();
            try
            {
                form.Freeze(true);
                IReasonGroup Udo = ((IReasonGroup)UdoFactoryClass.CreateDocument(type: ObjectTypes.QualityControlReasonGroup));
                ((UIUDOBean)(object)Udo).LoadFromForm(form);
                // A false CanDelete stops the delete with a fixed message that carries no detail
                // from the document.
                if (!((IUDOBean)(object)Udo).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, throwException: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.FormUID.Form();
            try
            {
                form.Freeze(true);
                IReasonGroup Udo = ((IReasonGroup)UdoFactoryClass.CreateDocument(type: ObjectTypes.QualityControlReasonGroup));
                ((UIUDOBean)(object)Udo).LoadFromForm(form);
                ((UIUDOBean)(object)Udo).LoadToFormAfterLoad(form);
                // View mode is kept; any other mode is set to OK mode after the document has
                // written its values to the form.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Unlike the before handlers, this one sets no bubble event and reports the error
                // on the status bar instead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, throwException: true, exception: e);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The string matches the FormTypeEx in the EnableEvent attribute; any other form type
            // returns false.
            if (businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp") return true;
            else return false;
        }
    }
}
