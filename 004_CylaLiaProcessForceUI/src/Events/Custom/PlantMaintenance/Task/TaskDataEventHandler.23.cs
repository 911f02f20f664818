/*
 * Keeps a task form and its task document in step across data events for forms of type
 * DORBEFEN_Task. Each add, update and delete Before handler stores the current form and a newly
 * created task in the shared fields TemporaryForm and TemporaryUdo, freezes the form and loads the
 * task from it. The matching After handler then reads the same two fields to finish the action,
 * unfreezes the form and releases it. A Before call must therefore come before its After call.
 * Loading is handled on its own with local variables.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.UTILTool;
using CylaLia.ProcessForce.CapacityCalendarControl.CCT;
using CylaLia.ProcessForce.UI.Forms.Custom.FetColaborative.FetProductionOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.HelperForms.PlanPreventiveMaintenance;
using CylaLia.Core.Interfaces.Data;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.FET;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task.Checkpoints;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task.ToolsAndMaterials;
using CylaLia.ProcessForce.Database.plantmaintenance;
using CylaLia.ProcessForce.UI.Forms.Helpers;
using CylaLia.ProcessForce.UI.Helpers.Data;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Helpers.DataImport;
using SAPbouiCOM;
using CylaLia.Core.DI.Database.IndexInformationProvider;
using CylaLia.Core.DI.Database.TableInformationProvider;
using CylaLia.Core.Translations;
using CylaLia.Core.Helpers.Extensions.LINQ;
using CylaLia.Core.Helpers.Extensions.Object;
using CylaLia.Core.Helpers.QueryGenerators;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Navigation;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Helpers;
using CylaLia.ProcessForce.API.UTILTool.DBSearch;
using CylaLia.ProcessForce.API.UTILTool.Export;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.HelperForms;
using CylaLia.ProcessForce.DataAccess;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : ApplicationDataEvent
    {

        public TaskDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in TemporaryForm so that OnFormDataAddAfter can finish the add
                // on the same form, unfreeze it and release it.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.OTPMTask);
                try
                {
                    // The freeze set here is lifted only in OnFormDataAddAfter or in the catch
                    // below, so the form stays frozen across the whole save. LoadFromForm with
                    // true reads the form into the task, and LoadToFormBeforeAdd then writes
                    // values back to the form before it is saved.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On any failure the form is unfrozen and the add is cancelled with the
                    // exception message as the reason. The form reference is released at once.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess tells the task whether the add went through. Errors are registered and
            // shown to the user rather than thrown.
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
                // Unfreezing and releasing sit in finally, so the freeze set in
                // OnFormDataAddBefore is lifted even if AfterAdd fails.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This follows the same sequence as the add path, but LoadToFormBeforeUpdate
                // prepares the form for an update. The stored form and task are used later by
                // OnFormDataUpdateAfter.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.OTPMTask);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure the form is unfrozen, the update is cancelled with the exception
                    // message and the form is released.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the update the task writes its state back to the form. Column access on
                // the checkpoint list matrix is then set again from that task.
                TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                // Set refresh after open detail flag
                DataSources ds = TemporaryForm.DataSources;
                UserDataSources uds = ds.UserDataSources;
                try
                {
                    // The user data source Load is set to 3. Item throws when the source does not
                    // exist yet, so the catch adds it as a short number of size 5 and sets the
                    // same value.
                    UserDataSource uds2 = uds.Item("Load");
                    try
                    {
                        uds2.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds2);
                    }
                }
                catch
                {
                    UserDataSource uds2 = uds.Add("Load",
                                                              BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        uds2.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds2);
                    }
                }
                finally
                {
                    // Both COM wrappers are released whichever branch set the value.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                }
                // end of refresh after open detail flag
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The freeze set in OnFormDataUpdateBefore is lifted and the stored form is
                // released, even if reloading or setting the flag failed.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.OTPMTask);
                try
                {
                    // LoadFromForm is called here without the second argument that the add and
                    // update paths pass.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // When CanDelete returns false, the deletion is cancelled with a translated
                    // message that includes the task Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // The freeze is lifted here in every case. The form is released only if the
                    // deletion was cancelled; otherwise TemporaryForm stays alive for
                    // OnFormDataDeleteAfter, which releases it.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }

        [Log]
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
                // This unfreeze repeats the one already done in OnFormDataDeleteBefore before the
                // stored form is released.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, the load handler uses local variables instead of
                // TemporaryForm and TemporaryUdo, so it needs no matching Before call.
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                ITask task = UdoFactoryClass.CreateDocument("", ObjectTypes.OTPMTask);
                try
                {
                    form.Freeze(true);
                    (task as UIUDOBean).LoadFromForm(form);
                    (task as UIUDOBean).LoadToFormAfterLoad(form);

                    // A form in view mode keeps that mode. Any other mode, such as add or update,
                    // becomes OK mode once the task has been loaded into the form.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    // Checkpoint matrix column access is set from the freshly loaded task while
                    // the form is still frozen.
                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, task);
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
            catch
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx is exactly DORBEFEN_Task are handled, and
            // the ordinal string comparison is case sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }

    }

}
