/*
 * Handles the data events of the template checkpoint form by copying each add, update and delete
 * between the form and a template checkpoint document object. Each Before handler stores the
 * current form and a new document in the shared TemporaryForm and TemporaryUdo members, freezes
 * the form and loads the document from it. The matching After handler reuses those same members,
 * reports the outcome to the document, then unfreezes and releases the form. So a Before call must
 * come before its After call. A failed Before releases the form itself and cancels the action with
 * the error text. The load handler uses only local variables.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before the add is saved. On success the form stays frozen and held, so that
        /// OnFormDataAddAfter can finish with it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
            try
            {
                // Freezing stops redraws while the document reads values from the form, writes its
                // pre-add values back and sets the controls.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (Exception ex)
            {
                // After an error the form is unfrozen and released here, and the add is cancelled
                // with the exception message.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(objectsToRelease: TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Tells the document whether the add succeeded. The finally block always unfreezes and
        /// releases the form held since OnFormDataAddBefore, and errors are shown but not rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(objectsToRelease: TemporaryForm);
            }
        }

        /// <summary>
        /// Works like the add case but does not reset the controls. The form stays frozen for
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(objectsToRelease: TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After the update, the document reloads the form and the user data source named Load is
        /// set to 1.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;

                try
                {
                    // Item throws when no data source with this name exists yet. The catch branch
                    // then creates it as a short number of size 5 and sets the same value.
                    var loadDS = userDataSources.Item("Load");
                    try
                    {
                        loadDS.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDS);
                    }
                }
                catch
                {
                    var loadDS = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        loadDS.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDS);
                    }
                }
                finally
                {
                    // These are released whether the Load value was set through the existing data
                    // source or a new one.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(objectsToRelease: TemporaryForm);
            }
        }

        /// <summary>
        /// Cancels the delete when the document's CanDelete check fails, and shows a translated
        /// message that includes the document's code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
            // Records whether the delete was stopped, because only then is the form released here.
            // Otherwise OnFormDataDeleteAfter still needs TemporaryForm.
            var cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here in every case, not only after
                // an error.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(objectsToRelease: TemporaryForm);
            }
        }

        /// <summary>
        /// Reports the delete result to the document kept since OnFormDataDeleteBefore, then
        /// unfreezes and releases that form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(objectsToRelease: TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and document instead of the shared members, so it does not depend on
        /// any Before handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);

            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode keeps that mode, and any other mode is switched to OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                TemplateCheckpointForm.SetControls(form, udo, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(objectsToRelease: form);
            }
        }

        /// <summary>
        /// Only events from forms whose type is the string DORBEFEN_TempCheck are handled, the same
        /// string named in the EnableEvent attribute. Every other form returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = false;

            if (businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck")
                result = true;

            return result;
        }
    }
}
