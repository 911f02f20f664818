/*
 * Runs the add, update, delete and load data events of the "DORBEFEN_MainItem" form in the SAP
 * Business One UI. Each Before handler stores the current form and a new object-type 201 document
 * in the inherited TemporaryForm and TemporaryUdo fields, freezes the form and loads the document
 * from it. The matching After handler finishes the action, unfreezes the form and releases it. So
 * each Before must run before its After on the same instance. Load events use locals instead of
 * the shared fields.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Documents;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Utility;
using System;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.API.Core.BaseClasses;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// The pairs of handlers below hand the form and document from Before to After through instance
    /// fields, so a second action started between a Before and its After would overwrite them.
    /// </summary>
    [EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        #region --Constructors
        public MaintainableItemDataEventHandler()
            : base()
        {
        }
        #endregion

        #region --Methods

        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The base handler runs first, before this handler replaces TemporaryForm and
            // TemporaryUdo.
            base.OnFormDataAddBefore(ref businessObjectInfo);

            this.TemporaryForm = businessObjectInfo.CurrentForm;
            // A new document is made for each add, so no data is carried over from an earlier
            // action.
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)Convert.ToInt32("201"));
            try
            {
                // On success the form stays frozen and held here; OnFormDataAddAfter unfreezes and
                // releases it.
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
                (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(this.TemporaryForm);
            }
            catch (Exception ex2)
            {
                // A failure while loading or preparing the document unfreezes and releases the
                // form here, then cancels the add with the exception text as the message.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
                this.SetBubbleEvent(false, ex2.Message);
            }
        }

        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);

            try
            {
                // The inner catch reports errors while the outer finally still unfreezes and
                // releases the form, even when the report itself throws.
                try
                {
                    (this.TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    // Assigned-object control access is refreshed with a null document after an
                    // add, unlike after update and load, which pass the loaded document.
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(this.TemporaryForm, null);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                // This ends the freeze and the form reference taken in OnFormDataAddBefore.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);

            this.TemporaryForm = businessObjectInfo.CurrentForm;
            // Same sequence as OnFormDataAddBefore, except the document prepares the form for an
            // update instead of an add.
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)Convert.ToInt32("201"));
            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm, true);
                (this.TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(this.TemporaryForm);
            }
            catch (Exception ex2)
            {
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
                this.SetBubbleEvent(false, ex2.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);

            try
            {
                try
                {
                    (this.TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (this.TemporaryUdo as UIUDOBean).LoadToForm(this.TemporaryForm);

                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(this.TemporaryForm, this.TemporaryUdo);

                    // The data source collections are released in the finally below once the
                    // "Load" value has been set.
                    DataSource dataSources = this.TemporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        UserDataSource itembyUID;
                        try
                        {
                            // Item throws when the "Load" user data source does not exist yet. The
                            // catch below then creates it with length 7 and sets the same value,
                            // so both paths end with "Load" holding "7".
                            itembyUID = userDataSources.Item("Load");
                            try
                            {
                                itembyUID.ValueEx = "7";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(itembyUID);
                            }
                        }
                        catch
                        {
                            UserDataSource uds = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                            try
                            {
                                uds.ValueEx = "7";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(uds);
                            }
                        }
                    }
                    finally
                    {
                        // Released in reverse order of acquisition, collection before its parent.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
            // The form is left frozen-free in the field, because OnFormDataDeleteAfter still uses
            // and releases it; a refused delete releases it here.
            bool deleteRefused = false;
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)Convert.ToInt32("201"));
            try
            {
                this.TemporaryForm.Freeze(true);
                (this.TemporaryUdo as UIUDOBean).LoadFromForm(this.TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // naming the document Code.
                if (!this.TemporaryUdo.CanDelete())
                {
                    deleteRefused = true;
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", new object[]
                    {
                        this.TemporaryUdo.Code
                    }));
                }
            }
            catch (Exception ex2)
            {
                deleteRefused = true;
                this.SetBubbleEvent(false, ex2.Message);
            }
            finally
            {
                // Unlike add and update, the freeze is lifted here whether or not the delete goes
                // on.
                this.TemporaryForm.Freeze(false);
                // Only a refused or failed delete releases the form here; otherwise
                // OnFormDataDeleteAfter releases it.
                if (deleteRefused)
                {
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
        }

        public override void OnFormDataDeleteAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            try
            {
                try
                {
                    (this.TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                    // As after an add, control access is reset with a null document.
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(this.TemporaryForm, null);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            finally
            {
                // Freeze(false) again is a no-op on an already unfrozen form; the release matches
                // the reference stored in OnFormDataDeleteBefore.
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);

            Form form = businessObjectInfo.CurrentForm;
            // Local objects are used here, so loading does not disturb TemporaryForm or
            // TemporaryUdo from an unfinished add, update or delete.
            IMaintainableItem maintainableItem = UdoFactoryClass.CreateDocument("", (ObjectTypes)Convert.ToInt32("201"));


            try
            {
                form.Freeze(true);

                #region --- Initialize UI
                // Meter units are set up on the form before the document is loaded from and
                // written back to it.
                MaintainableItemForm.InitializeMeterUnits(form);
                #endregion

                (maintainableItem as UIUDOBean).LoadFromForm(form);
                // Item revisions are loaded only when an item code is present; an empty or null
                // code skips them.
                if (!string.IsNullOrEmpty(maintainableItem.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, maintainableItem.U_ItemCode);
                }
                (maintainableItem as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode stays in view mode; any other mode becomes OK mode, so the
                // freshly loaded record does not count as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, maintainableItem);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, maintainableItem);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // The form is always unfrozen and released, even when loading failed and the error
                // was shown.
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events for the "DORBEFEN_MainItem" form type are handled, matching the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
        #endregion
    }
}
