/*
 * Handles SAP Business One form data events for forms of type "DORBEFEN_ReasonNcmr", keeping a
 * ReasonNcmr business object in step with the form around add, update, delete and load. Each
 * handler builds the object through UdoFactoryClass and fills it from the form, then lets it check
 * or adjust the form. When the object refuses or an exception is thrown, SetBubbleEvent stops the
 * action with a translated message. An update spans two calls: OnFormDataUpdateBefore stores the
 * form and object in the tempForm and tempUdo fields, and OnFormDataUpdateAfter writes the object
 * back and releases the form, so the two run as a pair. COM objects taken from the form are
 * released in finally blocks.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr {
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal partial class ReasonNcmrDataEventHandler : ApplicationDataEvent {

        /// <summary>
        /// Freezes the form while the object reads it and may adjust it before the add. If
        /// LoadToFormBeforeAdd returns false, the add is stopped with the object's
        /// ErrorDescription. If an exception is thrown, the add is stopped with the exception
        /// message and the error is also registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                var form = businessObjectInfo.CurrentForm;
                try {
                    form.Freeze(true);
                    var udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                } catch (Exception ee) {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ee.Message));
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                } finally {
                    // Runs in finally so the form is unfrozen and released whether the add went
                    // ahead, was refused or threw.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            } catch (Exception e) {
                // Rethrows with the original stack trace. The inner catch already handles failures
                // inside the freeze block, so this sees errors such as reading CurrentForm or
                // failures in the finally block.
                throw;
            }
        }

        /// <summary>
        /// Runs once the record is added and blanks the four user data sources, so their values do
        /// not stay on the form after the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var nbrUds = userDataSources.Item("RnGrCodDs");
                var nbrNamUds = userDataSources.Item("RnGrNamDs");
                var nbrRmkUds = userDataSources.Item("RnGrRmkDs");
                var nbrUseUds = userDataSources.Item("RnUseDs");
                try {
                    form.Freeze(true);
                    nbrUds.ValueEx = "";
                    nbrNamUds.ValueEx = "";
                    nbrRmkUds.ValueEx = "";
                    nbrUseUds.ValueEx = "";
                } finally {
                    form.Freeze(false);
                    // Releases in reverse order of acquisition: the data source items first, then
                    // the collections, and the form last.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nbrUseUds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nbrRmkUds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nbrNamUds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nbrUds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            } catch (Exception e) {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                // Kept in fields rather than locals because OnFormDataUpdateAfter reuses the same
                // form and business object; the form is released here only when the update is
                // cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update, and SAP Business One does not raise the after
                // event for a cancelled action. The stored form is therefore released here and the
                // field set to null, which also tells the catch below not to release it a second
                // time.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            } catch (Exception ee) {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ee.Message));
                ExceptionHandler.RegisterError(ee.Message, true, ee);
                // The null check skips the release when the form was never stored or was already
                // released and cleared above.
                if (tempForm != null)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Uses the form and object stored by OnFormDataUpdateBefore to write the object's state
        /// back after the save. The form is released and the field cleared in finally, so the
        /// stored reference does not outlive this update. Errors are only shown on the status bar
        /// because the update has already happened and can no longer be cancelled.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            } catch (Exception ee) {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ee.Message);
                ExceptionHandler.RegisterError(ee.Message, true, ee);
            } finally {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// The object decides through CanDelete whether the record may be removed. A refusal stops
        /// the delete with a translated message, and the four user data sources are blanked only
        /// when the delete is allowed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                var form = businessObjectInfo.CurrentForm;
                try {
                    form.Freeze(true);

                    var udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!udo.CanDelete())
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    else {
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var nbrUds = userDataSources.Item("RnGrCodDs");
                        var nbrNamUds = userDataSources.Item("RnGrNamDs");
                        var nbrRmkUds = userDataSources.Item("RnGrRmkDs");
                        var nbrUseUds = userDataSources.Item("RnUseDs");
                        try {
                            nbrUds.ValueEx = "";
                            nbrNamUds.ValueEx = "";
                            nbrRmkUds.ValueEx = "";
                            nbrUseUds.ValueEx = "";
                        } finally {
                            // Releases the data source items before their collections. The form
                            // itself is released by the outer finally.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nbrUseUds);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nbrRmkUds);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nbrNamUds);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nbrUds);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }
                    }
                } catch (Exception e) {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                } finally {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            } catch (Exception e) {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the object reads it from the form and adjusts the form through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                var form = businessObjectInfo.CurrentForm;
                try {
                    form.Freeze(true);

                    var udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_ReasonNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Puts the form into OK mode so the freshly loaded record counts as unchanged.
                    // A form in view mode keeps that mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                } catch (Exception ee) {
                    // The load has already happened, so failures are shown on the status bar
                    // instead of cancelling anything.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ee.Message);
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                } finally {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            } catch (Exception e) {
                throw;
            }
        }
         /// <summary>
         /// Only forms of type "DORBEFEN_ReasonNcmr" are routed to this handler; every other form's
         /// data events pass through untouched.
         /// </summary>
         public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                // The comparison is an exact ordinal string match, so a form type that differs
                // only in case is not handled.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
            } catch (Exception e) {
                throw;
            }
        }
    }
}
