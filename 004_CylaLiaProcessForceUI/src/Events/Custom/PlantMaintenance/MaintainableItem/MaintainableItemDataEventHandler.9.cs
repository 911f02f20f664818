/*
 * Handles the add, update, delete and load data events of form type "DORBEFEN_MainItem" by
 * building a maintenance item document with UdoFactoryClass and moving values between it and the
 * form. Each add, update or delete Before handler stores the form and a new document in the shared
 * TemporaryForm and TemporaryUdo fields and freezes the form. The matching After handler then
 * reads those same fields, so it depends on its Before handler having run first. The After
 * handler, or the Before handler's failure path, unfreezes and releases the form. The load handler
 * uses only local variables.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    internal partial class MaintainableItemDataEventHandler : ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler()
        {
        }

        /// <summary>
        /// On success the form stays frozen and unreleased so that OnFormDataAddAfter can use it.
        /// On any exception the form is unfrozen and released here, and SetBubbleEvent(false,
        /// message) stops the add with the exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.MainteinanceItem);
            try
            {
                // Stays frozen past the end of this method; the unfreeze happens in
                // OnFormDataAddAfter's finally block.
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// Relies on TemporaryUdo and TemporaryForm as OnFormDataAddBefore set them. ActionSuccess
        /// lets AfterAdd act on whether the save actually succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even when AfterAdd or the access refresh throws, so the form frozen in
                // OnFormDataAddBefore is always unfrozen and released.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same pattern as OnFormDataAddBefore: on success the frozen form is handed on to
        /// OnFormDataUpdateAfter, and on failure it is released here and the update is stopped with
        /// the exception message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.MainteinanceItem);
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm, true);
                ((UIUDOBean)TemporaryUdo).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, the document is written back to the form before control access is
        /// recalculated from it. Only then is the "Load" user data source set, which the existing
        /// comment ties to edit mode.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)TemporaryUdo).LoadToForm(TemporaryForm);
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);

                //  Form should be in edit mode (BUT ONLY AFTER LOADING)
                DataSource ds = TemporaryForm.DataSources;
                UserDataSources uds = ds.UserDataSources;

                try
                {
                    // Item throws when "Load" does not exist yet; the catch then creates it as a
                    // short number. Any other failure of Item also takes the Add path.
                    try
                    {
                        UserDataSource uDs = uds.Item("Load");
                        try
                        {
                            uDs.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDs);
                        }
                    }
                    catch
                    {
                        UserDataSource uDs = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            uDs.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDs);
                        }
                    }
                }
                finally
                {
                    // Frees the COM wrappers of the data source collections whichever branch ran.
                    // TemporaryForm itself is released by the outer finally.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// The cancelled flag decides who releases the form. When deletion is refused or fails, it
        /// is released here; otherwise it is kept for OnFormDataDeleteAfter. Unlike add and update,
        /// the form is unfrozen here in both cases.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(ObjectTypes.MainteinanceItem);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);

                ((UIUDOBean)TemporaryUdo).LoadFromForm(TemporaryForm);

                // When CanDelete is false, the delete is stopped with a translated message that
                // includes the entry's Code. The return still runs the finally block, which
                // releases the form.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                    return;
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }

        }

        /// <summary>
        /// Uses the form and document kept by OnFormDataDeleteBefore and releases that form in the
        /// finally block.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses its own form and document, so it neither reads nor changes the shared fields. Meter
        /// units are initialised before the form is read into the document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form frm = businessObjectInfo.CurrentForm;
            var udo = UdoFactoryClass.CreateDocument(ObjectTypes.MainteinanceItem);
            try
            {
                frm.Freeze(true);
                MaintainableItemForm.InitializeMeterUnits(frm);
                ((UIUDOBean)udo).LoadFromForm(frm);

                // Revisions are loaded only when an item code is present; an empty or null code
                // skips that lookup.
                if (!string.IsNullOrEmpty(udo.U_ItemCode))
                {
                    MaintainableItemUITools.LoadItemRevisions(frm, udo.U_ItemCode);
                }

                ((UIUDOBean)udo).LoadToFormAfterLoad(frm);

                // Any mode other than view is set to OK mode before control access is applied.
                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                    frm.Mode = BoFormMode.fm_OK_MODE;

                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(frm, udo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(frm, udo);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                frm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }

        /// <summary>
        /// Matches only the exact form type string that is also given in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem";
        }
    }

}
