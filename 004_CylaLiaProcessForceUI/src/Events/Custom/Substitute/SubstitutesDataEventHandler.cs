/*
 * Runs the add, update, delete and load data events of the substitute form through a substitute
 * document built by the factory from the form's contents. Each before-handler loads the form into
 * a new document and runs that document's check for the action. When the check fails or an
 * exception is thrown, the handler cancels the action with SetBubbleEvent(false, ...) and a
 * translated message. The document, and for update and delete also the form, are kept in the
 * fields temporaryUdo and temporaryForm. The matching after-handler then reports ActionSuccess to
 * that same instance, so it relies on its own before-handler having run first. Forms are frozen
 * while they are worked on and released with ReleaseCOM.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form reference comes from the event and is released in the finally block,
            // whether the add goes through or is cancelled.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads from it and
                // writes back into it.
                form.Freeze(true);
                // The document is stored in the field so that OnFormDataAddAfter can call AfterAdd
                // on this same instance.
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd returns false when the document rejects the add. Its
                // ErrorDescription is put into the message and the add is cancelled.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError",
                        temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and also cancels the add, so a document that was only
                // partly loaded is not saved.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError",
                    ex.Message));
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseCOM();
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // This inner try keeps a failure in AfterAdd from skipping the ItemName reset
                // below. The error is still logged and shown in the status bar.
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
                }

                try
                {
                    // Any error here is ignored, for example when the form has no user data source
                    // named ItemName.
                    form.DataSources.UserDataSources.Item("ItemName").ValueEx = "";
                }
                catch { }
            }
            finally
            {
                form.ReleaseCOM();
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // On success the form is left frozen and is not released here.
                // OnFormDataUpdateAfter unfreezes and releases it after the update.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

                // The BOM configurations held on the form are moved into the document before it is
                // checked, so the check sees them.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // The form is unfrozen and released here because the update is cancelled on
                    // this path.
                    temporaryForm.Freeze(false);
                    temporaryForm.ReleaseCOM();
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError",
                        temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError",
                    ex.Message));
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // Sets the Load user data source to "2". If Item throws because the form has no
                // such source yet, the catch adds Load as a short number of size 5 and then sets
                // it.
                try
                {
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "2";
                }
                catch
                {
                    var userDataSources = temporaryForm.DataSources.UserDataSources;
                    var dataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    dataSource.ValueEx = "2";
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and releases the form stored
                // there.
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseCOM();
            }

        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and the document stored here are used by the delete-after handler, which
            // unfreezes and releases the form. For that reason this method releases it only when
            // the delete is cancelled here.
            temporaryForm = businessObjectInfo.CurrentForm;
            // Records whether this handler cancelled the delete. The finally block uses it to
            // decide whether to release the form.
            bool cancelled = false;

            // The document is created outside the try so the field holds a document for the
            // after-handler even if loading it from the form throws.
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // When CanDelete returns false the delete is cancelled. The return still runs the
                // finally block, which unfreezes and releases the form.
                if (!temporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    return;
                }
                else
                {
                    try
                    {
                        // Any failure while clearing the BOM configurations is ignored, so it
                        // cannot stop a delete that CanDelete allowed.
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                cancelled = true;
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError",
                    ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                if (cancelled)
                {
                    temporaryForm.ReleaseCOM();
                }
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                // Releases the form stored by OnFormDataDeleteBefore, whether or not AfterDelete
                // throws.
                temporaryForm.Freeze(false);
                temporaryForm.ReleaseCOM();
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // A local document is used here instead of the field because no after-step follows
                // a load.
                ISubstitute substitute = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                (substitute as UIUDOBean).LoadFromForm(form);
                (substitute as UIUDOBean).LoadToFormAfterLoad(form);
                // The BOM configurations on the form are cleared after the loaded record has been
                // written back into it.
                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception ex)
            {
                // Because this runs after the load, the error is logged and shown rather than
                // cancelling the event.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.ReleaseCOM();
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type equals this string are handled; it is the same value
            // given to the EnableEvent attribute.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
            return result;
        }
    }
}
