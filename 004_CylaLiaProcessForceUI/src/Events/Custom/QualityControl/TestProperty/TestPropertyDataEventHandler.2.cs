/*
 * Handles SAP Business One data events for forms of type DORBEFEN_TestPrp, as checked in
 * HandleEvent. Before add, update and delete, a test property document is built from the factory
 * and filled from the form, and its result decides whether the action goes on: a false result, a
 * failed CanDelete or an exception sets the bubble flag to false with a translated message. After
 * add, and before an allowed delete, four user data sources are emptied. Each handler freezes the
 * form while it works, and most release their COM handles in finally blocks. The update handlers
 * share the tempForm and tempUdo fields.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    using System;
    using Core.UI.Events.Attributes;
    using API.Core;
    using API.Core.Factory;
    using API.Documents.QualityControl.TestProperty;
    using API.Documents.QualityControl.TestGroup;
    using Core.UI.Events;
    using Core.Translations;
    using Core.Exceptions;
    using Core.UI.Tools;

    using Core.DI.Tools;
    using API.Documents.QualityControl.TestGroupCode;
    using CylaLia.Core.DI.Database;

    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// A new document is filled from the form and then given LoadToFormBeforeAdd to act on the
        /// form before the add. Either a false result or an exception stops the add. Freezing and
        /// releasing the form in finally covers both paths.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty testProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProperty);
                (testProperty as UIUDOBean).LoadFromForm(form, true);
                if (!(testProperty as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // The detail text of the message comes from the document's ErrorDescription.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", testProperty.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The error is logged after the bubble flag is set, so the user gets the
                // translated add error and the exception is still recorded.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, TsGrCodDs, TsGrNamDs, TsGrRmkDs and TsPrUseDs are reset to empty
        /// strings. No document is built here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            // These handles are taken before the try. The finally releases them in reverse order
            // of acquisition, from the item data sources up to the form.
            SAPbouiCOM.UserDataSource tsGrCodDs = userDataSources.Item("TsGrCodDs"), tsGrNamDs = userDataSources.Item("TsGrNamDs"), tsGrRmkDs = userDataSources.Item("TsGrRmkDs"), tsPrUseDs = userDataSources.Item("TsPrUseDs");
            try
            {
                form.Freeze(true);
                tsGrCodDs.ValueEx = string.Empty;
                tsGrNamDs.ValueEx = string.Empty;
                tsGrRmkDs.ValueEx = string.Empty;
                tsPrUseDs.ValueEx = string.Empty;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(tsPrUseDs);
                Memory.ReleaseComObject(tsGrRmkDs);
                Memory.ReleaseComObject(tsGrNamDs);
                Memory.ReleaseComObject(tsGrCodDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike add and delete, this handler does not release the form, because
        /// OnFormDataUpdateAfter still uses tempForm.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The update pair shares state through tempForm and tempUdo: the form is frozen
                // here and unfrozen in OnFormDataUpdateAfter, or here when the update is cancelled,
                // so the two handlers must run as a pair on the same instance.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                // The document is kept in a field so that the After handler calls LoadToForm on
                // the same instance that passed LoadToFormBeforeUpdate.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
                // The null check keeps Freeze from being called on a form that was never stored.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
            }
        }

        /// <summary>
        /// The update has already been saved at this point, so errors only show a status bar
        /// message instead of cancelling. The freeze begun in OnFormDataUpdateBefore ends on both
        /// paths.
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
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty testProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProperty);
                (testProperty as UIUDOBean).LoadFromForm(form, true);

                // When the document refuses deletion, the delete is cancelled with a message that
                // has no detail. The return still runs the outer finally, so the form is unfrozen
                // and released.
                if (!testProperty.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // The user data sources are emptied only once deletion is allowed, and this
                // happens before the delete itself runs.
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                SAPbouiCOM.UserDataSource tsGrCodDs = userDataSources.Item("TsGrCodDs"), tsGrNamDs = userDataSources.Item("TsGrNamDs"), tsGrRmkDs = userDataSources.Item("TsGrRmkDs"), tsPrUseDs = userDataSources.Item("TsPrUseDs");
                try
                {
                    tsGrCodDs.ValueEx = string.Empty;
                    tsGrNamDs.ValueEx = string.Empty;
                    tsGrRmkDs.ValueEx = string.Empty;
                    tsPrUseDs.ValueEx = string.Empty;
                }
                finally
                {
                    // This inner finally releases only the data source handles. The form is left
                    // to the outer finally.
                    Memory.ReleaseComObject(tsPrUseDs);
                    Memory.ReleaseComObject(tsGrRmkDs);
                    Memory.ReleaseComObject(tsGrNamDs);
                    Memory.ReleaseComObject(tsGrCodDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and then writes back through
        /// LoadToFormAfterLoad. Errors are reported in the status bar, because there is no action
        /// left to cancel.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty companyTestProperty = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.TestProperty);
                (companyTestProperty as UIUDOBean).LoadFromForm(form, true);
                (companyTestProperty as UIUDOBean).LoadToFormAfterLoad(form);
                // Writing values into a form in OK mode can switch it to update mode. Forcing OK
                // mode keeps a freshly loaded record from looking edited, while a form in view
                // mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only the form type DORBEFEN_TestPrp is handled; events from any other form are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
