/*
 * Handles data events of the inspector group form. Before add, update and delete, it builds an
 * inspector group bean from the current form's contents and lets the bean check or adjust the
 * form. After a load, it refreshes the form from the bean. The add, delete and load handlers
 * freeze the form while working, then unfreeze it and release the COM reference in finally. The
 * update pair instead keeps the form and bean in the instance members tempForm and tempUdo:
 * OnFormDataUpdateBefore sets them and OnFormDataUpdateAfter reuses them, so the Before call must
 * run first for the same form.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Fills a fresh bean from the form (LoadFromForm with true), then lets LoadToFormBeforeAdd
        /// check or adjust the form. A false result calls SetBubbleEvent(false, ...) with the
        /// bean's ErrorDescription in the translated add-error message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oInspectorGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also calls SetBubbleEvent(false, ...) with the exception message,
                // and the error is registered with the exception attached.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // Freeze(false) runs before the release because it still needs the live COM
                // reference taken from CurrentForm.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // do nothing
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assign instance members rather than locals, so that OnFormDataUpdateAfter
                // can reach the same form and bean. They are not released here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oInspectorGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the bean populated in OnFormDataUpdateBefore back to the form with LoadToForm.
        /// Freeze(false) is called on both the success and the failure path. Errors are only shown
        /// on the status bar and registered, with no SetBubbleEvent call.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oInspectorGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // Deletion is refused when the bean's CanDelete returns false, with a fixed
                // message that carries no error detail.
                if (!((IUDOBean)tempUdo).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oInspectorGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(tempForm);
                // A form in any mode other than view mode ends in OK mode, whatever
                // LoadToFormAfterLoad did to it, while view mode is kept unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown on the status bar and registered, without calling
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Only events from the DORBEFEN_InspectorGrp form are routed to this handler. Forms with any
        /// other FormTypeEx are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => (businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp");
    }
}
