/*
 * Handles the data events of the substitute form. Before each add, update or delete, it loads the
 * form into a new substitute document and lets that document check the form. If the check fails or
 * throws, the action is cancelled with a translated message. After the action, the success flag
 * goes back to the same document. The document is kept in the shared field temporaryUdo, and for
 * update and delete the form is kept in temporaryForm, so each after handler relies on the
 * matching before handler having run first. The COM form object is released either by the handler
 * that took it or by the matching after handler.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while it is read, loads its fields into a new document and asks that
        /// document to prepare the form for adding. A false result or any exception cancels the add
        /// through SetBubbleEvent, with either the document's error or the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Stored in the shared field so that OnFormDataAddAfter reports the outcome to
                // this same document.
                temporaryUdo = UdoFactoryClass.CreateDocument("",ObjectTypes.CustomObjectCode_Substitutes);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
            }
            catch (Exception e)
            {  
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
            }
            finally
            {
                // Runs on success, rejection and exception alike, so the form never stays frozen
                // and its COM reference is released here. The add-after handler takes the form
                // again from its own event argument.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// Errors from AfterAdd are only registered and shown on the status bar. Unlike the before
        /// handlers, this handler never calls SetBubbleEvent.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Tools.StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
            }

            // Kept in its own try so that a failure in AfterAdd does not skip clearing ItemName.
            // Any error while clearing is ignored.
            try
            {
                form.DataSources.UserDataSources.Item("ItemName").ValueEx = "";
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(form);
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field rather than released here when the update goes
                // ahead, because OnFormDataUpdateAfter unfreezes and releases it.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CustomObjectCode_Substitutes);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // Must follow LoadFromForm, because it works on the document that call has just
                // filled. It runs before LoadToFormBeforeUpdate checks that document.
                Data.SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm,temporaryUdo);
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // On a rejected update, the form is unfrozen and released here instead of
                    // being left for the after handler.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (Exception e)
            {
                // Repeats the cleanup of the rejected branch: unfreeze, register the error, cancel
                // with the exception message and release.
                temporaryForm.Freeze(false);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);

                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
            
        }

        /// <summary>
        /// Works on the document and form stored by OnFormDataUpdateBefore: it passes the success
        /// flag to AfterUpdate and then writes the document back into the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                try
                {

                    // Sets the Load user data source to 2. If Item throws, for example when the
                    // source does not exist yet, the catch adds it as a short number of size 5
                    // with the same value, so Load holds 2 either way.
                    temporaryForm.DataSources.UserDataSources.Item("Load").ValueEx = "2";
                }
                catch
                {
                    temporaryForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5).ValueEx = "2";
                }
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                // Ends the freeze and the form reference that OnFormDataUpdateBefore started.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }

        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CustomObjectCode_Substitutes);
            // Starts as true, so an exception or a CanDelete refusal leaves the delete counted as
            // cancelled and the form released in finally. Only the path that allows the delete
            // sets it to false.
            bool cancelled = true;
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);

                // The check uses only the document loaded from the form. A refusal cancels the
                // delete with a fixed translated message that carries no error detail.
                if (!temporaryUdo.CanDelete())
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                else
                {
                    cancelled = false;
                    try
                    {
                        // Errors while clearing BOM configurations are ignored, so they cannot
                        // cancel a delete that CanDelete has already allowed.
                        Data.SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
            }
            finally
            {
                // The form is unfrozen but kept for OnFormDataDeleteAfter, which releases it,
                // unless the delete is cancelled here.
                temporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(temporaryForm);
            }

        }

        /// <summary>
        /// Reports the outcome to the document made by OnFormDataDeleteBefore, then unfreezes and
        /// releases the form that handler kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }

        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // A local document is enough here, since no later handler reads it. It is filled
                // from the form, writes its post-load values back, and then the BOM configurations
                // are cleared. Errors are registered and displayed but cancel nothing.
                ISubstitute udo = UdoFactoryClass.CreateDocument("", ObjectTypes.CustomObjectCode_Substitutes);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                Data.SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Plain string equality, so only a form type that matches exactly, including case, is
            // handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
