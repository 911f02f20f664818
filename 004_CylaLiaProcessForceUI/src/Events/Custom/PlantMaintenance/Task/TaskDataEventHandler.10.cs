/*
 * Handles the data events of task forms. For add, update and delete, the Before handler keeps the
 * current form and a new task document in the shared TemporaryForm and TemporaryUdo fields,
 * freezes the form and copies form data into the document. The matching After handler reports the
 * outcome to that same document, then unfreezes and releases the form. Because the After handlers
 * read those fields, each must follow its own Before handler for the same form. An error in a
 * Before handler cancels the action through SetBubbleEvent(false, message). Load is handled
 * separately with local objects.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Database;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Forms;
using CT = CylaLia.ProcessForce.UI.Forms.Custom;
using SBO = SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_Task")]
    class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field, not a local, because OnFormDataAddAfter unfreezes and releases
                // this same form object after the add.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is created on every add, and OnFormDataAddAfter reports
                // ActionSuccess to this same instance.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTASK);
                try
                {
                    // The freeze lasts until OnFormDataAddAfter when this block succeeds.
                    // LoadFromForm runs first, with its second argument true, so that
                    // LoadToFormBeforeAdd works on a document already filled from the form.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    // On failure the form is unfrozen and released here, and the add is cancelled
                    // with the exception message so the user sees why nothing was saved.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception ex)
            {
                // Errors from outside the inner block, such as from creating the document, reach
                // the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // Errors after the add are logged and shown but not rethrown, so the finally
                    // block still runs for the form kept by OnFormDataAddBefore.
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Ends the freeze started in OnFormDataAddBefore; without it the form would
                    // stay frozen after a successful add.
                    TemporaryForm.Freeze(false);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Replaces whatever form and document an earlier event left in the shared fields,
                // so OnFormDataUpdateAfter works on this update's objects.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTASK);
                try
                {
                    // Same order as for add: the document is filled from the form before
                    // LoadToFormBeforeUpdate is given the form.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    // Runs after LoadToForm, so the column access on the checkpoint list matrix
                    // matches the document as it was just reloaded into the form.
                    CT.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                    SBO.DataSource ufDS = TemporaryForm.DataSources;
                    SBO.UserDataSources udsDS = ufDS.UserDataSources;
                    try
                    {
                        // Sets Load parameter to 3
                        try
                        {
                            // Item throws when no user data source named Load exists, which sends
                            // control to the catch that creates it. Either way, Load ends up
                            // holding 3.
                            SBO.UserDataSource ud = udsDS.Item("Load");
                            try
                            {
                                ud.ValueEx = "3";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ud);
                            }
                        }
                        catch
                        {
                            // Created as a short number of length 5, then set to 3 as in the try
                            // branch. Each UserDataSource is released in its own finally.
                            SBO.UserDataSource ud = udsDS.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                ud.ValueEx = "3";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ud);
                            }
                        }
                    }
                    finally
                    {
                        // Released in reverse order of retrieval: UserDataSources first, then the
                        // DataSources that supplied it.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsDS);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ufDS);
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTASK);
                // Set both when CanDelete refuses and when an exception occurs, so both paths lead
                // to the release at the end.
                bool vetoed = false;
                try
                {
                    // Unlike add and update, LoadFromForm gets no second argument here. The
                    // document must be filled before CanDelete can judge it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        vetoed = true;
                        // The translated message takes the task code as its argument.
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    vetoed = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, the form is always unfrozen here because the delete
                    // may be cancelled. The form itself is released below on a veto, otherwise in OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                }
                if (vetoed)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form was already unfrozen in OnFormDataDeleteBefore. The release ends
                    // the hold on the form kept since then.
                    TemporaryForm.Freeze(false);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses locals rather than the shared fields, so loading does not disturb the state
                // kept between a Before and After handler.
                SBO.Form form = businessObjectInfo.CurrentForm;
                ITask udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OTASK);// Document object
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // A freshly loaded record is put into OK mode so it does not count as changed.
                    // A form in fm_VIEW_MODE keeps that mode and stays read-only.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    CT.PlantMaintenance.Task.TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, udo);
                }
                catch (Exception ex)
                {
                    // Errors are shown, not rethrown, so the finally block still unfreezes and
                    // releases the form.
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Restricts this handler to forms whose FormTypeEx is exactly "DORBEFEN_Task". The
            // comparison is case-sensitive.
            bool retValue = businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
            try
            {
                return retValue;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
