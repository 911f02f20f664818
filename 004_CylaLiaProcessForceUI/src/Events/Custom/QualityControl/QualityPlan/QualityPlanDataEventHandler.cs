/*
 * Handles data events for the quality-plan form: each handler rebuilds an IQualityPlan object from
 * the form's current contents and lets it check or reshape the data before the add, update, delete
 * or load goes ahead. A failed check or an exception cancels the action through
 * SetBubbleEvent(false, message). Most handlers freeze the form while they work and unfreeze and
 * release it in a finally block. The update pair is the exception: OnFormDataUpdateBefore keeps
 * the form and the document object in tempForm and tempUdo, and OnFormDataUpdateAfter relies on
 * them, so it must follow a Before call for the same form.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ApplicationEvents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using Microsoft.CSharp.RuntimeBinder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    internal partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler() { }

        /// <summary>
        /// Runs before a new plan is saved. It loads the form into a fresh document object and lets
        /// LoadToFormBeforeAdd validate or adjust it. A false result cancels the add and shows the
        /// object's ErrorDescription in the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan UDOObj =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                ((UIUDOBean)UDOObj).LoadFromForm(form, true);
                if (!((UIUDOBean)UDOObj).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_ProcessForceForm_AddError", UDOObj.ErrorDescription));
            }
            catch (Exception exception)
            {
                // Any exception also cancels the add, so a half-checked plan is never saved. It is
                // then logged through ExceptionHandler.
                SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                        "DORBEFEN_ProcessForceForm_AddError",
                        exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                // Runs on success, refusal and exception alike, so the form never stays frozen.
                // The COM reference taken from businessObjectInfo is released here.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add, it only freezes and unfreezes the form. It then releases the three COM
        /// objects in the reverse of the order they were taken.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;

            try
            {
                form.Freeze(true);
            }
            catch (Exception exception)
            {
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this keeps the form and document in tempForm and tempUdo for
        /// OnFormDataUpdateAfter. On success the form stays frozen and is not released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                IQualityPlan createdUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                tempUdo = createdUdo;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                // If the object rejects the update, the update is cancelled. The form is unfrozen
                // and released at once, because no After step will clean it up.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_ProcessForceForm_UpdateError",
                            ((IUDOBean)tempUdo).ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                        "DORBEFEN_ProcessForceForm_UpdateError",
                        exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                // The exception path also releases tempForm, since it will not be used by the
                // After step.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// First writes the object kept in tempUdo back into tempForm and ends the freeze begun in
        /// OnFormDataUpdateBefore. Errors in that step are shown on the status bar and logged; the
        /// update itself is not cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful save puts the form back in OK mode and sets the "Load" user
                // data source to "1".
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // If reading the "Load" source throws, for example because the form has no
                        // such source yet, it is added as a short number of size 5 and then set.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                // Releases the reference kept in tempForm as well as the one just taken, ending
                // the Before/After update pair.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan UDOObj = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);

                ((UIUDOBean)UDOObj).LoadFromForm(form, true);
                // CanDelete decides if the plan may be removed. A false result cancels the delete
                // with a message that takes no arguments.
                if (!UDOObj.CanDelete())
                {
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    DataSource dataSource = form.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;

                    try
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                        "DORBEFEN_ProcessForceForm_DeleteError",
                        exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a plan is loaded, the object recomputes form contents through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan UDOObj =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                ((UIUDOBean)UDOObj).LoadFromForm(form, true);
                ((UIUDOBean)UDOObj).LoadToFormAfterLoad(form);
                // For example, a form in fm_UPDATE_MODE becomes fm_OK_MODE, while fm_VIEW_MODE is
                // kept so a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                // A load has already happened, so errors are only reported and logged, not
                // cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",
                    exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Claims the event only when FormTypeEx exactly matches the quality-plan form type. Any
        /// other form returns false and is left to other handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool returnValue;
            returnValue =
                businessObjectInfo.FormTypeEx ==
                "DORBEFEN_QualityPlan";
            return returnValue;
        }

    }
}
