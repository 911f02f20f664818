/*
 * Handles SAP Business One form data events for forms whose type is "DORBEFEN_Task" by pairing the
 * form with an ITask document made by UdoFactoryClass. The add, update and delete "before"
 * handlers store the current form and a fresh task in fields, freeze the form and load the task
 * from it. The matching "after" handler then reuses those fields to run the task's after-step,
 * unfreezes the form and releases it. A before call must therefore come before its after call on
 * the same instance. Errors in a before handler cancel the action through SetBubbleEvent(false,
 * ...), while errors in an after handler are only registered and displayed.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler: ApplicationDataEvent
    {
        /// <summary>
        /// Holds the form from a before handler until the matching after handler unfreezes and
        /// releases it; TemporaryUdo is kept for the same span.
        /// </summary>
        private SAPbouiCOM.Form TemporaryForm;
        private ITask TemporaryUdo;
        
        public TaskDataEventHandler()
        {
        }
        
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new task is created for every add, so no values carry over from an earlier
            // operation.
            TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            
            try
            {
                // On success the form stays frozen here and is unfrozen in the finally block of
                // OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // On failure the form is unfrozen, the add is cancelled with the exception
                // message, and the form is released here rather than left for the after handler.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // ActionSuccess is passed on, so the task's after-add step also runs when the add
                // failed.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);

            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // Writes the task's values back into the form before the matrix column access is
                // set from the same task.
                TemporaryUdo.LoadToForm(TemporaryForm);
                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no "Load" source exists, and the catch below then adds it,
                    // so in either case the value ends up as "3".
                    var load = userDataSources.Item("Load");
                    try
                    {
                        load.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // The source is created as a short number of length 5 before the same value is
                    // set.
                    var load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // Both COM wrappers are released in this finally block on either path.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }

            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the task's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                }

            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released only when the delete was cancelled. Otherwise it is kept
                // for OnFormDataDeleteAfter, which unfreezes and releases it.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reuses the task that OnFormDataDeleteBefore loaded and passes it the result of
                // the delete.
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // This local hides the TemporaryUdo field, so a load never touches a task or form
            // still waiting for its after handler.
            ITask TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                
                form.Freeze(true);
            
            
                TemporaryUdo.LoadFromForm(form);
                TemporaryUdo.LoadToFormAfterLoad(form);
                
                // After a load the form is put into OK mode, except when it is in view mode, which
                // is left unchanged.
                if(form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, TemporaryUdo);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form is unfrozen and released in the finally block even if an error was
                // displayed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_Task" are handed to the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
