/*
 * Handles the data events of forms whose type is DORBEFEN_Task, pairing a Before and an After
 * handler for each of add, update and delete. Each Before handler stores the event's form and a
 * new Task document from the factory in TemporaryForm and TemporaryUdo, freezes the form and fills
 * the document from it. The matching After handler reuses those two members, passes ActionSuccess
 * to the document, then unfreezes and releases the form. A failure in a Before handler cancels the
 * action through SetBubbleEvent with the exception's message. The load handler works only on local
 * objects and finishes within one call.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Locking;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using Exception = System.Exception;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_Task")]
    [ExtremelyVerbose]
    internal partial class TaskDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// When loading succeeds, the form is left frozen and both the form and the document stay
        /// in the members. OnFormDataAddAfter then unfreezes the same form and uses the same
        /// document.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);


                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    // Writes the document's values back onto the still-frozen form before the add
                    // is carried out.
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception exception)


                {
                    TemporaryForm.Freeze(false);
                    // Setting the bubble event to false cancels the add, so no After event follows
                    // this attempt. That is why the form is unfrozen and released here on this
                    // path only.
                    SetBubbleEvent(false, exception.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // ActionSuccess tells the document whether the add really happened. An
                    // exception here is registered and displayed but cannot undo the add, and the
                    // finally still unfreezes and releases the form.
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // When the add goes ahead, the form COM object is released here and not in
                    // OnFormDataAddBefore, because it must stay alive between the two events.
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }

            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore, but for updates. On success the form
        /// stays frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);


                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);

                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception exception)


                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, exception.Message);
                    Memory.ReleaseComObject(TemporaryForm);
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
                     // Refreshes the form from the document after AfterUpdate. Checkpoint-list
                     // column access is then recomputed from the updated document rather than the
                     // old form state.
                     TemporaryUdo.LoadToForm(TemporaryForm);

                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(TemporaryForm, TemporaryUdo);

                    var dataSources = TemporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    // Item throws when no user data source named Load exists yet. The catch then
                    // creates one as a short number of size 5 and sets the same value, so in both
                    // cases Load ends up holding 3.
                    try
                    {
                        var load = userDataSources.Item("Load");
                        try
                        {
                            load.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                    catch
                    {
                        var load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            load.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(load);
                        }
                    }
                    finally
                    {
                        // Releases the collections whichever branch ran. The form itself is
                        // released in the outer finally.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }

                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }

            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// When CanDelete returns false, the delete is cancelled with a translated message that
        /// carries the document's Code. Any exception while loading cancels it with the exception's
        /// own message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);


                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                         SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Task_CannotDeleteThisEntry",TemporaryUdo.Code));
                    }
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                }
                finally
                {
                    // Delete unfreezes in its own Before step, so the form is never left frozen
                    // whatever the outcome; when the delete goes ahead, OnFormDataDeleteAfter
                    // still calls Freeze(false) and releases it.
                    TemporaryForm.Freeze(false);
                    // GetBubbleEvent returns false when one of the checks above cancelled the
                    // delete, and no After event follows in that case. Otherwise the form stays in
                    // TemporaryForm for OnFormDataDeleteAfter.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(TemporaryForm);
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
                    // Reports the delete outcome to the document created in
                    // OnFormDataDeleteBefore. Errors are displayed, and the form is still released
                    // in the finally.
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }

            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form. It leaves TemporaryForm and TemporaryUdo
        /// untouched, so a pending Before/After pair keeps its objects.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                ITask udo = (ITask)UdoFactoryClass.CreateDocument("", ObjectTypes.Task);

                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    udo.LoadToFormAfterLoad(form);

                    // After the load, any mode other than view is set to OK, so update mode, for
                    // example, becomes OK mode. A form in view mode keeps that mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;



                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, udo);
                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }

            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Switches logging off for this check alone, overriding the class-level ExtremelyVerbose
        /// attribute. The type comparison is exact and case-sensitive.
        /// </summary>
        [ExtremelyVerbose(verbose:LogLevel.Disabled)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Task";
        }
    }
}
