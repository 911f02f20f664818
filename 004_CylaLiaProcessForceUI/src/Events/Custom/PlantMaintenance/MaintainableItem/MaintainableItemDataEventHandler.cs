/*
 * Handles SAP Business One form data events (add, update, delete and load) for the
 * "DORBEFEN_MainItem" form. Each before-handler stores the current form in TemporaryForm, creates
 * a maintainable item document through UdoFactoryClass, freezes the form and loads the form's data
 * into the document. The matching after-handler reuses those shared fields: it passes
 * ActionSuccess to the document, refreshes control access, then unfreezes the form and releases it
 * as a COM object. For add and update, the form stays frozen from the before-handler until the
 * after-handler runs. Load-after works on a local form and document instead.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [EnableEvent("DORBEFEN_MainItem")]
    internal partial class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base()
        { }

        /// <summary>
        /// When this succeeds, the form is left frozen and unreleased, because OnFormDataAddAfter
        /// still uses TemporaryForm and TemporaryUdo. LoadToFormBeforeAdd writes the document's
        /// values back to the form before the add continues.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        #region internaladdbefore
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.omtMaintainableItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);

            }
            catch (Exception exc)
            {
                // This path cleans up early because the add is cancelled. SetBubbleEvent(false,
                // message) stops the event and reports the exception text.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, exc.Message);
            }
        #endregion
        }
        /// <summary>
        /// Depends on OnFormDataAddBefore having set TemporaryUdo and TemporaryForm. ActionSuccess
        /// tells the document whether the add actually took effect.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        #region internaladdafter
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception exc)
            {
                // Errors are logged and shown instead of rethrown, so the finally block still ends
                // the freeze.
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, showToUser: true, exception: exc);
            }
            finally
            {
                // Ends the freeze started in add-before and releases the form, whether or not the
                // after-processing threw.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        #endregion
        }
        /// <summary>
        /// Follows the add path, but calls LoadToFormBeforeUpdate. On success the form again stays
        /// frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        #region internalupdatebefore
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.omtMaintainableItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

            }
            catch (Exception exc)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, exc.Message);
            }
        #endregion
        }
        /// <summary>
        /// After the update, the document is written back to the form. The meter matrix and
        /// assigned-object access are then recalculated from the updated document.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        #region internalupdateafter
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // This runs after LoadToForm, so the access rules see the reloaded values.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item("Load") throws when the form has no user data source with that ID.
                        // The catch then creates it as a short-number source and sets the same
                        // value.
                        var loadSource = userDataSources.Item("Load");
                        try
                        {
                            loadSource.ValueEx = "7";
                        }
                        finally
                        {
                            // The finally block frees the COM reference even if assigning ValueEx
                            // fails.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                        }
                    }
                    catch
                    {
                        // This branch runs on the first update of a form that lacks the "Load"
                        // source; later updates take the Item path.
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
                    // Releases the collections in reverse order of acquisition, after both the
                    // lookup and the fallback paths.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, showToUser: true, exception: exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        #endregion
        }
        /// <summary>
        /// Unlike add and update, this handler unfreezes the form in its own finally block. It
        /// releases the form only when the delete is cancelled, because delete-after still needs
        /// TemporaryForm.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        #region internaldeletebefore
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.omtMaintainableItem);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // If CanDelete returns false, the delete is blocked with a translated message that
                // includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception exc)
            {
                // An exception also counts as a cancellation, so the form is released here rather
                // than in delete-after.
                cancelled = true;
                SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        #endregion
        }
        /// <summary>
        /// Runs only when delete-before did not cancel, so TemporaryForm is still held and gets
        /// released here.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        #region internaldeleteafter
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, showToUser: true, exception: exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        #endregion
        }
        /// <summary>
        /// Uses a local form and document, so it never reads or overwrites TemporaryForm or
        /// TemporaryUdo.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        #region internalloadafter
            var form = businessObjectInfo.CurrentForm;
            IMaintainableItem temp_udo = UdoFactoryClass.CreateDocument("", ObjectTypes.omtMaintainableItem);
            try
            {
                form.Freeze(true);
                // Meter units are set up before the form is read into the document.
                MaintainableItemForm.InitializeMeterUnits(form);
                (temp_udo as UIUDOBean).LoadFromForm(form);
                // Item revisions are loaded only when the item code is neither null nor empty.
                if (!string.IsNullOrEmpty(temp_udo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, temp_udo.U_ItemCode);
                }
                (temp_udo as UIUDOBean).LoadToFormAfterLoad(form);

                // A form in view mode keeps that mode. Any other mode is set to OK mode after the
                // load.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, temp_udo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, temp_udo);
            }
            catch (Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, showToUser: true, exception: exc);
            }
            finally
            {
                // Always unfreezes and releases the local form reference, even when loading
                // failed.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        #endregion
        }
        /// <summary>
        /// Returns true only for FormTypeEx "DORBEFEN_MainItem", the same ID named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
        #region internalhandle
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        #endregion
        }
    }
}
