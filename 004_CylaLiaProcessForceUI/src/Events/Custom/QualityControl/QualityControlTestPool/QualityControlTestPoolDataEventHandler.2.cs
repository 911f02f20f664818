/*
 * Handles the add, update, delete and load data events of forms whose type is "DORBEFEN_QCPool".
 * Each handler freezes the form, builds a quality control test pool document through the UDO
 * factory and fills it from the form with LoadFromForm. The "before" handlers can cancel the event
 * through SetBubbleEvent when validation, the user or an exception says so. The add and update
 * pairs share the tempUdo field, so each "after" handler calls AfterAdd or AfterUpdate on the
 * document built by its "before" handler; the update pair also shares tempForm. COM objects taken
 * from the form are released in finally blocks once the form is unfrozen.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public QualityControlTestPoolDataEventHandler() : base() { }

        /// <summary>
        /// Validates a new pool before it is saved. The early return after a cancel still runs the
        /// finally block, so the form is always unfrozen and released.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Kept in tempUdo rather than a local so that OnFormDataAddAfter can call AfterAdd
                // on this same document.
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.qualityControlTestPool) as IQualityControlTestPool;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add and shows the document's
                // ErrorDescription inside the translated add-error message.
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeAdd(form)))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a failure while loading never lets the
                // add through.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);

            }
        }

        /// <summary>
        /// Passes the add result to the document built in OnFormDataAddBefore, then empties the
        /// form's display-only user data sources so the next entry starts blank.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                var form = businessObjectInfo.CurrentForm;
                var ds = form.DataSources;
                var uds = ds.UserDataSources;
                // These thirteen source IDs are cleared one at a time; the delete handler clears
                // only the first six of them.
                var uidsToClear = new List<string>() { "ItmNamDs", "ItmUoMDs", "UsdCntDs", "TPrlTCDs", "CmplNoDs", "InspTCDs", "NInsTCDs", "NcSerDs", "TrMfDNmDs", "TrMfSerDs", "TrMfONmDs", "TrMfOStDs", "TrMfOTCDs" };
                try
                {
                    foreach (var uid in uidsToClear)
                    {
                        var uds_uid = uds.Item(uid);
                        // A failure on one source is swallowed here, so the remaining sources are
                        // still cleared and this one is still released.
                        try
                        {
                            uds_uid.ValueEx = "";
                        }
                        catch
                        { }
                        finally
                        {
                            Memory.ReleaseComObject(uds_uid);
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // Released in reverse order of acquisition: the collection, then the data
                    // sources, then the form.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // The add has already happened at this point, so an error can only be shown on the
                // status bar and logged, not used to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field instead of a local because OnFormDataUpdateAfter reuses
            // it to unfreeze and reload. It is therefore released here only when the update is
            // cancelled.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.qualityControlTestPool) as IQualityControlTestPool;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // The closing checks run only when the pool's status is "CL".
                if (tempUdo.U_Status == "CL")
                {
                    var translationKey = "";
                    // Maps the check result to a warning key. For example, a result of 2 selects
                    // the key for too few acceptances. A result of 0, or any value not listed,
                    // leaves the key empty, so no question is asked.
                    switch (tempUdo.CheckIfTestStatusOfQCTestPoolIsCorrect())
                    {
                        case 0:
                            translationKey = "";
                            break;
                        case 1:
                            translationKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                            break;
                        case 2:
                            translationKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient";
                            break;
                        case 3:
                            translationKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                            break;
                        case 4:
                            translationKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient";
                            break;
                        case 5:
                            translationKey = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                            break;
                    }
                    // The dialog offers "Yes" as button 1 and "No" as button 2, with 2 as the
                    // default. Only answering "No" cancels the update; "Yes" continues to
                    // validation. An empty key short-circuits, so the dialog is not shown.
                    if (!string.IsNullOrWhiteSpace(translationKey) && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(translationKey), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 2)
                    {
                        // Cancelled without a message because the user chose to stop.
                        this.SetBubbleEvent(false);
                        return;
                    }
                }
                // A false result from LoadToFormBeforeUpdate cancels the update and reports the
                // document's ErrorDescription.
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // A false bubble flag means the update was cancelled by the user, by validation or
                // by an exception. In that case the form is released here; otherwise
                // OnFormDataUpdateAfter releases it.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Passes the update result to tempUdo. On success it reloads the form from the document,
        /// sets the form mode and writes the "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // tempForm, held since OnFormDataUpdateBefore, is unfrozen before the event's own
                // form is frozen for the reload.
                tempForm.Freeze(false);
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Reloading, changing the mode and writing "Load" happen only when the update
                    // succeeded.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as UIUDOBean).LoadToForm(tempForm);
                        // A closed pool is put into view mode so it can no longer be edited.
                        // Other pools are set to OK mode on the same form object the event
                        // refers to.
                        if (tempUdo.U_Status == "CL")
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;

                        }
                        else
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        }
                        try
                        {
                            // If looking up the "Load" item throws, the catch creates it as a
                            // short number of length 5 and then writes the same value.
                            form.DataSources.UserDataSources.Item("Load").Value = "8";
                        }
                        catch
                        {
                            form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            form.DataSources.UserDataSources.Item("Load").Value = "8";
                        }
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // On failure tempForm is unfrozen again before the error is shown, so the form is
                // not left frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases tempForm in every case, matching the reference OnFormDataUpdateBefore
                // kept when the update was not cancelled.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Allows the delete only when CanDelete permits it, then empties six of the form's user
        /// data sources.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A local document is used here, and tempUdo is left untouched.
                IQualityControlTestPool ocz = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.qualityControlTestPool);
                (ocz as UIUDOBean).LoadFromForm(form, true);
                if (!ocz.CanDelete())
                {
                    // Cancels the delete with a fixed translated message and skips the clearing.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    var ds = form.DataSources;
                    var uds = ds.UserDataSources;
                    var uds_itemNm = uds.Item("ItmNamDs");
                    var uds_itemUoM = uds.Item("ItmUoMDs");
                    var uds_unitsCnt = uds.Item("UsdCntDs");
                    var uds_testPlanReleasedTC = uds.Item("TPrlTCDs");
                    var uds_complaintSerNo = uds.Item("CmplNoDs");
                    var uds_inspectionReleasedTC = uds.Item("InspTCDs");
                    // A single try covers all six assignments. If one throws, the ones after it
                    // are skipped, the error is swallowed and the delete still goes ahead.
                    try
                    {
                        uds_itemNm.ValueEx = "";
                        uds_itemUoM.ValueEx = "";
                        uds_unitsCnt.ValueEx = "";
                        uds_testPlanReleasedTC.ValueEx = "";
                        uds_complaintSerNo.ValueEx = "";
                        uds_inspectionReleasedTC.ValueEx = "";

                    }
                    catch
                    {

                    }
                    finally
                    {
                        // Every item is released in reverse order of acquisition, then the
                        // collection and the data sources; the form itself is released in the
                        // outer finally.
                        Memory.ReleaseComObject(uds_inspectionReleasedTC);
                        Memory.ReleaseComObject(uds_complaintSerNo);
                        Memory.ReleaseComObject(uds_testPlanReleasedTC);
                        Memory.ReleaseComObject(uds_unitsCnt);
                        Memory.ReleaseComObject(uds_itemUoM);
                        Memory.ReleaseComObject(uds_itemNm);

                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the check or the clearing cancels the delete and is logged.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// After a record loads, the document is built from the form, LoadToFormAfterLoad writes
        /// its derived values back to the form, and FormTools sets the form's controls from that
        /// document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityControlTestPool obj = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.qualityControlTestPool);
                (obj as UIUDOBean).LoadFromForm(form, true);
                (obj as UIUDOBean).LoadToFormAfterLoad(form);
                FormTools.SetControlsOnQCTestPoolForm(form, obj);
            }
            catch (Exception ex)
            {
                // Load errors cannot cancel anything, so they are only shown on the status bar and
                // logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Limits handling to forms whose FormTypeEx is "DORBEFEN_QCPool", the same ID given to the
        /// EnableEvent attribute. Events from other form types return false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QCPool";
        }
    }
}
