/*
 * Runs the add, update, delete and load data events of the DORBEFEN_Substitute form through a
 * substitute UDO built from the form. Each Before handler fills a fresh UDO from the form and lets
 * it validate or prepare the form. On failure it cancels the action with a translated message
 * through SetBubbleEvent. The matching After handler passes ActionSuccess to the UDO's After
 * method. The temporaryUdo field carries the UDO from each Before handler to its After handler,
 * and temporaryForm does the same for the form in update and delete, so each After handler relies
 * on its Before handler having run for the same action.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{

    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds the UDO with an empty key, fills it from the form, then calls
        /// LoadToFormBeforeAdd. The form is unfrozen and released here in every case, but the UDO
        /// stays in temporaryUdo for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Overwrites any UDO left in temporaryUdo by an earlier event, so the After
                // handler sees only the one built here.
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doSubstitute);
                ((UIUDOBean)temporaryUdo).LoadFromForm(form, true);

                // A false result cancels the add and passes the UDO's ErrorDescription into the
                // SubstituteAddError text.
                if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Any exception is registered and also cancels the add, using the exception
                // message instead of ErrorDescription.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
            }
            finally
            {
                form.Freeze(false);
                // Only this handler's reference is released; OnFormDataAddAfter reads CurrentForm
                // again rather than reusing it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// Calls AfterAdd whether or not the add succeeded, passing the outcome as a flag, and then
        /// empties the ItemName user data source.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ((UIUDOBean)temporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
            }
            // A separate try, so ItemName is still cleared when AfterAdd throws; any failure while
            // clearing, such as a missing ItemName source, is ignored silently.
            try
            {
                var ds = form.DataSources;
                var dsUser = ds.UserDataSources;
                var item = dsUser.Item("ItemName");
                try
                {
                    item.ValueEx = string.Empty;
                }
                finally
                {
                    // The three COM objects are released in reverse order of acquisition.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUser);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch
            {
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add, a successful check leaves the form frozen and held in temporaryForm until
        /// OnFormDataUpdateAfter. Only a failed check or an exception unfreezes and releases it
        /// here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // Stored in a field because the After handler has no other reference to this form,
                // and that handler releases it and lifts the freeze unless the update is cancelled here.
                temporaryForm = form;
                temporaryForm.Freeze(true);
                temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doSubstitute);
                ((UIUDOBean)temporaryUdo).LoadFromForm(form, true);

                // Hands the form's BOM configurations to temporaryUdo before
                // LoadToFormBeforeUpdate runs on it.
                SubstituteDataManager.DropBomConfigurationsToUdo(form, temporaryUdo);
                if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(form))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                // If the exception is thrown before temporaryForm is assigned, these calls
                // act on the form left by an earlier event.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }

        /// <summary>
        /// Calls AfterUpdate with the outcome, reloads the form from the UDO, and sets the "Load"
        /// user data source to "2". The finally ends the freeze begun in OnFormDataUpdateBefore and
        /// releases the stored form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                ((UIUDOBean)temporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)temporaryUdo).LoadToForm(temporaryForm);
                try
                {
                    var ds = temporaryForm.DataSources;
                    var dsUser = ds.UserDataSources;
                    // Kept null until Item succeeds, so the finally releases only an item that was
                    // actually fetched.
                    UserDataSource item = null;
                    try
                    {
                        item = dsUser.Item("Load");
                        item.ValueEx = "2";
                    }
                    finally
                    {
                        if (item != null)
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUser);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
                catch
                {
                    // Reached when reading or setting "Load" throws, for example when the form has
                    // no such source. The source is added as a short number of size 5 and then
                    // set; a failure here goes to the outer catch.
                    var ds = temporaryForm.DataSources;
                    var dsUser = ds.UserDataSources;
                    try
                    {
                        var item = ((IUserDataSources)dsUser).Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            item.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUser);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                // Runs even if AfterUpdate or LoadToForm threw, so the form never stays frozen
                // after an update that passed its Before check.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Cancels the delete with SubstituteCannotDeleteThisEntry when CanDelete is false.
        /// Otherwise it clears the BOM configurations on the form. The cancelled flag decides
        /// whether the form is released here or kept for OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.doSubstitute);
            bool cancelled = false;

            try
            {
                temporaryForm.Freeze(true);
                ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm);
                if (!temporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // Any failure while clearing is swallowed, so it never blocks a delete
                        // that CanDelete allowed.
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (System.Exception ex)
            {
                // An exception counts as a cancel, so the finally also releases the form.
                cancelled = true;
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                // The form is unfrozen here; temporaryForm is released here when the delete is
                // cancelled, otherwise by OnFormDataDeleteAfter.
                temporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Passes the delete outcome to AfterDelete, then unfreezes and releases the form stored by
        /// OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)temporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Works on a local substitute rather than temporaryUdo, so loading a record leaves the
        /// fields used by a pending add, update or delete untouched. Errors are registered and
        /// shown to the user; the bubble state is not changed.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ISubstitute substitute = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.doSubstitute);

                ((UIUDOBean)(substitute as UIUDOBean)).LoadFromForm(form);
                ((UIUDOBean)(substitute as UIUDOBean)).LoadToFormAfterLoad(form);

                // Runs after the form has been refreshed from the substitute. Unlike in delete, a
                // failure here is not ignored; it reaches the catch and is displayed.
                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Substitute reach the handlers here; the match is exact and
            // case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
