/*
 * Validates and completes add, update, delete and load actions on the quality control test pool
 * form. Each "before" handler freezes the form, creates a new pool document and fills it with
 * LoadFromForm. That document then decides whether the action may continue, and the handler
 * cancels it with SetBubbleEvent(false) and a translated message when it may not. Add and update
 * keep that document in the tempUdo field so the matching "after" handler calls AfterAdd or
 * AfterUpdate on the same object. Update also keeps the form in tempForm, which
 * OnFormDataUpdateAfter unfreezes, reloads and releases, so the before handler has to run first.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.WinForm.ChooseFromList;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.Core.UI.WindowsForm.ChooseFromList;
using CylaLia.ProcessForce.UI.Forms.DocumentForms;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolDataEventHandler : ApplicationDataEvent
    {
        public QualityControlTestPoolDataEventHandler() : base() { }

        /// <summary>
        /// Runs before a new pool is saved. A failure reported by the document or an exception
        /// cancels the add, and the finally block unfreezes and releases the form on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The new document goes into the shared tempUdo field because
                    // OnFormDataAddAfter calls AfterAdd on this same instance.
                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool) as API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // A false result cancels the add and puts the document's ErrorDescription
                    // inside the translated add-error message.
                    if(!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    // An exception also cancels the add, so a failed check does not let the save
                    // through; the error is also registered with ExceptionHandler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs after the add attempt whether or not it succeeded: AfterAdd receives ActionSuccess,
        /// and the user data sources are cleared in both cases. Errors here are shown on the status
        /// bar and registered instead of cancelling, since the add has already been processed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource formDataSource = form.DataSources;
                SAPbouiCOM.UserDataSources uds = formDataSource.UserDataSources;
                // These user data sources are emptied after every add; OnFormDataDeleteBefore
                // clears only the first six of them.
                List<string> udsKeys = new List<string>(new string[] { "ItmNamDs", "ItmUoMDs", "UsdCntDs", "TPrlTCDs", "CmplNoDs", "InspTCDs", "NInsTCDs","NcSerDs","TrMfDNmDs","TrMfSerDs","TrMfONmDs","TrMfOStDs","TrMfOTCDs"});
                try
                {
                    foreach (string key in udsKeys)
                    {
                        // If Item throws for a key, the outer catch ends the loop, so the keys
                        // after it keep their values.
                        SAPbouiCOM.UserDataSource uds1 = uds.Item(key);
                        try
                        {
                            // A failure to set one value is ignored and the loop moves on to the
                            // next key; the source is released either way.
                            uds1.ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            Memory.ReleaseComObject(uds1);
                        }
                    }
                }
                catch { }
                finally
                {
                    // Released in reverse order of acquisition: the collection, then the
                    // DataSources object, then the form.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(formDataSource);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Runs before an existing pool is saved. When the pool is being closed, the document
        /// checks its test results and the user may confirm or cancel; LoadToFormBeforeUpdate then
        /// decides whether the update goes ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field rather than a local because OnFormDataUpdateAfter
                // reuses it to unfreeze and reload the form; it is released here only when the
                // update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);

                    tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool) as API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // Only a pool whose status equals the name of the CL status value gets the
                    // closing check; any other status goes straight to LoadToFormBeforeUpdate.
                    if (tempUdo.U_Status == QualityControlTestPoolStatus.CL.ToString())
                    {
                        string messageKey = "";
                        // The result selects a message key: 1 to 5 map to the warnings below,
                        // while 0 or any other value leaves the key empty and skips the prompt.
                        // For example, a result of 4 selects the rejection-count warning without
                        // the note about unclosed samples.
                        switch (tempUdo.CheckIfTestStatusOfQCTestPoolIsCorrect())
                        {
                            case 0:
                                {
                                    messageKey = "";
                                    break;
                                }
                            case 1:
                                {
                                    messageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                                    break;
                                }
                            case 2:
                                {
                                    messageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient";
                                    break;
                                }
                            case 3:
                                {
                                    messageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                                    break;
                                }
                            case 4:
                                {
                                    messageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient";
                                    break;
                                }
                            case 5:
                                {
                                    messageKey = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                                    break;
                                }
                        }

                        if(!string.IsNullOrWhiteSpace(messageKey))
                        {
                            // The message box shows Yes as button 1 and No as button 2, so
                            // answering No cancels the update; Yes continues to
                            // LoadToFormBeforeUpdate despite the warning.
                            if (ConnectionHolder.Application.MessageBox(
                                        Translation.GetTranslatedMessage(messageKey),
                                        2,
                                        Translation.GetTranslatedMessage("Yes"),
                                        Translation.GetTranslatedMessage("No"),
                                        "") == 2)
                            {
                                SetBubbleEvent(false);
                                return;
                            }
                        }
                    }
                    // Reached when there was no warning or the user answered Yes; a false result
                    // cancels with the document's ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // The form is unfrozen on every path; the bubble flag then decides whether it
                    // is released here or left for OnFormDataUpdateAfter.
                    tempForm.Freeze(false);
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Completes an update using the tempUdo and tempForm set by OnFormDataUpdateBefore.
        /// AfterUpdate runs whatever the outcome, but only a successful update reloads the form,
        /// sets its mode and writes the Load data source. tempForm is released in the finally block
        /// on every path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                tempForm.Freeze(false);
                
                // CurrentForm is fetched again as a separate object from tempForm: LoadToForm
                // fills tempForm, while the mode and the Load data source are set on this object,
                // and each is released on its own.
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as UIUDOBean).LoadToForm(tempForm);
                        // A closed pool is shown in view mode; any other status is set to OK mode.
                        if (tempUdo.U_Status == QualityControlTestPoolStatus.CL.ToString())
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                        }
                        else
                        {
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                        }
                        // Item throws when the form has no Load user data source, so the catch
                        // creates it as a short number of size 5 and then writes the same value.
                        try
                        {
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
            catch (Exception e)
            {
                // tempForm is unfrozen again here because an exception thrown by AfterUpdate skips
                // the unfreeze above.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs before a pool is deleted. The document decides through CanDelete. When deletion is
        /// refused it is cancelled with a translated message; otherwise six user data sources are
        /// emptied and the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IQualityControlTestPool udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    // CanDelete is asked of a document filled from the form just above, through
                    // the IUDOBean interface.
                    if(!(udo as IUDOBean).CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // All six sources are fetched before the inner try, so its finally can
                        // release each of them; failures to set a value are ignored and do not
                        // cancel the delete, but an Item call that throws here reaches the outer
                        // catch and cancels it.
                        SAPbouiCOM.DataSource formDataSource = form.DataSources;
                        SAPbouiCOM.UserDataSources uds = formDataSource.UserDataSources;
                        SAPbouiCOM.UserDataSource itmNamDs = uds.Item("ItmNamDs");
                        SAPbouiCOM.UserDataSource itmUoMDs = uds.Item("ItmUoMDs");
                        SAPbouiCOM.UserDataSource usdCntDs = uds.Item("UsdCntDs");
                        SAPbouiCOM.UserDataSource tPrlTCDs = uds.Item("TPrlTCDs");
                        SAPbouiCOM.UserDataSource ComplainNoDs = uds.Item("CmplNoDs");
                        SAPbouiCOM.UserDataSource InspectionTypeCode = uds.Item("InspTCDs");
                        try
                        {
                            itmNamDs.ValueEx = "";
                            itmUoMDs.ValueEx = "";
                            usdCntDs.ValueEx = "";
                            tPrlTCDs.ValueEx = "";
                            ComplainNoDs.ValueEx = "";
                            InspectionTypeCode.ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            Memory.ReleaseComObject(InspectionTypeCode);
                            Memory.ReleaseComObject(ComplainNoDs);
                            Memory.ReleaseComObject(tPrlTCDs);
                            Memory.ReleaseComObject(usdCntDs);
                            Memory.ReleaseComObject(itmUoMDs);
                            Memory.ReleaseComObject(itmNamDs);
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(formDataSource);
                        }
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs after a pool has been read into the form. The document is filled from the form,
        /// passes its values back with LoadToFormAfterLoad, and FormTools then adjusts the form's
        /// controls for that document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    
                    API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool) as API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool;
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    FormTools.SetControlsOnQCTestPoolForm(form, udo);
                }
                catch (Exception e)
                {
                    // The load has already happened, so errors are only shown on the status bar
                    // and registered, not used to cancel anything.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Decides whether this handler receives the event: true only when the form's FormTypeEx
        /// equals the name of the DORBEFEN_QCPool form type value.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                bool isObsługiwany = businessObjectInfo.FormTypeEx == CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool.QualityControlTestPoolFormTypes.DORBEFEN_QCPool.ToString();
                return isObsługiwany;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
