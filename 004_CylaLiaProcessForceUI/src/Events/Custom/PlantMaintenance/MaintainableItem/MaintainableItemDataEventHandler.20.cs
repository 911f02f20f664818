/*
 * Keeps a maintainable-item form and its business object in step around add, update, delete and
 * load. Each Before handler stores the current form and a fresh maintainable-item UDO in the
 * shared TemporaryForm and TemporaryUdo, freezes the form and lets the UDO read and prepare the
 * form data. The matching After handler then reports the outcome to that same UDO, refreshes
 * control access, unfreezes the form and releases it. So every After handler depends on its Before
 * handler having run first for the same action. Load is handled alone, with local variables.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// Subscribes to data events for this form type; HandleEvent applies the same form-type test to
    /// each event.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    internal class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new UDO is created for each action, so no state from an earlier add carries over.
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.udoMaintainableItem);
            try
            {
                // On success the form stays frozen; OnFormDataAddAfter unfreezes and releases it.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                // Cancels the add and shows the message; the After event does not follow a
                // cancelled action, so the form is unfrozen and released here.
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Relies on TemporaryForm and TemporaryUdo set by OnFormDataAddBefore; ActionSuccess tells
        /// the UDO whether the add actually went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception e)
            {
                // Errors here are logged and shown but cannot cancel anything, because the add has
                // already happened.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs whether or not the after-add work failed, so the freeze from the Before
                // handler is always undone.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same pattern as the add path, but the UDO prepares the form for an update instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.udoMaintainableItem);

            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                // Cleans up here on failure, because the update is cancelled and its After handler
                // will not release the form.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                // Control access is recomputed from the updated UDO after LoadToForm has written
                // its values back to the form.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var UserDataSources =  dataSources.UserDataSources;
                try {
                    // Sets the "Load" user data source to 7; if looking it up throws, the catch
                    // adds the source and then sets the value.
                    var udc = UserDataSources.Item("Load");
                    try {
                        udc.ValueEx = "7";
                    }finally{
                        Memory.ReleaseComObject(udc);
                    }
                }
                catch
                {
                    // The source is created as a short number of size 7 before its value is set.
                    var udc = UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,7);
                    try {
                        udc.ValueEx = "7";
                    }finally{
                        Memory.ReleaseComObject(udc);
                    }
                }finally{
                    // The COM wrappers for the collection and the data sources are released in
                    // every case, including when the source had to be added.
                    Memory.ReleaseComObject(UserDataSources);
                    Memory.ReleaseComObject(dataSources);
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.udoMaintainableItem);

            // Tracks whether the delete was stopped, which decides who releases the form.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // A UDO that refuses deletion cancels the event with a translated message that
                // includes its Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry",
                            TemporaryUdo.Code));
                }
            }
            catch (Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfrozen in every case, because unlike add and update the After handler does not
                // expect a frozen form.
                TemporaryForm.Freeze(false);
                // The form is released only on cancellation; otherwise OnFormDataDeleteAfter still
                // needs TemporaryForm and releases it there.
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Uses the UDO loaded in OnFormDataDeleteBefore and passes it the delete result.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Local variables are used here, so loading never overwrites the shared fields the
            // other Before/After pairs depend on.
            Form form = businessObjectInfo.CurrentForm;
            IMaintainableItem udo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.udoMaintainableItem);

            try
            {
                form.Freeze(true);
                // Meter units are set up before the UDO reads the form.
                MaintainableItemForm.InitializeMeterUnits(form);
                ((UIUDOBean)udo).LoadFromForm(form);
                // Item revisions are loaded only when the record has an item code; an empty or
                // null code skips them.
                if (!string.IsNullOrEmpty(udo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, udo.U_ItemCode);
                }

                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                // Forms in view mode keep that mode; any other mode is reset to OK, so the freshly
                // loaded record does not count as changed.
                if(form.Mode != BoFormMode.fm_VIEW_MODE)form.Mode = BoFormMode.fm_OK_MODE;
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, udo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, udo);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx matches this string exactly are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }
}
