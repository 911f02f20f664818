/*
 * Handles SAP Business One form data events (add, update, delete and load) for forms of type
 * "DORBEFEN_TempCheck". Each Before handler stores the current form and a new template checkpoint
 * object in the shared TemporaryForm and TemporaryUdo fields, freezes the form and loads the
 * form's data into that object. The matching After handler reports the outcome to that same
 * object, then unfreezes and releases the form. This means a Before call must come before its
 * After call. Failures in a Before handler cancel the event with the exception message.
 */
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointDataEventHandler: ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        {
            
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // The object is kept in TemporaryUdo so OnFormDataAddAfter calls AfterAdd on this same
            // instance.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Forms_Custom_PF_PlantMaintenance_TemplateCheckpoint);

            try
            {
                // On success the form stays frozen through the add itself and is unfrozen in
                // OnFormDataAddAfter's finally block.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (Exception ex)
            {
                // Cancelling the event stops the add, so the form is unfrozen and released here
                // rather than by the After handler.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd is given ActionSuccess, so the object learns whether the add actually
            // succeeded. Errors are displayed to the user instead of being rethrown.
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
                // Runs whether AfterAdd throws or not, balancing the Freeze(true) made in
                // OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Forms_Custom_PF_PlantMaintenance_TemplateCheckpoint);
            // Unlike the add path, SetControls is not called before an update.
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                // Same cleanup as the add path, because a cancelled update does not reach
                // OnFormDataUpdateAfter.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the object is written back to the form, the user data source "Load" is set
                // to "1".
                var dataSources = TemporaryForm.DataSources;
                var dataSourcesUserData = dataSources.UserDataSources;
                try
                {
                    // Item throws when no "Load" source exists. The catch below then creates it as
                    // a short number of size 5 and sets the same value.
                    var loadDS = dataSourcesUserData.Item("Load");
                    try
                    {
                        loadDS.ValueEx = "1";
                    }
                    finally
                    {
                        // Each COM wrapper obtained in this method is released in a finally block,
                        // whichever branch created it.
                        Memory.ReleaseComObject(loadDS);
                    }
                }
                catch
                {
                    var loadDS = dataSourcesUserData.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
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
                    // The collections are released even if both Item and Add fail.
                    Memory.ReleaseComObject(dataSourcesUserData);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Forms_Custom_PF_PlantMaintenance_TemplateCheckpoint);
            // Records whether the delete is being stopped. The form is released in this handler
            // only when cancelled, because otherwise OnFormDataDeleteAfter still needs
            // TemporaryForm.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                // If the object refuses deletion, the event is cancelled with a translated message
                // that includes the entry's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, global::CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike the add and update paths, the form is unfrozen here in every case.
                // OnFormDataDeleteAfter calls Freeze(false) again before releasing it.
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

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
                // Releases the form that OnFormDataDeleteBefore kept when the delete was not
                // cancelled.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load has no Before counterpart in this class, so local variables are used instead of
            // the shared fields, and the form is released in this method's finally block.
            Form form = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint templateCheckpoint = UdoFactoryClass.CreateDocument("", ObjectTypes.Forms_Custom_PF_PlantMaintenance_TemplateCheckpoint);
            try
            {
                form.Freeze(true);
                (templateCheckpoint as UIUDOBean).LoadFromForm(form);
                (templateCheckpoint as UIUDOBean).LoadToFormAfterLoad(form);

                // Any mode other than view is reset after loading. For example, a form in update
                // mode becomes OK mode, while a form in view mode keeps view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                TemplateCheckpointForm.SetControls(form, templateCheckpoint, false);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts the handler to the same form type named in the EnableEvent attribute, so
            // data events from other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
