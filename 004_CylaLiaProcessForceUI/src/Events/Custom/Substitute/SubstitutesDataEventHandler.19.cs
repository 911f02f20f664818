/*
 * Handles the add, update, delete and load data events of the substitute form by building a
 * substitute document from the form's current values and letting it check and adjust them. Each
 * "before" handler creates that document in the shared temporaryUdo field and cancels the action
 * with SetBubbleEvent(false, message) when a check fails, and the matching "after" handler reports
 * the outcome to the same document. Update and delete also keep the form in the shared
 * temporaryForm field, so a "before" call must come ahead of its own "after" call. Add and load
 * take the form afresh from the event and release it in the same method.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while the document reads it and writes values
                // back. The finally block always unfreezes it.
                form.Freeze(true);
                // The new document is kept in temporaryUdo because OnFormDataAddAfter calls
                // AfterAdd on this same instance.
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoSubstitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);

                // LoadToFormBeforeAdd returns false when the document rejects the entry. Its
                // ErrorDescription is then put into the translated "SubstituteAddError" message
                // that cancels the add.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and also cancels the add, so a half-loaded document
                // never reaches the database.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
            }
            finally
            {
                form.Freeze(false);
                // Only the wrapper taken from businessObjectInfo is released here. The after
                // handler takes the form again from its own event.
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // This inner try keeps a failure in AfterAdd from stopping the ItemName reset
                // below. The failure is shown on the status bar rather than cancelling anything,
                // because the add has already run.
                try
                {
                    (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
                }

                // Any failure while looking up or clearing ItemName is swallowed, so a missing
                // data source does not raise an error.
                try
                {
                    DataSources dataSources = form.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource userDataSource = userDataSources.Item("ItemName");

                    try
                    {
                        // Clearing ItemName after the add leaves that field blank for the next
                        // entry.
                        userDataSource.ValueEx = "";
                    }
                    finally
                    {
                        // The COM wrappers are released in the reverse order of how they were
                        // obtained, whether or not the assignment succeeded.
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form stays in temporaryForm and stays frozen after this method succeeds.
                // OnFormDataUpdateAfter unfreezes and releases it.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoSubstitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);

                // The BOM configurations on the form are moved into the document before
                // validation, so LoadToFormBeforeUpdate checks them too.
                Data.SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // On rejection the form is unfrozen and released here, because the after
                    // handler may not run.
                    temporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                temporaryForm.Freeze(false);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This uses the temporaryUdo and the still-frozen temporaryForm left by
            // OnFormDataUpdateBefore.
            try
            {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);

                try
                {
                    DataSources dataSources = temporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource userDataSource = userDataSources.Item("Load");

                    try
                    {
                        // The "Load" user data source is set to "2" after the document has written
                        // its values back to the form.
                        userDataSource.ValueEx = "2";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    // If "Load" could not be found or set, it is added as a short-number source of
                    // size 5 and then given the same value "2". An update therefore still sets it
                    // even when the source is missing.
                    DataSources l_dataSources = temporaryForm.DataSources;
                    UserDataSources l_userDataSources = l_dataSources.UserDataSources;

                    try
                    {
                        UserDataSource l_userDataSource = l_userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);

                        try
                        {
                            l_userDataSource.ValueEx = "2";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(l_userDataSource);
                        }
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(l_userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(l_dataSources);
                    }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // The frozen form from the before step is unfrozen and released here, whether the
                // update succeeded or failed.
                temporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoSubstitute);
            // Records whether the delete was refused, and so decides whether the finally block
            // releases temporaryForm.
            bool deleteRefused = false;

            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);

                // When CanDelete returns false, the delete is cancelled with a translated message
                // and no BOM configurations are cleared.
                if (!temporaryUdo.CanDelete())
                {
                    deleteRefused = true;
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // A failure while clearing BOM configurations is ignored so that it does
                        // not block a delete already allowed by CanDelete.
                        Data.SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                // The form is unfrozen here, and released only when the record refuses the delete.
                // Otherwise OnFormDataDeleteAfter releases temporaryForm.
                temporaryForm.Freeze(false);
                if (deleteRefused)
                {
                    Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
        }

        /// <summary>
        /// This depends on temporaryUdo and temporaryForm having been set by OnFormDataDeleteBefore
        /// for the same delete.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                // Unfreezing a second time is harmless and ensures the form is never left frozen
                // before it is released.
                temporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // A local instance is used here, so loading a record never changes the
                // temporaryUdo shared by the other handlers.
                ISubstitute substitute = (ISubstitute)API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.udoSubstitute);
                (substitute as UIUDOBean).LoadFromForm(form);
                (substitute as UIUDOBean).LoadToFormAfterLoad(form);

                // Clearing BOM configurations after every load means each loaded record starts
                // without configurations left from an earlier record.
                Data.SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception ex)
            {
                // Unlike the before handlers, a load cannot be cancelled here, so the error is
                // logged and shown to the user.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events whose form type is DORBEFEN_Substitute reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The string comparison is exact and case-sensitive.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute");
        }
    }
}
