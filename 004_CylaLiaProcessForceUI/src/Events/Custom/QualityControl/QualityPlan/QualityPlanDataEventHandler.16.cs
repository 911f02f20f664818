/*
 * Handles the data events of the quality plan form by copying the form into a quality plan
 * document object and letting that object check or prepare the form. Add, update and delete run
 * their checks before the operation. Each cancels the operation with a translated message when the
 * object refuses or an exception occurs. Load reshapes the form after the data arrives. Update is
 * split across two events that share the tempForm and tempUdo fields, so the before handler must
 * run first and the after handler reuses what it stored.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using System;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        public QualityPlanDataEventHandler()
        {
        }

        #region AddFormData

        /// <summary>
        /// Builds a fresh document object from the current form values and lets it adjust the form
        /// before the add; a false result cancels the add and shows the object's error description.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);


                IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan);
                udo.LoadFromForm(form, true);

                if (!udo.LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));

            }
            catch (System.Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                // Unfreezing in finally keeps the form usable whether the add was accepted,
                // refused or threw.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Freezes and unfreezes the form, then releases the wrappers obtained here in reverse
        /// order of acquisition.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            try
            {
                form.Freeze(true);
            }
            catch { }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }
        #endregion

        #region UpdateFormData

        /// <summary>
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter; when the before check
        /// passes, the form stays frozen between the two events.
        /// </summary>
        private Form tempForm;
        private IQualityPlan tempUdo;
        /// <summary>
        /// On success the form is left frozen and unreleased, because OnFormDataUpdateAfter still
        /// needs tempForm and tempUdo.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan);
                tempUdo.LoadFromForm(tempForm, true);

                // On failure the form is unfrozen and released here because the after event may
                // not follow a cancelled update.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception exception)
            {
                // Same cleanup as a failed check: cancel the update, log the error and hand the
                // form back unfrozen.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = null;

            try
            {
                // Writes the document object captured before the update back to the form, then
                // ends the freeze begun in the before event.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }

            // A second wrapper for the form is taken from the event arguments and released
            // together with tempForm in the finally block.
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    // After a successful update the form returns to OK mode and the Load user data
                    // source is set to 1. OnMatrixLoadBefore in the item event handler then skips
                    // the next matrix load and counts Load back down to 0.
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        // Item throws when the Load source does not exist yet, so it is created as
                        // a short number of size 5 and then set.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "1";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                Memory.ReleaseComObject(tempForm);
            }
        }
        #endregion
        #region DeleteFormData

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan);
                udo.LoadFromForm(form, true);
                // CanDelete decides from the loaded values; a false result cancels the delete, and
                // the return still runs the finally that unfreezes and releases the form.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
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
            catch (System.Exception exception)
            {
                // Any exception also cancels the delete, so a failed check never lets the record
                // be removed.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));               
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        #endregion
        #region LoadFormData
        /// <summary>
        /// Loads the fetched record into a document object and lets it adjust the form; errors only
        /// reach the status bar because the load has already happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityPlan udo = UdoFactoryClass.CreateDocument("", ObjectTypes.UD_QualityPlan);
                udo.LoadFromForm(form, true);
                udo.LoadToFormAfterLoad(form);

                // Any mode other than view is forced to OK, so a freshly loaded record is not
                // shown as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }

            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }
        #endregion
        /// <summary>
        /// Data events are handled only for forms whose type is DORBEFEN_QualityPlan.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }
    }
}
