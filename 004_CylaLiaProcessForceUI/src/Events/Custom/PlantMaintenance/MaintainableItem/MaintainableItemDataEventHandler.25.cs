/*
 * Handles the add, update, delete and load data events of the maintainable item form by copying
 * the form's values into a maintainable item document from UdoFactoryClass and back. Each Before
 * handler stores the form and a new document in TemporaryForm and TemporaryUdo, freezes the form
 * and fills the document. The matching After handler reads those same fields, passes the action's
 * success flag to the document, refreshes control access, then unfreezes and releases the form. A
 * Before handler must therefore run before its After handler on the same instance. Load uses only
 * local variables and stands alone.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.AbstractFormUDO;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// HandleEvent compares against the same form type string, so a change here must be made there
    /// too.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are kept in fields because OnFormDataAddAfter needs them; on
            // success the form stays frozen and unreleased until that handler ends.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.oMainItem);
            try
            {
                
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released at once, and the add is blocked
                // through SetBubbleEvent(false) with the exception text.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Passes null rather than the document, unlike the update and load paths.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not AfterAdd threw, ending the freeze begun in
                // OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same pattern as the add path: OnFormDataUpdateAfter reads these fields, ends the
            // freeze and releases the form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("",ObjectTypes.oMainItem);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // Both access rules get the updated document after LoadToForm has written it back
                // to the form.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item is expected to throw when the Load user data source is missing; the
                    // bare catch handles any failure here by adding the source as a short number,
                    // and either branch sets its value to 7.
                    try
                    {
                        var loadDataSource = userDataSources.Item("Load");
                        try
                        {
                            loadDataSource.ValueEx = "7";
                        }
                        finally
                        {
                            // Each COM wrapper obtained in this block is released in a finally,
                            // innermost first, so an exception cannot leave it held.
                            Memory.ReleaseComObject(loadDataSource);
                        }
                    }
                    catch
                    {
                        var loadDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            loadDataSource.ValueEx = "7";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadDataSource);
                        }
                    }
                }
                finally
                {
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("",ObjectTypes.oMainItem);
            // Decides who releases the form: this handler when the delete is refused, otherwise
            // OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A false CanDelete blocks the delete with a translated message that includes the
                // entry's Code.
                if( !TemporaryUdo.CanDelete() )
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
                
                // Unlike add and update, the freeze always ends here; the form reference is kept
                // for the After handler unless cancelled.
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
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);


            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Repeats the unfreeze already done in the delete Before handler; the release here
                // is the one that handler skipped when the delete went ahead.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Works on locals rather than the shared fields and releases the form itself in
            // finally.
            var Form = businessObjectInfo.CurrentForm;
            IMaintainableItem udo = UdoFactoryClass.CreateDocument("",ObjectTypes.oMainItem);
            try
            {
                
                Form.Freeze(true);
                // Meter units are initialised on the form before LoadFromForm reads it into the
                // document.
                MaintainableItemForm.InitializeMeterUnits(Form);
                (udo as UIUDOBean).LoadFromForm(Form);
                // Revisions are looked up only for a non-empty item code; a null or empty code
                // skips the lookup.
                if( !(string.IsNullOrEmpty(udo.U_ItemCode)) )
            {
                    MaintainableItemUITools.LoadItemRevisions(Form, udo.U_ItemCode);
                }
                (udo as UIUDOBean).LoadToFormAfterLoad(Form);
                // A loaded record is put in OK mode, but a form already in view mode keeps that
                // mode.
                if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(Form, udo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(Form, udo);

            }
            catch (Exception ex)
            {
                // As in the other After handlers, errors are logged and shown but do not veto
                // anything, because the data action has already run.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_MainItem are handled.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem");
        }
        
    }
}
