/*
 * Handles the data events of one form type by pairing each Before handler for add, update and
 * delete with its After handler through the shared TemporaryForm and TemporaryUdo. A Before
 * handler stores the event's form, creates a new maintainable item through the factory, freezes
 * the form and loads the item from it. The matching After handler passes the action's success flag
 * to the item's after-hook, sets control access, then unfreezes and releases the stored form. When
 * a Before step fails, the event is cancelled with the error message. The load handler works on a
 * local item and a local form reference instead of the shared pair.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Models;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UserFields;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.General;
using CylaLia.ProcessForce.API.Core.ObjectFactories;
using CylaLia.ProcessForce.API.Core.UDO;
using CylaLia.ProcessForce.API.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.PackageUpdateManagement;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.PackageUpdateManagement;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbobsCOM;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemDataEventHandler :  ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base()
        {
        }
                        
        /// <summary>
        /// On success the form is left frozen and unreleased on purpose, because OnFormDataAddAfter
        /// unfreezes and releases it. Only the failure path releases it here.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMaintainableItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        /// <summary>
        /// Relies on TemporaryForm and TemporaryUdo having been set by OnFormDataAddBefore. Errors
        /// are shown to the user instead of cancelling, and the finally block always ends the
        /// freeze started before the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Passes null instead of the item, unlike the update and load handlers.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Follows the same contract as the add pair: the form stays frozen and held until
        /// OnFormDataUpdateAfter finishes.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMaintainableItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        /// <summary>
        /// Writes the item back to the form after AfterUpdate, so the form shows the state the item
        /// holds after saving. Control access is then recalculated from that item.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);

                // Makes sure a user data source named Load holds 7, whether or not the form
                // already has one.
                var ds = TemporaryForm.DataSources;
                var uds = ds.UserDataSources;
                try
                {
                    // Item throwing is treated as the source being absent. Any exception from it,
                    // not only a missing name, leads to the Add branch.
                    var loadDs = uds.Item("Load");
                    try
                    {
                        loadDs.ValueEx = "7";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDs);
                    }
                }
                catch
                {
                    // Creates the source with length 7 and then sets its value, so both branches
                    // end with the same value.
                    var loadDs = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                    try
                    {
                        loadDs.ValueEx = "7";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(loadDs);
                    }
                }
                finally
                {
                    // Runs on either branch, so the data source collections obtained above are
                    // released even when setting the value fails.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// The form is unfrozen on every path, but it is released only when the delete is
        /// cancelled. When the delete goes ahead, OnFormDataDeleteAfter still needs TemporaryForm
        /// and releases it there.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMaintainableItem);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A refused delete cancels the event with a translated message that includes the
                // item's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                }

            }
            catch (Exception ex)
            {
                // Marks the event as cancelled so the finally block releases the form. Without
                // this flag the form would stay held with no After call to release it.
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Runs only after OnFormDataDeleteBefore let the delete proceed, reusing the item and form
        /// stored there.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Uses a local item, so a load does not overwrite the pair held between a Before and After
        /// handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.ptMaintainableItem);
            try
            {
                form.Freeze(true);
                // Meter units are initialised before the item is read from the form and written
                // back to it.
                MaintainableItemForm.InitializeMeterUnits(form);
                (maintainableItem as UIUDOBean).LoadFromForm(form);
                // Item revisions are loaded only when the item code is not null or empty.
                if (!String.IsNullOrEmpty(maintainableItem.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, maintainableItem.U_ItemCode);
                }
                (maintainableItem as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view is reset to OK, so a freshly loaded record shows as
                // unchanged. For example, a form in update mode becomes OK, while view mode stays
                // view.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, maintainableItem);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, maintainableItem);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }
        /// <summary>
        /// Only forms whose type string equals the one in the EnableEvent attribute reach the
        /// handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }


    }
}
