/*
 * Handles the data events of the quality control test form by building a quality control test
 * object from the form's current contents for each add, update, delete and load. The before-add
 * and before-update handlers keep that object in the shared tempUdo field, and before-update also
 * keeps the form in tempForm. The matching after handlers reuse that state to report the outcome
 * and reload the form, so they depend on the before handlers having run first. Before handlers
 * cancel the action with a translated message on failure, while the after and load handlers only
 * show a status bar error. Most handlers freeze the form while they work and release COM wrappers
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestParam;
using CylaLia.ProcessForce.Infrastructure.DependencyInjection;
using CylaLia.Core.Helpers;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using Application = CylaLia.Core.UI.Application;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.QualityControl;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]           
    internal partial class QualityControlTestDataEventHandler : ApplicationDataEvent
    {
        public QualityControlTestDataEventHandler() : base()
        {
        }

        [return: Log(AttributeExclude = true)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read outside the try so the finally block can always unfreeze and
            // release it.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new object is created for every add and kept in tempUdo, because
                // OnFormDataAddAfter calls AfterAdd on this same instance.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestType) as IQualityControlTest2;
                tempUdo.LoadFromForm(form);
                
                // A false result from LoadToFormBeforeAdd refuses the add. Its ErrorDescription is
                // placed in the translated add error passed to SetBubbleEvent(false, ...).
                if (!tempUdo.LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, with the exception message in place of
                // ErrorDescription, and is registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        [return: Log(AttributeExclude = true)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterAdd runs first and receives the success flag, so it is called whether or
                // not the add succeeded. It uses the tempUdo instance created in
                // OnFormDataAddBefore.
                tempUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                Form form = businessObjectInfo.CurrentForm;
                DataSources dataSources = form.DataSources;

                UserDataSources userDataSources = dataSources.UserDataSources;
                // After every add these thirteen user data sources are reset to empty strings.
                // OnFormDataDeleteBefore clears only the first eight of the same names.
                List<string> joinedDatasources = new List<string>
                {
                    "UsdCntDs",
                    "TPrlTCDs",
                    "CmplNoDs",
                    "CmplDnoDs",
                    "InspTCDs",
                    "NInsTCDs",
                    "NcDNumDs",
                    "NcSerDs",
                    "TrMfDNmDs",
                    "TrMfSerDs",
                    "TrMfONmDs",
                    "TrMfOStDs",
                    "TrMfOTCDs"
                };
                try
                {
                    // If Item throws for a key, the outer empty catch ends the loop silently and
                    // later keys keep their values. A failure while setting ValueEx skips only
                    // that key.
                    foreach (string key in joinedDatasources)
                    {
                        UserDataSource udsGridDialogModeAfterAdd = userDataSources.Item(key);
                        try
                        {
                            // Errors on a single assignment are swallowed so the remaining sources
                            // are still cleared.
                            udsGridDialogModeAfterAdd.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            Memory.ReleaseComObject(udsGridDialogModeAfterAdd);
                        }
                    }

                }
                catch
                {

                }
                finally
                {
                    // The collection wrappers are released from innermost to outermost, after
                    // every item wrapper has been released inside the loop.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // In the after event the failure is only shown on the status bar and registered;
                // nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message);
            }
        }

        [return: Log(AttributeExclude = true)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in tempForm because OnFormDataUpdateAfter reloads the object
                // into this form and unfreezes it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("" , ObjectTypes.QualityControlTestType) as IQualityControlTest2;
                tempUdo.LoadFromForm(tempForm);
                // Closing is checked only when the status loaded from the form is Closed; other
                // statuses go straight to LoadToFormBeforeUpdate.
                if (tempUdo.U_Status == QCDocumentStatus.Closed)
                {
                    String translationKey = "";
                    // Correct, and any result without a case here, leave translationKey empty, so
                    // no question is asked.
                    switch (tempUdo.CheckIfTestStatusOfQCTestIsCorrect())
                    {
                        case QualityControlTestCloseErrorTypes.Correct:
                            translationKey = "";
                            break;
                        case QualityControlTestCloseErrorTypes.PropertieswithResultToBeDetermined:
                            translationKey = "DORBEFEN_QualityControlTestClosing_PropertiesWithResultToBeDetermined";
                            break;
                        case QualityControlTestCloseErrorTypes.QCTestStatusOfTestIsNotSpecified:
                            translationKey = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                            break;
                    }
                    // The Yes/No box defaults to the second button; a result of 2, the No answer,
                    // cancels the update without a message. The finally block still unfreezes the
                    // form after the return.
                    if (!String.IsNullOrWhiteSpace(translationKey) && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(translationKey), 
                        2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 2)
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                }
                // A false result from LoadToFormBeforeUpdate cancels the update with its
                // ErrorDescription in the translated update error.
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message);
            }
            finally
            {
                // This runs on every path, including the early return and the exception path.
                tempForm.Freeze(false);
            }
        }

        [return: Log(AttributeExclude = true)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // AfterUpdate receives the success flag and uses the tempUdo and tempForm set in
                // OnFormDataUpdateBefore.
                tempUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                tempForm.Freeze(false);
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // When the update failed, nothing is reloaded and the form mode is left
                    // unchanged.
                    if (businessObjectInfo.ActionSuccess)
                    {
                        // The object read before the update is written back into tempForm, the
                        // form stored by OnFormDataUpdateBefore.
                        tempUdo.LoadToForm(tempForm);
                        if (tempUdo.U_Status == QCDocumentStatus.Closed)
                        {
                            // A closed test is left in view mode; OK mode below is set only for
                            // tests that are not closed.
                            businessObjectInfo.CurrentForm.Mode = BoFormMode.fm_VIEW_MODE;
                        }

                        else form.Mode = BoFormMode.fm_OK_MODE;
                        // Item throws when no "Load" source exists. The catch then adds it as a
                        // short number of size 5 and sets the same value, so both paths leave
                        // "Load" at "8".
                        try
                        {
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
            catch (Exception ex)
            {
                // The catch unfreezes tempForm again, because an exception can occur before the
                // line that unfreezes it in the try block.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message);
            }
        }

        [return: Log(AttributeExclude = true)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Taken outside the try so the finally block can always unfreeze and release it.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument("" , ObjectTypes.QualityControlTestType) as IQualityControlTest2;
                qualityControlTest.LoadFromForm(form);
                // When CanDelete is false the delete is cancelled and no data source is cleared.
                if (!qualityControlTest.CanDelete()) SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    DataSources dataSources = form.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    // These Item calls sit outside the inner try. A missing name throws to the
                    // outer catch, which cancels the delete with the translated delete error.
                    UserDataSource usdUnitCounting = userDataSources.Item("UsdCntDs");
                    UserDataSource usdTestParamsTestCount = userDataSources.Item("TPrlTCDs"); 
                    UserDataSource usdCmplNo = userDataSources.Item("CmplNoDs");
                    UserDataSource usdCmplDoc = userDataSources.Item("CmplDnoDs");
                    UserDataSource usdInspTestCount = userDataSources.Item("InspTCDs");
                    UserDataSource usdNIncTestCount = userDataSources.Item("NInsTCDs");
                    
                    UserDataSource usdNcDocNum = userDataSources.Item("NcDNumDs");
                    UserDataSource usdNcSerNum = userDataSources.Item("NcSerDs");
                    try
                    {
                        // Clearing happens in the before event, so these values are already empty
                        // when the delete itself runs. A failure on one assignment skips all the
                        // assignments after it.
                        usdUnitCounting.ValueEx = "";
                        usdTestParamsTestCount.ValueEx = "";
                        usdCmplNo.ValueEx = "";
                        usdCmplDoc.ValueEx = "";
                        usdInspTestCount.ValueEx = "";
                        usdNIncTestCount.ValueEx = "";
                        usdNcDocNum.ValueEx = "";
                        usdNcSerNum.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Every item wrapper and both collection wrappers are released even if an
                        // assignment failed.
                        Memory.ReleaseComObject(usdNcSerNum);
                        Memory.ReleaseComObject(usdNcDocNum);
                        Memory.ReleaseComObject(usdCmplDoc);
                        Memory.ReleaseComObject(usdInspTestCount);
                        Memory.ReleaseComObject(usdNIncTestCount);
                        Memory.ReleaseComObject(usdCmplNo);
                        Memory.ReleaseComObject(usdTestParamsTestCount);
                        Memory.ReleaseComObject(usdUnitCounting);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);

            }
        }

        [return: Log(AttributeExclude = true)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // A local object is used here, so loading a record leaves tempUdo and tempForm
                    // untouched.
                    IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument("" , ObjectTypes.QualityControlTestType) as IQualityControlTest2;
                    qualityControlTest.LoadFromForm(form);
                    // The record is read from the form first, then LoadToFormAfterLoad writes its
                    // derived values back, and only afterwards are the controls adjusted for the
                    // loaded object.
                    qualityControlTest.LoadToFormAfterLoad(form);
                    FormTools.SetControlsOnQCTestForm(form, qualityControlTest);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                // Load errors are only shown on the status bar and registered, since there is no
                // action to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message);
            }
        }
        [return: Log(AttributeExclude = true)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals this exact, case-sensitive string are routed to
            // the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QCTest";
        }
    }
}
