/*
 * Handles the add, update, delete and load data events of the DORBEFEN_Substitute form by building
 * a substitute document from the form through the factory and letting that document validate the
 * form and write values back into it. On add and update, the "before" handlers cancel the event
 * with a translated message when that check fails or throws. The "after" handlers run the
 * document's follow-up logic on the same instance, held in the shared temporaryUdo field, so each
 * before call must come before its matching after call. Update and delete also keep the form in
 * temporaryForm between the two calls and release it in the after handler, or at once if the
 * action is cancelled.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Translations;
    using CylaLia.Core.Exceptions;
    using API.Documents.Inventory.Substitute;
    using CylaLia.ProcessForce.API.Core.Factory;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;

    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Loads the form into a fresh document and asks it to check and fill the form before the
        /// add. A false result from that check cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
            form.Freeze(true);
            // The new document is stored in the shared field so that OnFormDataAddAfter calls
            // AfterAdd on this same instance.
            temporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OSTT);

            (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(form, true);

            if (!(temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
            {
                // The message includes the document's ErrorDescription, so the user sees why the
                // add was refused.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
            }
            }
            catch (System.Exception ex)
            {
                // Any exception is logged and also cancels the add, so a half-checked record is
                // never saved.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
            }
            finally
            {
                // The add path unfreezes and releases the form here in every case; the add-after
                // handler reads businessObjectInfo.CurrentForm again rather than reusing this
                // reference.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterAdd, so the document also learns when the add failed.
        /// Errors go to the status bar, because this handler does not call SetBubbleEvent.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    (temporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
                catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
                }
                // Clears the ItemName user data source after an add. Any failure is swallowed so
                // it cannot affect the add that has already completed.
                try
                {
                    DataSource ds = form.DataSources;
                    UserDataSources userDataSources = ds.UserDataSources;
                    UserDataSource item = userDataSources.Item("ItemName");
                    try
                    {
                        item.ValueEx = "";
                    }
                    finally
                    {
                        // COM objects are released in reverse order of acquisition: item, then
                        // collection, then DataSources.
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch { }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// On success the form stays frozen and held in temporaryForm. OnFormDataUpdateAfter
        /// unfreezes and releases it. It is only released here when the update is cancelled or
        /// throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OSTT);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);
                // Runs after LoadFromForm and before the update check, so the BOM configurations
                // are in the loaded document when LoadToFormBeforeUpdate validates it.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                if (!(temporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Finishes the update on the document saved by the before handler, reloads the form from
        /// that document, and sets the "Load" user data source to "2".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as API.Core.UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    DataSource ds = temporaryForm.DataSources;
                    UserDataSources userDataSources = ds.UserDataSources;
                    // If reading "Load" throws, the catch below adds it as a short number of size
                    // 5 and then sets the same value.
                    UserDataSource item = userDataSources.Item("Load");
                    try
                    {
                        item.ValueEx = "2";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch
                {
                    DataSource ds = temporaryForm.DataSources;
                    UserDataSources userDataSources = ds.UserDataSources;
                    try
                    {
                        UserDataSource item = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            item.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(item);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataUpdateBefore and drops the form reference
                // kept between the two calls.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Refuses the delete when CanDelete is false or when loading throws. Otherwise it clears
        /// BOM configurations and keeps the form in temporaryForm for OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OSTT);
            bool cancelled = false;
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as API.Core.UIUDOBean).LoadFromForm(temporaryForm);
                if (!temporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // A failure while clearing BOM configurations is ignored so that it does
                        // not block an allowed delete.
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                cancelled = true;
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                // The form is released only when the delete is cancelled. Otherwise
                // OnFormDataDeleteAfter still needs it and releases it there.
                if (cancelled)
                {
                    Memory.ReleaseComObject(temporaryForm);
                }
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterDelete on the document created in OnFormDataDeleteBefore,
        /// then unfreezes and releases the form kept from that call.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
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
                // This document is local and not stored in temporaryUdo, so loading does not
                // disturb a pending add, update or delete pair.
                ISubstitute substitue = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OSTT);
             (substitue as API.Core.UIUDOBean).LoadFromForm(form);
             (substitue as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
             
            // Clear BOM configuration after load
                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (System.Exception ex)
            {
                // Load errors are logged and shown but cannot stop the load, since this runs after
                // it.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms of type DORBEFEN_Substitute are handled here. All other form types are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The == operator compares the strings exactly and case-sensitively, so a form type
            // differing only in case is not handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
