/*
 * Keeps a template checkpoint document and its form, of type "DORBEFEN_TempCheck", in step across
 * add, update, delete and load data events. For add, update and delete, each Before handler
 * freezes the form, builds a new template checkpoint document from the factory, fills it from the
 * form and keeps both in the TemporaryForm and TemporaryUdo fields. The matching After handler
 * passes the action's success to that document, then unfreezes and releases the form. A failing
 * Before handler cancels the event through SetBubbleEvent with the error text, while After
 * handlers record and display errors instead. The load handler uses only local variables and has
 * no Before step.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    internal partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and business object are kept in fields because the matching After
                // handler runs as a separate event and must reuse them; a failed Before releases
                // the form itself, since its After handler does not run.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is created for every add, so nothing from an earlier event's
                // document is carried into this one.
                TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                try
                {
                    // After a successful Before the form stays frozen, and OnFormDataAddAfter
                    // unfreezes it, so redraws are held for the whole add.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                    // Control setup runs only on the add and load paths, after LoadToFormBeforeAdd
                    // has written the document back to the form.
                    TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo);
                }
                catch (Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    // Passing false cancels the add and shows the exception message to the user.
                    SetBubbleEvent(false, exception.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex) { throw; }

        }

        /// <summary>
        /// AfterAdd is called whether or not the add worked, with ActionSuccess telling it which;
        /// it relies on the fields set by OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception exception)
                {
                    // An After event is not cancelled here; the error is only recorded and
                    // displayed.
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    // The finally unfreezes and releases the form frozen by the Before handler,
                    // even when AfterAdd throws.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // The update path follows the add path but calls LoadToFormBeforeUpdate and skips
                // SetControls.
                TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, exception.Message);
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                    DataSource dataSource = TemporaryForm.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;

                    try
                    {
                        try
                        {
                            // After every update that gets this far, the "Load" user data source
                            // is set to 1. If Item fails because the source is not yet on the
                            // form, the catch below adds it.
                            UserDataSource item = userDataSources.Item("Load");
                            try
                            {
                                item.ValueEx = "1";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(item);
                            }
                        }
                        catch
                        {
                            // The source is added as a short number of size 5 and gets the same
                            // value, 1, as the existing-source path.
                            UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                userDataSource.ValueEx = "1";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSource);
                            }
                        }
                    }
                    finally
                    {
                        // Both data source wrappers are released on either path, the inner
                        // collection first.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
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
            catch (Exception ex) { throw; }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                // Both cancel paths set this flag, so the finally can tell a cancelled delete from
                // one that goes ahead.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                    // CanDelete is checked on the document just filled from the form. A false
                    // result cancels the delete with a translated message that includes the
                    // document's Code.
                    if (!((IUDOBean)TemporaryUdo).CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                        cancelled = true;
                    }
                }
                catch (Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
                    cancelled = true;
                }
                finally
                {
                    // Unlike add and update, the form is unfrozen here on every path; it is
                    // released here when the delete is cancelled, otherwise in OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                    {
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    // The form was already unfrozen in OnFormDataDeleteBefore, and this call
                    // unfreezes it again before the release.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Runs after a record is loaded into the form. It has no paired Before step, so it uses a
        /// local form and document instead of the shared fields and releases the form in its own
        /// finally.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var udo = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
                try
                {
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // After a load, a form in any mode other than view, such as update, is set to
                    // OK mode, and a form in view mode is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                    // Controls are set from the document only after the mode has been settled.
                    TemplateCheckpointForm.SetControls(form, udo);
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
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// The handler acts only on forms whose type is "DORBEFEN_TempCheck".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
