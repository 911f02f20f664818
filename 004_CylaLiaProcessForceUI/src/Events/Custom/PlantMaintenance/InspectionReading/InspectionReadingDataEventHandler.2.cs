/*
 * Handles form-data events for inspection reading forms by moving data between the form and an
 * inspection reading document created through UdoFactoryClass. Each add, update and delete
 * "before" handler stores the current form and a new document in TemporaryForm and TemporaryUdo,
 * loads the document from the form and freezes the form. The matching "after" handler reuses those
 * two fields, passes ActionSuccess to the document, then unfreezes and releases the form, so a
 * before call must precede its after call on the same handler instance. Errors in a before handler
 * cancel the action through SetBubbleEvent, while errors in an after handler are only registered
 * and displayed.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using System;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading {
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent {
        public InspectionReadingDataEventHandler() { }

        /// <summary>
        /// On success the form stays frozen and unreleased in TemporaryForm, because
        /// OnFormDataAddAfter unfreezes and releases it. On failure it is unfrozen and released
        /// here, and the add is cancelled with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (API.Documents.PlantMaintenance.InspectionReading.IInspectionReading)UdoFactoryClass.CreateDocument(DI.Database.UDO.UDO_T_PF_InspRead);
                try {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);

                } catch (Exception e) {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }

            }
            catch (Exception) {
                // Exceptions raised before the inner try, such as one from CreateDocument, reach
                // this rethrow, so they propagate without cancelling the event through
                // SetBubbleEvent.
                throw;
            }
        }
        /// <summary>
        /// Relies on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore. The finally block
        /// unfreezes and releases the form even when AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                try {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception) {
                throw;
            }
        }
        /// <summary>
        /// Follows the same steps as OnFormDataAddBefore, except that LoadToFormBeforeUpdate writes
        /// the document back to the form before the update proceeds.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (API.Documents.PlantMaintenance.InspectionReading.IInspectionReading)UdoFactoryClass.CreateDocument(DI.Database.UDO.UDO_T_PF_InspRead);
                try {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);

                } catch (Exception e) {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }

            }
            catch (Exception) {
                throw;
            }
        }
        /// <summary>
        /// After AfterUpdate, the form is refreshed from the document, and the user data source
        /// "Load" is set to "3" before the form is unfrozen and released.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                try {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    SAPbouiCOM.DataSource dataSource = TemporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    try {
                        try {
                            // Item throws when the form has no "Load" data source. The catch then
                            // adds one as a short number of size 5, so the value "3" is written in
                            // either case.
                            SAPbouiCOM.UserDataSource loadSource = userDataSources.Item("Load");
                            try {
                                loadSource.ValueEx = "3";
                            }
                            finally {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                            }
                        }
                        catch (Exception ) {
                            SAPbouiCOM.UserDataSource newLoadSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try {
                                newLoadSource.ValueEx = "3";
                            }
                            finally {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(newLoadSource);
                            }
                        }
                    }
                    finally {
                        // Both COM wrappers are released here whether the lookup or the add path
                        // ran.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                    
                }
                catch (Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception) {
                throw;
            }
        }
        /// <summary>
        /// Unlike add and update, the form is unfrozen here in every case. It is released only when
        /// the delete is cancelled, so OnFormDataDeleteAfter can still use TemporaryForm after a
        /// delete that goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (API.Documents.PlantMaintenance.InspectionReading.IInspectionReading)UdoFactoryClass.CreateDocument(DI.Database.UDO.UDO_T_PF_InspRead);
                bool cancelled = false;
                try {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // A refusal from CanDelete cancels the delete and shows the document's
                    // ErrorDescription as the message.
                    if (!TemporaryUdo.CanDelete()) {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (Exception e) {
                    SetBubbleEvent(false, e.Message);
                    cancelled = true;
                }
                finally {
                    TemporaryForm.Freeze(false);
                    // This condition keeps the form alive for OnFormDataDeleteAfter when the
                    // delete was not cancelled.
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception) {
                throw;
            }
        }
        /// <summary>
        /// Reports the delete outcome to the document created in OnFormDataDeleteBefore, then
        /// releases the form that handler kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                try {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception) {
                throw;
            }
        }
        /// <summary>
        /// Uses only local variables and never touches TemporaryForm or TemporaryUdo, so it does
        /// not depend on any earlier handler call.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                API.Documents.PlantMaintenance.InspectionReading.IInspectionReading Udo = UdoFactoryClass.CreateDocument(DI.Database.UDO.UDO_T_PF_InspRead);
                try {
                    form.Freeze(true);
                    (Udo as UIUDOBean).LoadFromForm(form);
                    (Udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Applies control settings to the form from the document once its values are
                    // loaded.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, Udo);
                    // Loading leaves the form in OK mode, showing an unchanged record, while view
                    // mode is kept as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e) {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception) {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for form type "DORBEFEN_InspRead"; events from any other form type are
        /// not handled here.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                // Only events from forms of type "DORBEFEN_InspRead" are handled, matching the
                // EnableEvent attribute on the class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
            }
            catch (Exception) {
                throw;
            }
        }
    }
}
