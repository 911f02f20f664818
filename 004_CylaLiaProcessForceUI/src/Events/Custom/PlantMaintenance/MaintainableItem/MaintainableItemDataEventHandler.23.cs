/*
 * Handles the form data events of the DORBEFEN_MainItem object. Each Before handler for add,
 * update and delete stores the current form and a new document in the shared TemporaryForm and
 * TemporaryUdo fields, freezes the form and fills the document from it. The matching After handler
 * reads those same fields to finish the action, reset control access, unfreeze the form and
 * release it. A failing Before handler unfreezes, releases and cancels the event with the error
 * text, so the field pairing holds only when each After follows its own successful Before. Load is
 * handled on its own with a local form and document, and HandleEvent decides which forms reach any
 * handler.
 */
#pragma warning disable 1591
#pragma warning disable 162
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in shared fields because OnFormDataAddAfter reads the same form and document;
            // on success the form stays frozen until that handler unfreezes it.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MainItem);
            try
            {
                // The document is filled from the form and then written back to it before the add
                // goes ahead.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex1)
            {
                // On failure the form is unfrozen and released at once, and the add is stopped
                // with the exception message.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                base.SetBubbleEvent(false, ex1.Message);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try 
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Passes null for the document, unlike the update and load paths, which pass the
                // loaded document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex) 
            {
                // Errors are shown rather than rethrown, so the finally block still unfreezes and
                // releases the form frozen in OnFormDataAddBefore.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally 
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same setup as the add path; OnFormDataUpdateAfter depends on these two fields.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MainItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex1)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                base.SetBubbleEvent(false, ex1.Message);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // The document is written back to the form before both access helpers run, so the
                // helpers work on the refreshed form.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

                // Sets the user data source Load to 7. Item is tried first; if it throws for any
                // reason, the source is treated as missing and added with that value. Each wrapper
                // is released in its own branch, then the collections are released.
                try
                {
                    try
                    {
                        var uds = userDataSources.Item("Load");
                        try
                        {
                            uds.ValueEx = "7";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds);
                        }
                    }
                    catch
                    {
                        var uds = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            uds.ValueEx = "7";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Finishes what OnFormDataUpdateBefore began: the form frozen there is unfrozen
                // and released here.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MainItem);
            // Records whether the delete was stopped, either by CanDelete or by an exception, so
            // the finally block knows whether to release the form itself.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // LoadFromForm is called without the second argument here, unlike add and update.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    // The document's Code is passed into the translated message shown when the
                    // entry cannot be deleted.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally 
            {
                // Unlike add and update, this always unfreezes, even on success. The form is
                // released here when the delete is cancelled, else in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }

        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                // Like the add path, access is reset with a null document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore; this call and the
                // release complete the cleanup that handler left for a delete that went ahead.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Uses locals instead of the shared fields, since no Before handler in this class
            // pairs with load.
            IMaintainableItem udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MainItem);

            try
            {
                form.Freeze(true);
                // Meter units are set up before the document is read from the form.
                MaintainableItemForm.InitializeMeterUnits(form);
                (udo as UIUDOBean).LoadFromForm(form);
                // Item revisions are loaded only when an item code is set; a null or empty code
                // skips this step.
                if (!string.IsNullOrEmpty(udo.U_ItemCode)) 
                {
                    MaintainableItemUITools.LoadItemRevisions(form, udo.U_ItemCode);
                }        
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view, such as add or update, becomes OK mode after loading;
                // view mode is kept as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }                    
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, udo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, udo);
            }
            catch (Exception ex) 
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // Released in finally, so the form is unfrozen and freed whether loading succeeds
                // or fails.
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
           // Only forms of type DORBEFEN_MainItem reach the handlers below. Other forms sharing the
           // object type are ignored.
           bool ret = businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
           return ret;
        }

    }
}
#pragma warning restore 1591
#pragma warning restore 162
