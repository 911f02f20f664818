/*
 * Handles data events of the "DORBEFEN_MainItem" form by moving form data into a maintainable item
 * document built by UdoFactoryClass. Before add, update and delete, the handler loads the form
 * into the document and lets it adjust or check the form. After the action, it passes the success
 * flag back to the same document and resets control access. Each Before handler stores the form
 * and document in TemporaryForm and TemporaryUdo, and the matching After handler reads them, so
 * After depends on Before for the same action having run first. Load uses its own locals.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;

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

            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Pf_MaintainableItem);

            try
            {
                // The freeze is not undone when this try succeeds; OnFormDataAddAfter unfreezes
                // and releases the form.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released here, because SetBubbleEvent(false,
                // message) stops the add with the exception text.
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                // After an add, null is passed in place of the document, unlike the update and
                // load handlers.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This finally runs whether AfterAdd succeeds or throws, so the freeze set in
                // OnFormDataAddBefore is always undone and the stored form released.
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Pf_MaintainableItem);

            try
            {
                // As with add, a successful try leaves the form frozen until
                // OnFormDataUpdateAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After an update, the document is written back to the form first, so both access
                // settings are computed from the updated document.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item("Load") throws when the form has no user data source of that name. The
                    // catch below then creates it, so either path ends with "Load" set to "7".
                    var load = userDataSources.Item("Load");
                    try
                    {
                        load.ValueEx = "7";
                    }
                    finally
                    {
                        load.ReleaseComObject();
                    }

                }
                catch
                {
                    // The added source is a short number with length 7, and its value is then set
                    // the same way as in the try.
                    var load = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                    try
                    {
                        load.ValueEx = "7";
                    }
                    finally
                    {
                        load.ReleaseComObject();
                    }
                }
                finally
                {
                    // The collections are released after the inner try and catch, so they are
                    // released whether "Load" was found or added.
                    userDataSources.ReleaseComObject();
                    dataSources.ReleaseComObject();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Pf_MaintainableItem);
            // Tracks whether the delete is stopped, so the finally block knows whether to release
            // the form now or leave it for OnFormDataDeleteAfter.
            bool cancelled = false;

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A document that refuses deletion stops the event with a translated message that
                // includes its Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, delete unfreezes here in every case; the form is
                // released here when the delete is cancelled, otherwise only after the delete.
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    TemporaryForm.ReleaseComObject();
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                // As after an add, control access is reset with no document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                TemporaryForm.ReleaseComObject();
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load keeps its form and document in locals and leaves TemporaryForm and TemporaryUdo
            // untouched, so it unfreezes and releases its own form in its finally block.
            var form = businessObjectInfo.CurrentForm;
            IMaintainableItem temporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Pf_MaintainableItem);

            try
            {
                form.Freeze(true);

                // Meter units are set up before the form is read into the document.
                MaintainableItemForm.InitializeMeterUnits(form);

                (temporaryUdo as UIUDOBean).LoadFromForm(form);
                // Item revisions are loaded only when the document has a non-empty item code.
                if (!string.IsNullOrEmpty(temporaryUdo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, temporaryUdo.U_ItemCode);
                }
                (temporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view mode is forced to OK mode after loading, and view mode
                // is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, temporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, temporaryUdo);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        [LogOutput(Options = LogOptionsSet.ExtremeConfiguration)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the "DORBEFEN_MainItem" form type are handled; this returns false
            // for every other form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }
}
