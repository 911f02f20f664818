/*
 * Handles the add, update, delete and load data events for forms whose type is DORBEFEN_TestPrp,
 * the only forms HandleEvent accepts. Each handler creates a test property document through
 * UdoFactoryClass and fills it from the form with LoadFromForm. The document then either checks
 * the data or writes values back to the form. A failed check cancels the event through
 * SetBubbleEvent with a translated message. Update is split across two events:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so it relies on the Before event having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu.Base;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Aspects;
using PostSharp.Aspects.Advices;
using PostSharp.Aspects.Configuration;
using PostSharp.Extensibility;
using PostSharp.Reflection;
using PostSharp.Collections;
using PostSharp.Patterns.Threading;
using PostSharp.Patterns.Contracts;
using PostSharp.Patterns.Collections;
using Thread = System.Threading.Thread;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Matrix.View;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty {
    [EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyDataEventHandler : ApplicationDataEvent {

        public TestPropertyDataEventHandler() {
        }

        /// <summary>
        /// Checks the data before an add. If LoadToFormBeforeAdd returns false, the add is
        /// cancelled and the message carries the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try {
                form.Freeze(true);

                // The document is created with an empty first argument and lives only in this
                // method, as a holder for the form's current values.
                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_StdTestPrp);

                ((UIUDOBean)tempUdo).LoadFromForm(form);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form)) {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            } catch (Exception e) {
                // An exception also cancels the add, so a record is never added after a failed
                // check, and it is passed to ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                // Runs on success, on cancel and on exception, so the form is never left frozen
                // and its COM reference is always released.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After the add, empties the four user data sources so the values typed for the added
        /// record do not remain on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            SAPbouiCOM.DataSource dataSource = form.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

            // These lookups run before the try block. If one fails, the exception leaves the
            // method before the form is frozen, so no unfreeze is needed.
            SAPbouiCOM.UserDataSource uCodDataSource = userDataSources.Item("TsGrCodDs");
            SAPbouiCOM.UserDataSource uNameDataSource = userDataSources.Item("TsGrNamDs");
            SAPbouiCOM.UserDataSource uRemarkDataSource = userDataSources.Item("TsGrRmkDs");
            SAPbouiCOM.UserDataSource uUseDataSource = userDataSources.Item("TsPrUseDs");

            try {
                form.Freeze(true);

                uCodDataSource.ValueEx = "";
                uNameDataSource.ValueEx = "";
                uRemarkDataSource.ValueEx = "";
                uUseDataSource.ValueEx = "";
            } finally {
                form.Freeze(false);
                // The COM objects are released in reverse order of acquisition, with the form
                // last.
                Memory.ReleaseComObject(uUseDataSource);
                Memory.ReleaseComObject(uRemarkDataSource);
                Memory.ReleaseComObject(uNameDataSource);
                Memory.ReleaseComObject(uCodDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {

            try {
                // Stored in a field, not a local, because OnFormDataUpdateAfter needs the same
                // form object. For that reason it is not released here.
                tempForm = businessObjectInfo.CurrentForm;
                // No finally block unfreezes the form here. It stays frozen until
                // OnFormDataUpdateAfter calls Freeze(false), so the form is not redrawn between
                // the two events. When the update is cancelled here, it is unfrozen here.
                tempForm.Freeze(true);

                // tempUdo keeps the values read from the form before the update, and
                // OnFormDataUpdateAfter writes them back with LoadToForm.
                tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_StdTestPrp);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm)) {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    tempForm.Freeze(false);
                }
            } catch (Exception e) {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                // The null-conditional skips the unfreeze when tempForm is null, so the catch
                // block cannot throw a second exception.
                tempForm?.Freeze(false);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {

            // Writes the values kept in tempUdo back to the form once the update has gone through,
            // then ends the freeze begun in OnFormDataUpdateBefore.
            try {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            } catch (Exception e) {
                // With no finally block, both paths unfreeze the form themselves. The event is not
                // cancelled here; the error is only shown on the status bar.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Before a delete, blocks the delete when the document's CanDelete returns false.
        /// Otherwise it empties the four user data sources before the record is removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {

            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try {
                form.Freeze(true);

                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_StdTestPrp);
                ((UIUDOBean)tempUdo).LoadFromForm(form);

                // For example, when CanDelete returns false the delete is cancelled, and no data
                // source is touched.
                if (!tempUdo.CanDelete()) {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                } else {
                    // These data sources are fetched only on the allowed path, and the inner
                    // finally releases them whether or not the assignments succeed.
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;

                    SAPbouiCOM.UserDataSource uCodDataSource = userDataSources.Item("TsGrCodDs");
                    SAPbouiCOM.UserDataSource uNameDataSource = userDataSources.Item("TsGrNamDs");
                    SAPbouiCOM.UserDataSource uRemarkDataSource = userDataSources.Item("TsGrRmkDs");
                    SAPbouiCOM.UserDataSource uUseDataSource = userDataSources.Item("TsPrUseDs");

                    try {
                        uCodDataSource.ValueEx = "";
                        uNameDataSource.ValueEx = "";
                        uRemarkDataSource.ValueEx = "";
                        uUseDataSource.ValueEx = "";
                    } finally {
                        Memory.ReleaseComObject(uUseDataSource);
                        Memory.ReleaseComObject(uRemarkDataSource);
                        Memory.ReleaseComObject(uNameDataSource);
                        Memory.ReleaseComObject(uCodDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }

            } catch (Exception e) {
                // An exception from CanDelete or from clearing the data sources also cancels the
                // delete.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, lets the document write its derived values to the form through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try {
                form.Freeze(true);

                ITestProperty tempUdo = (ITestProperty)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_StdTestPrp);

                ((UIUDOBean)tempUdo).LoadFromForm(form);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(form);
                // Setting OK mode keeps the values written by LoadToFormAfterLoad from leaving the
                // form in update mode. View mode is left as it is, so a read-only form does not
                // become editable.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            } catch (Exception e) {
                // A load cannot be cancelled here, so errors are only shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }

        /// <summary>
        /// The == comparison on strings is exact and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            // This handler only processes events from forms whose FormTypeEx is DORBEFEN_TestPrp.
            bool retVal = businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
            return retVal;
        }
    }
}
