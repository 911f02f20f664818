/*
 * Handles data events of the DORBEFEN_MainItem form for a maintainable-item document. Each Before
 * handler takes the current form, builds a new document from UdoFactoryClass, freezes the form and
 * reads its data into the document. The matching After handler then uses the TemporaryForm and
 * TemporaryUdo fields that the Before handler left behind to finish the action, refresh control
 * access, unfreeze the form and release it. The After handlers create nothing themselves, so the
 * Before call must come first for the same form. The load handler works alone on local variables.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintainableItem
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainItem")]
    class MaintainableItemDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public MaintainableItemDataEventHandler() : base()
        {
        }

        #region DataEvents

        /// <summary>
        /// When it succeeds, this leaves the form frozen and not released. OnFormDataAddAfter is
        /// where it is unfrozen and released.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region Form
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoMaintainableItem);
                try
                {
                    TemporaryForm.Freeze(true);
                    // The document is filled from the form before LoadToFormBeforeAdd receives the
                    // same form, so that step sees the current form data.
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception exception)
                {
                    // On failure the form is unfrozen and released here. SetBubbleEvent(false,
                    // ...) then stops the add, using the exception message as its text.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, exception.Message);
                }
            }
            catch (Exception) { throw; }
            #endregion
        }

        /// <summary>
        /// ActionSuccess tells AfterAdd whether the add went through. Errors are registered and
        /// displayed, not thrown. The finally block unfreezes and releases the form kept from the
        /// Before step in every case.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region Form
            try
            {
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm,null);
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
            #endregion
        }

        /// <summary>
        /// This follows the same pattern as the add handler but calls LoadToFormBeforeUpdate. On
        /// success the frozen form is left for OnFormDataUpdateAfter to unfreeze and release.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region Form
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoMaintainableItem);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, exception.Message);
                }
            }
            catch (Exception) { throw; }
            #endregion
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region Form
            try
            {
                // The update result goes to the document first. The form is then reloaded from
                // that document, and access on the meter matrix and the assigned objects is
                // recomputed from the same document.
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                TemporaryUdo.LoadToForm(TemporaryForm);
                MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(TemporaryForm, TemporaryUdo);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, TemporaryUdo);
                // DataSources and UserDataSources are COM objects taken here. The finally block
                // below releases them, inner one first.
                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no user data source named Load. That
                        // exception is what sends control to the catch that creates it.
                        var loadUserDataSource = userDataSources.Item("Load");
                        try
                        {
                            loadUserDataSource.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadUserDataSource);
                        }
                    }
                    catch
                    {
                        // Creates Load as a short number of length 7 and then sets it to 7, so
                        // both paths end with the same value.
                        var loadUserDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 7);
                        try
                        {
                            loadUserDataSource.ValueEx = "7";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadUserDataSource);
                        }
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception Exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Exception.Message, true, Exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
            #endregion
        }



        /// <summary>
        /// The document is loaded from the form without the second argument that add and update
        /// pass. A refusal from CanDelete or any exception sets cancelled and stops the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region Form
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoMaintainableItem);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        // The translated message gets the document's Code as its argument.
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaintainableItem_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception exception)
                {
                    cancelled = true;
                    SetBubbleEvent(false, exception.Message);
                }
                finally
                {
                    // The form is unfrozen in both cases but released only when cancelled. When
                    // the delete goes ahead, OnFormDataDeleteAfter still uses TemporaryForm and
                    // releases it there.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception) { throw; }
            #endregion
        }

        /// <summary>
        /// This finishes the same way as after an add: it reports ActionSuccess, resets
        /// assigned-object access with null, then unfreezes and releases the form kept from the
        /// Before step.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region Form
            try
            {
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                MaintainableItemUITools.SetAssignedObjectsControlsAccess(TemporaryForm, null);
            }
            catch (Exception exception)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
            #endregion
        }


        /// <summary>
        /// Uses a local form and document rather than the shared fields, so it does not depend on
        /// any Before handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region Form
            try
            {
                var form = businessObjectInfo.CurrentForm;
                IMaintainableItem MaintainableItem = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.udoMaintainableItem);
                try
                {
                    form.Freeze(true);
                    // Meter units are set up on the form before the document reads from it.
                    MaintainableItemForm.InitializeMeterUnits(form);
                    MaintainableItem.LoadFromForm(form);
                    // Item revisions load only when U_ItemCode has text. A null or empty code
                    // skips them.
                    if (!string.IsNullOrEmpty(MaintainableItem.U_ItemCode))
                    {
                        MaintainableItemUITools.LoadItemRevisions(form, MaintainableItem.U_ItemCode);
                    }
                    MaintainableItem.LoadToFormAfterLoad(form);
                    // Any mode other than view becomes OK mode, so a form in add or update mode
                    // ends up in OK mode after loading. View mode stays as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
                    MaintainableItemUITools.SetEntryTypeEnabledAccessOnEffectiveMeterstMatrix(form, MaintainableItem); // This method need to be run for each form no matter if form mode is add/update
                    MaintainableItemUITools.SetAssignedObjectsControlsAccess(form, MaintainableItem);
                }
                catch (Exception Exception)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(Exception.Message, true, Exception);
                }
                finally
                {
                    // No After step follows a load, so the form is unfrozen and released here on
                    // success and on error alike.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception) { throw; }
            #endregion Form
        }

        #endregion DataEvents

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_MainItem form type are handled.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_MainItem");
        }
    }
}
