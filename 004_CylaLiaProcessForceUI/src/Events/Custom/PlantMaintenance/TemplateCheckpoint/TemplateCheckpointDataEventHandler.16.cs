/*
 * Keeps a template checkpoint document in step with forms of type "DORBEFEN_TempCheck" during add,
 * update, delete and load data events. Each before-event stores the current form and a new
 * document from UdoFactoryClass in the shared TemporaryForm and TemporaryUdo fields, freezes the
 * form and loads the document from it. The matching after-event reads those same fields and passes
 * the action's success flag to the document, then unfreezes and releases the form. The
 * before-event must therefore run first, and a before-event that cancels releases the form itself.
 * Load events use only local variables.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint {
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent {
        public TemplateCheckpointDataEventHandler() {
        }

        /// <summary>
        /// The document is filled from the form and writes back onto it, then SetControls adjusts
        /// the controls. On success the form stays frozen and held until OnFormDataAddAfter. On any
        /// exception the form is unfrozen and released here, and the add is cancelled with the
        /// exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TempCheck);
                try {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                    TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
                } catch (System.Exception ex) {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    this.SetBubbleEvent(false, ex.Message);
                }
            } catch (System.Exception) {
                throw;
            }
        }

        /// <summary>
        /// Depends on TemporaryForm and TemporaryUdo as set by OnFormDataAddBefore. Errors from
        /// AfterAdd are registered and shown rather than thrown, and the finally block unfreezes
        /// and releases the form in every case.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                try {
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                } catch (System.Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                } finally { TemporaryForm.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm); }

            } catch (System.Exception) {
                throw;
            }
        }

        /// <summary>
        /// Follows the same flow as the add-before handler, but calls LoadToFormBeforeUpdate and
        /// does not call SetControls.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TempCheck);
                try {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                } catch (System.Exception ex) {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    this.SetBubbleEvent(false, ex.Message);
                }
            } catch (System.Exception) {
                throw;
            }
        }


        /// <summary>
        /// After AfterUpdate, the document refreshes the form and the user data source "Load" is
        /// set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                try {
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    TemporaryUdo.LoadToForm(TemporaryForm);
                    var dataSources = TemporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try {
                        try {
                            // Item throws when no source with that name exists. The catch then
                            // creates it as a short number of size 5, so the value is set whether
                            // or not the source was already there.
                            var userDataSource = userDataSources.Item("Load");
                            try {
                                userDataSource.ValueEx = "1";
                            } finally {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                            }
                        } catch {
                            var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try {
                                userDataSource.ValueEx = "1";
                            } finally {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                            }
                        }
                    } finally {
                        // Both COM wrappers obtained above are released in every case, even when
                        // setting the value fails.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                } catch (System.Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                } finally { TemporaryForm.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm); }

            } catch (System.Exception) {
                throw;
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete returns false, using a translated message that
        /// includes the document's Code. It also cancels with the exception message on any error.
        /// The cancelled flag records whether the form must be released here rather than in
        /// OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TempCheck);
                bool cancelled = false;
                try {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete()) {
                        cancelled = true;
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                } catch (System.Exception e) {
                    cancelled = true;
                    this.SetBubbleEvent(false, e.Message);
                } finally {
                    // Unlike add and update, the form is unfrozen here in every case; it is released
                    // here when the delete is cancelled, otherwise by OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            } catch (System.Exception) {
                throw;
            }

        }

        /// <summary>
        /// Uses the fields stored by OnFormDataDeleteBefore. The form was already unfrozen there,
        /// so Freeze(false) here repeats that step before the release.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                try {
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                } catch (System.Exception e) { CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e); } finally { TemporaryForm.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm); }

            } catch (System.Exception) {
                throw;
            }

        }

        /// <summary>
        /// Works on a local form and document, so it neither reads nor overwrites the shared
        /// fields. Errors are registered and shown without cancelling anything, and the form is
        /// always unfrozen and released.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                var form = businessObjectInfo.CurrentForm;
                ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_TempCheck);
                try {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    udo.LoadToFormAfterLoad(form);
                    // View mode is left as it is; any other mode, such as add, find or update,
                    // becomes OK mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                    TemplateCheckpointForm.SetControls(form, udo, false);
                } catch (System.Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                } finally { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
            } catch (System.Exception) {
                throw;
            }

        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            // Only events from forms of type "DORBEFEN_TempCheck" are handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
