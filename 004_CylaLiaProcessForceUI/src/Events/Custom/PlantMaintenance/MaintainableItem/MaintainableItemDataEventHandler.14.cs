/*
 * Runs the maintainable item form's data events, pairing each add, update and delete Before
 * handler with its After handler through the shared TemporaryForm and TemporaryUdo fields. Each
 * Before handler captures the current form, creates a new maintainable item document from the
 * factory, freezes the form and reads its values into the document; on an exception it cancels the
 * action with SetBubbleEvent. The matching After handler passes the action's success to that same
 * document, resets control access through MaintainableItemUITools, then unfreezes and releases the
 * form. Load works on local variables instead, and HandleEvent limits every handler to a single
 * form type.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Application;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.DocNumber;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    partial class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are fields rather than locals because OnFormDataAddAfter reads the same form
            // and document, so it depends on this Before call having run for the same add.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MaintainableItem);

            try
            {
                // When loading succeeds the form stays frozen for the whole add, and only
                // OnFormDataAddAfter unfreezes it.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the add is cancelled and no After event may follow, so the form is
                // unfrozen and released here instead.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                // Passing false with the exception message cancels the add and shows the message
                // to the user.
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Unlike update and load, this passes null instead of the document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                // An error here is only registered and displayed, and the finally block below
                // still runs.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The finally block lifts the freeze set in OnFormDataAddBefore and releases the
                // form's COM reference, even when AfterAdd throws.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Same capture as for add: OnFormDataUpdateAfter relies on these fields holding this
            // update's form and document.
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MaintainableItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // The document has just been written back into the form by LoadToForm, so the
                // meter matrix and assigned-object controls are set from the updated state.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);

                // DataSources and UserDataSources are separate COM objects, so each is held in a
                // variable and released in the inner finally.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no user data source named "Load" exists, and the catch
                        // then adds it. On a form's first update Add creates the source; on later
                        // updates Item finds it. Either way its value ends up as "7".
                        var source = userDataSources.Item("Load");
                        try
                        {
                            source.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(source);
                        }
                    }
                    catch
                    {
                        var source = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            source.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(source);
                        }
                    }
                }
                finally
                {
                    // Released in the reverse order from the one in which they were obtained.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
            
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MaintainableItem);
            // This flag records whether the delete was stopped, by CanDelete or by an exception,
            // so the finally block knows whether to release the form now.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // The check runs on the document just read from the form. When it refuses, the
                // translated message is formatted with that document's Code.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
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
                // Unlike add and update, delete unfreezes in Before. The form is released here only
                // when the delete is cancelled, because OnFormDataDeleteAfter still uses TemporaryForm.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                // The form was already unfrozen in OnFormDataDeleteBefore, so the Freeze(false)
                // below only repeats it before the release.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Locals are used here instead of the shared fields, so a load never replaces the form
            // or document held between a Before handler and its After handler.
            var temporaryForm = businessObjectInfo.CurrentForm;
            IMaintainableItem temporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MaintainableItem);

            try
            {
                temporaryForm.Freeze(true);
                // Meter units are initialised before the form is read into the document.
                MaintainableItemForm.InitializeMeterUnits(temporaryForm);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                // Revisions are loaded only when there is an item code; a null or empty code skips
                // this step.
                if (!string.IsNullOrEmpty(temporaryUdo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(temporaryForm, temporaryUdo.U_ItemCode);
                }
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(temporaryForm);
                
                // Every mode except view is forced to OK mode. For example, a form in find or
                // update mode ends in OK mode, while a view-mode form stays in view mode.
                if (temporaryForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    temporaryForm.Mode = BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(temporaryForm, temporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(temporaryForm, temporaryUdo);
            }
            catch (Exception ex)
            { 
                // A load error is only reported and displayed, and the form is still unfrozen and
                // released below.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);              
            }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match on the same form type named in the
            // EnableEvent attribute; events from any other form type return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }
}
