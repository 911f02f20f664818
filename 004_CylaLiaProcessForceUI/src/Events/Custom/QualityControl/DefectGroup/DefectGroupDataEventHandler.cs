/*
 * Keeps a defect group form and its business object in step around add, update, delete and load.
 * Each handler builds a fresh defect group bean from the form's current contents and either lets
 * it check the data or lets it write values back into the form. Before-handlers cancel the action
 * through the bubble flag with a translated message when the bean refuses or an exception occurs.
 * The add, delete and load handlers freeze the form and always unfreeze and release it in their
 * own finally block. An update spans two calls: the before-handler stores the form and bean in
 * shared fields, and the after-handler uses and releases them.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.ProcessForce.API.Enums;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    [Log]
    internal partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The bean reads the whole form and is asked to prepare and validate it for adding; a
        /// false result cancels the add and shows the bean's ErrorDescription inside the translated
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                IDefectGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.idPF_DefectGrp);
                (tempUdo as UIUDOBean).LoadFromForm(sapForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(sapForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception is handled like a refusal: the add is cancelled and the error is
                // also registered.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs on success, refusal and exception alike, so the form is never left
                // frozen or held.
                sapForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sapForm);
            }
        }

        /// <summary>
        /// Nothing is done once an add has completed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and bean go into shared fields because OnFormDataUpdateAfter reuses
                // them to refresh the form; unlike the add and delete handlers, the form is
                // not frozen here and is released here only when the update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.idPF_DefectGrp) as IDefectGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // The bean's own validation decides whether the update may go ahead.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                // An exception is handled like a refusal: the update is cancelled, the error is
                // registered and the stored form is released.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// This depends on OnFormDataUpdateBefore having stored the form and bean for the same
        /// update; it writes the bean's values back into the form, then unfreezes and releases the
        /// form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
            catch (Exception ex)
            {
                // On failure the form is still unfreezes and released first. The error then goes
                // to the status bar instead of cancelling anything, because the update has already
                // been saved.
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                IDefectGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.idPF_DefectGrp);
                (tempUdo as UIUDOBean).LoadFromForm(sapForm, true);

                // Only the bean decides whether deletion is allowed; a refusal cancels the delete
                // with a fixed translated message that carries no argument.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                sapForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sapForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
            try
            {
                sapForm.Freeze(true);
                IDefectGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.idPF_DefectGrp);
                (tempUdo as UIUDOBean).LoadFromForm(sapForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(sapForm);
                // The form is set back to OK mode unless it is in view mode, so that values the
                // bean wrote are not left as pending edits.
                if (sapForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    sapForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled at this point, so the error is only shown and
                // registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                sapForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sapForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this exact type are handled; any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
