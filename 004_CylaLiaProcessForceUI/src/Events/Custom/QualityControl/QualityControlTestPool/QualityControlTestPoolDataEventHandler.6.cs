/*
 * Handles the add, update, delete and load data events of forms of type "DORBEFEN_QCPool" by
 * passing form contents through a quality control test pool document object made by the UDO
 * factory. Each handler freezes the form, loads the document from it and calls the document's
 * matching hook. Before-handlers cancel the event with SetBubbleEvent(false, message) on failure,
 * and after-handlers only show a status bar error. The fields tempUdo and tempForm carry state
 * from each before-handler to its after-handler, so each After call relies on its Before call for
 * the same action having run first. COM references are released through Memory.ReleaseComObject
 * once used.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolDataEventHandler : ApplicationDataEvent
    {
        public QualityControlTestPoolDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Builds the document from the form and lets it validate or fill the form before the add;
        /// a false result cancels the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // Stored in tempUdo, not a local, so OnFormDataAddAfter can call AfterAdd on
                    // this same object.
                    tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otQualityControlTestPool) as API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }                    
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, so a record is not added after a failed
                    // preparation.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on every path, including a cancelled add, so the form is never left
                    // frozen.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs the document's after-add hook, then clears a fixed set of form user data sources,
        /// whether or not the add succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = null;
                try
                {
                    (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    form = businessObjectInfo.CurrentForm;
                    var dataSources = form.DataSources;
                    var dataSource = dataSources.UserDataSources;


                    // Thirteen user data source names whose values are blanked after an add; the
                    // first six are also the ones cleared before a delete.
                    System.Collections.Generic.List<string> dataSourceToEmpty = new System.Collections.Generic.List<string>() { "ItmNamDs", "ItmUoMDs", "UsdCntDs", "TPrlTCDs", "CmplNoDs", "InspTCDs",
                                                                                                                                 "NInsTCDs", "NcSerDs", "TrMfDNmDs", "TrMfSerDs", "TrMfONmDs", "TrMfOStDs", "TrMfOTCDs"};

                    try
                    {
                        // A failing ValueEx assignment is caught per item, so the loop goes on to
                        // the next name, but a failing Item lookup leaves the loop early.
                        foreach (string dataSourceItem in dataSourceToEmpty)
                        {
                            var userDataSouce = dataSource.Item(dataSourceItem);
                            try
                            {
                                userDataSouce.ValueEx = "";
                            }
                            catch { }
                            finally
                            {
                                Memory.ReleaseComObject(userDataSouce);
                            }
                        }
                    }
                    catch { }
                    finally
                    {
                        // Released in the reverse order of acquisition, child before parent, and
                        // also when the clearing loop fails.
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(form);
                    }
                    
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            { 
                throw; 
            }
        }

        /// <summary>
        /// Validates a pool being saved with status "CL" and asks the user whether to go on despite
        /// problems, then runs the document's before-update hook.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in the tempForm field rather than a local, because OnFormDataUpdateAfter
                // needs this form reference.
                tempForm = businessObjectInfo.CurrentForm; 
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otQualityControlTestPool) as API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    if (tempUdo.U_Status == "CL")
                    {
                        string messageToDisplay = "";
                        // The check returns a code; 0 means no problem, 1 to 5 each pick a
                        // translation key, and any other value leaves the message empty so no
                        // question is asked.
                        switch (tempUdo.CheckIfTestStatusOfQCTestPoolIsCorrect())
                        {
                            case 0:
                                messageToDisplay = "";
                                break;
                            case 1:
                                messageToDisplay = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                                break;
                            case 2:
                                messageToDisplay = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient";
                                break;
                            case 3:
                                messageToDisplay = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                                break;
                            case 4:
                                messageToDisplay = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient";
                                break;
                            case 5:
                                messageToDisplay = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                                break;
                        }

                        if (!String.IsNullOrWhiteSpace(messageToDisplay))
                        {
                            // Message box with Yes as button 1 and No as button 2, where 2 is also
                            // the default; choosing No cancels the update and returns. For
                            // example, a result of 3 shows the rejection-count message, and
                            // pressing No returns 2 and stops the save.
                            if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(messageToDisplay),2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No")) == 2)
                            {
                                SetBubbleEvent(false);
                                // Returning here still runs the finally block, which unfreezes
                                // and, since the event is now cancelled, releases tempForm.
                                return;
                            }
                        }
                    }

                    // Only reached when no message was shown or the user chose Yes.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form is released here only when the update is cancelled, else
                    // OnFormDataUpdateAfter still uses tempForm and releases it.
                    tempForm.Freeze(false);
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            { 
                throw; 
            }
        }

        /// <summary>
        /// Runs the document's after-update hook, and on success reloads the form from the document
        /// and sets its mode; tempForm from OnFormDataUpdateBefore is released at the end on every
        /// path.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    tempForm.Freeze(false);                    
                    // A second reference to the current form, used for freezing, mode and data
                    // sources, while the document is written back through tempForm.
                    SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // On a failed update the form is left as it is, with no reload or mode
                        // change.
                        if (businessObjectInfo.ActionSuccess)
                        {
                            (tempUdo as UIUDOBean).LoadToForm(tempForm);
                            form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                            if (tempUdo.U_Status == "CL")
                            {
                                // A closed pool is switched to view mode after OK mode is set,
                                // so the form ends read-only.
                                form.Mode = SAPbouiCOM.BoFormMode.fm_VIEW_MODE;
                            }

                            try
                            {
                                // If the "Load" user data source does not exist yet, Item throws
                                // and the catch creates it as a short number of size 5 before
                                // setting the same value.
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
                    // Unfreezes tempForm also when the update work failed.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Blocks the delete when the document says it cannot be deleted, otherwise blanks six form
        /// user data sources before the delete goes on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otQualityControlTestPool);
                    udo.LoadFromForm(form, true);

                    // The return inside the try still runs the finally, so the form is unfrozen
                    // and released when the delete is refused.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }

                    var dataSources = form.DataSources;
                    var dataSource = dataSources.UserDataSources;

                    var ItmNam = dataSource.Item("ItmNamDs");
                    var ItmUM = dataSource.Item("ItmUoMDs");
                    var UsdCnt = dataSource.Item("UsdCntDs");
                    var TPrlTC = dataSource.Item("TPrlTCDs");
                    var CmplNo = dataSource.Item("CmplNoDs");
                    var InspTC = dataSource.Item("InspTCDs");
                    // An error while blanking is ignored so it does not cancel the delete; the
                    // finally still releases all eight references in reverse order of acquisition.
                    try
                    {
                        ItmNam.ValueEx = "";
                        ItmUM.ValueEx = "";
                        UsdCnt.ValueEx = "";
                        TPrlTC.ValueEx = "";
                        CmplNo.ValueEx = "";
                        InspTC.ValueEx = "";

                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(InspTC);
                        Memory.ReleaseComObject(CmplNo);
                        Memory.ReleaseComObject(TPrlTC);
                        Memory.ReleaseComObject(UsdCnt);
                        Memory.ReleaseComObject(ItmUM);
                        Memory.ReleaseComObject(ItmNam);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(dataSources);
                    }                    
                }
                catch (Exception ex)
                {
                    // An exception anywhere in the check cancels the delete and registers the
                    // error.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            { throw; }
        }

        /// <summary>
        /// Rebuilds the document from the loaded form, lets it complete the form, then sets the
        /// form's controls from the document's state.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A local document is used here, so loading a record leaves tempUdo from an
                    // add or update untouched.
                    API.Documents.QualityControl.QualityControlTestPool.IQualityControlTestPool udo = API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otQualityControlTestPool);
                    udo.LoadFromForm(form, true);
                    udo.LoadToFormAfterLoad(form);

                    // Runs after LoadToFormAfterLoad, so the controls are set from the form and
                    // document as that hook leaves them.
                    API.UI.Tools.FormTools.SetControlsOnQCTestPoolForm(form, udo);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
                
            }
            catch (Exception ex)
            { throw; }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx is exactly "DORBEFEN_QCPool" are taken by this
        /// handler, the same form type named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QCPool";
        }
    }
}
