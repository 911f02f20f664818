/*
 * Handles the add, update, delete and load data events of the quality control test form in SAP
 * Business One. Each before-event builds a quality control test document from the factory and
 * fills it from the form. When a check fails or an exception is thrown, the event is cancelled
 * through SetBubbleEvent(false, ...) with a translated message. Add and update keep that document
 * in the shared field tempUdo, and update also keeps the form in tempForm, so the matching
 * after-event works on the same object; the before-event must therefore run first. Deleting and
 * adding also clear a set of user data sources, and the COM objects the handlers fetch are
 * released in finally blocks.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core;
using CylaLia.Core.Connection;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    partial class QualityControlTestDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The constructor sets no state of its own.
        /// </summary>
        public QualityControlTestDataEventHandler()
        {
        }

        /// <summary>
        /// Fills a new document from the form and lets LoadToFormBeforeAdd prepare or check it. A
        /// false result cancels the add, with a message that includes the document's
        /// ErrorDescription. The document stays in tempUdo, where OnFormDataAddAfter picks it up.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and writes the form. The finally
                // block unfreezes the form on every path, including failures.
                form.Freeze(true);

                // With the "as" cast, a factory result that is not an IQualityControlTest2 leaves
                // tempUdo null. The next line then throws, and the catch below reports that as an
                // add error.
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QCTest) as IQualityControlTest2;
                ((UIUDOBean)tempUdo).LoadFromForm(form);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                     ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a document that only half loaded is not
                // saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }


        /// <summary>
        /// Uses the tempUdo set by OnFormDataAddBefore. AfterAdd gets the ActionSuccess flag, so it
        /// runs after both successful and failed adds. The user data sources are cleared
        /// afterwards.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                ((UIUDOBean)tempUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                Form form = businessObjectInfo.CurrentForm;
                DataSource userDataSourcesCollection = form.DataSources;
                UserDataSources userDataSources = userDataSourcesCollection.UserDataSources;
                // Holds the eight IDs that OnFormDataDeleteBefore also clears, plus five more,
                // thirteen in all.
                List<string> datasourcesIds = new List<string>()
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
                  "TrMfOTCDs",
                };
                try
                {
                    // Item is called outside the inner try. An unknown ID therefore throws to the
                    // outer catch, which ends the loop without clearing the IDs still left in the
                    // list.
                    foreach (string datasourceId in datasourcesIds)
                    {
                        var userDataObject = userDataSources.Item(datasourceId);
                        // Each value is set in its own try, so one source that rejects the empty
                        // value does not stop the rest from being cleared. Every fetched source is
                        // still released.
                        try
                        {
                            userDataObject.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataObject);
                        }
                    }
                }
                catch
                {

                }
                finally
                {
                    // The objects are released from the innermost outward: the sources, then the
                    // collection, then the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSourcesCollection);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exc)
            {
                // An after-event can no longer cancel the action, so errors only go to the status
                // bar and the error register.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Keeps the form in tempForm as well as the document in tempUdo. OnFormDataUpdateAfter
        /// works on both of them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QCTest) as IQualityControlTest2;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // The closing check runs only when the status is "CL". Code 0 means no warning.
                // Codes 1 and 2 each pick a message. Any other code also leaves messageId empty,
                // and the update goes ahead.
                if (tempUdo.U_Status == "CL")
                {
                    string messageId = "";
                    int checkCode = tempUdo.CheckIfTestStatusOfQCTestIsCorrect();
                    switch (checkCode)
                    {
                        case 0:
                            messageId = "";
                            break;
                        case 1:
                            messageId = "DORBEFEN_QualityControlTestClosing_PropertiesWithResultToBeDetermined";
                            break;
                        case 2:
                            messageId = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                            break;
                    }
                    if (!string.IsNullOrWhiteSpace(messageId))
                    {
                        // Shows the message with Yes and No buttons; MessageBox returns 2 for No.
                        // For example, check code 1 followed by No cancels the update without an
                        // error text, while Yes lets the update carry on.
                        if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(messageId), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 2)
                        {
                            SetBubbleEvent(false);
                            // Returning here still runs the finally block, so the form is
                            // unfrozen.
                            return;
                        }
                    }
                }
                // If LoadToFormBeforeUpdate returns false, the update is cancelled with the
                // document's ErrorDescription in the message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                     ((IUDOBean)tempUdo).ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Reads tempUdo and tempForm, which OnFormDataUpdateBefore filled. AfterUpdate runs
        /// whatever the outcome. Only after a successful update is the document written back to
        /// tempForm, the form mode set, and the "Load" user data source set.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                ((UIUDOBean)tempUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                // Unfreezes the form frozen in OnFormDataUpdateBefore before this method freezes
                // the current form again.
                tempForm.Freeze(false);

                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    if (businessObjectInfo.ActionSuccess)
                    {
                        ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                        // form first gets OK mode, which marks the data as saved. A closed test is
                        // then shown in view mode so it cannot be edited further.
                        form.Mode = BoFormMode.fm_OK_MODE;
                        // Only a test whose status is "CL" moves on from OK mode to view mode.
                        if (tempUdo.U_Status == "CL")
                        {
                            businessObjectInfo.CurrentForm.Mode = BoFormMode.fm_VIEW_MODE;
                        }
                        try
                        {
                            // Item throws when the form has no "Load" source. The catch then adds
                            // it as a short number of length 5 and sets the same value.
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
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exc)
            {
                // On failure, tempForm is unfrozen here as well, since the finally block above
                // only covers the current form.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false. Otherwise it empties eight user data
        /// sources before the delete goes ahead. Any exception also cancels the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = (IQualityControlTest2)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QCTest);
                udo.LoadFromForm(form);
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // The early return comes before any data source is fetched, so only the form
                    // needs releasing, which the outer finally does.
                    return;
                }

                var dataSourcesCollection = form.DataSources;
                UserDataSources userDataSources = dataSourcesCollection.UserDataSources;
                UserDataSource userDataSource = userDataSources.Item("UsdCntDs");

                UserDataSource itmRsltNoDS = userDataSources.Item("TPrlTCDs");

                UserDataSource complaintsNoDS = userDataSources.Item("CmplNoDs");
                UserDataSource complaintsDNoDS = userDataSources.Item("CmplDnoDs");

                UserDataSource inspectionTypCodDS = userDataSources.Item("InspTCDs");
                UserDataSource notInspectionTypCodDS = userDataSources.Item("NInsTCDs");

                UserDataSource ncDocumentNumberDS = userDataSources.Item("NcDNumDs");
                UserDataSource ncDocumentSeriesDS = userDataSources.Item("NcSerDs");

                // All eight values are set in one try. If one assignment throws, the ones after it
                // are skipped without a message, and the delete still goes ahead.
                try
                {
                    userDataSource.ValueEx = "";
                    itmRsltNoDS.ValueEx = "";

                    complaintsNoDS.ValueEx = "";
                    complaintsDNoDS.ValueEx = "";

                    inspectionTypCodDS.ValueEx = "";
                    notInspectionTypCodDS.ValueEx = "";

                    ncDocumentNumberDS.ValueEx = "";
                    ncDocumentSeriesDS.ValueEx = "";
                }
                catch
                {

                }
                finally
                {
                    // The sources are released in the reverse order of fetching, before their
                    // collections.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ncDocumentSeriesDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ncDocumentNumberDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(notInspectionTypCodDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(inspectionTypCodDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(complaintsDNoDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(complaintsNoDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itmRsltNoDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSourcesCollection);
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Copies the loaded form into a new document and lets LoadToFormAfterLoad adjust the form.
        /// The two helpers then set up controls and button values from that document, so they see
        /// its loaded state. Load errors go only to the status bar, since the load has already
        /// happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IQualityControlTest2 udo;

                udo = (IQualityControlTest2)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_QCTest);
                udo.LoadFromForm(form);
                udo.LoadToFormAfterLoad(form);
                API.UI.Tools.FormTools.SetControlsOnQCTestForm(form, udo);
                Forms.Custom.QualityControl.QualityControlTest.QualityControlTestForm.AddValidateValuesToYouCanAlsoButton(form, udo);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events from forms of type "DORBEFEN_QCTest" reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses case-sensitive ordinal string equality on the form type. Every other form is
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_QCTest";
        }
        /// <summary>
        /// Makes the value and correction factor columns of the "QctTsRMtx" and "QctIPrMtx"
        /// matrices read-only while multiple test results are enabled, and editable otherwise.
        /// </summary>
        private void SetMultipleTestResultsColumns(Form form)
        {
            var items = form.Items;
            var propertyTestsMatrixItem = items.Item("QctTsRMtx");
            Matrix propertyTestsMatrix = (Matrix)propertyTestsMatrixItem.Specific;
            var propertyTestsMatrixColumns = propertyTestsMatrix.Columns;
            var propertyMatrixValueColumn = propertyTestsMatrixColumns.Item("tstValCol");
            var propertyMatrixCorrectionFactorColumn = propertyTestsMatrixColumns.Item("tstRfCCol");

            var itemTestsMatrixItem = items.Item("QctIPrMtx");
            Matrix itemTestsMatrix = (Matrix)itemTestsMatrixItem.Specific;
            var itemTestsMatrixColumns = itemTestsMatrix.Columns;
            var itemMatrixValueColumn = itemTestsMatrixColumns.Item("tstValCol");
            var itemMatrixCorrectionFactorColumn = itemTestsMatrixColumns.Item("tstRfCCol");


            try
            {
                bool isEditable = true;
                // For example, when IsMultipleTestResultsEnabled returns true, isEditable becomes
                // false and all four columns become read-only.
                if (QualityControlTestContextMenuInitializer.IsMultipleTestResultsEnabled())
                {
                    isEditable = false;
                }
                propertyMatrixValueColumn.Editable = isEditable;
                propertyMatrixCorrectionFactorColumn.Editable = isEditable;
                itemMatrixValueColumn.Editable = isEditable;
                itemMatrixCorrectionFactorColumn.Editable = isEditable;
            }
            finally
            {
                // Releases every fetched COM object, columns first, then matrices, their items,
                // and last the items collection.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemMatrixCorrectionFactorColumn);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemMatrixValueColumn);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemTestsMatrixColumns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemTestsMatrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(itemTestsMatrixItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(propertyMatrixCorrectionFactorColumn);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(propertyMatrixValueColumn);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(propertyTestsMatrixColumns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(propertyTestsMatrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(propertyTestsMatrixItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
