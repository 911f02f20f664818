/*
 * Backs the maintainable item form's save, update, delete and load steps with a maintainable item
 * document object that copies data between the form and the document around each step. Each
 * "before" handler stores the current form and a freshly created document in TemporaryForm and
 * TemporaryUdo, and the matching "after" handler reuses them. The after handler then unfreezes and
 * releases the form. A failure in a before handler unfreezes and releases the form at once and
 * cancels the action with the exception message, so the after handlers expect their before handler
 * to have run first. Loading stands alone and works only with local variables.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
    
    
    /// <summary>
    /// The attribute's string is the same one HandleEvent compares against FormTypeEx, so changing
    /// one without the other stops the handler from firing for this form.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    internal class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        
        public MaintainableItemDataEventHandler()
        {
        }
        
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document set here must stay in place until OnFormDataAddAfter, which
            // reads both and releases the form.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem)(UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem)));
            try
            {
                // On success the form stays frozen past this method and is unfrozen only in
                // OnFormDataAddAfter.
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)(TemporaryUdo)).LoadFromForm(this.TemporaryForm, true);
                ((UIUDOBean)(TemporaryUdo)).LoadToFormBeforeAdd(this.TemporaryForm);
            }
            catch (System.Exception e)
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
                // Passing false as the bubble flag cancels the add and surfaces the exception
                // message, after the form has already been unfrozen and released here.
                this.SetBubbleEvent(false, e.Message);
            }
        }
        
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)(TemporaryUdo)).AfterAdd(businessObjectInfo.ActionSuccess);
                // Null is passed in place of a document, unlike the update and load paths, which
                // pass the loaded document.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // This runs even when AfterAdd throws, so the freeze set in OnFormDataAddBefore is
                // always undone here.
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // As with add, the stored form and document carry over to OnFormDataUpdateAfter, and
            // the form stays frozen on success.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem)(UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem)));
            try
            {
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)(TemporaryUdo)).LoadFromForm(this.TemporaryForm, true);
                ((UIUDOBean)(TemporaryUdo)).LoadToFormBeforeUpdate(this.TemporaryForm);
            }
            catch (System.Exception e)
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
                this.SetBubbleEvent(false, e.Message);
            }
        }
        
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These COM references are declared outside the try so the inner finally can release
            // each one however the lookup ends.
            SAPbouiCOM.DataSource dataSources1 = null;
            SAPbouiCOM.UserDataSources userDataSources1 = null;
            SAPbouiCOM.UserDataSource userDataSource1 = null;
            SAPbouiCOM.UserDataSource userDataSource2 = null;
            try
            {
                ((UIUDOBean)(TemporaryUdo)).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)(TemporaryUdo)).LoadToForm(TemporaryForm);
                // Access is set after LoadToForm so it reflects the values just written back to
                // the form.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                dataSources1 = TemporaryForm.DataSources;
                userDataSources1 = dataSources1.UserDataSources;
                try
                {
                    // If looking up the "Load" user data source throws, the catch below creates
                    // it, so after this block the source exists and holds "7" either way.
                    userDataSource1 = userDataSources1.Item("Load");
                    try
                    {
                        userDataSource1.ValueEx = "7";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource1);
                    }
                }
                catch
                {
                    // The catch has no filter, so any failure in the lookup branch, including one
                    // from setting ValueEx, leads here and tries to add a source named "Load".
                    userDataSource2 = userDataSources1.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 7);
                    try
                    {
                        userDataSource2.ValueEx = "7";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource2);
                    }
                }
                finally
                {
                    // The collection and the DataSources object are released in the finally
                    // whichever branch ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources1);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources1);
                }
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem)(UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem)));
            // The flag records whether the delete was refused, because the form must be kept for
            // OnFormDataDeleteAfter only when deletion goes ahead.
            bool cancelled = false;
            try
            {
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)(TemporaryUdo)).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // that includes the item's Code.
                if ((((CylaLia.ProcessForce.API.Core.IUDOBean)(TemporaryUdo)).CanDelete() == false))
                {
                    cancelled = true;
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", new object[] {
                                TemporaryUdo.Code}));
                }
            }
            catch (System.Exception e)
            {
                cancelled = true;
                this.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here on every path, but it is
                // released only when the delete was cancelled.
                this.TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)(TemporaryUdo)).AfterDelete(businessObjectInfo.ActionSuccess);
                // After a delete the document is not passed on, and null is given just as after an
                // add.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // This releases the form that OnFormDataDeleteBefore kept when it let the delete
                // proceed.
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
        
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = null;
            // Load works only with local variables and does not touch TemporaryForm or
            // TemporaryUdo, so it does not depend on any before handler.
            CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem MaintainableItemUdoBase = null;
            form = businessObjectInfo.CurrentForm;
            MaintainableItemUdoBase = ((CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem.IMaintainableItem)(UdoFactoryClass.CreateDocument("", ObjectTypes.at_MaintainableItem)));
            try
            {
                form.Freeze(true);
                // Meter units are initialized before the document reads the form.
                MaintainableItemForm.InitializeMeterUnits(form);
                ((UIUDOBean)(MaintainableItemUdoBase)).LoadFromForm(form);
                // Item revisions are loaded only when the document has a non-empty item code.
                if (string.IsNullOrEmpty(MaintainableItemUdoBase.U_ItemCode) == false)
                {
                    MaintainableItemUITools.LoadItemRevisions(form, MaintainableItemUdoBase.U_ItemCode);
                }
                ((UIUDOBean)(MaintainableItemUdoBase)).LoadToFormAfterLoad(form);
                // View mode is kept as it is. Any other mode is set to OK mode so the freshly
                // loaded record does not show as changed.
                if ((form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE))
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, MaintainableItemUdoBase);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, MaintainableItemUdoBase);
            }
            catch (System.Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form is unfrozen and released even when loading fails partway.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx matches the value in the attribute are handled.
        /// All others return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
