/*
 * Intercepts the add, update, delete and load data events of the quality control test form and
 * routes each one through an IQualityControlTest2 document built from the form's values. The add,
 * update and delete Before handlers build a fresh document from the factory, fill it from the
 * form, and then either let the action go ahead or cancel it with a translated message. The add
 * and update handlers keep that document in the tempUdo field so the matching After handler can
 * report the outcome to the same instance. The update path also keeps the form in the tempForm
 * field between its Before and After handlers. COM objects taken from the form are released in
 * finally blocks, and HandleEvent limits the handlers to the DORBEFEN_QCTest form type.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.API.Utils;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    [EnableEvent("DORBEFEN_QCTest")]
    internal partial class QualityControlTestDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Cancels the add when the document cannot write its pre-add state back to the form, or
        /// when any step throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redrawing while values move between the form and the document;
                // the finally block unfreezes the form even when the add is cancelled.
                form.Freeze(true);

                // Stored in the tempUdo field because OnFormDataAddAfter calls AfterAdd on this
                // same instance; if the cast yields null, the next line throws into the catch,
                // which cancels the add.
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otProcessForce_QualityControlTest) as IQualityControlTest2;
                ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form))
                {
                    // Prevent adding data whenever form was not loaded correctly
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Cancels the add with the exception text and also records the error through
                // ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after every add attempt with no success check of its own: the document receives
        /// ActionSuccess, then each user data source in a fixed list is emptied, and every failure
        /// in this handler is swallowed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).AfterAdd(businessObjectInfo.ActionSuccess);

                // This local tempForm hides the field of the same name used by the update handlers
                // and is released in the inner finally.
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                DataSource dbs = tempForm.DataSources;
                UserDataSources userDS = dbs.UserDataSources;

                // If a name in this list is missing from the form, Item throws outside the
                // per-source try, the outer catch ends the loop, and the remaining names are not
                // cleared.
                var listOfControlsWichShoulHaveStaticValuesSetOnFormLoadingState = new List<string> { "UsdCntDs", "TPrlTCDs", "CmplNoDs", "CmplDnoDs", "InspTCDs", "NInsTCDs", "NcDNumDs", "NcSerDs", "TrMfDNmDs", "TrMfSerDs", "TrMfONmDs", "TrMfOStDs", "TrMfOTCDs" };

                try
                {

                    foreach (var ctrl in listOfControlsWichShoulHaveStaticValuesSetOnFormLoadingState)
                    {
                        var ds = userDS.Item(ctrl);
                        try
                        {
                            // A failure on one source is ignored and the loop moves on to the next
                            // name.
                            ds.ValueEx = "";
                        }
                        catch
                        {
                        }
                        finally
                        {
                            // Each source is released right after it is cleared, so references do
                            // not build up across the thirteen names.
                            Memory.ReleaseComObject(ds);
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    // Released in reverse order of acquisition: the user data sources, their
                    // parent DataSources, then the form.
                    Memory.ReleaseComObject(userDS);
                    Memory.ReleaseComObject(dbs);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// For a document with status CL, any problem the document reports about closing is put to
        /// the user as a Yes/No question, and answering No cancels the update; then the document
        /// prepares the form, and a failure there also cancels.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in the tempForm field and not released in this method, because
                // OnFormDataUpdateAfter unfreezes and reloads this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                // Kept in tempUdo so OnFormDataUpdateAfter can pass on the outcome and reload the
                // form from the same document.
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otProcessForce_QualityControlTest) as IQualityControlTest2;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);

                // Only status CL runs the closing checks; any other status goes straight to
                // LoadToFormBeforeUpdate.
                if (tempUdo.U_Status == "CL")
                {
                    var messageTranslationKey = "";
                    // The returned code picks a warning key: 0 gives none, 1 and 2 give the two
                    // closing warnings, and any other value falls to default and also leaves the
                    // key empty, so no question is asked.
                    int flag = tempUdo.CheckIfTestStatusOfQCTestIsCorrect();
                    switch (flag)
                    {
                        case 0:
                            // Setting QC Test status to closed is correct
                            messageTranslationKey = "";
                            break;

                        case 1:
                            // There are properties which have result to be determined so you should not change QC Test status to closed
                            messageTranslationKey = "DORBEFEN_QualityControlTestClosing_PropertiesWithResultToBeDetermined";
                            break;

                        case 2:
                            // Test Status of QC Test is not specified so you should not change QC Test status to closed
                            messageTranslationKey = "DORBEFEN_QualityControlTestClosing_QCTestStatusOfTestIsNotSpecified";
                            break;

                        default:
                            break;
                    }
                    // Additional confirmation for closing test in case there are some properties with result to be determined
                    if (!string.IsNullOrWhiteSpace(messageTranslationKey) && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage(messageTranslationKey),
                                            2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), "") == 2)
                    {
                        // Preventing updating data whenever additional confirmation of closing test with properties tha have result to be determined is not confirmed
                        SetBubbleEvent(false);
                        // Reached only when a warning was shown and the user pressed the second
                        // button, No; Yes returns 1 and the update continues. Returning here skips
                        // LoadToFormBeforeUpdate, and the finally block still unfreezes the form.
                        return;
                    }
                }

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    // Preventing updating data whenever form was not loaded correctly
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    // The finally block below unfreezes the form again on every path.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                // Any exception, including one from the status check or the dialog, cancels the
                // update with its message and logs it.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message));
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// The document first receives the success flag. On success it writes its state back to
        /// tempForm, and the mode is set from its status; on failure the form is only unfrozen.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                // Unfreezes the form frozen in OnFormDataUpdateBefore, which relies on tempForm
                // still holding that form.
                tempForm.Freeze(false);

                // A second reference to the current form, released in the inner finally, while
                // tempForm stays the target of LoadToForm.
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    if (businessObjectInfo.ActionSuccess)
                    {
                        ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                        // Status CL puts the form into view mode, so its fields cannot be edited
                        // there; any other status leaves the form in OK mode.
                        if (tempUdo.U_Status == "CL")
                        {
                            form.Mode = BoFormMode.fm_VIEW_MODE;
                        }
                        else
                        {
                            // Otherwise sets the form mode to OK.
                            form.Mode = BoFormMode.fm_OK_MODE;
                        }
                        // Sets the Load user data source to 8; if reading it throws, it is added
                        // as a short number of length 5 and then set.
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
                tempForm.Freeze(false);
                // Errors here are only shown on the status bar and logged, since the update has
                // already been committed by this point.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Cancels the delete when the document built from the form reports that it cannot be
        /// deleted; otherwise eight user data sources are emptied and the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {

                form.Freeze(true);

                IQualityControlTest2 tempUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otProcessForce_QualityControlTest);

                ((UIUDOBean)tempUDO).LoadFromForm(form, true);
                if (!((IUDOBean)tempUDO).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    DataSource dbs = form.DataSources;
                    UserDataSources userDS = dbs.UserDataSources;

                    // These are the first eight names from the list cleared after an add; if one
                    // is missing, Item throws before the inner try and the outer catch cancels the
                    // delete.
                    var usdQCRec = userDS.Item("UsdCntDs");
                    var tempQCRec = userDS.Item("TPrlTCDs");
                    var cmplNoDs = userDS.Item("CmplNoDs");
                    var cmplDocDs = userDS.Item("CmplDnoDs");
                    var inspTCDs = userDS.Item("InspTCDs");
                    var nInspTCDs = userDS.Item("NInsTCDs");
                    var ncDocNumDs = userDS.Item("NcDNumDs");
                    var ncSerDs = userDS.Item("NcSerDs");

                    try
                    {
                        // A failed assignment skips the ones after it but is ignored, so the
                        // delete still proceeds.
                        usdQCRec.ValueEx = "";
                        tempQCRec.ValueEx = "";
                        cmplNoDs.ValueEx = "";
                        cmplDocDs.ValueEx = "";
                        inspTCDs.ValueEx = "";
                        nInspTCDs.ValueEx = "";
                        ncDocNumDs.ValueEx = "";
                        ncSerDs.ValueEx = "";
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Released in reverse order of acquisition.
                        Memory.ReleaseComObject(ncSerDs);
                        Memory.ReleaseComObject(ncDocNumDs);
                        Memory.ReleaseComObject(nInspTCDs);
                        Memory.ReleaseComObject(inspTCDs);
                        Memory.ReleaseComObject(cmplDocDs);
                        Memory.ReleaseComObject(cmplNoDs);
                        Memory.ReleaseComObject(tempQCRec);
                        Memory.ReleaseComObject(usdQCRec);
                        Memory.ReleaseComObject(userDS);
                        Memory.ReleaseComObject(dbs);

                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from building the document, from CanDelete or from the data source
                // lookups cancel the delete with their message.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Fills a document from the newly loaded form, lets it write its after-load state back,
        /// then sets the form's controls from it. Errors are only reported, as the load has already
        /// happened.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);


                IQualityControlTest2 tempUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otProcessForce_QualityControlTest);

                ((UIUDOBean)tempUDO).LoadFromForm(form, true);
                ((UIUDOBean)tempUDO).LoadToFormAfterLoad(form);
                // Called last, with the same document, after its after-load values are on the
                // form.
                FormTools.SetControlsOnQCTestForm(form, tempUDO);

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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for an exact, case-sensitive match with DORBEFEN_QCTest.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_QCTest");
        }

        /// <summary>
        /// Sets the value and reference columns of the QctTsRMtx and QctIPrMtx matrices together:
        /// all four become read-only when multiple test results are enabled and editable otherwise.
        /// </summary>
        private void SetMultipleTestResultsColumns(Form form)
        {
            Items items = form.Items;

            // Both matrices must have columns named tstValCol and tstRfCCol; a missing item or
            // column throws before the try block is entered.
            Item tstsGridItm = items.Item("QctTsRMtx");
            Matrix tstMatrix = tstsGridItm.Specific as Matrix;
            Columns tstsGridColumns = tstMatrix.Columns;
            Column tstValCol = tstsGridColumns.Item("tstValCol");
            Column tstReferenceColumn = tstsGridColumns.Item("tstRfCCol");

            Item typeProprTstsGridItm = items.Item("QctIPrMtx");
            Matrix typeProprMatrix = typeProprTstsGridItm.Specific as Matrix;
            Columns typeProprGridColumns = typeProprMatrix.Columns;
            Column typeProprValCol = typeProprGridColumns.Item("tstValCol");
            Column typeProprReferenceColumn = typeProprGridColumns.Item("tstRfCCol");

            try
            {
                bool isEditable = true;

                if (QualityControlTestContextMenuInitializer.IsMultipleTestResultsEnabled())
                {
                    isEditable = false;
                }

                tstValCol.Editable = isEditable;
                tstReferenceColumn.Editable = isEditable;
                typeProprValCol.Editable = isEditable;
                typeProprReferenceColumn.Editable = isEditable;
            }
            finally
            {
                // Columns are released before their collections and matrices, and the items
                // collection is released last.
                Memory.ReleaseComObject(typeProprReferenceColumn);
                Memory.ReleaseComObject(typeProprValCol);
                Memory.ReleaseComObject(typeProprGridColumns);
                Memory.ReleaseComObject(typeProprMatrix);
                Memory.ReleaseComObject(typeProprTstsGridItm);
                Memory.ReleaseComObject(tstReferenceColumn);
                Memory.ReleaseComObject(tstValCol);
                Memory.ReleaseComObject(tstsGridColumns);
                Memory.ReleaseComObject(tstMatrix);
                Memory.ReleaseComObject(tstsGridItm);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
