/*
 * Handles the SAP Business One data events for the defect group form. In each event, a
 * defect-group bean reads the form and then either validates the record, adjusts the form or
 * refuses the action by passing false to SetBubbleEvent with a translated message. The add, delete
 * and load handlers each create a fresh bean and release their form in a finally block. The update
 * pair is different: OnFormDataUpdateBefore stores the form and bean in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them. The before handler must therefore run first on the same
 * instance.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    using CylaLia.Core.Translations;
    using PostSharp.Patterns.Diagnostics;

    [LogExceptions]
    [LogTrace]
    [EnableEvent("DORBEFEN_DefectGrp")]
    partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
       
        public DefectGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a record is added. The bean is filled from the form, and LoadToFormBeforeAdd
        /// decides whether the add proceeds. A false result cancels the add and shows the bean's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the bean reads and writes it.
                    // The finally block unfreezes it whether or not an error occurred.
                    form.Freeze(true);
                    IDefectGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (System.Exception ex)
                {
                    // Any exception also cancels the add, so a failed check never lets the record
                    // through unverified.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                // The outer catch only rethrows, so an exception from reading CurrentForm reaches
                // the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Runs before an update. LoadToFormBeforeUpdate plays the same deciding role that
        /// LoadToFormBeforeAdd plays for adds.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals so the after-update handler can reuse the same
                // form and bean; the form is released here only when the update is refused.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup) as IDefectGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The form is released here only because the update is refused. On success it
                    // stays held for the after-update handler.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // On an exception the update is likewise refused and the stored form is released.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Uses the form and bean stored by OnFormDataUpdateBefore. It writes the bean's state back
        /// to the form, and the finally block releases the form on every path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // Here the error goes to the status bar rather than SetBubbleEvent, because this
                // runs after the update.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs before a delete. The bean is loaded from the form so that CanDelete can judge the
        /// record currently shown.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IDefectGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // A false result from CanDelete cancels the delete with a fixed message that
                    // carries no detail.
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded and lets the bean adjust the form through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IDefectGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DefectGroup);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Any mode other than view is set to OK mode, so values written by
                    // LoadToFormAfterLoad do not leave the form marked as changed. View mode is
                    // left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are only reported. Nothing is cancelled here.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is "DORBEFEN_DefectGrp" are handled. This is the same string
        /// given to EnableEvent.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
    }
}
