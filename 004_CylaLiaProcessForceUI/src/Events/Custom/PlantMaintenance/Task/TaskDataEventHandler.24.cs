/*
 * Handles the data events (add, update, delete, load) of forms whose type is "DORBEFEN_Task" by
 * moving the form's contents through a task document made by UdoFactoryClass. For add, update and
 * delete, the Before handler stores the form and a new document in TemporaryForm and TemporaryUdo.
 * The matching After handler reuses them, passes the action's success flag to the document, then
 * unfreezes and releases the form. A Before call must therefore come before its After call.
 * Load-after uses local variables only and does not touch the shared fields.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    internal class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler() : base()
        {
        }

        /// <summary>
        /// On success the form stays frozen and held in TemporaryForm, and OnFormDataAddAfter
        /// unfreezes and releases it. Only a failure unfreezes and releases it here.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.filPrefix_DORBEFEN_OPTA_U_POTA);
            {
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception e)
                {
                    TemporaryForm.Freeze(false);
                    // Sets the bubble-event flag to false with the exception text, so the add is
                    // stopped and the user sees why.
                    SetBubbleEvent(false, e.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Depends on TemporaryUdo set in OnFormDataAddBefore. ActionSuccess tells the
                // document whether the add itself succeeded.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even if AfterAdd throws, so the form frozen by the Before handler is never
                // left frozen.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore, but calls the update-specific
        /// preparation step.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.filPrefix_DORBEFEN_OPTA_U_POTA);
            {
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (System.Exception e)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // Refills the form from the document after the update, then recomputes which
                // checkpoint-list matrix columns can be edited for the new state.
                TemporaryUdo.LoadToForm(TemporaryForm);
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                var DataSources = TemporaryForm.DataSources;
                var UserDataSources = DataSources.UserDataSources;

                try
                {
                    // Item throws when no "Load" user data source exists. The catch then creates
                    // it as a short number of size 5, so either path ends with "Load" set to "3".
                    var userDataSource = UserDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                catch
                {
                    var userDataSource = UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    // These release calls run on both the Item path and the Add path.
                    Memory.ReleaseComObject(UserDataSources);
                    Memory.ReleaseComObject(DataSources);
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, the form is always unfrozen here in the finally.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.filPrefix_DORBEFEN_OPTA_U_POTA);
            {
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    // A document that refuses deletion cancels it with a translated message that
                    // includes the document's Code.
                    if (!TemporaryUdo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
                catch (System.Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally { TemporaryForm.Freeze(false); }
                // The form is released only when the delete was cancelled. Otherwise TemporaryForm
                // stays alive for OnFormDataDeleteAfter, which releases it.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form was already unfrozen in the Before handler, so this is a repeat
                // unfreeze before the release.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works on local variables, so it neither reads nor overwrites TemporaryForm or
        /// TemporaryUdo. Errors are logged and shown, not used to cancel anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            ITask udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.filPrefix_DORBEFEN_OPTA_U_POTA);
            {
                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    udo.LoadToFormAfterLoad(form);

                    // A just-loaded record is put in OK mode unless the form is in view mode,
                    // which is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                    CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, udo);
                }
                catch (System.Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Filters events by form type: "DORBEFEN_Task" returns true, and any other FormTypeEx
        /// returns false, so those events skip this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var temp = businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
            return temp;
        }
    }
}
