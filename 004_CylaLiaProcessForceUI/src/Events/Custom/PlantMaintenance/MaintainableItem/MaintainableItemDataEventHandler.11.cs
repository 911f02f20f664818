/*
 * Handles SAP Business One data events for forms of type DORBEFEN_MainItem, keeping a maintainable
 * item object in step with the form around add, update, delete and load. Each Before handler
 * stores the current form and a newly created item in the shared TemporaryForm and TemporaryUdo
 * fields, freezes the form and fills the item from it. The matching After handler reuses those
 * fields, passes the action's success flag to the item and resets control access, then unfreezes
 * and releases the form. The Before handler must therefore run first for the same form. A failure
 * in a Before handler cancels the action through SetBubbleEvent, while After handlers log and
 * display errors instead.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    internal partial class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base() { }
      
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields because OnFormDataAddAfter reads both; the form stays frozen from
                // here until that handler's finally block.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new item object of the maintainable item type, filled from the form below
                // rather than read from the database.
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes._Maintainable_Item);
                try
                {
                    // Freezing stops redraws while the item reads the form and writes its pre-add
                    // values back into it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, isFromUpdateDataMethod: true);                    
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    // On failure the freeze is undone and the form released here, then the add is
                    // cancelled with ex.Message.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (System.Exception ex)
            {
                // Errors outside the inner block, such as from the factory call, are rethrown
                // unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    // Passes null instead of TemporaryUdo, unlike the update and load handlers.
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
                }
                catch (System.Exception ex)
                {
                    // Errors after the add are registered and displayed, not rethrown, because the
                    // add itself has already finished.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Always ends the freeze begun in OnFormDataAddBefore and releases the form
                    // obtained there.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same pattern as OnFormDataAddBefore; OnFormDataUpdateAfter depends on these two
                // fields.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes._Maintainable_Item);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, isFromUpdateDataMethod: true);                    
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);                    
                }
                catch (System.Exception ex)
                {
                    // A failure cancels the update with ex.Message after the form is unfrozen and
                    // released.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    // After the saved item is pushed back into the form, meter matrix entry-type
                    // access and assigned-object controls are refreshed from its values.
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                    var dataSources = TemporaryForm.DataSources;
                    var udsload = dataSources.UserDataSources;
                    // Sets the Load user data source to "7"; if Item fails, as when the source
                    // does not exist, the catch adds it instead.
                    try
                    {
                        var item = udsload.Item("Load");
                        try
                        {
                            item.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        }
                    }
                    catch
                    {
                        // Creates the source as a short number of size 7 and then gives it the
                        // same value "7" as the Item path.
                        var add = udsload.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            add.ValueEx = "7";                           
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(add);
                        }
                    }
                    finally
                    {
                        // The collections are released whether the source was found or added.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udsload);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Ends the freeze begun in OnFormDataUpdateBefore, even when the steps above
                    // failed.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes._Maintainable_Item);
                // Decides whether the form is released here; if the delete goes ahead,
                // OnFormDataDeleteAfter still needs TemporaryForm and releases it.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // The item decides whether deletion is allowed; a refusal cancels the delete
                    // with a translated message that includes the item's Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code)) ;
                    }
                }
                catch (System.Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike add and update, the freeze always ends here, so the form is not
                    // frozen while the delete runs.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (System.Exception ex)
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
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                    // As after add, control access is reset with null rather than the item.
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form was already unfrozen in OnFormDataDeleteBefore; this releases the
                    // form kept from there.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses locals instead of the shared fields, since the whole load is handled within
                // this method.
                Form form = businessObjectInfo.CurrentForm;
                IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes._Maintainable_Item);
                try
                {
                    form.Freeze(true);
                    // Meter units are initialized before the item reads the form.
                    MaintainableItemForm.InitializeMeterUnits(form);
                    (maintainableItem as UIUDOBean).LoadFromForm(form);                    
                    // Item revisions are loaded only when the item has an item code; a null or
                    // empty code skips them.
                    if(!string.IsNullOrEmpty(maintainableItem.U_ItemCode))
                    {
                        MaintainableItemUITools.LoadItemRevisions(form, maintainableItem.U_ItemCode);
                    }
                    (maintainableItem as UIUDOBean).LoadToFormAfterLoad(form);
                    // After values are written back, the form is set to OK mode so the loaded
                    // record shows as unchanged; view mode is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, maintainableItem);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, maintainableItem);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // Released in every case, since no later handler uses this form reference.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Only events whose FormTypeEx is exactly DORBEFEN_MainItem are handled, the same
                // form type named in the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

    }
}
