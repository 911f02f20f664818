/*
 * Runs the data events of the DORBEFEN_TestPrp form around its test property document. Each
 * before-event builds a fresh document with UdoFactoryClass and fills it from the form with
 * LoadFromForm, then lets the document check or change the form; a false result or an exception
 * cancels the action through SetBubbleEvent with a translated message. The update pair differs:
 * OnFormDataUpdateBefore stores the form and document in the members tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads them back, so the two must run in that order. The other handlers use
 * locals and release their COM objects in finally blocks.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// The add is allowed only if LoadToFormBeforeAdd returns true. Otherwise it is cancelled
        /// with the document's ErrorDescription inside the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while values are read and written. The
                // finally block unfreezes and releases the form on every path, including the early
                // return below.
                tempForm.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoTestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    return;
                }
            }
            catch (Exception ex)
            {
                // An unexpected failure also cancels the add, and the error is registered as well.
                this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a successful add, this clears the four user data sources. User data sources are
        /// not part of the saved document, so they have to be emptied by hand.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            // The four items are grouped in one object so that the finally block can release each
            // one. Their item IDs end in "Ds".
            var dataFields = new
            {
                TsGrCodDS = userDataSources.Item("TsGrCodDs"),
                TsGrNamDS = userDataSources.Item("TsGrNamDs"),
                TsGrRmkDS = userDataSources.Item("TsGrRmkDs"),
                TsPrUseDS = userDataSources.Item("TsPrUseDs"),
            };
            try
            {
                form.Freeze(true);
                dataFields.TsGrCodDS.ValueEx = "";
                dataFields.TsGrNamDS.ValueEx = "";
                dataFields.TsGrRmkDS.ValueEx = "";
                dataFields.TsPrUseDS.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Objects are released in reverse order of acquisition: the items first, then
                // their collections, then the form.
                Memory.ReleaseComObject(dataFields.TsPrUseDS);
                Memory.ReleaseComObject(dataFields.TsGrRmkDS);
                Memory.ReleaseComObject(dataFields.TsGrNamDS);
                Memory.ReleaseComObject(dataFields.TsGrCodDS);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// This uses the shared members instead of locals, so OnFormDataUpdateAfter can reuse the
        /// same form and document. If the check passes, the form is left frozen and not released,
        /// and the after-event ends the freeze. If the update is cancelled, the form is unfrozen
        /// here instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoTestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null-conditional call is needed because tempForm can be null when the
                // exception comes before any form has been stored in it.
                tempForm?.Freeze(false);
            }
        }

        /// <summary>
        /// This needs tempUdo and tempForm as OnFormDataUpdateBefore left them. LoadToForm writes
        /// the document back into the form, and then the freeze begun before the update is ended.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point, so there is nothing to cancel.
                // The error is only shown on the status bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// The delete is cancelled when the document's CanDelete returns false. Otherwise the four
        /// user data sources are cleared and the delete goes on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoTestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!tempUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                var dataSources = tempForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var dataFields = new
                {
                    TsGrCodDS = userDataSources.Item("TsGrCodDs"),
                    TsGrNamDS = userDataSources.Item("TsGrNamDs"),
                    TsGrRmkDS = userDataSources.Item("TsGrRmkDs"),
                    TsPrUseDS = userDataSources.Item("TsPrUseDs"),
                };
                // The inner finally releases the data-source objects even if clearing them throws.
                // The outer catch then cancels the delete.
                try
                {
                    dataFields.TsGrCodDS.ValueEx = "";
                    dataFields.TsGrNamDS.ValueEx = "";
                    dataFields.TsGrRmkDS.ValueEx = "";
                    dataFields.TsPrUseDS.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(dataFields.TsPrUseDS);
                    Memory.ReleaseComObject(dataFields.TsGrRmkDS);
                    Memory.ReleaseComObject(dataFields.TsGrNamDS);
                    Memory.ReleaseComObject(dataFields.TsGrCodDS);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// LoadToFormAfterLoad lets the document fill or adjust the form after a record is loaded.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoTestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // Any mode other than view mode is set to OK mode, so the freshly loaded record
                // shows as unchanged. A form in view mode stays read-only.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled after the fact, so errors are only displayed and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Events are handled only for forms of type DORBEFEN_TestPrp. Events from every other form
        /// type are ignored.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The == comparison is ordinal and case-sensitive, so a form type that differs only in
            // letter case is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
