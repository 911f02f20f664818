/*
 * Handles the add, update, delete and load data events of NCMR transaction forms in the SAP
 * Business One UI. It moves each record between the form and an NCMR UDO object, which checks and
 * prepares the data before the action and finishes it afterwards. The before handlers cancel the
 * action with a translated message when the object rejects it or an exception is thrown; the after
 * handlers can only report errors. Add and update run as before/after pairs that share the tempUdo
 * field, and update also shares tempForm, so each after handler depends on its before handler
 * having set them. After a successful add opened from a quality control test, the new NCMR entry
 * is written back into that test and the test's open form is refreshed.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.NcmrTransaction;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [EnableEvent("DORBEFEN_NcmrTrans")]
    internal partial class NcmrTransactionDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// PostSharp's Log with AttributeExclude keeps this constructor out of the logging that the
        /// other members get.
        /// </summary>
        [Log(AttributeExclude = true)]
        public NcmrTransactionDataEventHandler()
            : base()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is fetched before the try so that the finally block can always unfreeze and
            // release it.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // tempUdo is kept in a field because OnFormDataAddAfter reads it to call AfterAdd;
                // every add replaces it.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_NcmrTrans);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd rejects the add: SetBubbleEvent(false,
                // ...) stops the save, and the object's ErrorDescription goes into the message.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception while preparing also cancels the add, so a half-prepared record is
                // never saved; the error is recorded as well.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This form reference belongs to this method and is released only in the outermost
            // finally, after both inner steps have run.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                    // The ten user data sources are fetched one by one so that each COM wrapper
                    // can be released; they are emptied after every add, whether or not it
                    // succeeded.
                    DataSource dataSources = form.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource uDsDscr = userDataSources.Item("QCTDscrDs");
                    UserDataSource uDsInernalId = userDataSources.Item("QCTInTC");
                    UserDataSource uDsInspection = userDataSources.Item("QCTInCdDs");
                    UserDataSource uDsElement = userDataSources.Item("QCTElSgDs");
                    UserDataSource uDsCriterion = userDataSources.Item("CrtrCdDs");
                    UserDataSource uDsComment = userDataSources.Item("QCTCmDEDs");
                    UserDataSource uDsComNo = userDataSources.Item("QCTCmNoDs");
                    UserDataSource uDsCharac = userDataSources.Item("QCTPrCdDs");
                    UserDataSource uDsSmpl = userDataSources.Item("QCTSmSzDs");
                    UserDataSource uDsDflQt = userDataSources.Item("QCTDfQtDs");
                    try
                    {
                        // Freezing around the ten writes lets the form repaint once instead of
                        // after each value.
                        form.Freeze(true);
                        uDsDscr.ValueEx = string.Empty;
                        uDsInernalId.ValueEx = string.Empty;
                        uDsInspection.ValueEx = string.Empty;
                        uDsElement.ValueEx = string.Empty;
                        uDsCriterion.ValueEx = string.Empty;
                        uDsComment.ValueEx = string.Empty;
                        uDsComNo.ValueEx = string.Empty;
                        uDsCharac.ValueEx = string.Empty;
                        uDsSmpl.ValueEx = string.Empty;
                        uDsDflQt.ValueEx = string.Empty;
                    }
                    finally
                    {
                        form.Freeze(false);
                        // Releases run in the reverse order of fetching, with the two collections
                        // last, after the sources taken from them.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsDflQt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsSmpl);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsCharac);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsComNo);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsComment);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsCriterion);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsElement);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsInspection);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsInernalId);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsDscr);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (System.Exception ex)
                {
                    // A failure here is only logged, because the add has already happened and
                    // can't be cancelled; the linking step below still runs.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Linking only happens when the add succeeded and the form was opened from a
                    // quality test; otherwise the finally block below resets the trigger state
                    // once the add has succeeded.
                    if (businessObjectInfo.ActionSuccess)
                        if (NcmrTransactionForm.IsTriggeredByQualityControlTest == true)
                        {
                            //update qctest.UDF.NCMRNo with last NcmrTransaction.DocEntry
                            INcmrTransaction ncmrTransaction = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_NcmrTrans);
                            // A new object is loaded from the form, not tempUdo, to read the test
                            // number held in U_QcTestNo.
                            ncmrTransaction.LoadFromForm(form, true);
                            // The NCMR entry comes from a query for the last NCMR transaction, not
                            // from the form. Both it and the test number must be positive before
                            // anything is written, so a zero from either leaves the test
                            // untouched.
                            int ncmrTransactionDocEntry = GetLastNcmrTransactionDocEntry();
                            int qcTestDocEntry = ncmrTransaction.U_QcTestNo;
                            if (ncmrTransactionDocEntry > 0 && qcTestDocEntry > 0)
                            {
                                IQualityControlTest2 qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCTest2);
                                // GetByKey and Update are treated as succeeding only when they
                                // return 0, and any other result skips the rest. Example: test 57
                                // is found, U_NcmrNo is set to 120 and saved, and then the open
                                // form for test 57 is refreshed.
                                if (qualityControlTest.GetByKey(ncmrTransaction.U_QcTestNo.ToString()) == 0)
                                {
                                    qualityControlTest.U_NcmrNo = ncmrTransactionDocEntry;
                                    if (qualityControlTest.Update() == 0)
                                    {
                                        // QcTestFormUniqueIds maps this NCMR form's UID to the UID
                                        // of the test form that opened it; without an entry, no
                                        // test form is refreshed.
                                        if (NcmrTransactionForm.QcTestFormUniqueIds.ContainsKey(businessObjectInfo.FormUID))
                                        {
                                            Form qcTestForm = null;
                                            try
                                            {
                                                qcTestForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(NcmrTransactionForm.QcTestFormUniqueIds[businessObjectInfo.FormUID]);
                                                // The test is read again into a new object so the
                                                // form shows the U_NcmrNo just saved. OK mode then
                                                // marks the refreshed form as having no pending
                                                // changes.
                                                qualityControlTest = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_QCTest2);
                                                qualityControlTest.GetByKey(ncmrTransaction.U_QcTestNo.ToString());
                                                qualityControlTest.LoadToForm(qcTestForm);
                                                qcTestForm.Mode = BoFormMode.fm_OK_MODE;
                                            }
                                            catch
                                            { }
                                            finally
                                            {
                                                // qcTestForm stays null if Forms.Item threw, so only
                                                // a form that was actually obtained is released.
                                                if (qcTestForm != null)
                                                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(qcTestForm);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                }
                catch (System.Exception ex)
                {
                    // Link errors are logged only; the finally block below still resets the
                    // trigger state.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // After a successful add, whether the link worked or threw, the trigger flag
                    // and the form-UID mapping from the test are cleared so they never carry over
                    // to a later add; a failed add keeps them for the user's next try.
                    if (businessObjectInfo.ActionSuccess)
                        NcmrTransactionForm.IsTriggeredByQualityControlTest = false;
                    if (businessObjectInfo.ActionSuccess && NcmrTransactionForm.QcTestFormUniqueIds.ContainsKey(businessObjectInfo.FormUID))
                        NcmrTransactionForm.QcTestFormUniqueIds.Remove(businessObjectInfo.FormUID);
                }
            }
            finally
            {
                // Releases the event's form whatever happened in the inner blocks.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Runs the query with an empty-string argument and returns its result unchanged; the
        /// caller accepts only positive values.
        /// </summary>
        private int GetLastNcmrTransactionDocEntry()
        {
            QualityControlBaseQueries queries = new QualityControlBaseQueries();
            return queries.GetLastNcmrTransactionDocEntry(string.Empty);
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form stays frozen from here until OnFormDataUpdateAfter unfreezes it, and
                // tempForm and tempUdo carry the state between the two events; an update cancelled
                // here never raises the after event, so it unfreezes and releases the form here.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_NcmrTrans);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeUpdate rejects the update; the object's
                // ErrorDescription is shown in the cancellation message.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check covers an exception from CurrentForm itself, before tempForm was
                // assigned in this call.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate gets the success flag. LoadToForm then writes the object's state back
            // into the form held since OnFormDataUpdateBefore, and that form is unfrozen on both
            // the success path and the error path.
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                // The update has already run, so an error here is shown on the status bar instead
                // of cancelling anything.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // A second reference to the current form is taken here; it and tempForm are both
            // released in the finally block below.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                if (businessObjectInfo.ActionSuccess)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    try
                    {
                        // After a successful update the Load user data source is set to 3. Item
                        // throws when that source doesn't exist yet, so the catch adds it as a
                        // short number of size 5 and then sets it.
                        form.DataSources.UserDataSources.Item("Load").Value = "3";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "3";
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                // tempForm is set to null so the next OnFormDataUpdateBefore doesn't start from an
                // old reference.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INcmrTransaction ncmrTransaction = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_NcmrTrans);
                ncmrTransaction.LoadFromForm(form, true);
                // When CanDelete returns false, the delete is cancelled with a translated message
                // and nothing is cleared.
                if (!ncmrTransaction.CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The working fields are cleared before the delete runs, and the outer freeze
                    // already covers these writes. Errors here are logged and don't cancel the
                    // delete.
                    try
                    {
                        DataSource dataSources = form.DataSources;
                        UserDataSources userDataSources = dataSources.UserDataSources;
                        UserDataSource uDsDscr = userDataSources.Item("QCTDscrDs");
                        UserDataSource uDsInernalId = userDataSources.Item("QCTInTC");
                        UserDataSource uDsInspection = userDataSources.Item("QCTInCdDs");
                        UserDataSource uDsElement = userDataSources.Item("QCTElSgDs");
                        UserDataSource uDsCriterion = userDataSources.Item("CrtrCdDs");
                        UserDataSource uDsComment = userDataSources.Item("QCTCmDEDs");
                        UserDataSource uDsComNo = userDataSources.Item("QCTCmNoDs");
                        UserDataSource uDsCharac = userDataSources.Item("QCTPrCdDs");
                        UserDataSource uDsSmpl = userDataSources.Item("QCTSmSzDs");
                        UserDataSource uDsDflQt = userDataSources.Item("QCTDfQtDs");
                        try
                        {
                            uDsDscr.ValueEx = string.Empty;
                            uDsInernalId.ValueEx = string.Empty;
                            uDsInspection.ValueEx = string.Empty;
                            uDsElement.ValueEx = string.Empty;
                            uDsCriterion.ValueEx = string.Empty;
                            uDsComment.ValueEx = string.Empty;
                            uDsComNo.ValueEx = string.Empty;
                            uDsCharac.ValueEx = string.Empty;
                            uDsSmpl.ValueEx = string.Empty;
                            uDsDflQt.ValueEx = string.Empty;
                        }
                        finally
                        {
                            // Releases run in the reverse order of fetching, as in
                            // OnFormDataAddAfter.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsDflQt);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsSmpl);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsCharac);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsComNo);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsComment);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsCriterion);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsElement);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsInspection);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsInernalId);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uDsDscr);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any other exception, including one from LoadFromForm or CanDelete, cancels the
                // delete.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INcmrTransaction ncmrTransaction = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_NcmrTrans);
                // The object is built from the newly loaded form, and LoadToFormAfterLoad writes
                // its values back into that form.
                ncmrTransaction.LoadFromForm(form, true);

                ncmrTransaction.LoadToFormAfterLoad(form);
                // View mode is kept so a read-only form stays read-only; any other mode becomes OK
                // mode, so the values just written don't leave the form looking changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                // SetControls runs last so the enabled date boxes match the status that was just
                // loaded.
                SetControls(form);
            }
            catch (System.Exception ex)
            {
                // Load is an after event, so errors can only be shown and logged.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_NcmrTrans reach the handlers in this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_NcmrTrans";
        }

        /// <summary>
        /// Enables only the date text box that matches U_Status and disables the other three; for
        /// example, status "OH" leaves only OnHDatTbx editable. Any status outside the four cases,
        /// including an empty one, leaves all four boxes as they were.
        /// </summary>
        private void SetControls(Form form)
        {
            INcmrTransaction currentObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_NcmrTrans);
            currentObject.LoadFromForm(form);
            try
            {
                form.Freeze(true);
                switch (currentObject.U_Status)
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
                }
            }
            catch (System.Exception ex)
            {
                // A missing item or a failed load of the status is logged only, so the surrounding
                // load still completes.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Only unfreezes here; the caller owns the form and releases it.
                form.Freeze(false);
            }
        }
    }
}
