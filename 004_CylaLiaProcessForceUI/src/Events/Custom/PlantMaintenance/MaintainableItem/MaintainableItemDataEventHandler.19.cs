/*
 * Keeps a maintainable-item form and its document object in step around add, update, delete and
 * load data events. Each before-handler stores the event's form in TemporaryForm, builds a new
 * document into TemporaryUdo, freezes the form and copies its fields into the document. The
 * matching after-handler then passes ActionSuccess to that same document, resets control access,
 * unfreezes the form and releases it. The before and after handlers of one action therefore run as
 * a pair, and nothing else may overwrite the two shared fields between them. Load uses local
 * variables instead and finishes in a single call.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    using PostSharp.Patterns.Diagnostics;
    using System;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;

    /// <summary>
    /// Tied to the DORBEFEN_MainItem event key; HandleEvent narrows it further to forms of that
    /// exact type.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    internal class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Standard code - do not change

            // Kept in a field so OnFormDataAddAfter can unfreeze and release this same form.
            TemporaryForm = businessObjectInfo.CurrentForm;

            // Created before the try block, so a failure here is not caught by it, and the form
            // has not been frozen yet.
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MainItem);
            try
            {
                // On success the form is left frozen; OnFormDataAddAfter unfreezes it in its
                // finally block.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                // Turns bubbling off with the exception text, after the form has already been
                // unfrozen and released.
                this.SetBubbleEvent(false, ex.Message);
            }

            #endregion Standard code - do not change
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Standard code - do not change

            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                // Passes a null document here, whereas the update path passes TemporaryUdo.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm,null);

            }
            catch (Exception ex)
            {
                // The error is registered and shown rather than rethrown, so the finally block
                // still unfreezes and releases the form.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

            #endregion Standard code - do not change
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Standard code - do not change

            // Overwrites the field that the previous action's after-handler used.
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MainItem);
            try
            {
                // As with add, a successful call leaves the form frozen until
                // OnFormDataUpdateAfter.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                this.SetBubbleEvent(false, ex.Message);
            }

            #endregion Standard code - do not change
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Standard code - do not change

            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);

                // Each COM object is kept in its own variable so the finally block below can
                // release it.
                var ds = TemporaryForm.DataSources;
                var userDataSources = ds.UserDataSources;
                try
                {
                    // Item throws when no user data source named Load exists yet; the catch block
                    // then creates it.
                    var load = userDataSources.Item("Load");
                    try
                    {
                        // Both branches leave Load holding 7.
                        load.ValueEx = "7";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // Added as a short number with length 7, then set to 7 in the same way as the
                    // existing-source branch.
                    var load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 7);
                    try
                    {
                        load.ValueEx = "7";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // Runs whichever branch was taken, releasing the collection before its parent
                    // DataSources.
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

            #endregion Standard code - do not change
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Standard code - do not change

            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MainItem);
            // Records whether the delete was refused, because the finally block releases the form
            // only in that case.
            bool cancelled = false;
            try
            {
                // Read without the second argument that the add and update paths pass.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);
                // CanDelete decides on the document just loaded from the form. A refusal cancels
                // the delete with a translated message that includes the item's Code.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                // An exception also counts as a cancellation, so the form is released below.
                this.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the delete before-handler always unfreezes. The form is
                // released only when the delete is cancelled, because the after-handler uses it.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

            #endregion Standard code - do not change
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Standard code - do not change

            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                // As after add, access is reset with a null document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // Together with the unreleased form from the before-handler, this ends the form's
                // use for a delete that went ahead.
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

            #endregion Standard code - do not change
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Standard code - do not change

            // Locals are used instead of the shared fields because this event has no
            // before-handler counterpart here.
            var form = businessObjectInfo.CurrentForm;

            IMaintainableItem udo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_MainItem);
            try
            {
                form.Freeze(true);
                // Meter units are initialised before the form's data is copied into the document.
                MaintainableItemForm.InitializeMeterUnits(form);
                ((UIUDOBean)udo).LoadFromForm(form);
                // Revisions are loaded only for a non-empty item code; a null or empty U_ItemCode
                // skips them.
                if(!string.IsNullOrEmpty(udo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form,udo.U_ItemCode);
                }
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);

                // Any mode other than view becomes OK mode; for example, a form in add mode ends
                // in OK mode, while view mode stays unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                // Access is set after the mode change, using the document loaded above.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, udo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, udo);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The load path releases its own form in every case, because no after-handler
                // follows it.
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }

            #endregion Standard code - do not change
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only data events from forms whose FormTypeEx is exactly "DORBEFEN_MainItem" are handled
            // here; every other form type passes through untouched.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }
}
