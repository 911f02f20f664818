/*
 * Handles the data events of the form whose FormTypeEx is "DORBEFEN_TestPrp", and only that form,
 * because HandleEvent filters on it. On add and update, the Before handlers build a fresh test
 * property document through UdoFactoryClass, fill it from the form and let it validate. If
 * validation fails or an exception is thrown, SetBubbleEvent(false, ...) cancels the operation.
 * OnFormDataUpdateBefore and OnFormDataUpdateAfter share the form and document through class-level
 * fields, so the After handler depends on the Before handler having run first. After an add, and
 * before a permitted delete, the four test-group user data sources are cleared.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using System;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Resources;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        #region Constructor

        public TestPropertyDataEventHandler()
        {
        }

        #endregion Constructor

        #region FormDataMethods

        /// <summary>
        /// Runs before the add is committed. The document is loaded from the current form values,
        /// and LoadToFormBeforeAdd returning false cancels the add, with the document's
        /// ErrorDescription placed in the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // A new document object is created on every event, so no document state carries
                // over between add attempts.
                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.RTProperty);
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so a failure inside the validation never lets
                // the record through. The error is also passed to ExceptionHandler.RegisterError.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The form is unfrozen in finally so that it is never left frozen, even when the
                // load or validation throws.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a successful add, this blanks the user data sources "TsGrCodDs", "TsGrNamDs",
        /// "TsGrRmkDs" and "TsPrUseDs" while the form is frozen. None of these feed the document
        /// directly.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource tempDataSource = tempForm.DataSources;
            SAPbouiCOM.UserDataSources tempUserDataSources = tempDataSource.UserDataSources;
            SAPbouiCOM.UserDataSource tempTestGroup, tempTestGroupName, tempTestGroupDesc, tempPropertyUsedIn;
            tempTestGroup = tempUserDataSources.Item("TsGrCodDs");
            tempTestGroupName = tempUserDataSources.Item("TsGrNamDs");
            tempTestGroupDesc = tempUserDataSources.Item("TsGrRmkDs");
            tempPropertyUsedIn = tempUserDataSources.Item("TsPrUseDs");
            try
            {
                tempForm.Freeze(true);
                tempTestGroup.ValueEx = "";
                tempTestGroupName.ValueEx = "";
                tempTestGroupDesc.ValueEx = "";
                tempPropertyUsedIn.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // COM objects are released child first, in the reverse order in which they were
                // obtained, ending with the form itself.
                Memory.ReleaseComObject(tempPropertyUsedIn);
                Memory.ReleaseComObject(tempTestGroupDesc);
                Memory.ReleaseComObject(tempTestGroupName);
                Memory.ReleaseComObject(tempTestGroup);
                Memory.ReleaseComObject(tempUserDataSources);
                Memory.ReleaseComObject(tempDataSource);
                Memory.ReleaseComObject(tempForm);
            }
        }



        /// <summary>
        /// Assigns the class fields tempForm and tempUdo instead of locals, because
        /// OnFormDataUpdateAfter reuses them. The form is frozen here and is only unfrozen in
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.RTProperty);
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                {
                    // A false result from LoadToFormBeforeUpdate cancels the update and reports
                    // the document's ErrorDescription.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }


        /// <summary>
        /// Uses the form and document stored by OnFormDataUpdateBefore, writes the document back
        /// onto the form with LoadToForm, and then ends the freeze that the Before handler started.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // There is no finally block here, so the catch must unfreeze the form itself.
                // Unlike the Before handlers, errors are only shown on the status bar and logged;
                // SetBubbleEvent is not called.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Runs before a delete. If the document's CanDelete returns false, the delete is cancelled
        /// with a translated message. Otherwise the four test-group user data sources are cleared
        /// and the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.RTProperty);
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);

                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    SAPbouiCOM.DataSource tempDataSource = tempForm.DataSources;
                    SAPbouiCOM.UserDataSources tempUserDataSources = tempDataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource tempTestGroup, tempTestGroupName, tempTestGroupDesc, tempPropertyUsedIn;
                    tempTestGroup = tempUserDataSources.Item("TsGrCodDs");
                    tempTestGroupName = tempUserDataSources.Item("TsGrNamDs");
                    tempTestGroupDesc = tempUserDataSources.Item("TsGrRmkDs");
                    tempPropertyUsedIn = tempUserDataSources.Item("TsPrUseDs");
                    try
                    {
                        tempTestGroup.ValueEx = "";
                        tempTestGroupName.ValueEx = "";
                        tempTestGroupDesc.ValueEx = "";
                        tempPropertyUsedIn.ValueEx = "";
                    }
                    finally
                    {
                        // This inner finally releases only the data-source COM objects; the outer
                        // finally releases the form.
                        Memory.ReleaseComObject(tempPropertyUsedIn);
                        Memory.ReleaseComObject(tempTestGroupDesc);
                        Memory.ReleaseComObject(tempTestGroupName);
                        Memory.ReleaseComObject(tempTestGroup);
                        Memory.ReleaseComObject(tempUserDataSources);
                        Memory.ReleaseComObject(tempDataSource);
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
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, the document is read from the form, and LoadToFormAfterLoad writes
        /// its derived values back before the mode is adjusted.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.RTProperty);
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                ((tempUdo as UIUDOBean)).LoadToFormAfterLoad(tempForm);

                // Any mode other than view becomes OK mode; for example, a form left in update
                // mode is reset to fm_OK_MODE. A form in fm_VIEW_MODE keeps that mode, so it stays
                // read-only.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        #endregion FormDataMethods

        /// <summary>
        /// Returns true only for an exact, case-sensitive match on "DORBEFEN_TestPrp", the same
        /// value given in the EnableEvent attribute. Events from any other form type are not
        /// handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var res = businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
            return res;
        }
    }
}
