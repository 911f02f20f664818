/*
 * Handles the SAP Business One UI data events (add, update, delete and load) of forms whose
 * FormTypeEx is "DORBEFEN_Substitute", and routes each one through a Substitute document object
 * created by UdoFactoryClass. Each before-event freezes the form and copies the form into the
 * object with LoadFromForm. The object then validates or prepares the form, and if it refuses or
 * throws, the event is cancelled with SetBubbleEvent and a translated message. Each after-event
 * passes businessObjectInfo.ActionSuccess to the object's matching After method. Update and delete
 * keep the form and the object in the shared fields temporaryForm and temporaryUdo between their
 * before and after events, so each pair relies on running in order, while add keeps only the
 * object and load uses a local one.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
    using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
    using System;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Translations;

    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a fresh object from the form and asks it to prepare the form for adding; the
        /// object goes into temporaryUdo because OnFormDataAddAfter calls AfterAdd on it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);

                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result cancels the add and puts the object's own ErrorDescription into
                // the translated "SubstituteAddError" message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception is registered and also cancels the add, so a failure during
                // preparation does not let the record through.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
            }
            finally
            {
                // The form is unfrozen and released on every path, since add-after reads the form
                // again from businessObjectInfo rather than from a field.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Errors here reach only the status bar and do not cancel anything, unlike the
                // before-event, which uses SetBubbleEvent.
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
                }
                // Clears the "ItemName" user data source after each add attempt; any failure here,
                // such as the form lacking that source, is ignored.
                try
                {
                    DataSource source;
                    source = form.DataSources;
                    UserDataSources sources;
                    sources = source.UserDataSources;
                    UserDataSource sourceItemName;
                    sourceItemName = sources.Item("ItemName");
                    try
                    {
                        sourceItemName.ValueEx = "";
                    }
                    finally
                    {
                        // Released in reverse order of acquisition, innermost item first.
                        Memory.ReleaseComObject(sourceItemName);
                        Memory.ReleaseComObject(sources);
                        Memory.ReleaseComObject(source);
                    }
                }
                catch
                {
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Form and object are kept in fields because the matching update-after event must
                // reuse this same form and object; the form is released there, or here when the
                // update is cancelled.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

                // BOM configurations are moved from the form into the object before
                // LoadToFormBeforeUpdate runs, so that check sees them along with the rest of the
                // loaded data.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                // On refusal the update is cancelled with the object's ErrorDescription inside the
                // translated "SubstituteUpdateError" message.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    Memory.ReleaseComObject(temporaryForm);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }

        /// <summary>
        /// Reuses the object and form kept by OnFormDataUpdateBefore, reloads the object's data
        /// into that form, and unfreezes and releases the form in finally.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                // Sets the "Load" user data source to "2". Item throws when the form has no such
                // source, so the catch block adds it as a short number of length 5 and sets the
                // same value, and both paths leave "Load" equal to "2".
                try
                {
                    DataSource source;
                    source = temporaryForm.DataSources;
                    UserDataSources sources;
                    sources = source.UserDataSources;
                    UserDataSource sourceLoad = null;
                    try
                    {
                        sourceLoad = sources.Item("Load");
                        sourceLoad.ValueEx = "2";
                    }
                    finally
                    {
                        if (sourceLoad != null)
                            Memory.ReleaseComObject(sourceLoad);
                        Memory.ReleaseComObject(sources);
                        Memory.ReleaseComObject(source);
                    }
                }
                catch
                {
                    DataSource source;
                    source = temporaryForm.DataSources;
                    UserDataSources sources;
                    sources = source.UserDataSources;
                    try
                    {
                        var sourceLoad = sources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            sourceLoad.ValueEx = "2";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(sourceLoad);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(sources);
                        Memory.ReleaseComObject(source);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure after the update is only registered and shown on the status bar, and
                // the finally block still unfreezes and releases the form.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// The created object is kept for delete-after. The form is unfrozen here and is
        /// released after the delete, or here when the entry cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
            // Only a refused delete sets this flag. If an exception occurs instead, the flag stays
            // false and the form is kept for OnFormDataDeleteAfter.
            bool cannotDelete = false;
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // CanDelete decides based on the object loaded from the form, and a false result
                // cancels the delete with a translated message that takes no argument.
                if (!temporaryUdo.CanDelete())
                {
                    cannotDelete = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // BOM configurations are cleared only when the delete may go ahead, and
                        // errors while clearing are ignored so they do not cancel it.
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                // A refused delete releases the form here. Otherwise the form stays in
                // temporaryForm for OnFormDataDeleteAfter, which releases it.
                if (cannotDelete)
                    Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Calls AfterDelete on the object created in delete-before, passing the delete's outcome,
        /// and any error is only registered and shown on the status bar.
        /// </summary>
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
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Uses a local object rather than temporaryUdo, so loading a record leaves the shared
        /// fields of an update or delete pair untouched. Data flows from form to object with
        /// LoadFromForm, back to the form with LoadToFormAfterLoad, and then the form's BOM
        /// configurations are cleared.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ISubstitute udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Substitute);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception ex)
            {
                // Errors are registered and displayed at once, and nothing is cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only for forms of type "DORBEFEN_Substitute", so this handler declines
        /// every other form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
