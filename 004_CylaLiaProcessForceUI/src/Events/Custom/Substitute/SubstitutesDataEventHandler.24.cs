/*
 * Handles the data events of forms whose type is "DORBEFEN_Substitute" by building a poSubstitute
 * document object, filling it from the form and letting it check or act before and after add,
 * update, delete and load. Each Before handler stores its object in temporaryUdo, and the matching
 * After handler calls AfterAdd, AfterUpdate or AfterDelete on it with the action's success flag,
 * so a Before call must come first. Update and delete also keep the form in temporaryForm, which
 * their After handlers unfreeze and release. A failed check or an exception in a Before handler
 * cancels the action through SetBubbleEvent(false, ...) with a translated message.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Loads a new substitute object from the form and asks it to prepare the form before the
        /// add. A false result cancels the add and shows the object's ErrorDescription. The object
        /// stays in temporaryUdo for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Paired with Freeze(false) in finally, so the form is unfrozen on every path,
                // including a cancelled add or an exception.
                form.Freeze(true);
                temporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.poSubstitute);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteAddError", ex.Message));
            }
            finally
            {
                form.Freeze(false);
                // The form is released at the end of the Before stage; OnFormDataAddAfter reads it
                // again from its own event info.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the object stored by OnFormDataAddBefore, then clears the
        /// "ItemName" user data source. The two steps sit in separate try blocks, so an error in
        /// AfterAdd does not stop the field from being cleared.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message);
            }

            // Any error while clearing "ItemName", for example when that data source is missing,
            // is ignored. The form is still released in finally.
            try
            {
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var userDataSource = userDataSources.Item("ItemName");
                try
                {
                    userDataSource.ValueEx = "";
                }
                finally
                {
                    // Releases in the reverse order of retrieval: the item, then the collection,
                    // then DataSources.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch
            { }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Freezes the form and loads a new substitute object from it. It then copies the BOM
        /// configurations on the form into that object and asks the object to prepare the form
        /// before the update. If this succeeds, the form stays frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form goes into a field, not a local, because OnFormDataUpdateAfter unfreezes
                // and releases this same form; it is released here only when the update is blocked.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.poSubstitute);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);
                // Runs after LoadFromForm and before the check, so LoadToFormBeforeUpdate sees an
                // object that already holds the BOM configurations.
                Data.SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                if (!(temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    // When the update is blocked, the After handler is not reached to unfreeze the
                    // form, so it is unfrozen here. The form is released here in that case.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the update, so the form is unfrozen and released here,
                // as in the blocked case.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message));
            }
        }

        /// <summary>
        /// Calls AfterUpdate with ActionSuccess, reloads the form from the object and sets the
        /// "Load" user data source to "2". The form kept by OnFormDataUpdateBefore is unfrozen and
        /// released in finally on every path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    // If reading "Load" fails, for example because the source has not been added
                    // to this form yet, the catch adds it as a short number of size 5 and sets the
                    // same value. The first update on a form creates the source, and later updates
                    // reuse it.
                    var userDataSource = userDataSources.Item("Load");
                    try
                    {
                        userDataSource.ValueEx = "2";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        // The added data source is released on its own. The collection and
                        // DataSources are released in the outer finally.
                        var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "2";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Stores the form and a new substitute object in the fields before the try, then freezes
        /// the form and loads the object from it. If CanDelete is false, the delete is cancelled
        /// with a message. Otherwise the BOM configurations on the form are cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.poSubstitute);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(temporaryForm);
                if (!temporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // Any error while clearing is ignored, so it cannot cancel a delete that
                        // CanDelete allowed.
                        Data.SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message));
            }
            finally
            {
                // Unlike the update path, the form is only unfrozen here and is not released.
                // OnFormDataDeleteAfter releases temporaryForm.
                temporaryForm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes ActionSuccess to AfterDelete on the object stored by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message);
            }
            finally
            {
                // Freeze(false) here repeats the unfreeze already done in OnFormDataDeleteBefore.
                // The release matches the form kept there.
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Uses a local substitute object that reads the loaded record from the form and writes
        /// back its after-load state. It then clears the BOM configurations on the form. The
        /// handler touches neither field, so it does not depend on another handler having run.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                CylaLia.ProcessForce.API.Documents.Inventory.Substitute.ISubstitute udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.poSubstitute);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                Data.SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (System.Exception ex)
            {
                // Errors are registered and shown to the user, and the load is not cancelled.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Handles only forms whose FormTypeEx equals "DORBEFEN_Substitute", the same string as in
        /// the EnableEvent attribute. The comparison is exact and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
            return result;
        }
    }
}
