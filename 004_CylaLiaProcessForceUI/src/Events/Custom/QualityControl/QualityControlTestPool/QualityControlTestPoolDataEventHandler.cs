/*
 * Handles data events of the quality control test pool form. Before add, update and delete, it
 * builds a test pool document from the form through the UDO factory and lets that document check
 * or adjust the form, cancelling the event through SetBubbleEvent with a translated message when
 * the check fails. The add and update pairs share the fields tempUdo and tempForm: the Before
 * handler stores them and the matching After handler reports the outcome to the same document.
 * Handlers that freeze the form unfreeze it in a finally block and release the COM objects they
 * obtained. After add and before delete, a set of user data sources is blanked.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using UdoBeans = CylaLia.ProcessForce.API.Core.UIUDOBean;
using IUDOBeans = CylaLia.ProcessForce.API.Core.IUDOBean;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTestPool
{
    [EnableEvent("DORBEFEN_QCPool")]
    partial class QualityControlTestPoolDataEventHandler : ApplicationDataEvent

    {
        public QualityControlTestPoolDataEventHandler() : base() { }

        /// <summary>
        /// Builds a test pool document from the form's current data and asks it to prepare the form
        /// for adding. A false result cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // Stored in the shared field rather than a local so that OnFormDataAddAfter can
                // call AfterAdd on this same instance.
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                (tempUdo as UdoBeans).LoadFromForm(tempForm, true);

                if (!(tempUdo as UdoBeans).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so a partly prepared form is not saved; the
                // error is then registered with the exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // The form reference came from businessObjectInfo and is released here whether or
                // not the add was cancelled.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd receives ActionSuccess, so it runs after failed adds too; the data source
            // cleanup below also runs in both cases.
            try
            {
                (tempUdo as UdoBeans).AfterAdd(businessObjectInfo.ActionSuccess);

                Form tempForm = businessObjectInfo.CurrentForm;
                DataSource dataSource = tempForm.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                // Thirteen user data sources to be blanked once the add has been processed, so
                // that their values are not left on the form.
                List<string> userDataSourceNames = new List<string>()
                                                    {"ItmNamDs",
                                                     "ItmUoMDs",
                                                     "UsdCntDs",
                                                     "TPrlTCDs",
                                                     "CmplNoDs",
                                                     "InspTCDs",
                                                     "NInsTCDs",
                                                     "NcSerDs",
                                                     "TrMfDNmDs",
                                                     "TrMfSerDs",
                                                     "TrMfONmDs",
                                                     "TrMfOStDs",
                                                     "TrMfOTCDs"};

                // The outer catch is empty, so if Item throws for one name, the loop ends silently
                // and the remaining names are not blanked.
                try
                {
                    foreach (string userDataSourceName in userDataSourceNames)
                    {
                        UserDataSource userDataSource = userDataSources.Item(userDataSourceName);
                        // Errors while setting a single value are swallowed so the loop moves on
                        // to the next name, and the source is still released.
                        try
                        {
                            userDataSource.ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                catch { }
                finally
                {
                    // Released in reverse order of acquisition: user data sources, then the data
                    // source container, then the form.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This sets the class field rather than a local, and the form is released in this
            // method only when the update is cancelled. OnFormDataUpdateAfter unfreezes and
            // reloads this same form object.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // Replaces any document left in tempUdo by an earlier event; OnFormDataUpdateAfter
                // uses this instance.
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool) as IQualityControlTestPool;
                (tempUdo as UdoBeans).LoadFromForm(tempForm, true);

                // The closing check only runs when the document read from the form has status
                // "CL".
                if (tempUdo.U_Status == "CL")
                {
                    string messageCode = "";
                    // Results 1 to 4 select a message about too few acceptance or rejection
                    // counts, with or without unclosed samples; 5 means a test status is missing.
                    // Result 0 and any unlisted value leave messageCode empty, so no question is
                    // shown.
                    switch (tempUdo.CheckIfTestStatusOfQCTestPoolIsCorrect())
                    {
                        case 0:
                            messageCode = "";
                            break;

                        case 1:
                            messageCode = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                            break;

                        case 2:
                            messageCode = "DORBEFEN_QualityControlTestPoolClosing_CountOfAcceptanceNumberRequiredIsInsufficient";
                            break;

                        case 3:
                            messageCode = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient_NotClosedQCTestSamplesInQCTestPool";
                            break;

                        case 4:
                            messageCode = "DORBEFEN_QualityControlTestPoolClosing_CountOfRejectionNumberRequiredIsInsufficient";
                            break;

                        case 5:
                            messageCode = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                            break;

                    }

                    if (!string.IsNullOrWhiteSpace(messageCode))
                    {
                        // Shows a Yes/No box with No as the default button. A return value of 2
                        // means No was chosen, which cancels the update without an error text.
                        if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(messageCode), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 2)
                        {
                            SetBubbleEvent(false);
                            // Returning still runs the finally block, which unfreezes the form
                            // and, because the event is now cancelled, releases tempForm.
                            return;
                        }
                    }
                }

                // Runs only when the closing question was skipped or answered Yes; a false result
                // cancels the update with the document's ErrorDescription.
                if (!(tempUdo as UdoBeans).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // On success the form reference stays in the field for OnFormDataUpdateAfter,
                // which releases it.
                if (!GetBubbleEvent())
                    Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Initialised to null because the catch block below can run before CurrentForm is
            // read.
            Form form = null;
            try
            {
                (tempUdo as UdoBeans).AfterUpdate(businessObjectInfo.ActionSuccess);
                // Unfreezes the form stored by OnFormDataUpdateBefore before the current form
                // reference is frozen.
                tempForm.Freeze(false);

                // A second reference taken from this event; it is frozen and released
                // independently of tempForm.
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // On a failed update, the form's mode and values are left as they are.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as UdoBeans).LoadToForm(tempForm);
                        // A closed pool is switched to view mode so it cannot be edited further;
                        // any other status returns to OK mode.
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
                            // If Item throws, the "Load" data source is assumed to be missing; the
                            // catch creates it as a short number of size 5 and then sets the same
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
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception ex)
            {
                // Makes sure the stored form is not left frozen when AfterUpdate or a later step
                // throws.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form reference kept since OnFormDataUpdateBefore, on both the
                // success and error paths.
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A local document is used, so the shared tempUdo field is not changed by a
                // delete.
                IQualityControlTestPool tempUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool);
                (tempUDO as UdoBeans).LoadFromForm(form, true);

                // Deletion is refused, with a fixed translated message, when the document reports
                // that it cannot be deleted.
                if (!tempUDO.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // The outer finally still unfreezes and releases the form; no data source
                    // objects exist yet at this point.
                    return;
                }
                
                DataSource dataSource = form.DataSources;
                UserDataSources userDataSources = dataSource.UserDataSources;
                UserDataSource userDataSource1 = userDataSources.Item("ItmNamDs");
                UserDataSource userDataSource2 = userDataSources.Item("ItmUoMDs");
                UserDataSource userDataSource3 = userDataSources.Item("UsdCntDs");
                UserDataSource userDataSource4 = userDataSources.Item("TPrlTCDs");
                UserDataSource userDataSource5 = userDataSources.Item("CmplNoDs");
                UserDataSource userDataSource6 = userDataSources.Item("InspTCDs");

                // All six assignments share one try, so an exception in one assignment skips the
                // rest and is swallowed; the delete still goes ahead.
                try
                {
                    userDataSource1.ValueEx = "";
                    userDataSource2.ValueEx = "";
                    userDataSource3.ValueEx = "";
                    userDataSource4.ValueEx = "";
                    userDataSource5.ValueEx = "";
                    userDataSource6.ValueEx = "";
                }
                catch { }
                finally
                {
                    // Released in reverse order of acquisition, with the containers last.
                    Memory.ReleaseComObject(userDataSource6);
                    Memory.ReleaseComObject(userDataSource5);
                    Memory.ReleaseComObject(userDataSource4);
                    Memory.ReleaseComObject(userDataSource3);
                    Memory.ReleaseComObject(userDataSource2);
                    Memory.ReleaseComObject(userDataSource1);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (System.Exception ex)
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // Local variables hide the shared fields, so loading a record does not touch the
                // state used by the add and update handlers.
                IQualityControlTestPool tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestPool);
                (tempUdo as UdoBeans).LoadFromForm(tempForm, true);
                (tempUdo as UdoBeans).LoadToFormAfterLoad(tempForm);
                // Sets the form's controls from the loaded document after its values have been
                // written back to the form.
                FormTools.SetControlsOnQCTestPoolForm(tempForm, tempUdo);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_QCPool" are handled here. This matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QCPool";
        }
    }
}
