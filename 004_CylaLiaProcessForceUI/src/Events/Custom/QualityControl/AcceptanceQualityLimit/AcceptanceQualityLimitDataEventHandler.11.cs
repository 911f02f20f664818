/*
 * Handles data events for forms whose type is "DORBEFEN_AccQualLmt", passing form contents through
 * an acceptance quality limit document object built by UdoFactoryClass. Each handler loads the
 * form into a new document via LoadFromForm and then calls a stage-specific method that checks the
 * data or writes it back to the form. Add, update and delete stop the operation with
 * SetBubbleEvent(false, message) when the document rejects the data or an exception occurs. Update
 * is split across two events: the before-handler stores the form and document in the fields
 * tempForm and tempUdo, and the after-handler reuses them, so the two must run in that order.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler()
        {
       
        }

        /// <summary>
        /// Freezes the form, loads it into a new document, and lets LoadToFormBeforeAdd decide
        /// whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes and releases the form on success and on failure, so
                // the form is never left frozen.
                form.Freeze(true);
                API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit UDO = null;
                UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                (UDO as
                    API.Core.UIUDOBean).LoadFromForm(form, true);
                // A false result stops the add and shows the document's ErrorDescription inside
                // the translated add-error message.
                if (!(UDO as
                    API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription));
            }
            catch (Exception e)
            {
                // An exception also stops the add, shows its message and is passed to
                // ExceptionHandler.RegisterError.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);

                Memory.ReleaseComObject(form);
            }
            

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// The form and document go into fields rather than locals because OnFormDataUpdateAfter
        /// reads them once the update has been saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit) as API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit;
                (tempUdo as
                    API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as
                    API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The form is released here only on failure; on success it stays held so the
                    // after-handler can still use it.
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
        /// Depends on tempUdo and tempForm from OnFormDataUpdateBefore, and writes the document's
        /// values back to the form after the update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as
                    API.Core.UIUDOBean).LoadToForm(tempForm);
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
                // Releases the form that OnFormDataUpdateBefore kept for this step.
                Memory.ReleaseComObject(tempForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit UDO = null;
                UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                (UDO as API.Core.UIUDOBean).LoadFromForm(form, true);
                // When CanDelete returns false, the delete is stopped with a message that carries
                // no further detail.
                if (!UDO.CanDelete()) 
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);

                Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.QualityControl.AcceptanceQualityLimit.IAcceptanceQualityLimit UDO = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                (UDO as
                API.Core.UIUDOBean).LoadFromForm(form, true);
                (UDO as
                    API.Core.UIUDOBean).LoadToFormAfterLoad(form); 
                // A form in view mode keeps that mode, and any other mode becomes OK mode. For
                // example, a form left in update mode after loading is set to OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
            // Limits this handler to forms of the same type that the EnableEvent attribute names.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
