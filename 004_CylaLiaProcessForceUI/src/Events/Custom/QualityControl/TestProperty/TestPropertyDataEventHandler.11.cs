/*
 * Handles the data events of the DORBEFEN_TestPrp form. For add, update, delete and load, it
 * copies the form's contents into a new ITestProperty document and lets that document check or
 * adjust the form. If the check fails, SetBubbleEvent cancels the event. An update spans two
 * events: the before handler stores the form and document in fields, and the after handler
 * finishes the work and releases them. After an add and before a delete, four user data sources
 * are cleared, and the form is frozen while the handlers change it.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Checks a new record before it is added. The form's contents go into a new document, and
        /// if LoadToFormBeforeAdd returns false the add is cancelled with the document's
        /// ErrorDescription in the message. An exception also cancels the add, and it is recorded
        /// through ExceptionHandler.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds back screen updates while the document reads from and writes to
                // the form, until the finally block unfreezes it.
                form.Freeze(true);

                // A new document is created on each call, so no document state carries over
                // between events.
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DORBEFEN_OTSTP);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs on every path, including a cancelled add, so the form is always
                // unfrozen and released.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a record has been added and empties the four user data sources, whose values
        /// are not saved with the record.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // Each COM object taken here is released in the finally block in reverse order,
            // innermost first, and the form is released last.
            var DataSources = form.DataSources;
            var userDataSources = DataSources.UserDataSources;
            var tsGrCodDs = userDataSources.Item("TsGrCodDs");
            var tsGrNamDs = userDataSources.Item("TsGrNamDs");
            var tsGrRmkDs = userDataSources.Item("TsGrRmkDs");
            var tsPrUseDs = userDataSources.Item("TsPrUseDs");
            try
            {
                form.Freeze(true);

                tsGrCodDs.ValueEx = "";
                tsGrNamDs.ValueEx = "";
                tsGrRmkDs.ValueEx = "";
                tsPrUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsPrUseDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsGrRmkDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsGrNamDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsGrCodDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and business object are kept in fields rather than locals because
                // OnFormDataUpdateAfter reuses them. Unless the update is cancelled, the form stays
                // frozen until that handler unfreezes it, and it is not released here for the same reason.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);

                // The document is kept in a field because OnFormDataUpdateAfter writes it back to
                // the form.
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DORBEFEN_OTSTP);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update. The form is unfrozen here, because no
                // update-after event follows to unfreeze it.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // tempForm is null if the failure came before it was assigned, so the check avoids
                // a second exception inside the handler.
                if (tempForm != null)
                    tempForm.Freeze(false);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Finishes the update begun in OnFormDataUpdateBefore, relying on the tempUdo and tempForm
        /// fields set there. LoadToForm writes the document back to the form. The update has
        /// already happened and can't be cancelled, so errors go only to the status bar.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // The field is cleared after release so that the next update starts from its own
                // form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Cancels the delete when the document's CanDelete returns false. Otherwise it empties the
        /// four user data sources and lets the delete go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DORBEFEN_OTSTP);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!tempUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning inside the try still runs the outer finally, so the form is
                    // unfrozen and released.
                    return;
                }

                var DataSources = form.DataSources;
                var userDataSources = DataSources.UserDataSources;
                var tsGrCodDs = userDataSources.Item("TsGrCodDs");
                var tsGrNamDs = userDataSources.Item("TsGrNamDs");
                var tsGrRmkDs = userDataSources.Item("TsGrRmkDs");
                var tsPrUseDs = userDataSources.Item("TsPrUseDs");
                try
                {
                    tsGrCodDs.ValueEx = "";
                    tsGrNamDs.ValueEx = "";
                    tsGrRmkDs.ValueEx = "";
                    tsPrUseDs.ValueEx = "";
                }
                finally
                {
                    // These objects are released here, before the form itself is released in the
                    // outer finally block.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsPrUseDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsGrRmkDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsGrNamDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tsGrCodDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSources);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a record is loaded into the form. The document is filled from the form and
        /// then adjusts it through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Document_DORBEFEN_OTSTP);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Values written by LoadToFormAfterLoad could leave the loaded record looking
                // changed, so the mode is reset to OK. View mode is left alone so a read-only form
                // stays read-only.
                if(form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                // A load can't be cancelled after it has happened, so the error is only shown on
                // the status bar and recorded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_TestPrp are handled, matching the EnableEvent attribute on the
        /// class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
