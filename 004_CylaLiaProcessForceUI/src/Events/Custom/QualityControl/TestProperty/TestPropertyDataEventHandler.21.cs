/*
 * Handles data events for forms of type "DORBEFEN_TestPrp" by building a test property document
 * from the form for each event and letting that document check or rewrite the form. Before add and
 * before update, a failed check or an exception cancels the event through SetBubbleEvent(false,
 * ...) with a translated message. Before delete, CanDelete decides; when deletion is allowed, four
 * user data sources are cleared, and they are cleared again after an add. Update spans two events
 * that share the fields tempForm and tempUdo: the Before handler stores them and leaves the form
 * frozen, and the After handler writes the document back and unfreezes. COM handles taken from the
 * form are released through Memory.ReleaseComObject in finally blocks.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using SAPbouiCOM;
using DataSource = SAPbouiCOM.DataSource;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrp")]
    class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// The document is filled from the form, then LoadToFormBeforeAdd decides whether the add
        /// may go on. A false result cancels the add with the document's ErrorDescription, and an
        /// exception cancels it with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try

            {
                // Freezing stops redrawing while the document reads and writes form data. The
                // finally block unfreezes and releases the form on both the success and the
                // failure path.
                form.Freeze(true);
                // A new document is created for each event, so nothing carries over from one add
                // to the next.
                ITestProperty TestProperty = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.HmTestProp);
                (TestProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(TestProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", TestProperty.ErrorDescription)); }
            }
            catch (Exception ex)
            {
                // An exception cancels the add as well and is also registered with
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
        /// After a successful add, the four user data sources are emptied. This leaves them blank
        /// for the next entry instead of holding the values just saved.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form parentForm = businessObjectInfo.CurrentForm;
            DataSource dSources = parentForm.DataSources;
            UserDataSources uSource = dSources.UserDataSources;
            UserDataSource tsCode = uSource.Item("TsGrCodDs"),
                tsName = uSource.Item("TsGrNamDs"),
                tsRemarks = uSource.Item("TsGrRmkDs"),
                tsUse = uSource.Item("TsPrUseDs");
            try
            {
                parentForm.Freeze(true);
                tsCode.ValueEx = ""; tsName.ValueEx = ""; tsRemarks.ValueEx = ""; tsUse.ValueEx = "";
            }
            finally
            {

                parentForm.Freeze(false);
                // Handles are released in the reverse order they were obtained, with the form
                // released last.
                Memory.ReleaseComObject(tsUse);
                Memory.ReleaseComObject(tsRemarks);
                Memory.ReleaseComObject(tsName);
                Memory.ReleaseComObject(tsCode);
                Memory.ReleaseComObject(uSource);
                Memory.ReleaseComObject(dSources);
                Memory.ReleaseComObject(parentForm);
            }
        }

        /// <summary>
        /// The form and the document are stored in the fields tempForm and tempUdo so that
        /// OnFormDataUpdateAfter can reach them. Those fields must be set here before that handler
        /// runs.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // When validation passes, the freeze set here is not released in this method. It
                // stays on until OnFormDataUpdateAfter unfreezes the same form, so the form stays
                // frozen while the update runs.
                tempForm.Freeze(true);
                ITestProperty TestProperty = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.HmTestProp);
                // tempUdo keeps this instance, so OnFormDataUpdateAfter writes back the same
                // document that passed validation here.
                tempUdo = TestProperty;
                (TestProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(TestProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // Validation failed, so the freeze is released here rather than left for
                    // OnFormDataUpdateAfter.
                    tempForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", TestProperty.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // The null check covers an exception raised before any form had been stored in
                // tempForm.
                if (tempForm != null)
                    tempForm.Freeze(false);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Uses tempUdo and tempForm from OnFormDataUpdateBefore. LoadToForm writes the document's
        /// state back into the form, and then the freeze set there is lifted. Errors only reach the
        /// status bar and the error log; nothing is cancelled here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreezing on the error path stops the form from staying frozen after a failed
                // write-back.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// The delete is cancelled when CanDelete returns false. Otherwise the four user data
        /// sources are cleared and the delete proceeds. The outer finally block unfreezes and
        /// releases the form on every path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form parentForm = businessObjectInfo.CurrentForm;
            try
            {
                parentForm.Freeze(true);
                ITestProperty TestProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.HmTestProp);
                (TestProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(parentForm, true);
                if (!TestProperty.CanDelete())
                { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted")); }
                else
                {
                    // These handles are released in the inner finally block, while parentForm is
                    // left for the outer one.
                    DataSource dSources = parentForm.DataSources;
                    UserDataSources uSource = dSources.UserDataSources;
                    UserDataSource tsCode = uSource.Item("TsGrCodDs"),
                        tsName = uSource.Item("TsGrNamDs"),
                        tsRemarks = uSource.Item("TsGrRmkDs"),
                        tsUse = uSource.Item("TsPrUseDs");
                    try
                    {
                        tsCode.ValueEx = ""; tsName.ValueEx = ""; tsRemarks.ValueEx = ""; tsUse.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(tsUse);
                        Memory.ReleaseComObject(tsRemarks);
                        Memory.ReleaseComObject(tsName);
                        Memory.ReleaseComObject(tsCode);
                        Memory.ReleaseComObject(uSource);
                        Memory.ReleaseComObject(dSources);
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
                parentForm.Freeze(false);
                Memory.ReleaseComObject(parentForm);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and LoadToFormAfterLoad writes its
        /// values back into it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form parentForm = businessObjectInfo.CurrentForm;
            try
            {
                parentForm.Freeze(true);
                ITestProperty TestProperty = UdoFactoryClass.CreateDocument("", ObjectTypes.HmTestProp);
                (TestProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(parentForm, true);
                (TestProperty as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(parentForm);
                // Setting OK mode marks the freshly loaded record as unchanged. A form in view
                // mode keeps its mode.
                if (parentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    parentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only reported and logged, because a load-after event has nothing
                // to cancel here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                parentForm.Freeze(false);
                Memory.ReleaseComObject(parentForm);
            }
        }

        /// <summary>
        /// Only an exact match counts: for example, "DORBEFEN_TestPrp" returns true and any other
        /// FormTypeEx returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
