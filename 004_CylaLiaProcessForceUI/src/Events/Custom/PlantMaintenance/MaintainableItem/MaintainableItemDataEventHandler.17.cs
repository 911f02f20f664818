/*
 * Keeps the maintainable item user object in step with its form through add, update, delete and
 * load. Each Before handler stores the current form and a new maintainable item document in the
 * shared TemporaryForm and TemporaryUdo fields. It then freezes the form and copies the form's
 * data into that document. The matching After handler reads those same fields, so a Before call
 * must precede its After call. The After handler reports the outcome to the document, resets
 * control access, unfreezes the form and releases it. Load events use only local variables and do
 * not touch the shared fields.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Documents.ProcessOrder;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {

        }

        /// <summary>
        /// Prepares the add. On success the form stays frozen and held in TemporaryForm, and
        /// OnFormDataAddAfter later unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These fields carry state to OnFormDataAddAfter, which has no other way to reach
                // the document built here.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                try
                {
                    // The freeze covers the whole add, from this point until the After handler's
                    // finally block.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure the add is cancelled with the error text, so this handler must
                    // undo its own freeze and release the form here.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after the add whether or not it succeeded, and passes ActionSuccess so the document
        /// can react to the outcome.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // No document is passed here, unlike after an update or a load.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception error)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
            finally
            {
                // Always ends the freeze started in OnFormDataAddBefore, even if the calls above
                // threw.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, but calls the update-specific form preparation instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);

                }
            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// After the update, the form is refilled from the document and control access is
        /// recomputed from it, so the controls match the saved data.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                // The collection objects are held in locals so they can be released as COM objects
                // in the finally block below.
                DataSource dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" source exists yet, and the catch below then
                        // creates it. In both cases the source ends up holding "7".
                        UserDataSource loadSource = userDataSources.Item("Load");
                        try
                        {
                            loadSource.ValueEx = "7";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                        }
                    }
                    catch
                    {
                        // The source is created as a short number with the same value, so later
                        // updates take the Item path.
                        UserDataSource loadSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            loadSource.ValueEx = "7";
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                        }
                    }
                }
                finally
                {
                    // Releases the collections in the reverse order of how they were obtained.
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception error)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Cancels the delete when the document refuses it or loading throws. The flag decides who
        /// releases the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);

                // When this stays false, the form is kept in TemporaryForm for
                // OnFormDataDeleteAfter, which releases it.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);


                    // The refusal message is translated and includes the entry's Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                        cancelled = true;
                    }

                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // The form is unfrozen in every case, but released here only when the delete
                    // will not go ahead, because no After handler would then release it.
                    if (cancelled)
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            catch (Exception error)
            {
                throw;
            }
        }


        /// <summary>
        /// Reports the delete outcome to the document and resets control access with no document.
        /// It then unfreezes and releases the form kept by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);

            }
            catch (Exception error)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Sets up the form after a record is loaded, using a local form and document rather than
        /// the shared fields.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is released in the finally block below, so it must not be used after
                // this handler returns.
                Form form = businessObjectInfo.CurrentForm;
                IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                try
                {
                    form.Freeze(true);
                    // Meter units are set up before LoadFromForm reads the form.
                    MaintainableItemForm.InitializeMeterUnits(form);
                    (maintainableItem as UIUDOBean).LoadFromForm(form);
                    // Item revisions are loaded only when the record has an item code. An empty or
                    // null code skips them.
                    if (!string.IsNullOrEmpty(maintainableItem.U_ItemCode))
                    {
                        MaintainableItemUITools.LoadItemRevisions(form, maintainableItem.U_ItemCode);
                    }
                    (maintainableItem as UIUDOBean).LoadToFormAfterLoad(form);

                    // Filling the form can change its mode. Setting OK mode leaves the freshly
                    // loaded record unchanged, while view mode is kept as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, maintainableItem);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, maintainableItem);
                }
                catch (Exception ex)
                {
                    // Load errors are shown to the user and not rethrown, so the load itself still
                    // completes.
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Validating if Form type is same as extension this event
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_MainItem form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }
}
