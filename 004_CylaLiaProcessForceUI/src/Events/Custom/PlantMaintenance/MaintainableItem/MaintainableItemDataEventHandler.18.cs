/*
 * Runs the Maintainable Item document logic around the add, update, delete and load data events of
 * forms of type "DORBEFEN_MainItem". Each handler creates a MaintainableItem document, loads the
 * form's values into it, and lets it adjust the form or check the action. The add, update and
 * delete "Before" handlers store the form and document in the TemporaryForm and TemporaryUdo
 * fields. The matching "After" handler reuses those fields, unfreezes the form and releases it, so
 * a Before call must come before its After call on the same instance. Errors in a Before handler
 * cancel the action through SetBubbleEvent, while errors in an After handler are only reported.
 */
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SBO = SAPbobsCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Transactions.Data;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.Core.UI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Application;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Blocks.Activities;
using CylaLia.ProcessForce.API.Blocks;
using CylaLia.ProcessForce.API.Documents.Tools;
using CylaLia.ProcessForce.API.Identifier;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database.Settings;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Common;
using CylaLia.Core.Support;
using CylaLia.Core.ImportExport;
using CylaLia.ProcessForce.API.Links;
using CylaLia.Core.DI.Attributes;
using CylaLia.ProcessForce.API.Repositories;
using CylaLia.ProcessForce.API.Core.Filters;
using CylaLia.ProcessForce.API.Overhauling;
using CylaLia.ProcessForce.API.Reporting;
using CylaLia.ProcessForce.API.Overhauling.LifeTime;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    internal partial class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {
        }
        /// <summary>
        /// On success the form is left frozen and kept in TemporaryForm. OnFormDataAddAfter later
        /// unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // A fresh document is created for each event, so nothing carries over from an earlier
            // add or update.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
            try
            {
                // Freezing comes first so that writing values back through LoadToFormBeforeAdd
                // does not redraw the form control by control.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // The add is cancelled here, so the form is unfrozen and released right away
                // instead of being left for the After handler.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        /// <summary>
        /// ActionSuccess is passed through so AfterAdd can tell whether the platform actually
        /// stored the record.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // Null is passed here rather than TemporaryUdo, unlike the update and load paths,
                // which pass the document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Running in finally means the form is unfrozen and released even when AfterAdd or
                // the access update throws.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// This follows the same pattern as OnFormDataAddBefore, except that LoadToFormBeforeUpdate
        /// is used to write values back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        /// <summary>
        /// After the update is committed, the document's values are reloaded into the form and
        /// control access is recomputed from the document.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);

                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);

                // Every COM object fetched below is released in the inner finally block.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no user data source named "Load" exists, and the catch
                        // block then creates it. This way the value 7 is set in either case.
                        var loadSource = userDataSources.Item("Load");
                        try
                        {
                            loadSource.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                        }
                    }
                    catch
                    {
                        // The new source is a short-number source created with a length of 7, and
                        // it is then given the same value as the existing-source branch.
                        var addedSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            addedSource.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(addedSource);
                        }
                    }
                }
                finally
                {
                    // The user data source collection is released before the DataSources object it
                    // came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// The cancelled flag decides ownership of the form. If the delete goes ahead, the form
        /// stays in TemporaryForm for OnFormDataDeleteAfter. If the delete is cancelled, the form
        /// is released here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                // CanDelete returning false blocks the delete, and the user sees a translated
                // message that includes the item's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    // Setting cancelled here makes the finally block release the form, since no
                    // delete will follow.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (System.Exception ex)
            {
                cancelled = true;
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here whether or not the delete
                // proceeds.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// This handler uses the TemporaryForm and TemporaryUdo fields that OnFormDataDeleteBefore
        /// stored when it let the delete through.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore, so this call only
                // repeats that before the form is released.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Local variables are used here instead of the shared fields, so a load does not disturb a
        /// pending add, update or delete.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IMaintainableItem udo;
            udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
            try
            {
                form.Freeze(true);
                // Meter units are initialized before LoadFromForm reads the form's values.
                MaintainableItemForm.InitializeMeterUnits(form);
                (udo as UIUDOBean).LoadFromForm(form);
                // Item revisions are loaded only when an item code is present. With an empty or
                // null U_ItemCode this step is skipped.
                if (!string.IsNullOrEmpty(udo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, udo.U_ItemCode);
                }
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode stays in view mode, and any other mode is set to OK mode
                // after loading.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, udo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, udo);

            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type is exactly "DORBEFEN_MainItem" are handled; any other
            // form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }

}
