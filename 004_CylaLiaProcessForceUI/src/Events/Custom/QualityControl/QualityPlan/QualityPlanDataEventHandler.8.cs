/*
 * Handles data events of the quality plan form: before an add, update or delete it builds a
 * quality plan document from the form's values and lets that document accept or refuse the action,
 * and after a load or update it writes document values back into the form. The handlers freeze the
 * form while they work, and the before events cancel the action with a translated message when the
 * check fails or an exception is thrown. The update pair shares state: OnFormDataUpdateBefore
 * stores the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reads them, so
 * the before event must run first. HandleEvent limits these handlers to forms of type
 * DORBEFEN_QualityPlan.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_QualityPlan")]
    internal partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks a new quality plan before it is added: the form's values are read into a fresh
        /// document, and LoadToFormBeforeAdd returns false to refuse. The document's
        /// ErrorDescription then becomes the message, and passing false to SetBubbleEvent cancels
        /// the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes its
                // fields; the finally block unfreezes and releases the form COM object whether the
                // add was refused, passed or threw.
                form.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityPlan);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception is treated like a failed check: the add is cancelled with the
                // exception message, and the error is also registered with the exception handler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            try
            {
                form.Freeze(true);
            }
            catch { }
            finally
            {
                {
                    form.Freeze(false);
                    // The COM objects are released in the reverse of the order they were obtained:
                    // user data sources, then the data sources collection, then the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Keeps the form and a document built from it in tempForm and tempUdo for
        /// OnFormDataUpdateAfter. When LoadToFormBeforeUpdate succeeds, the form is left frozen and
        /// tempForm is not released here; OnFormDataUpdateAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // A refused update is cancelled, so no after event will finish the work; this
                    // method unfreezes and releases tempForm itself.
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Works in two phases: first the document kept by OnFormDataUpdateBefore writes its values
        /// back into tempForm through LoadToForm, ending the freeze begun there; then the current
        /// form from the event is handled on its own.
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
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // tempForm is released whether LoadToForm succeeded or threw, and is not used past
                // this point.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful update puts the form in OK mode and sets the "Load" user data
                // source to "1".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // Item throws when no "Load" data source exists yet; the catch creates it
                        // as a short number of size 5 and then sets it, so later updates of the
                        // same form take the first branch.
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Asks a document built from the form whether the plan may be deleted. CanDelete returning
        /// false cancels the delete with a translated message; otherwise the delete goes ahead and
        /// only the data-source COM objects taken in the else branch are released.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityPlan);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and LoadToFormAfterLoad writes its
        /// values back into it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityPlan);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode; any other mode is switched to OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Errors here only reach the status bar and the error log; nothing is cancelled,
                // because the load has already happened.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_QualityPlan are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }
    }
}
