/*
 * Handles the data events of forms whose type is "DORBEFEN_Task" by building a Task document from
 * the factory and letting it read from and write to the form. Each Before handler for add, update
 * and delete stores the form and a new document in the shared TemporaryForm and TemporaryUdo
 * fields, freezes the form, and cancels the event through SetBubbleEvent on failure. The matching
 * After handler reuses those fields, reports ActionSuccess to the document, then unfreezes and
 * releases the form, so a Before call must precede its After call. Load handling uses only local
 * variables and leaves the shared fields untouched.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public TaskDataEventHandler()
        {
        }
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in the shared field so OnFormDataAddAfter can unfreeze and release this same
            // form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is created for every add, replacing any left by an earlier event.
            TemporaryUdo = (ProcessForce.API.Documents.PlantMaintenance.Task.ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                // The form stays frozen on success until OnFormDataAddAfter calls Freeze(false).
                TemporaryForm.Freeze(true);
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception rapiex)
            {
                // On failure this path undoes the freeze, cancels the add with the exception text
                // and releases the form itself.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, rapiex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess tells the document whether the add actually went through.
            try
            {
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not AfterAdd throws, balancing the Freeze(true) from
                // OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same pattern as the add path; the form and document are handed on to
            // OnFormDataUpdateAfter.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ProcessForce.API.Documents.PlantMaintenance.Task.ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                TemporaryForm.Freeze(true);
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception rapiex)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, rapiex.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                // Column access on the checkpoint list matrix is set again after the document has
                // written its data back to the form.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no user data source named "Load" exists, and the catch
                    // branch below then creates it.
                    var userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch
                {
                    // Creates the missing "Load" source as a short number of size 5 and gives it
                    // the same value as the branch above.
                    var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    // The collections are released after the inner data source, in reverse order
                    // of acquisition.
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

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (ProcessForce.API.Documents.PlantMaintenance.Task.ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                // The form is frozen before LoadFromForm here too, so the finally block below
                // always unfreezes it.
                TemporaryForm.Freeze(true);
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the task Code.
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
                // The form is released only when the delete was cancelled; otherwise the reference
                // is kept for OnFormDataDeleteAfter, which releases it.
                if (!GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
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

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Local variables are used here, so a load never overwrites the form and document held
            // between a Before and After pair.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            ProcessForce.API.Documents.PlantMaintenance.Task.ITask theTask = (ProcessForce.API.Documents.PlantMaintenance.Task.ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
            try
            {
                form.Freeze(true);
                ((ProcessForce.API.Core.UIUDOBean)theTask).LoadFromForm(form);
                ((ProcessForce.API.Core.UIUDOBean)theTask).LoadToFormAfterLoad(form);
                // View mode is kept; any other mode is set to OK mode after the document has
                // filled the form.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, theTask);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_Task" are passed to the handlers above, the same type
            // named in EnableEvent.
            bool ret = (businessObjectInfo.FormTypeEx == "DORBEFEN_Task");
            return ret;
        }
    }
}
