/*
 * Handles add, update, delete and load data events for maintainable item forms by mirroring each
 * form action onto a maintainable item document from the UDO factory. Each Before handler stores
 * the form and a new document in the inherited TemporaryForm and TemporaryUdo fields, freezes the
 * form and copies form data into the document. The matching After handler passes the action's
 * success flag to the document, recomputes control access, then unfreezes and releases the form. A
 * failing Before handler cancels the action through SetBubbleEvent(false, message). The load
 * handler uses only local variables.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.QueryTranslations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    /// <summary>
    /// HandleEvent at the bottom compares the form type against this same string.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document go into shared fields because OnFormDataAddAfter reads them.
            // When this method succeeds, the form stays frozen and unreleased until that After
            // handler runs.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.BO_MaintainableItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure this method undoes its own freeze and releases the form, then cancels
                // the add with the exception text.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                this.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                // The add path passes null instead of the document, unlike the update and load
                // paths.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm,null);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This runs even when AfterAdd throws, ending the freeze begun in
                // OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The setup matches the add path, but LoadToFormBeforeUpdate is used, and
            // OnFormDataUpdateAfter depends on these two fields.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.BO_MaintainableItem);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                this.SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the update, the document is written back to the form first, so both access
                // rules below are computed from the reloaded values.
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                    var ds=TemporaryForm.DataSources;
                    var uds = ds.UserDataSources;
                    try
                    {
                        try
                        {
                            // Item throws when no user data source named Load exists. The catch
                            // then creates it as a short number, so either way Load ends up
                            // holding 7.
                            var dfl = uds.Item("Load");
                            try
                            {
                                dfl.ValueEx = "7";
                            }
                            finally
                            {
                                // Each COM wrapper obtained here is released in its own finally,
                                // and the outer finally releases uds and ds.
                                Core.DI.Tools.Memory.ReleaseComObject(dfl);
                            }
                        }
                        catch
                        {
                            var dfl=uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 7);
                            try
                            {
                                dfl.ValueEx = "7";
                            }
                            finally
                            {
                                Core.DI.Tools.Memory.ReleaseComObject(dfl);
                            }
                        }
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(uds);
                        Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This ends the freeze begun in OnFormDataUpdateBefore, whether or not the steps
                // above threw.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.BO_MaintainableItem);
            // cancelled decides whether the form is released here. When the delete goes ahead, the
            // form is kept for OnFormDataDeleteAfter, though it is unfrozen either way.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // CanDelete judges the loaded document. A false result cancels the delete with a
                // translated message that includes the entry's Code.
                if (!(TemporaryUdo as IMaintainableItem).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false,Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry",this.TemporaryUdo.Code));
                }
            }
            catch (Exception ex)
            {
                // An exception during loading or checking also cancels the delete and releases the
                // form.
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                // As in the add path, access is recomputed with null because no document remains
                // after a delete.
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This unfreezes again, since the Before handler already unfroze on success, and
                // then drops the form kept there.
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The load path uses locals and leaves TemporaryForm and TemporaryUdo untouched, so it
            // does not overwrite state a Before handler stored.
            var udo = (IMaintainableItem)UdoFactoryClass.CreateDocument("", ObjectTypes.BO_MaintainableItem);
            try
            {
                form.Freeze(true);
                // Meter units are set up before the form is read. Revisions are loaded only for a
                // non-empty U_ItemCode, so an entry with no item skips that lookup.
                CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem.MaintainableItemForm.InitializeMeterUnits(form);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!string.IsNullOrEmpty(udo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(form, udo.U_ItemCode);
                }
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // After LoadToFormAfterLoad the form is put in OK mode, unless it is in view mode,
                // which is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                // Access rules run after the mode change, using the document just loaded.
                CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem.MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, udo);
                CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem.MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, udo);

            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true,ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// This limits the handler to forms whose FormTypeEx equals this string exactly, compared
        /// case-sensitively.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
                => businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
    }
}
