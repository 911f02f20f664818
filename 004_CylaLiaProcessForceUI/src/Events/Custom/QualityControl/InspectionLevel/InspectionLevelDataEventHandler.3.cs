/*
 * Handles the data events of the inspection-level form: before add, before and after update,
 * before delete, and after load. Each handler gets a document bean from the factory, fills it from
 * the current form with LoadFromForm, then asks it to validate or to write back into the form. A
 * failed check or a thrown exception refuses the action through SetBubbleEvent(false) with a
 * translated message. Only the update keeps its form and bean in shared state across two calls.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectionLevel;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    /// <summary>
    /// HandleEvent accepts only the same form type string named here.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;

            try
            {
                // The form is frozen while the bean reads from it and writes to it, and the
                // finally block unfreezes it on every path, including failures.
                businessForm.Freeze(true);

                // The bean is filled from the form, so it holds the values on screen, not a stored
                // record.
                IInspectionLevel tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_InspectionLevel);
                (tempUdo as UIUDOBean).LoadFromForm(businessForm, true);

                // LoadToFormBeforeAdd returning false means the bean rejected the data, and its
                // ErrorDescription becomes the message of the refused add.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(businessForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
                // The exception is both reported through the refused event and passed, whole, to
                // the error register.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                businessForm.Freeze(false);
                // The form object taken from businessObjectInfo is released once this handler is
                // done, since nothing later reuses it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and the bean are kept in fields rather than locals because
                // OnFormDataUpdateAfter reuses them. That method only works after this one has run
                // for the same form, and this method releases the form only when the update is
                // refused.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_InspectionLevel) as IInspectionLevel;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When the bean rejects the update, its ErrorDescription becomes the message, and
                // the stored form is released at once.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                // The update has already happened and there is no event left to refuse, so the
                // error goes to the status bar.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                // Releases the form stored by OnFormDataUpdateBefore, ending the shared state for
                // this update.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;

            try
            {
                businessForm.Freeze(true);

                IInspectionLevel tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_InspectionLevel);
                (tempUdo as UIUDOBean).LoadFromForm(businessForm, true);

                // CanDelete decides from the bean's data, and a false result refuses the delete
                // with a fixed message that carries no detail.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                businessForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var businessForm = businessObjectInfo.CurrentForm;

            try
            {
                businessForm.Freeze(true);

                IInspectionLevel tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_InspectionLevel);
                (tempUdo as UIUDOBean).LoadFromForm(businessForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(businessForm);

                // After the bean has written into the form, any mode other than view is set back
                // to OK, so the loaded record is shown as unchanged. A read-only form keeps its
                // view mode.
                if (businessForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    businessForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception exception)
            {
                // Load errors only go to the status bar, and the load itself is not refused.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                businessForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(businessForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on the form's FormTypeEx; any other form is left to
            // other handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
