/*
 * Handles the add, update, delete and load data events of the quality plan form. Each handler
 * builds a quality plan document through the factory, fills it from the form, and lets the
 * document check or rewrite the form. A failed check or an exception in a before handler cancels
 * the event with a translated message. Update is split across two calls: OnFormDataUpdateBefore
 * stores the form and document in the fields tempForm and tempUdo, and OnFormDataUpdateAfter reads
 * them back, so the two must run in that order. The form is frozen while it is worked on and
 * thawed again afterwards.
 */
using CylaLia.ProcessForce.UI.Constants;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityPlan
{

    using PostSharp.Patterns.Diagnostics;

    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.Core.Translations;
    using SAPbouiCOM;
    using System;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Tools;
    using ProcessForce.API.Documents.QualityControl.QualityPlan;
    using ProcessForce.API.Core;
    [EnableEvent("DORBEFEN_QualityPlan")]
    [Log]
    partial class QualityPlanDataEventHandler : ApplicationDataEvent
    {
        #region form data 

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This COM reference is thawed and released in the finally block, so every exit path
            // frees it, including an exception.
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back redraws while the document reads and writes form items.
                tempForm.Freeze(true);

                // The new document is filled with the form's current values before the add check
                // runs.
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result cancels the add, and the document's ErrorDescription is shown
                // inside the translated add error message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so a record is not saved after a check that
                // failed partway.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            var datasources = tempForm.DataSources;
            var userdata = datasources.UserDataSources;
            try
            {
                tempForm.Freeze(true);
            }
            catch { }
            finally
            {
                tempForm.Freeze(false);
                // The COM objects are released child first: user data sources, then data sources,
                // then the form.
                Memory.ReleaseComObject(userdata);
                Memory.ReleaseComObject(datasources);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are class fields rather than locals, so OnFormDataUpdateAfter can reuse
                // the same form and document once the update has run.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // On failure the form is thawed and released here. On success both stay frozen and
                // held for OnFormDataUpdateAfter.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document stored by OnFormDataUpdateBefore back to the form and ends the
            // freeze that handler left on. Errors here are only shown on the status bar and
            // logged; nothing is cancelled.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            // A second reference to the current form is taken, and it is released apart from
            // tempForm in the finally block.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // Only a successful update switches the form to OK mode and sets the "Load" user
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
                        // Item throws when "Load" is not there yet, so the catch creates it as a
                        // short number of size 5 and then sets it. Later updates go through the
                        // first branch.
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // When CanDelete is false the delete is cancelled. The return still runs the outer
                // finally, so the form is thawed and released.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                var datasources = tempForm.DataSources;
                var userdata = datasources.UserDataSources;
                try
                {
                }
                finally
                {
                    Memory.ReleaseComObject(userdata);
                    Memory.ReleaseComObject(datasources);
                }
            }
            catch (Exception e)
            {
                // Any exception during the delete check cancels the delete with the translated
                // delete error.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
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
                IQualityPlan tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityPlan);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are only shown on the status bar and logged; no bubble flag is
                // changed here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        #endregion

        /// <summary>
        /// Only events from forms of type "DORBEFEN_QualityPlan" are handled; all others are passed
        /// over.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The == comparison is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QualityPlan";
        }
    }
}
