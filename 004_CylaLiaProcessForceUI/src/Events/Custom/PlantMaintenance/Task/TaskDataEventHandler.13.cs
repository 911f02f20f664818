/*
 * Handles SAP Business One form data events for Task forms by pairing the Before and After
 * callbacks of each add, update or delete through the shared TemporaryForm and TemporaryUdo
 * members. A Before handler takes the current form, builds a Task document through
 * UdoFactoryClass, freezes the form and loads the document from it. The matching After handler
 * passes ActionSuccess to that document, then unfreezes and releases the form, so it depends on
 * its Before handler having run first on the same instance. Failures in a Before handler stop the
 * event with a message, while failures in an After handler are only reported. Data load events use
 * local variables and finish their whole cycle in one call.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    /// <summary>
    /// Handles data events only for forms whose FormTypeEx is "DORBEFEN_Task", as checked in
    /// HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_Task")]
    internal class TaskDataEventHandler : ApplicationDataEvent
    {
        public TaskDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in members that are not declared in this class, so OnFormDataAddAfter can
                // reach the same form and document; on success the form stays frozen and
                // unreleased until that handler runs.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Task);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                    // ...) stops the add with the exception text, since no After cleanup is relied
                    // on for this path.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                    TemporaryForm.ReleaseCom();
                }
            }
            catch (Exception e)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Errors here are logged and shown but not rethrown, because the data action
                    // has already run; the finally block still unfreezes and releases the form
                    // taken in OnFormDataAddBefore.
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseCom();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same preparation as for add except that LoadToFormBeforeUpdate is called;
                // OnFormDataUpdateAfter uses these members afterwards.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Task);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, e.Message);
                    TemporaryForm.ReleaseCom();
                }
            }
            catch (Exception e)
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
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    // The document is written back into the form before the checkpoint list matrix
                    // column access is set from it, all while the form is still frozen from
                    // OnFormDataUpdateBefore.
                    TemporaryUdo.LoadToForm(TemporaryForm);
                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);
                    {
                        var DataSources = TemporaryForm.DataSources;
                        var UserDataSources = DataSources.UserDataSources;
                        try
                        {
                            // Item is tried first, and any exception from it is treated as the
                            // "Load" user data source not existing yet; the catch then adds it as
                            // a short number of size 5 and sets the same value "3".
                            var Load = UserDataSources.Item("Load");
                            try
                            {
                                Load.ValueEx = "3";
                            }
                            finally
                            {
                                Load.ReleaseCom();
                            }
                        }
                        catch
                        {
                            var Load = UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                Load.ValueEx = "3";
                            }
                            finally
                            {
                                Load.ReleaseCom();
                            }
                        }
                        finally
                        {
                            // Releases the COM wrappers in reverse order of acquisition, on both
                            // the found and the added path.
                            UserDataSources.ReleaseCom();
                            DataSources.ReleaseCom();
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseCom();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Task);
                // Records whether this handler stopped the delete, either because CanDelete
                // returned false or because an exception was thrown.
                var Cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        // The translated message receives the document Code, which LoadFromForm
                        // filled in just before.
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry", TemporaryUdo.Code));
                        Cancelled = true;
                    }

                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    Cancelled = true;
                }
                finally
                {

                    // Unlike add and update, the form is unfrozen right away and is released here
                    // only when the delete is cancelled; otherwise the After handler unfreezes it
                    // again and releases it.
                    TemporaryForm.Freeze(false);
                    if (Cancelled)
                        TemporaryForm.ReleaseCom();
                }

            }
            catch (Exception e)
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
                    // Gets ActionSuccess whether the delete succeeded or failed; errors are logged
                    // and shown rather than rethrown, and the form kept by OnFormDataDeleteBefore
                    // is released in the finally block.
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseCom();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These locals shadow the shared members, so a data load never replaces a form or
                // document held between another event's Before and After handlers.
                var TemporaryForm = businessObjectInfo.CurrentForm;
                API.Documents.PlantMaintenance.Task.ITask TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Task);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    TemporaryUdo.LoadToFormAfterLoad(TemporaryForm);
                    // After the document has loaded its values into the form, any mode other than
                    // view is reset to OK mode so the form is shown as unchanged; view mode is
                    // left as it is.
                    if (TemporaryForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        TemporaryForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                }
                catch (Exception e)
                {
                    // Load errors are only reported; the finally block still unfreezes and
                    // releases the local form.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    TemporaryForm.ReleaseCom();
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exact, case-sensitive match; a null FormTypeEx yields false rather than an
                // exception.
                var Result = businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
                return Result;
            }
            catch (Exception e)
            {
                throw;
            }
        }

    }
}
