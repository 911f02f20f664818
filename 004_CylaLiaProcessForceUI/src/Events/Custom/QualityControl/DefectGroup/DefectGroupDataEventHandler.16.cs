/*
 * Hooks the data events of the DORBEFEN_DefectGrp form so that a defect group object is rebuilt
 * from the form before add, update and delete, and after load. Each handler creates an
 * IDefectGroup through the UDO factory and fills it with LoadFromForm. It then either blocks the
 * event with SetBubbleEvent(false, message) or writes values back to the form. Add, delete and
 * load use a local form reference that is frozen during the work and released in a finally block.
 * Update is split across two calls: the before-handler keeps the form and object in tempForm and
 * tempUdo, and the after-handler reuses them and releases the form, so the two must run in that
 * order.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
    using SAPbouiCOM;
    using System;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DefectGrp")]
    partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public DefectGroupDataEventHandler()
        {
        }
        /// <summary>
        /// Blocks the add when LoadToFormBeforeAdd returns false or anything throws, putting the
        /// object's ErrorDescription or the exception message into the translated add-error text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the object reads and writes its values; the finally
                // block unfreezes and releases it on every path, including a blocked add.
                form.Freeze(true);
                IDefectGroup udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BC_Col);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }
        /// <summary>
        /// Unlike add, the form is not released on success: tempForm and tempUdo are kept for
        /// OnFormDataUpdateAfter, which finishes with LoadToForm and releases the form. When the
        /// update is blocked or throws, the form is released here instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BC_Col) as IDefectGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as UIUDOBean).ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Copies the object kept by OnFormDataUpdateBefore back into the stored form. A failure
        /// here is shown on the status bar and logged; no SetBubbleEvent call is made.
        /// </summary>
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
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                // Releases the form held since the before-update step, whether LoadToForm
                // succeeded or threw.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Blocks the delete with a translated message when CanDelete returns false; an exception
        /// also blocks it, using the delete-error text with the exception message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BC_Col);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a record loads, the object reads the form and then adjusts it through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.BC_Col);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view mode is forced to OK mode; a form in view mode keeps
                // that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                // Load failures are only reported and logged, since this handler never calls
                // SetBubbleEvent.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only events from forms whose FormTypeEx is "DORBEFEN_DefectGrp" reach the handlers below;
        /// every other form is ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
        }
    }
}
