/*
 * Handles the SAP Business One form data events (add, update, delete and load) for forms of type
 * "DORBEFEN_MainItem". Each Before handler stores the current form and a newly created
 * maintainable item document in the shared TemporaryForm and TemporaryUdo members, freezes the
 * form and loads the document from it. The matching After handler reuses those same members,
 * reports the outcome to the document, adjusts control access, then unfreezes and releases the
 * form. A Before call must therefore run before its After call for the same action. Load keeps its
 * own local objects instead. Errors in Before cancel the action through SetBubbleEvent, while
 * errors in After are registered and displayed.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.Translations;
using Microsoft.CSharp.RuntimeBinder;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
  
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A fresh document replaces whatever an earlier action left in TemporaryUdo, and
            // OnFormDataAddAfter works on this same instance.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);

            try
            {
                // The form stays frozen through the add itself; on success it is unfrozen only in
                // the After handler's finally block.
                TemporaryForm.Freeze(true);                
                ((this.TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true));
                ((this.TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm));
            }
            catch (Exception ex)
            {
                 TemporaryForm.Freeze(false);
                 Memory.ReleaseComObject(TemporaryForm);
               // Passing false cancels the add and carries the exception text, so no After call
               // will follow to unfreeze or release the form, which is why that happens just
               // above.
               base.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (this.TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Unlike the update and load paths, null is passed here instead of the document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                 CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form reference taken in the Before handler is released here, or in the Before
                // handler when the add is cancelled, so it must not be used after this handler returns.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);

            try
            {
                TemporaryForm.Freeze(true);
                ((this.TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true));
                ((this.TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm));
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                base.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (this.TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (this.TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                // The document was loaded back into the form just above, so control access is
                // computed from the saved values.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                DataSource dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no user data source named "Load", and the
                        // catch below then creates it.
                        UserDataSource dataSource = userDataSources.Item("Load");
                        try
                        {
                            // Each UserDataSource wrapper is released in its own finally so it is
                            // freed even if setting the value throws.
                            dataSource.ValueEx = 7.ToString();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                    catch
                    {
                        // The data source is created as a short number with size 7 and then given
                        // the same value as in the try branch, so both branches leave "Load"
                        // holding "7".
                        UserDataSource dataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            dataSource.ValueEx = 7.ToString();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                finally
                {
                    // The collection is released before the DataSources object it was taken from.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                 CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This flag records whether the delete was stopped here, because only then is the form
            // reference released in this handler instead of in OnFormDataDeleteAfter.
            bool cancelled = false;
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);

            try
            {
                TemporaryForm.Freeze(true);
                ((this.TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm));

                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the document's Code.
                if (!((API.Core.IUDOBean)this.TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                }

            }
            catch (Exception ex)
            {
                cancelled = true;
                base.SetBubbleEvent(false, ex.Message);
             
            }
            finally
            {
                // Unlike add and update, the form is unfrozen in the Before handler; the form
                // reference itself is released in the After handler unless the delete is cancelled.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);

            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);

            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Freeze(false) runs again here although the Before handler has already unfrozen
                // the form.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = (businessObjectInfo.CurrentForm);
            // A local document is used rather than TemporaryUdo, so a load does not overwrite
            // state shared between a Before and After pair.
            IMaintainableItem ctrlMaintItem = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MaintainableItem);
            try
            {
                form.Freeze(true);
                // Meter units are set up before the form is read into the document.
                MaintainableItemForm.InitializeMeterUnits(form);
                (ctrlMaintItem as API.Core.UIUDOBean).LoadFromForm(form);
                // Item revisions are loaded only when the document has a non-empty item code.
                if(!string.IsNullOrEmpty(ctrlMaintItem.U_ItemCode))
                { 
                   MaintainableItemUITools.LoadItemRevisions(form, ctrlMaintItem.U_ItemCode);
                }

                (ctrlMaintItem as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // After values are written into the form, the mode is reset to OK mode; a form in
                // view mode is left as it is.
                if(form.Mode!=BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, ctrlMaintItem);
                 MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, ctrlMaintItem);

               
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form taken from the event info is released at the end of this handler,
                // because no later handler uses it.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The handler accepts an event only when its form type string matches "DORBEFEN_MainItem"
        /// exactly, using a case-sensitive comparison.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }

    }
}
