/*
 * Handles the add, update, delete and load data events of one form type by moving field values
 * between the open form and a maintainable item document. Each add, update and delete Before
 * handler stores the current form and a new document in the shared TemporaryForm and TemporaryUdo
 * fields, freezes the form and loads the document from it. The matching After handler reads those
 * same fields, finishes the operation with the save result and refreshes control access. It then
 * unfreezes and releases the form. Load is handled in one step with local variables.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    using CylaLia.Core.DI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core.Factory.Documents;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
    using CylaLia.ProcessForce.API.Core;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// The same form type string is compared in HandleEvent at the end of the class.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base() { }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These fields carry state into OnFormDataAddAfter, which uses them without setting
            // them, so this handler must run first.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MMaintainableItem);
            try
            {
                // On success the form stays frozen here; OnFormDataAddAfter unfreezes it in its
                // finally block.
                TemporaryForm.Freeze(true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)this.TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)this.TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception e)
            {
                // On failure this handler unfreezes and releases the form itself, then cancels the
                // add and shows the exception message through SetBubbleEvent(false, ...).
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                // A null document is passed here and after delete, while the update path passes
                // the loaded document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (System.Exception e)
            {
                // Errors are registered and displayed rather than rethrown, so the finally block
                // still unfreezes and releases the form.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }


        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same setup as the add path; OnFormDataUpdateAfter depends on these two fields.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MMaintainableItem);
            try
            {
                // Unfrozen by OnFormDataUpdateAfter on success, or by the catch below on failure.
                TemporaryForm.Freeze(true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)this.TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)this.TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception e)
            {
                // Cancels the update with the exception message after giving up the form.
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                // These run after LoadToForm so control access matches the values just written
                // back to the form.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                // Kept in locals so both COM objects can be released in the finally block at the
                // end of this step.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // If looking up the user data source named "Load" throws, the catch creates
                    // it. Either way it ends up holding "7".
                    var load = userDataSources.Item("Load");
                    try
                    {
                        load.ValueEx = "7";
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // Added as a short number with length 7, then given the same value as in the
                    // lookup branch.
                    var load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 7);
                    try
                    {
                        load.ValueEx = "7";
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition, after the "Load" object itself.
                    Tools.Memory.ReleaseComObject(userDataSources);
                    Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }


        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MMaintainableItem);
            // Set only when this handler stops the delete. Only then is the form released here;
            // otherwise OnFormDataDeleteAfter still needs it and releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)this.TemporaryUdo).LoadFromForm(TemporaryForm);

                // CanDelete on the loaded document decides. When it returns false, the delete is
                // stopped with a translated message that includes the document's Code.
                if (!((CylaLia.ProcessForce.API.Core.IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (System.Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike the add and update paths, the freeze is lifted here in every case before
                // the delete goes ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // Releases the form kept since OnFormDataDeleteBefore.
                Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load has no paired Before handler, so it works with locals instead of the shared
            // fields.
            var form = businessObjectInfo.CurrentForm;
            var udo = (IMaintainableItem)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_MMaintainableItem);
            try
            {
                form.Freeze(true);
                // Meter units are set up on the form before the document reads its values from it.
                MaintainableItemForm.InitializeMeterUnits(form);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form);
                // Item revisions load only when an item code is set. A null or empty code skips
                // them.
                if (!string.IsNullOrEmpty(udo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, udo.U_ItemCode);
                }
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);
                // View mode is kept. Any other mode becomes OK mode, so the freshly loaded record
                // counts as unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, udo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, udo);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs whether loading succeeded or failed, so the form is never left frozen by
                // this handler.
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The == comparison is ordinal and case-sensitive, so a form type that differs only in
        /// case returns false.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_MainItem" are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }
}
