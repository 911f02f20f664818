/*
 * Handles the add, update, delete and load data events of the quality control test pool form in
 * the SAP Business One UI. Each handler creates a pool document through the UDO factory, fills it
 * from the form, and then either checks and prepares it before the database action or writes
 * results back to the form after it. Before-events cancel the action with SetBubbleEvent(false)
 * and a translated message; after-events can only show and log errors. The add and update pairs
 * share the bean through tempUdo, and the update pair also keeps the form in tempForm, so each
 * before-event must run before its after-event. The form is frozen while it is worked on, and COM
 * references are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolDataEventHandler: ApplicationDataEvent
    {
        public QualityControlTestPoolDataEventHandler()
        {
        }

        /// <summary>
        /// Builds tempUdo from the form so that OnFormDataAddAfter can call AfterAdd on the same
        /// bean; when LoadToFormBeforeAdd returns false, the add is cancelled and the bean's
        /// ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
                return;
            }
            catch (Exception Exc)
            {
                // Any exception while reading or preparing the form also cancels the add, so the
                // add does not go ahead with a partly prepared bean.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", Exc.Message));
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                return;
            }
            finally
            {
                // Runs on every path, including a cancel, so the form is never left frozen.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Passes the outcome of the add to the bean from OnFormDataAddBefore, then empties the
        /// helper user data sources listed below.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                // Item throws for a missing code, and the empty outer catch then ends the loop;
                // for example, if "NcSerDs" were missing, the four codes after it would keep their
                // values.
                var itemCodes = new List<String> { "ItmNamDs", "ItmUoMDs", "UsdCntDs", "TPrlTCDs", "CmplNoDs", "InspTCDs", "NInsTCDs", "NcSerDs", "TrMfDNmDs", "TrMfSerDs", "TrMfONmDs", "TrMfOStDs", "TrMfOTCDs" };
                try
                {
                    foreach (var code in itemCodes)
                    {
                        var userDataSource = userDataSources.Item(code);
                        try
                        {
                            // A failed assignment is ignored for this one source, so the loop goes
                            // on to clear the rest.
                            userDataSource.ValueEx = "";
                        }
                        catch
                        {

                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // Released in the reverse order of acquisition, inner objects before the
                    // objects they came from.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
                return;
            }
            catch (Exception ex)
            {
                // The record has already been written at this point, so a failure in the
                // after-add step cannot cancel the add; it is shown and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field rather than a local because OnFormDataUpdateAfter
            // reloads the bean into this same form. For that reason it is released here only
            // when the update is cancelled.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // The closing check runs only when the pool is being saved with status "CL".
                if (tempUdo.U_Status == "CL")
                {
                    var resourceId = "";

                    // Results 1 to 5 each select a warning message; 0, or any value outside 1 to
                    // 5, leaves resourceId empty, so the save goes ahead without a question.
                    switch (tempUdo.CheckIfTestStatusOfQCTestPoolIsCorrect())
                    {
                        case 0: resourceId = ""; break;
                        case 1: resourceId = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool"; break;
                        case 2: resourceId = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient"; break;
                        case 3: resourceId = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool"; break;
                        case 4: resourceId = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient"; break;
                        case 5: resourceId = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified"; break;
                    }
                    if (!String.IsNullOrWhiteSpace(resourceId))
                    {
                        // The question has Yes and No buttons, with button 2 ("No") as the
                        // default; a return of 2 means No was chosen, so the update is cancelled,
                        // while Yes lets it go on to LoadToFormBeforeUpdate.
                        if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(resourceId), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 2)
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                    }
                }

                // A false result cancels the update and shows the bean's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
                return;
            }
            catch (Exception Exc)
            {
                // Any exception cancels the update as well; the finally block then sees the
                // cancelled bubble event and releases tempForm.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Exc.Message));
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                return;
            }
            finally
            {
                // The freeze is undone here. The form reference must stay valid for the matching
                // after-update event, so it is released only when the update is cancelled.
                tempForm.Freeze(false);
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Completes the update started in OnFormDataUpdateBefore, using the tempUdo and tempForm
        /// values stored there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                tempForm.Freeze(false);
                // A second reference to the form, released in the inner finally; tempForm is
                // released separately in the outer finally.
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The bean is written back and the mode changed only after a successful
                    // update; after a failure the form is left as it is.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as UIUDOBean).LoadToForm(tempForm);
                        // A closed pool is switched to view mode. Any other pool is set to OK mode
                        // on the same form.
                        if (tempUdo.U_Status == "CL")
                        {
                            form.Mode = BoFormMode.fm_VIEW_MODE;
                        }
                        else
                        {
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                        try
                        {
                            // Item throws when the "Load" source does not exist yet, so the catch
                            // creates it as a short number of width 5 and then sets it.
                            form.DataSources.UserDataSources.Item("Load").Value = "8";
                        }
                        catch
                        {
                            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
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
            catch (Exception Exc)
            {
                // The update has already run at this point, so an error can only be shown and
                // logged.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Exc.Message);
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
            }
            finally
            {
                // Runs on every path and ends the hold on the form taken in
                // OnFormDataUpdateBefore.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Uses a local bean instead of tempUdo, because no after-delete handler needs it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityControlTestPool qualityControlTestPool = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool);
                (qualityControlTestPool as UIUDOBean).LoadFromForm(form, true);
                // A refused delete is cancelled with a fixed message that gives no reason from the
                // bean.
                if (!qualityControlTestPool.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // Clears six of the sources that are also cleared after an add. The Item calls run
                // outside the inner try, so a missing source goes to the outer catch and cancels
                // the delete.
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var itmNamDs = userDataSources.Item("ItmNamDs");
                var itmUoMDs = userDataSources.Item("ItmUoMDs");
                var usdCntDs = userDataSources.Item("UsdCntDs");
                var tPrlTCDs = userDataSources.Item("TPrlTCDs");
                var cmplNoDs = userDataSources.Item("CmplNoDs");
                var inspTCDs = userDataSources.Item("InspTCDs");
                try
                {
                    // An exception here stops the remaining assignments, but the empty catch lets
                    // the delete continue.
                    itmNamDs.ValueEx = "";
                    itmUoMDs.ValueEx = "";
                    usdCntDs.ValueEx = "";
                    tPrlTCDs.ValueEx = "";
                    cmplNoDs.ValueEx = "";
                    inspTCDs.ValueEx = "";
                }
                catch
                {

                }
                finally
                {
                    // Released in reverse order of acquisition, the data sources before the
                    // collections they came from.
                    Memory.ReleaseComObject(inspTCDs);
                    Memory.ReleaseComObject(cmplNoDs);
                    Memory.ReleaseComObject(tPrlTCDs);
                    Memory.ReleaseComObject(usdCntDs);
                    Memory.ReleaseComObject(itmUoMDs);
                    Memory.ReleaseComObject(itmNamDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
                return;
            }
            catch (Exception Exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", Exc.Message));
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Reads the loaded record back from the form so the bean can fill in derived form values.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityControlTestPool qualityControlTestPool = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool);
                (qualityControlTestPool as UIUDOBean).LoadFromForm(form, true);
                (qualityControlTestPool as UIUDOBean).LoadToFormAfterLoad(form);
                // Sets the controls only after LoadToFormAfterLoad has written the bean's values
                // to the form, so the settings are based on the loaded pool.
                FormTools.SetControlsOnQCTestPoolForm(form, qualityControlTestPool);
                return;
            }
            catch (Exception Exc)
            {
                // A load error is only shown and logged; the record stays loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Exc.Message);
                ExceptionHandler.RegisterError(Exc.Message, true, Exc);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Passes on only events whose form type is "DORBEFEN_QCPool", the same id given in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QCPool";
        }

    }
}
