/*
 * Loads maintainable item documents on form type DORBEFEN_MainItem and keeps them in step with the
 * form's add, update, delete and load events. Each Before handler stores the current form in
 * TemporaryForm and a newly created maintainable item document in TemporaryUdo, freezes the form
 * and copies the form's data into the document. The matching After handler reads those same two
 * fields: it passes ActionSuccess to the document, resets control access, then unfreezes and
 * releases the form. The Before and After calls of one operation must therefore run as a pair,
 * with no other operation in between. The load handler uses only local variables.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The same form type string is tested in HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {
        }

        /// <summary>
        /// Builds the document from the form and lets it write its pre-add values back to the form.
        /// On success the form stays frozen and held for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Any exception from CreateDocument is outside the inner try, so it reaches the outer
            // catch and is rethrown unchanged.
            try
            {
                this.TemporaryForm = businessObjectInfo.CurrentForm;

                // A new document is created for each operation, so values from an earlier add,
                // update or delete are not reused.
                this.TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintainableItem);

                try
                {
                    // On success the form is not unfrozen here; the finally block of
                    // OnFormDataAddAfter does that.
                    TemporaryForm.Freeze(true);

                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);

                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);

                }
                catch (Exception ex)
                {
                    // On failure the form is unfrozen and released at once, and SetBubbleEvent
                    // receives false and the exception message so the add does not go ahead.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    this.SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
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
                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    // After an add, null is passed instead of the document, unlike the update and
                    // load handlers.
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
                }
                catch (Exception ex)
                {
                    // Errors are shown to the user and not rethrown, so the finally block still
                    // unfreezes the form.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezes and releases the form taken in OnFormDataAddBefore, even when
                    // AfterAdd or the access update throws.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as OnFormDataAddBefore, except that the document writes its pre-update values
        /// to the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.TemporaryForm = businessObjectInfo.CurrentForm;

                this.TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintainableItem);

                try
                {
                    TemporaryForm.Freeze(true);

                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);

                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    // Passes false to SetBubbleEvent so the update is stopped, after the form has
                    // been unfrozen and released.
                    this.SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document and reloads the form from it. It then resets
        /// meter-matrix and assigned-object access using the document, and sets the user data
        /// source "Load" to 7.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                    var dataSources = TemporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        try
                        {
                            // If looking up "Load" throws, the catch adds a short-number source of
                            // size 7 and sets the same value, so "Load" ends up holding 7 in
                            // either case.
                            var loadDs = userDataSources.Item("Load");
                            try
                            {
                                loadDs.ValueEx = "7";
                            }
                            finally
                            {
                                // Each COM wrapper is released in its own finally, so it is
                                // released even if setting the value throws.
                                Memory.ReleaseComObject(loadDs);
                            }
                        }
                        catch
                        {
                            var loadDs = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 7);
                            try
                            {
                                loadDs.ValueEx = "7";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(loadDs);
                            }
                        }
                    }
                    finally
                    {
                        // Releases the collections fetched above before the outer finally releases
                        // the form.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false or loading throws. Otherwise the form
        /// reference is kept for OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.TemporaryForm = businessObjectInfo.CurrentForm;

                this.TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintainableItem);
                // Records whether the delete was stopped, which decides in the finally block
                // whether this method or OnFormDataDeleteAfter releases the form.
                bool cancelled = false;

                try
                {
                    TemporaryForm.Freeze(true);

                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

                    if (TemporaryUdo.CanDelete() == false)
                    {
                        cancelled = true;
                        // The item's Code is passed to the translated message so the user sees
                        // which entry cannot be deleted.
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", this.TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, delete-before unfreezes in every case; the form
                    // reference is kept for OnFormDataDeleteAfter to release, or released here
                    // when the delete is cancelled.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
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
                    (this.TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                    // As after an add, null is passed for the document.
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Releases the form kept by OnFormDataDeleteBefore. That method has already
                    // unfrozen it.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the other handlers, loading uses a local form and document and does not touch
        /// TemporaryForm or TemporaryUdo.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                IMaintainableItem item = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MaintainableItem);

                try
                {
                    form.Freeze(true);

                    // Meter units are set up on the form before LoadFromForm reads it.
                    MaintainableItemForm.InitializeMeterUnits(form);
                    item.LoadFromForm(form);

                    // Item revisions are loaded only when the item code is neither null nor empty.
                    if (!string.IsNullOrEmpty(item.U_ItemCode))
                        MaintainableItemUITools.LoadItemRevisions(form, item.U_ItemCode);

                    item.LoadToFormAfterLoad(form);

                    // Any mode other than view becomes OK mode, so the freshly loaded record is
                    // shown as unchanged.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, item);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, item);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler accepts only events whose form type matches exactly, case included.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }
}
