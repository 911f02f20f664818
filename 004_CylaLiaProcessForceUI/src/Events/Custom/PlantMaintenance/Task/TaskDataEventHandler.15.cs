/*
 * Handles the data events of the task form. Before add, update and delete, it builds a new task
 * object from the form and keeps it with the form in the shared TemporaryForm and TemporaryUdo
 * fields. The matching after-event reads those fields to report the outcome to the same object,
 * then unfreezes and releases the form, so the before and after handlers must run in pairs. The
 * form frozen in a before step stays frozen until its after step unless preparation fails. Load
 * handling uses only local variables, and HandleEvent limits all of this to forms of type
 * DORBEFEN_Task.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    internal partial class TaskDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Before the add, it loads the form's values into a new task object marked as new, then
        /// lets that object write values back onto the form before the record is saved. On success
        /// the form stays frozen and referenced until OnFormDataAddAfter runs.
        /// </summary>
        [Log("businessObjectInfo")]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals so that OnFormDataAddAfter can reach the same
                // form and task object.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, isNew: true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    // These steps run only on failure: the add is cancelled with the error text,
                    // and the form is unfrozen and released because no after handler will finish
                    // the work.
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(bubbleAllow: false, ex.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                // Rethrows unchanged, so the outer try adds no handling of its own.
                throw;
            }
        }

        /// <summary>
        /// After the add, it passes ActionSuccess to the task object prepared in
        /// OnFormDataAddBefore. Errors are displayed rather than thrown, and the finally unfreezes
        /// and releases the form whether or not AfterAdd failed.
        /// </summary>
        [Log("businessObjectInfo")]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Same pattern as the add, but for updates: the form is read with true as the second
        /// argument, and LoadToFormBeforeUpdate prepares the form before the save.
        /// </summary>
        [Log("businessObjectInfo")]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    base.SetBubbleEvent(bubbleAllow: false, ex.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After the update, it reports the outcome, writes the task object back to the form,
        /// resets column access on the checkpoint list matrix, and sets the "Load" user data source
        /// to "3".
        /// </summary>
        [Log("businessObjectInfo")]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    // Runs after LoadToForm, so column access follows the values just written to
                    // the form.
                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                    var dataSources = TemporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    // If reading the "Load" item throws, the catch adds it as a short number of
                    // size 5 and sets the same value, so "Load" ends at "3" whether or not it
                    // existed.
                    try
                    {
                        var loadDS = userDataSources.Item("Load");
                        try
                        {
                            loadDS.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDS);
                        }
                    }
                    catch
                    {
                        var loadDS = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            loadDS.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadDS);
                        }
                    }
                    finally
                    {
                        // The collection objects are released after either path, once the data
                        // source itself is already released.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Before a delete, it cancels the delete with a translated message holding the task code
        /// when CanDelete returns false. Unlike add and update, the finally always unfreezes the
        /// form, and it releases the form only when the delete was cancelled.
        /// </summary>
        [Log("businessObjectInfo")]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

                    if (!TemporaryUdo.CanDelete())
                    {
                        base.SetBubbleEvent(bubbleAllow: false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                        // The return still runs the finally, where the now-false bubble flag
                        // causes the form to be released.
                        return;
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception also cancels the delete, so the finally releases the form as
                    // well.
                    base.SetBubbleEvent(bubbleAllow: false, ex.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // A true bubble flag means the delete will proceed, so the form stays
                    // referenced for OnFormDataDeleteAfter to release.
                    if (!GetBubbleEvent())
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After the delete, it passes ActionSuccess to the task object prepared in
        /// OnFormDataDeleteBefore. Errors are displayed, and the form is always unfrozen and
        /// released.
        /// </summary>
        [Log("businessObjectInfo")]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, it refreshes the form from a new task object. Locals shadow the
        /// fields here, so the state shared by the before and after handlers is left untouched.
        /// </summary>
        [Log("businessObjectInfo")]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form TemporaryForm = businessObjectInfo.CurrentForm;
                ITask TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(TemporaryForm);
                    // A form in view mode keeps that mode, and any other mode becomes OK mode, so
                    // a just-loaded record is not shown as changed.
                    if (TemporaryForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        TemporaryForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                    // Applied after the mode change, so column access reflects the final form
                    // mode.
                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type DORBEFEN_Task are handled, matching the EnableEvent attribute on
                // the class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
            }
            catch (System.Exception ex)
            {
                // Rethrows unchanged, so any failure reading the form type reaches the caller.
                throw;
            }
        }
    }
}
