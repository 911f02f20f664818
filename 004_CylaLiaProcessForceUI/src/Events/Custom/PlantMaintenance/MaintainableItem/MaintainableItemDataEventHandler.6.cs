/*
 * Handles data events (add, update, delete, load) for the maintainable item form in the SAP
 * Business One UI API. Each Before handler for add, update and delete creates a new maintainable
 * item document, freezes the form and copies the form's data into the document. The form and
 * document are kept in the inherited TemporaryForm and TemporaryUdo fields, so each After handler
 * relies on its matching Before handler having run first. After handlers unfreeze and release that
 * form. The load handler uses only local variables and leaves the shared fields untouched.
 */
using System;

using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Events.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;
using Application = CylaLia.Core.UI.Events.Custom.Application;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The form type here is the same string that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    internal class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        [ExtremeLog]
        public MaintainableItemDataEventHandler() { }

        [ExtremeLog]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Stored so OnFormDataAddAfter can reach the same form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is created on every Before event, replacing whatever the previous
            // event left in TemporaryUdo.
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MainItemMasterDataType);

            try
            {
                // On success the form stays frozen; OnFormDataAddAfter unfreezes it in its finally
                // block.
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                // ...) cancels the add and shows the exception message.
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [ExtremeLog]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Passes null rather than the document, unlike the update and load handlers.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception e)
            {
                // The add has already been processed, so errors here are only logged and shown;
                // nothing is cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);                
            }
            finally
            {
                // Runs whether or not the calls above threw, ending the freeze that
                // OnFormDataAddBefore started and releasing the shared form.
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [ExtremeLog]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Same preparation as OnFormDataAddBefore, except LoadToFormBeforeUpdate is called
            // instead of LoadToFormBeforeAdd.
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MainItemMasterDataType);

            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [ExtremeLog]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // The document is written back to the form first, so the access rules below work
                // from the updated values.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                // Each COM wrapper taken from the form is released in a finally block below.
                var ds = TemporaryForm.DataSources;
                var userDataSources = ds.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" user data source exists; the catch below then
                        // creates it. Either way its value ends up as "7".
                        var data = userDataSources.Item("Load");
                        try
                        {
                            data.ValueEx = "7";
                        }
                        finally
                        {
                            // Released even if setting the value throws.
                            Tools.Memory.ReleaseComObject(data);
                        }
                    }
                    catch
                    {
                        // Adds the missing source as a short number with length 7, then sets the
                        // same value as the branch above.
                        var data = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            data.ValueEx = "7";
                        }
                        finally
                        {
                            Tools.Memory.ReleaseComObject(data);
                        }
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition.
                    Tools.Memory.ReleaseComObject(userDataSources);
                    Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Ends the freeze started in OnFormDataUpdateBefore.
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [ExtremeLog]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.MainItemMasterDataType);

            // Set when the delete is refused. The form is released here only then; otherwise
            // OnFormDataDeleteAfter still needs it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the item's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry",TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the freeze ends here in every case; OnFormDataDeleteAfter
                // calls Freeze(false) again.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [ExtremeLog]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                // As after an add, null is passed instead of the document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [ExtremeLog]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Local form and document, so a load does not overwrite TemporaryForm or TemporaryUdo.
            var form = businessObjectInfo.CurrentForm;                
            IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", ObjectTypes.MainItemMasterDataType);

            try
            {
                form.Freeze(true);

                // Meter units are initialized before the form's data is read into the document.
                MaintainableItemForm.InitializeMeterUnits(form);
                (maintainableItem as UIUDOBean).LoadFromForm(form);
                // Item revisions are loaded only when an item code is set; an empty or null code
                // skips them.
                if (!string.IsNullOrEmpty(maintainableItem.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, maintainableItem.U_ItemCode);
                }
                (maintainableItem as UIUDOBean).LoadToFormAfterLoad(form);
                // A loaded record stays in view mode if it is in view mode; any other mode, for
                // example add or update, is switched to OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                { 
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, maintainableItem);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, maintainableItem);
            }
            catch (Exception e)
            {
                // Errors are shown, and the finally block still unfreezes and releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        [ExtremeLog]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type are handled; all others return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }        
    }
}
