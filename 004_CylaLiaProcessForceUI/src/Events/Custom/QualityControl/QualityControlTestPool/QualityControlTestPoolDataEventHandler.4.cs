/*
 * Handles the data events of the quality control test pool form: before and after add, before and
 * after update, before delete, and after load. Each "before" handler builds a test pool document
 * from the factory and fills it from the form. It then either lets the action go ahead or cancels
 * it through SetBubbleEvent(false) with a translated message. The tempUdo field carries the
 * document from the add or update "before" handler to the matching "after" handler, and tempForm
 * carries the form between the two update handlers, so each "before" handler must run ahead of its
 * "after" partner. Most handlers freeze the form while they work, and all of them release the COM
 * objects they obtain in finally blocks.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    internal partial class QualityControlTestPoolDataEventHandler : ApplicationDataEvent
    {
        public QualityControlTestPoolDataEventHandler()
        {
        }

        /// <summary>
        /// Loads tempUdo from the form with the flag true, then lets LoadToFormBeforeAdd write back
        /// to the form; a false result cancels the add and puts tempUdo.ErrorDescription into the
        /// translated add error. tempUdo stays set for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QCPool) as IQualityControlTestPool;
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building or loading also cancels the add and is
                    // registered with the exception handler; the finally still unfreezes and
                    // releases the form.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so a failure reading CurrentForm or inside the finally
                // reaches the caller.
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the tempUdo stored by OnFormDataAddBefore, so that handler must
        /// have run first for this add. It then empties a fixed set of user data sources on the
        /// form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                // These thirteen user data sources are cleared after every add, whether or not
                // ActionSuccess is true, because the clearing does not check it.
                var optionsToClear = new List<string> { "ItmNamDs", "ItmUoMDs", "UsdCntDs", "TPrlTCDs", "CmplNoDs", "InspTCDs", "NInsTCDs", "NcSerDs", "TrMfDNmDs", "TrMfSerDs", "TrMfONmDs", "TrMfOStDs", "TrMfOTCDs" };
                // If Item throws for one of the names, control leaves the loop for the empty
                // catch, so the names after it are not cleared.
                try
                {
                    foreach (var opt in optionsToClear)
                    {
                        var ds = userDataSources.Item(opt);
                        // A failing ValueEx assignment is swallowed here, so the loop goes on to
                        // release ds and clear the next source.
                        try
                        {
                            ds.ValueEx = "";
                        }
                        catch
                        {
                        }
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch
                {
                }
                finally
                {
                    // Released from the innermost object outward, in reverse order of acquisition.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // An after handler does not call SetBubbleEvent; errors are only shown on the
                // status bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in the tempForm field rather than a local so OnFormDataUpdateAfter can
                // reuse the same form reference.
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QCPool) as IQualityControlTestPool;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // The closing checks run only when the document status loaded from the form is
                    // "CL".
                    if (tempUdo.U_Status == "CL")
                    {
                        string errorMessageKey = "";

                        // Maps the check result to a message key: 0 gives no key, and 1 to 5 each
                        // give one key. Any other value also leaves the key empty, the same as 0.
                        // For example, a result of 3 selects the rejection-count message about
                        // samples that are not closed.
                        switch (tempUdo.CheckIfTestStatusOfQCTestPoolIsCorrect())
                        {
                            case 0:
                                errorMessageKey = "";
                                break;
                            case 1:
                                errorMessageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                                break;
                            case 2:
                                errorMessageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient";
                                break;
                            case 3:
                                errorMessageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                                break;
                            case 4:
                                errorMessageKey = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient";
                                break;
                            case 5:
                                errorMessageKey = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                                break;
                        }

                        // With an empty key the condition short-circuits and no box appears.
                        // Otherwise the box offers Yes as button 1 and No as button 2. Choosing No
                        // cancels the update with no further message, and choosing Yes continues
                        // to LoadToFormBeforeUpdate.
                        if (!string.IsNullOrWhiteSpace(errorMessageKey) && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(errorMessageKey), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 2)
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                    }

                    // A false result cancels the update and puts tempUdo.ErrorDescription into the
                    // translated update error.
                    var result = (tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                    if (!result)
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // This return does not skip the finally, which still unfreezes tempForm and
                    // releases it because the bubble event is now false.
                    return;
                }
                finally
                {
                    tempForm.Freeze(false);
                    // tempForm is released here only when the update was cancelled. When the
                    // update goes ahead, the reference is kept for OnFormDataUpdateAfter, which
                    // releases it in its own finally.
                    if (!GetBubbleEvent())
                        Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                tempForm.Freeze(false);

                // Two form references are used: tempForm, saved by OnFormDataUpdateBefore,
                // receives LoadToForm, while this freshly read form gets the freeze, the mode and
                // the "Load" value.
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    if (businessObjectInfo.ActionSuccess)// update successfull
                    {
                        (tempUdo as UIUDOBean).LoadToForm(tempForm);

                        // A document with status "CL" puts the form in view mode; any other status
                        // puts it in OK mode.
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
                            // If the "Load" user data source does not exist, Item throws, and the
                            // catch adds it as a short number of size 5 before setting the same
                            // value.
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
                    // On a failed update only AfterUpdate and the unfreezing take effect; the form
                    // is left as it was.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on both the normal path and the error path, ending the tempForm reference
                // taken in OnFormDataUpdateBefore.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Uses a local document and leaves tempUdo untouched. The delete is cancelled when
        /// CanDelete returns false; otherwise six user data sources are emptied.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IQualityControlTestPool udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QCPool);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var itmNamDs = userDataSources.Item("ItmNamDs");
                        var itmUoMDs = userDataSources.Item("ItmUoMDs");
                        var usdCntDs = userDataSources.Item("UsdCntDs");
                        var tPrlTCDs = userDataSources.Item("TPrlTCDs");
                        var cmplNoDs = userDataSources.Item("CmplNoDs");
                        var inspTCDs = userDataSources.Item("InspTCDs");

                        // A single try covers all six assignments, so the first one that throws
                        // silently skips the rest.
                        try
                        {
                            itmNamDs.ValueEx = "";
                            itmUoMDs.ValueEx = "";
                            usdCntDs.ValueEx = "";
                            tPrlTCDs.ValueEx = "";
                            cmplNoDs.ValueEx = "";
                            inspTCDs.ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            // Released in reverse order of acquisition, the data source items
                            // before their collections.
                            Memory.ReleaseComObject(inspTCDs);
                            Memory.ReleaseComObject(cmplNoDs);
                            Memory.ReleaseComObject(tPrlTCDs);
                            Memory.ReleaseComObject(usdCntDs);
                            Memory.ReleaseComObject(itmUoMDs);
                            Memory.ReleaseComObject(itmNamDs);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form, lets it write its after-load values
        /// back, and then sets the form's controls from the same document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IQualityControlTestPool udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QCPool);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    FormTools.SetControlsOnQCTestPoolForm(form, udo);
                }
                catch (Exception ex)
                {
                    // Load errors are shown on the status bar and registered; the load itself is
                    // not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The handler reacts only to events from forms of type DORBEFEN_QCPool. All other
                // forms are passed over.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_QCPool";
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
