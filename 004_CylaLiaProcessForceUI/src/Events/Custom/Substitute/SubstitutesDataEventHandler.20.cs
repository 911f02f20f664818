/*
 * Handles the data events of the substitute form by copying the form into a substitute UDO created
 * through UdoFactoryClass, which then checks and completes each add, update, delete or load. Each
 * before-handler freezes the form, loads a new UDO from it and cancels the action through
 * SetBubbleEvent with a translated message when the UDO rejects it or an exception is thrown. The
 * temporaryUdo field carries that UDO from each before-handler to its after-handler. For update
 * and delete, the temporaryForm field also carries the still-frozen form, which the after-handler
 * unfreezes and releases unless the before-handler cancelled. After-handlers cannot cancel, so
 * their errors are logged and shown on the status bar instead.
 */
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before an add is saved and prepares the UDO that OnFormDataAddAfter reads from
        /// temporaryUdo. Unlike update and delete, it unfreezes and releases the form itself, so
        /// OnFormDataAddAfter starts from a fresh CurrentForm.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new UDO is created on every add, so nothing from an earlier add, update or
                // delete left in temporaryUdo is carried over.
                temporaryUdo = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Substitute_UDO);
                ((UIUDOBean)temporaryUdo).LoadFromForm(form, true);
                // A false result cancels the add, and the UDO's own ErrorDescription is placed
                // into the translated message.
                if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ((IUDOBean)temporaryUdo).ErrorDescription));
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, so a half-prepared form is never saved.
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
            }
            finally
            {
                // This runs on success, cancel and exception alike, so the freeze from the try
                // block is always undone here.
                form.Freeze(false);
                Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Completes the add with the UDO prepared in OnFormDataAddBefore; ActionSuccess tells it
        /// whether the save actually succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Errors from AfterAdd are caught here so that the ItemName reset below still
                // runs.
                try
                {
                    ((UIUDOBean)temporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
                }
                try
                {
                    //on multiple add to prevent copying
                    var dataSource = form.DataSources;
                    // Each COM wrapper fetched here is released in the finally block below,
                    // innermost first.
                    var userDataSources = dataSource.UserDataSources;
                    var userDataSource = userDataSources.Item("ItemName");
                    // Clearing ItemName means the next entry in the same add session does not
                    // inherit the name just saved; any failure, such as a missing ItemName source,
                    // is ignored by the empty catch.
                    try { userDataSource.ValueEx = ""; }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(userDataSource);
                        Tools.Memory.ReleaseComObject(userDataSources);
                        Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
                catch { }

            }
            finally
            {

                Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Keeps the UDO, with its BOM configurations, for OnFormDataUpdateAfter, and leaves the
        /// form frozen when the update goes ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // The form and the UDO are kept in fields because OnFormDataUpdateAfter reuses
                // them; that handler unfreezes and releases the form, so it is released here only
                // when the update is cancelled.
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Substitute_UDO);
                ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm, true);
                // The form's BOM configuration data is moved into the UDO before validation, so
                // LoadToFormBeforeUpdate and AfterUpdate work with it.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);
                // On rejection the form is unfrozen and released here, since the cancelled update
                // leaves nothing for OnFormDataUpdateAfter to clean up.
                if (!((UIUDOBean)temporaryUdo).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    Tools.Memory.ReleaseComObject(temporaryForm);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ((IUDOBean)temporaryUdo).ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // Same cleanup as the rejection branch, so a failed preparation does not leave the
                // form frozen.
                temporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(temporaryForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
            }

        }
        /// <summary>
        /// Finishes the update with the UDO and form kept by OnFormDataUpdateBefore, then writes
        /// the UDO back to the form before unfreezing it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)temporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                ((UIUDOBean)temporaryUdo).LoadToForm(temporaryForm); //this will bring code in case of single add
                //allow substitute change
                try
                {
                    var dataSource = temporaryForm.DataSources;
                    var userDataSources = dataSource.UserDataSources;
                    // Item throws when the form has no Load user data source, which sends control
                    // to the catch block that creates it.
                    var userDataSource = userDataSources.Item("Load");
                    try
                    {
                        // Setting Load to 2 is what allows the substitute to be changed
                        // afterwards, per the comment above.
                        userDataSource.ValueEx = "2";
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(userDataSource);
                        Tools.Memory.ReleaseComObject(userDataSources);
                        Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    var dataSource = temporaryForm.DataSources;
                    var userDataSources = dataSource.UserDataSources;
                    try
                    {
                        // Creates Load as a short number with size 5 and then sets the same value
                        // 2 as the try block, so the form ends up in the same state either way.
                        var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "2";
                        }
                        finally
                        {
                            Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(userDataSources);
                        Tools.Memory.ReleaseComObject(dataSource);
                    }
                }

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally
            {
                // This unfreeze and release balance the freeze and the kept reference from
                // OnFormDataUpdateBefore.
                temporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(temporaryForm);
            }

        }

        /// <summary>
        /// Checks whether the substitute may be deleted and clears its BOM configurations before
        /// the delete. The form is kept in temporaryForm for OnFormDataDeleteAfter unless the
        /// delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Tracks whether the delete was cancelled, so the finally block knows whether this
            // handler or OnFormDataDeleteAfter must release the form.
            var cancelled = false;
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Substitute_UDO);
            try
            {
                temporaryForm.Freeze(true);
                ((UIUDOBean)temporaryUdo).LoadFromForm(temporaryForm);
                // A refusal from CanDelete cancels the delete with a fixed message that carries no
                // detail from the UDO.
                if (!((IUDOBean)temporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                }
                else
                {
                    try
                    {
                        // Failure to clear the BOM configurations is ignored, so it does not stop
                        // a delete that CanDelete allowed.
                        SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                    }
                    catch { }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                cancelled = true;
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
            }
            finally
            {
                temporaryForm.Freeze(false);
                // The form is released only when cancelled; otherwise OnFormDataDeleteAfter still
                // needs temporaryForm and releases it there.
                if (cancelled)
                    Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// Completes the delete with the UDO from OnFormDataDeleteBefore and releases the form that
        /// handler kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)temporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally
            {
                temporaryForm.Freeze(false);
                Tools.Memory.ReleaseComObject(temporaryForm);
            }


        }


        /// <summary>
        /// After a record is loaded, a local UDO, not temporaryUdo, reads the form and writes its
        /// load-time data back. The BOM configurations are then cleared, so they are not shown from
        /// the previous record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                var udo = (ISubstitute)UdoFactoryClass.CreateDocument("", ObjectTypes.PF_Substitute_UDO);
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception ex)
            {
                // Load errors are logged and displayed, and no cancel is possible at this point.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally { Tools.Memory.ReleaseComObject(form); }
        }


        /// <summary>
        /// Handles only events from forms whose FormTypeEx is exactly DORBEFEN_Substitute, the same
        /// type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
        }
    }
}
