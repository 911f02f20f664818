/*
 * Handles data events (add, update, delete, load) from SAP Business One forms of type
 * "DORBEFEN_TempCheck" by copying the form's values into a template checkpoint document made by
 * the factory and letting that document prepare for or react to each operation. Each "before"
 * handler stores the current form and a new document in TemporaryForm and TemporaryUdo, and the
 * matching "after" handler reuses them, so the before handler must run first for the same
 * operation. Forms stay frozen while the work runs. A failure in a before handler cancels the
 * event with the exception message, while a failure in an after handler is registered and
 * displayed.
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
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// This is the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_TempCheck")]
    [LogTraceAspect]
    internal class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are kept in shared state so that OnFormDataAddAfter can finish
            // with the same objects.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.configMd_TemplateCheckpoint);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
                // Runs after the document has written its values back to the form, so the form and
                // the document agree when SetControls receives them.
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo);
            }
            catch (Exception ex)
            {
                // Cancelling the add means this handler unfreezes and releases the form itself; on
                // success these steps are left to OnFormDataAddAfter.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd receives whether SAP reported the add as successful, so it is called for
            // both outcomes.
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Runs even if AfterAdd threw, which ends the freeze started in
                // OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as the add handler, but calls LoadToFormBeforeUpdate and does
        /// not call SetControls.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("",ObjectTypes.configMd_TemplateCheckpoint);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                // Once the update is handled, the form is reloaded from the document and the user
                // data source "Load" is set to "1".
                SAPbouiCOM.DataSource dataSource=TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSource = dataSource.UserDataSources;
                try
                {
                    // Item throws when "Load" does not exist yet. The catch then adds it as a
                    // short number of size 5, so the first update creates it and later updates
                    // reuse it.
                    SAPbouiCOM.UserDataSource loadUserDataSource = userDataSource.Item("Load");
                    try
                    {
                        loadUserDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadUserDataSource);
                    }
                }
                catch
                {
                    SAPbouiCOM.UserDataSource newLoadUserDataSource = userDataSource.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        newLoadUserDataSource.ValueEx = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(newLoadUserDataSource);
                    }
                }
                finally
                {
                    // The collection wrappers are released whether "Load" was found or created.
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(dataSource);
                }
              
              
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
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
            TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("",ObjectTypes.configMd_TemplateCheckpoint);
            // Records whether the delete is stopped. The form is released here only in that case;
            // otherwise OnFormDataDeleteAfter releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // When the document refuses deletion, the event is cancelled with a translated
                // message that includes the document's Code.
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
                // Unlike the add and update before handlers, this handler unfreezes the form even
                // when the delete goes ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses local variables instead of the shared state because load has no matching before
            // handler.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint tempCheck = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.configMd_TemplateCheckpoint);
            try
            {
                form.Freeze(true);
                ((UIUDOBean)tempCheck).LoadFromForm(form);
                ((UIUDOBean)tempCheck).LoadToFormAfterLoad(form);
                // After a record loads, any mode other than view becomes OK mode; for example, a
                // form in find mode ends in OK mode, and a form in view mode stays in view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                TemplateCheckpointForm.SetControls(form, tempCheck);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message,true,exc);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when the event's form type equals "DORBEFEN_TempCheck".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
