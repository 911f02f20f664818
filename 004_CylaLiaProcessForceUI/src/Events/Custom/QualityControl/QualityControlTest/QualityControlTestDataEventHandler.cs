/*
 * Handles SAP Business One form data events for the quality control test form. Before add, update
 * and delete, it builds a quality control test document from the form's contents and lets that
 * document validate or cancel the action. After add, update and load, it pushes the document's
 * state back into the form. The document created in the add and update Before handlers is kept in
 * the shared tempUdo field, and the update form in tempForm, so the matching After handler works
 * on the same instances; this relies on each Before handler running before its After counterpart.
 * The handlers freeze the form while they work and release the COM wrappers they obtained.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_QCTest")]
    internal partial class QualityControlTestDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Validates a new test before it is saved. Cancelling is done by setting the bubble event
        /// to false with a translated message that carries either the document's ErrorDescription
        /// or the exception text.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    // Kept in the shared field rather than a local so OnFormDataAddAfter can call
                    // AfterAdd on this same instance.
                    tempUdo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    // LoadToFormBeforeAdd returns false when the document rejects the add, and its
                    // ErrorDescription then becomes the message shown to the user.
                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ((IUDOBean)tempUdo).ErrorDescription }));
                    }
                }
                catch (Exception e)
                {
                    // An exception also sets the bubble event to false, so the add does not
                    // proceed, and the error is logged.
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message }));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Runs on success and failure alike so the form is not left frozen; the form
                    // wrapper is released because it was obtained in this method.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // Only failures outside the inner try reach here, such as reading CurrentForm or
                // the unfreeze and release in the finally; they are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Passes the add outcome to the document kept from OnFormDataAddBefore, then blanks a
        /// fixed set of form user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                var form = businessObjectInfo.CurrentForm;

                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;

                // The first eight names are the same sources that OnFormDataDeleteBefore clears;
                // adding a name here does not add it there.
                var toClearDs = new System.Collections.Generic.List<string> { "UsdCntDs","TPrlTCDs","CmplNoDs","CmplDnoDs","InspTCDs","NInsTCDs","NcDNumDs","NcSerDs", "TrMfDNmDs",
                "TrMfSerDs", "TrMfONmDs", "TrMfOStDs", "TrMfOTCDs"};

                // Item throws for a name the form lacks. The outer empty catch swallows that and
                // stops clearing the remaining names, while its finally still releases the
                // collections and form.
                try
                {
                    foreach (var ds in toClearDs)
                    {
                        UserDataSource usd = userDataSources.Item(ds);

                        // Each assignment has its own catch so a failing value set does not stop
                        // the loop, and each source wrapper is released per item.
                        try
                        {
                            usd.ValueEx = "";
                        }
                        catch
                        { }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(usd);
                        }
                    }
                }
                catch
                { }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                // Errors after the add are only shown on the status bar and logged; no bubble
                // event is set here.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Unlike the add path, the form goes into the shared tempForm field so
        /// OnFormDataUpdateAfter can unfreeze and refill it; the document likewise goes into
        /// tempUdo.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest) as IQualityControlTest2;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // Only when the document's status is completed does it check whether the test
                // results allow closing, asking the user to confirm when they do not.
                if (tempUdo.U_Status == QCDocumentStatus.qcdsCompleted)
                {
                    var stringMessage = "";

                    // Maps each check outcome to a translation key. QCTestStatusCheckIsCorrect
                    // yields an empty key, which skips the prompt, and an outcome with no case
                    // leaves the key empty as well.
                    switch (tempUdo.CheckIfTestStatusOfQCTestIsCorrect())
                    {
                        case QCTestStatusCheck.QCTestStatusCheckIsCorrect:
                            stringMessage = "";
                            break;

                        case QCTestStatusCheck.QCTestStatusCheckResultToBeDetermined:
                            stringMessage = "DORBEFEN_QualityControlTestClosing_PropertiesWithResultToBeDetermined";
                            break;

                        case QCTestStatusCheck.QCTestStatusCheckTestStatusNotSpecified:
                            stringMessage = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                            break;
                    }

                    // MessageBox returns the 1-based index of the clicked button, so 2 means No.
                    // For example, a completed test with properties whose result is still to be
                    // determined, answered No, cancels the update and returns, leaving only the
                    // finally to unfreeze the form. Answering Yes continues to
                    // LoadToFormBeforeUpdate.
                    if (!string.IsNullOrWhiteSpace(stringMessage) && CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(CylaLia.Core.Translations.Translation.GetTranslatedMessage(stringMessage), 2, CylaLia.Core.Translations.Translation.GetTranslatedMessage("Yes"), CylaLia.Core.Translations.Translation.GetTranslatedMessage("No"), "") == 2)
                    {
                        this.SetBubbleEvent(false);
                        return;
                    }
                }

                // The document's own pre-update checks; a false result cancels the update with its
                // ErrorDescription.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ((IUDOBean)tempUdo).ErrorDescription }));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Exceptions cancel the update as well, with the exception text in the message,
                // and are logged.
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Unfreezes on every path, including the early return after the user answers No.
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Passes the update outcome to the tempUdo instance from OnFormDataUpdateBefore, then,
        /// only on success, refreshes the form, sets its mode and sets the Load source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                // Unfreezes tempForm, which OnFormDataUpdateBefore froze, before the current form
                // is frozen again for this handler's own changes.
                tempForm.Freeze(false);

                var form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    if (businessObjectInfo.ActionSuccess)
                    {
                        (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                        // After a successful update the form returns to OK mode, and a test whose
                        // status is completed is switched on to view mode.
                        form.Mode = BoFormMode.fm_OK_MODE;
                        if (tempUdo.U_Status == QCDocumentStatus.qcdsCompleted)
                        {
                            businessObjectInfo.CurrentForm.Mode = BoFormMode.fm_VIEW_MODE;
                        }

                        try
                        {
                            // Sets the Load user data source to 8. If Item throws because the form
                            // has no such source yet, it is added as a short number of length 5
                            // and then set.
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
                    // This finally has no catch of its own, so exceptions from the inner block
                    // reach the outer catch after the form is unfrozen and released.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                // Unfreezes the shared form again in case the exception came before or inside the
                // inner block.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Asks a freshly built document whether it may be deleted; this path keeps the document in
        /// a local rather than in tempUdo.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IQualityControlTest2 udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    // A false result from CanDelete cancels the delete with a translated message.
                    // The return still runs the finally that unfreezes and releases the form.
                    if (!((IUDOBean)udo).CanDelete())
                    {
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        return;
                    }

                    // When deletion is allowed, eight user data sources are blanked before the
                    // delete goes ahead.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var usdCtDocumentsCount = userDataSources.Item("UsdCntDs");
                    var trPrItemCode = userDataSources.Item("TPrlTCDs");
                    var completedNumber = userDataSources.Item("CmplNoDs");
                    var completedDeliveryNoteNumber = userDataSources.Item("CmplDnoDs");
                    var inspTcDs = userDataSources.Item("InspTCDs");
                    var inspNTcDs = userDataSources.Item("NInsTCDs");
                    var inspNoDs = userDataSources.Item("NcDNumDs");
                    var inspSerNoDs = userDataSources.Item("NcSerDs");

                    // A failing assignment skips the ones after it, but the finally still releases
                    // every wrapper fetched above.
                    try
                    {
                        usdCtDocumentsCount.ValueEx = "";
                        trPrItemCode.ValueEx = "";
                        completedNumber.ValueEx = "";
                        completedDeliveryNoteNumber.ValueEx = "";
                        inspTcDs.ValueEx = "";
                        inspNTcDs.ValueEx = "";
                        inspNoDs.ValueEx = "";
                        inspSerNoDs.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Released in reverse order of acquisition, the child sources before the
                        // collections that produced them.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inspSerNoDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inspNoDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inspNTcDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inspTcDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(completedDeliveryNoteNumber);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(completedNumber);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(trPrItemCode);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(usdCtDocumentsCount);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception e)
                {
                    // Any exception, including a missing source name in Item, cancels the delete
                    // with the exception text and is logged.
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message }));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, a document built from the form refreshes form values through
        /// LoadToFormAfterLoad, and then FormTools sets the controls for that document. Errors are
        /// shown on the status bar and logged.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IQualityControlTest2 udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.QualityControlTest);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                    FormTools.SetControlsOnQCTestForm(form, udo);
                }
                catch (Exception e)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for forms whose FormTypeEx equals the type named in the EnableEvent
        /// attribute. The comparison is case-sensitive ordinal string equality.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_QCTest";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
