/*
 * Handles the SAP Business One data events (add, update, delete and load) of the form type
 * DORBEFEN_NcmrTrans. Each event builds a document object from the form's values through
 * UdoFactoryClass and lets it check or adjust the form. A failed check in a before-event rejects
 * the action with a translated message. The tempUdo field carries the document from a before-event
 * to its after-event, and tempForm does the same for updates, so each before/after pair must run
 * in order. After an add, the new record can also be linked to the quality control test that
 * opened the form, and that test's form is then reloaded.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction;
using SAPbouiCOM;
using System;

using BusinessObject = CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction.INcmrTransaction;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal partial class NcmrTransactionDataEventHandler : ApplicationDataEvent
    {
        public NcmrTransactionDataEventHandler() : base() { }

        /// <summary>
        /// Builds a document from the form's current values and lets it apply its before-add step
        /// to the form. A false result or any exception rejects the add with the translated
        /// add-error text, using either the document's ErrorDescription or the exception message as
        /// the detail.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form from repainting while values are written back. The
                // finally unfreezes and releases the COM form reference even when an exception is
                // thrown.
                form.Freeze(true);

                // The document goes into the tempUdo field rather than a local variable because
                // OnFormDataAddAfter calls AfterAdd on this same instance.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NcmrTransaction);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                bool beforeAddResult = (tempUdo as UIUDOBean).LoadToFormBeforeAdd(form);
                if (!beforeAddResult)
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs three separate stages. The first calls AfterAdd and blanks ten user data sources.
        /// The second links the new record to its quality control test. The third resets the static
        /// state. Each stage has its own catch, so a failure in the first still lets the link and
        /// the reset run. It assumes tempUdo still holds the document from OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

                    // The ten user data sources are blanked whether or not the add succeeded.
                    // Every COM object fetched here, down to DataSources and UserDataSources, is
                    // released in the finally in reverse order.
                    DataSource ds = form.DataSources;
                    UserDataSources uds = ds.UserDataSources;
                    UserDataSource qCTDscrDs = uds.Item("QCTDscrDs");
                    UserDataSource qCTInTC = uds.Item("QCTInTC");
                    UserDataSource qCTInCdDs = uds.Item("QCTInCdDs");
                    UserDataSource qCTElSgDs = uds.Item("QCTElSgDs");
                    UserDataSource crtrCdDs = uds.Item("CrtrCdDs");
                    UserDataSource qCTCmDEDs = uds.Item("QCTCmDEDs");
                    UserDataSource qCTCmNoDs = uds.Item("QCTCmNoDs");
                    UserDataSource qCTPrCdDs = uds.Item("QCTPrCdDs");
                    UserDataSource qCTSmSzDs = uds.Item("QCTSmSzDs");
                    UserDataSource qCTDfQtDs = uds.Item("QCTDfQtDs");
                    try
                    {
                        // The freeze covers only the writes, so the form is unfrozen before the
                        // release calls.
                        form.Freeze(true);

                        qCTDscrDs.ValueEx = "";
                        qCTInTC.ValueEx = "";
                        qCTInCdDs.ValueEx = "";
                        qCTElSgDs.ValueEx = "";
                        crtrCdDs.ValueEx = "";
                        qCTCmDEDs.ValueEx = "";
                        qCTCmNoDs.ValueEx = "";
                        qCTPrCdDs.ValueEx = "";
                        qCTSmSzDs.ValueEx = "";
                        qCTDfQtDs.ValueEx = "";
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(qCTDfQtDs);
                        Memory.ReleaseComObject(qCTSmSzDs);
                        Memory.ReleaseComObject(qCTPrCdDs);
                        Memory.ReleaseComObject(qCTCmNoDs);
                        Memory.ReleaseComObject(qCTCmDEDs);
                        Memory.ReleaseComObject(crtrCdDs);
                        Memory.ReleaseComObject(qCTElSgDs);
                        Memory.ReleaseComObject(qCTInCdDs);
                        Memory.ReleaseComObject(qCTInTC);
                        Memory.ReleaseComObject(qCTDscrDs);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // The test is linked only when the add succeeded and the screen was opened
                    // from a quality control test. Otherwise the static flag and form map are just
                    // reset in the finally below once the add has succeeded.
                    if (businessObjectInfo.ActionSuccess && NcmrTransactionForm.IsTriggeredByQualityControlTest)
                    {
                        // A new document is loaded from the form instead of reusing tempUdo. The
                        // key of the added record comes from a query for the last transaction
                        // entry, not from the form.
                        BusinessObject ncmrTransactionUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NcmrTransaction);
                        (ncmrTransactionUdo as UIUDOBean).LoadFromForm(form, true);

                        int ncmrTransactionDocEntry = GetLastNcmrTransactionDocEntry();
                        int ncmrTransactionQcTestId = ncmrTransactionUdo.U_QcTestNo;

                        // Both the entry and U_QcTestNo must be positive. A zero or negative value
                        // in either leaves the test untouched.
                        if (ncmrTransactionDocEntry > 0 && ncmrTransactionQcTestId > 0)
                        {
                            IQualityControlTest2 qualityControlTestUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                            // A non-zero GetByKey result means the test could not be read. The
                            // method then returns, but the inner finally still clears the flag and
                            // the map entry, and the outer finally still releases form.
                            int result = qualityControlTestUdo.GetByKey(ncmrTransactionUdo.U_QcTestNo.ToString());
                            if (result != 0)
                                return;

                            // The new entry number is stored in the test's U_NcmrNo and saved. A
                            // non-zero Update result also ends the method without refreshing the
                            // test's screen.
                            qualityControlTestUdo.U_NcmrNo = ncmrTransactionDocEntry;

                            result = qualityControlTestUdo.Update();
                            if (result != 0)
                            {
                                return;
                            }

                            // QcTestFormUniqueIds is keyed by this form's UID and holds the UID of
                            // the test form to refresh. Without an entry, the test is updated in
                            // the database but no open form is reloaded.
                            if (NcmrTransactionForm.QcTestFormUniqueIds.ContainsKey(businessObjectInfo.FormUID))
                            {
                                Form qcTestForm = null;
                                try
                                {
                                    qcTestForm = ConnectionHolder.Application.Forms.Item(NcmrTransactionForm.QcTestFormUniqueIds[businessObjectInfo.FormUID]);
                                    // The test is read again after the update so that the reloaded
                                    // form shows the saved values, including U_NcmrNo. OK mode
                                    // then marks that form as unchanged. Any error here is ignored
                                    // because the test has already been saved.
                                    qualityControlTestUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                                    (qualityControlTestUdo as IUDOBean).GetByKey(ncmrTransactionUdo.U_QcTestNo.ToString());
                                    (qualityControlTestUdo as UIUDOBean).LoadToForm(qcTestForm);
                                    qcTestForm.Mode = BoFormMode.fm_OK_MODE;
                                }
                                catch
                                {

                                }
                                finally
                                {
                                    // qcTestForm stays null if Forms.Item threw, hence the check
                                    // before release.
                                    if (qcTestForm != null)
                                        Memory.ReleaseComObject(qcTestForm);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // After a successful add, the static flag and the map entry are cleared whether
                    // or not the link worked. This stops a later add from another report form from
                    // being taken as test-triggered.
                    if (businessObjectInfo.ActionSuccess)
                        NcmrTransactionForm.IsTriggeredByQualityControlTest = false;
                    // On a failed add, both the flag and the map entry are kept, so a retried add
                    // from the same form can still link the test.
                    if (businessObjectInfo.ActionSuccess && NcmrTransactionForm.QcTestFormUniqueIds.ContainsKey(businessObjectInfo.FormUID))
                    {
                        NcmrTransactionForm.QcTestFormUniqueIds.Remove(businessObjectInfo.FormUID);
                    }
                }
            }
            finally
            {
                // This outer finally also runs after the early returns above, so the form
                // reference is released on every path.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Creates a new query object on each call and returns whatever entry it reports as last.
        /// OnFormDataAddAfter treats a value of zero or less as no entry.
        /// </summary>
        private int GetLastNcmrTransactionDocEntry()
        {
            QualityControlBaseQueries queries = new QualityControlBaseQueries();
            
            return queries.GetLastNcmrTransactionDocEntry(string.Empty);
        }

        /// <summary>
        /// The update pair shares state through fields: this sets tempUdo and tempForm and leaves
        /// tempForm frozen when the update goes ahead, and OnFormDataUpdateAfter unfreezes it. A
        /// cancelled update unfreezes and releases it here. Both events must run in that
        /// order. Another update starting in between would overwrite the fields.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NcmrTransaction);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When the document's before-update step fails, the freeze is undone and tempForm
                // is released and set to null here, because the update will not go ahead.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check covers an exception thrown before tempForm was assigned, or after
                // the rejection branch had already released it and set it to null.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Completes the document from OnFormDataUpdateBefore. AfterUpdate receives the success
        /// flag, the document is written back to tempForm, and the freeze left on by the
        /// before-event is lifted. The method then works on businessObjectInfo.CurrentForm, a
        /// separate COM reference obtained here, and releases it together with tempForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                (tempUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The catch also unfreezes tempForm, so an error does not leave the form frozen.
                // The error goes to the status bar, because no bubble flag is set in this event.
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Only a successful update puts the form in OK mode and sets the Load user data
                // source to "3". A failed update leaves the mode as it was.
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "3";
                    }
                    catch
                    {
                        // If Item throws because the Load source does not exist yet, it is created
                        // as a short number of size 5 and then set.
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "3";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                // Releasing tempForm and setting it to null ends the pair begun by
                // OnFormDataUpdateBefore, so the next update starts with a clean field.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// The document's CanDelete decides whether the delete may proceed, and a false result
        /// rejects it with the cannot-be-deleted message. When it may proceed, the same ten user
        /// data sources are blanked first. A failure while blanking is only logged and does not
        /// stop the delete. An exception while creating or loading the document, or in CanDelete,
        /// rejects the delete with the delete-error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                BusinessObject ncmrTransactionUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NcmrTransaction);
                (ncmrTransactionUdo as UIUDOBean).LoadFromForm(form, true);

                if (!ncmrTransactionUdo.CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    try
                    {
                        DataSource ds = form.DataSources;
                        UserDataSources uds = ds.UserDataSources;
                        UserDataSource qCTDscrDs = uds.Item("QCTDscrDs");
                        UserDataSource qCTInTC = uds.Item("QCTInTC");
                        UserDataSource qCTInCdDs = uds.Item("QCTInCdDs");
                        UserDataSource qCTElSgDs = uds.Item("QCTElSgDs");
                        UserDataSource crtrCdDs = uds.Item("CrtrCdDs");
                        UserDataSource qCTCmDEDs = uds.Item("QCTCmDEDs");
                        UserDataSource qCTCmNoDs = uds.Item("QCTCmNoDs");
                        UserDataSource qCTPrCdDs = uds.Item("QCTPrCdDs");
                        UserDataSource qCTSmSzDs = uds.Item("QCTSmSzDs");
                        UserDataSource qCTDfQtDs = uds.Item("QCTDfQtDs");
                        // No separate freeze is needed here because the form has been frozen since
                        // the start of the method.
                        try
                        {
                            qCTDscrDs.ValueEx = "";
                            qCTInTC.ValueEx = "";
                            qCTInCdDs.ValueEx = "";
                            qCTElSgDs.ValueEx = "";
                            crtrCdDs.ValueEx = "";
                            qCTCmDEDs.ValueEx = "";
                            qCTCmNoDs.ValueEx = "";
                            qCTPrCdDs.ValueEx = "";
                            qCTSmSzDs.ValueEx = "";
                            qCTDfQtDs.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(qCTDfQtDs);
                            Memory.ReleaseComObject(qCTSmSzDs);
                            Memory.ReleaseComObject(qCTPrCdDs);
                            Memory.ReleaseComObject(qCTCmNoDs);
                            Memory.ReleaseComObject(qCTCmDEDs);
                            Memory.ReleaseComObject(crtrCdDs);
                            Memory.ReleaseComObject(qCTElSgDs);
                            Memory.ReleaseComObject(qCTInCdDs);
                            Memory.ReleaseComObject(qCTInTC);
                            Memory.ReleaseComObject(qCTDscrDs);
                            Memory.ReleaseComObject(uds);
                            Memory.ReleaseComObject(ds);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is displayed, a document built from the form applies its after-load step,
        /// the mode is adjusted, and SetControls enables the date box that matches the status.
        /// Errors are shown in the status bar and logged; no bubble flag is set.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form activeForm = businessObjectInfo.CurrentForm;

            try
            {
                activeForm.Freeze(true);
                BusinessObject ncmrTransactionUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NcmrTransaction);
                (ncmrTransactionUdo as UIUDOBean).LoadFromForm(activeForm, true);
                (ncmrTransactionUdo as UIUDOBean).LoadToFormAfterLoad(activeForm);
                // View mode is left as it is, so a read-only form is not made editable. Any other
                // mode becomes OK.
                if (activeForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    activeForm.Mode = BoFormMode.fm_OK_MODE;
                }

                SetControls(activeForm);
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                activeForm.Freeze(false);
                Memory.ReleaseComObject(activeForm);
            }
        }

        /// <summary>
        /// Method for determining whether this event handler handles data event of Business Object of View represented 
        /// by businessObjectInfo.FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, and it uses the same value as the
            // EnableEvent attribute on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_NcmrTrans";
        }

        /// <summary>
        /// Reads U_Status from a document loaded from the form and enables one of four date boxes
        /// while disabling the other three: CR enables CrtDatTbx, ST enables StrDatTbx, OH enables
        /// OnHDatTbx, and CL enables CldDatTbx. Any other status, including empty, leaves all four
        /// as they were. Loading happens before the try, so a failure there reaches the catch in
        /// OnFormDataLoadAfter. The form is not released here because the caller owns it.
        /// </summary>
        private void SetControls(Form form)
        {
            BusinessObject ncmrTransactionUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NcmrTransaction);
            (ncmrTransactionUdo as UIUDOBean).LoadFromForm(form);
            try
            {
                // This freeze nests inside the one held by OnFormDataLoadAfter. The errors caught
                // here are only logged, so the load continues.
                form.Freeze(true);
                switch (ncmrTransactionUdo.U_Status)
                {
                    case "CR":
                        form.Items.Item("CrtDatTbx").Enabled = true;
                        form.Items.Item("StrDatTbx").Enabled = false;
                        form.Items.Item("OnHDatTbx").Enabled = false;
                        form.Items.Item("CldDatTbx").Enabled = false;
                        break;
                    case "ST":
                        form.Items.Item("CrtDatTbx").Enabled = false;
                        form.Items.Item("StrDatTbx").Enabled = true;
                        form.Items.Item("OnHDatTbx").Enabled = false;
                        form.Items.Item("CldDatTbx").Enabled = false;
                        break;
                    case "OH":
                        form.Items.Item("CrtDatTbx").Enabled = false;
                        form.Items.Item("StrDatTbx").Enabled = false;
                        form.Items.Item("OnHDatTbx").Enabled = true;
                        form.Items.Item("CldDatTbx").Enabled = false;
                        break;
                    case "CL":
                        form.Items.Item("CrtDatTbx").Enabled = false;
                        form.Items.Item("StrDatTbx").Enabled = false;
                        form.Items.Item("OnHDatTbx").Enabled = false;
                        form.Items.Item("CldDatTbx").Enabled = true;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
