/*
 * Handles the data events (add, update, delete, load) of the quality plan form. Each handler gets
 * a quality plan document from UdoFactoryClass and fills it from the form, then runs a check or a
 * write-back. A failed check in a before event cancels the action with a translated message.
 * Update is split across two events that share the tempForm and tempUdo fields:
 * OnFormDataUpdateBefore sets them and, on success, leaves the form frozen. OnFormDataUpdateAfter
 * then uses them, unfreezes the form and releases it, so it depends on the before event having run
 * first. The other form handlers unfreeze the form and release its COM reference in finally
 * blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.QueryManager;
using CylaLia.ProcessForce.API.Core.Utils.QueryManager;
using CylaLia.Core.DI.Database.QueryExecutor;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Core.Utils;
using CylaLia.ProcessForce.API.Items;
using System;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.DI.Exceptions;
using CylaLia.ProcessForce.API.Dao;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API.MasterData.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.QualityControl.SetupQualityCheck;
using CylaLia.Core.UI.Searchers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionOrder;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityStandards;
using CylaLia.ProcessForce.API.Scheduling.QMTools;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{
    [EnableEvent("DORBEFEN_QualityPlan")]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        #region AddForm
        /// <summary>
        /// Runs before the add is saved. The form's values go into a local quality plan, not the
        /// tempUdo field, and LoadToFormBeforeAdd decides whether the add may go ahead.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads and writes it, so it does not
                // redraw on each change; the finally block always unfreezes it.
                activeForm.Freeze(true);
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQUALITYPLAN);
                (tempUdo as UIUDOBean).LoadFromForm(activeForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(activeForm))
                {
                    // A false result cancels the add, and the document's ErrorDescription is
                    // passed into the translated message shown to the user.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, and RegisterError records it.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                activeForm.Freeze(false);
                // Releases the COM reference taken from businessObjectInfo, so the same form
                // object must not be used after this handler returns.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(activeForm);
            }
        }

        /// <summary>
        /// Runs after the add. Besides freezing and unfreezing the form, it only releases COM
        /// objects, and an exception from Freeze is swallowed.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = businessObjectInfo.CurrentForm;
            DataSource dataSource = activeForm.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;

            try
            {
                activeForm.Freeze(true);
            }
            catch
            {
            }
            finally
            {
                activeForm.Freeze(false);
                // Releases the child objects first (user data sources, then data sources) and the
                // form last.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(activeForm);

            }
        }
        #endregion

        #region UpdateForm
        /// <summary>
        /// On success this handler neither unfreezes nor releases the form; both are left to
        /// OnFormDataUpdateAfter. Only the failure paths below clean up here.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field rather than a local because OnFormDataUpdateAfter needs the same
                // form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQUALITYPLAN);

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate cancels the update, and the form is
                // unfrozen and released at once.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update and is registered, and the same cleanup runs as
                // in the branch above.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// Writes the stored document back to the stored form after the update. Errors there go
        /// only to the status bar, because an after event cannot cancel the action.
        /// </summary>
        [Log]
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            Form activeForm = businessObjectInfo.CurrentForm;
            {
                try
                {
                    activeForm.Freeze(true);
                    // Only a successful update returns the form to OK mode and sets the "Load"
                    // user data source to "1".
                    if (businessObjectInfo.ActionSuccess)
                    {
                        activeForm.Mode = BoFormMode.fm_OK_MODE;
                        // Item throws when "Load" does not exist yet. The catch then adds it as a
                        // short number of size 5 and sets the value.
                        try { activeForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
                        catch
                        {
                            activeForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            activeForm.DataSources.UserDataSources.Item("Load").Value = "1";
                        }
                    }
                }
                finally
                {
                    activeForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(activeForm);
                    // Setting the field to null after release stops a later call from releasing
                    // the same reference again.
                    if (tempForm != null)
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }
            }

        }

        #endregion

        #region DeleteForm
        /// <summary>
        /// Runs before a delete. The delete is cancelled when CanDelete returns false for the plan
        /// loaded from the form.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = businessObjectInfo.CurrentForm;
            try
            {
                activeForm.Freeze(true);
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQUALITYPLAN);
                (tempUdo as UIUDOBean).LoadFromForm(activeForm, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These are fetched only to be released again in the finally block below.
                    DataSource dataSource = activeForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    try
                    {

                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the delete, with the delete error message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                activeForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(activeForm);
            }

        }
        #endregion

        #region LoadDataForm

        /// <summary>
        /// Runs after a record is loaded into the form. It lets the document adjust the form
        /// through LoadToFormAfterLoad and then sets the mode.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = businessObjectInfo.CurrentForm;
            try
            {
                activeForm.Freeze(true);
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OQUALITYPLAN);
                (tempUdo as UIUDOBean).LoadFromForm(activeForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(activeForm);

                // A form in view mode stays read-only. In any other mode, for example add or
                // update after the load, the form is set to OK mode so it does not show as
                // changed.
                if (activeForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    activeForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // The load has already happened, so an error is only shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                activeForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(activeForm);
            }
        }
        #endregion

        /// <summary>
        /// Handles events only for forms whose FormTypeEx matches the name in the EnableEvent
        /// attribute.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }



    }

}
