/*
 * Handles SAP Business One form data events for the inspection reading form by passing each add,
 * update, delete and load through an inspection reading document created with UdoFactoryClass.
 * Each Before handler stores the current form and a new document in the shared TemporaryForm and
 * TemporaryUdo members, freezes the form and loads the document from it. The matching After
 * handler then works on that same pair. When a Before handler fails or refuses, it cancels the
 * event through SetBubbleEvent and releases the form. Load events use a local form and document
 * instead of the shared members.
 */
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI;
using CylaLia.Core;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;
using System.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_InspRead" form type; HandleEvent repeats the same
    /// check, so both strings must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base()
        {
        }

        /// <summary>
        /// The document first reads the form's values (LoadFromForm with true) and then writes its
        /// before-add changes back into the form. On success the form is left frozen and
        /// unreleased, because OnFormDataAddAfter thaws and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CylaLiaProcessForce_InspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    // On failure the form is thawed and released here, and the add is cancelled
                    // with the exception text as the message.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Works on the document and form stored by OnFormDataAddBefore and passes ActionSuccess so
        /// the document knows whether the add went through. Errors are logged and displayed, not
        /// rethrown. The finally block thaws and releases the form left frozen by the Before
        /// handler.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore, but the document applies its before-update changes. On
        /// success the form stays frozen for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CylaLiaProcessForce_InspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (System.Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After the document reacts to the update outcome, LoadToForm writes its values back into
        /// the form that is still frozen from OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    DataSource dataSources = TemporaryForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    // The user data source "Load" is set to "3". Item throws when that source does
                    // not exist yet, so the catch adds it as a short number of size 5 and sets the
                    // same value. Each path releases its own wrapper in a finally.
                    try
                    {
                        UserDataSource userDataSource = userDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        UserDataSource userDataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        // The collection wrappers are released whichever path ran, before the
                        // outer finally thaws and releases the form.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the document from the form without the true flag used by add and update, then asks
        /// the document whether the delete may go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.CylaLiaProcessForce_InspectionReading);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    // A refusal cancels the delete and shows the document's ErrorDescription as
                    // the message.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, (TemporaryUdo).ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    // Unlike add and update, the form is thawed here on every path. It is released
                    // only when the delete was cancelled; otherwise OnFormDataDeleteAfter releases
                    // it.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports the delete outcome to the document stored by OnFormDataDeleteBefore. Errors are
        /// logged and displayed, and the form kept by that handler is released in the finally.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses locals rather than TemporaryForm and TemporaryUdo, so a load does not overwrite
        /// state held between a Before and After pair. The document loads from the form and writes
        /// its after-load values back. UISetFormControls then receives both the form and the
        /// document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IInspectionReading inspectionReading = UdoFactoryClass.CreateDocument("", ObjectTypes.CylaLiaProcessForce_InspectionReading);
                try
                {
                    form.Freeze(true);
                    (inspectionReading as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (inspectionReading as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, inspectionReading);
                    // Switch to OK mode unless the form is in view mode
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Errors are logged and displayed instead of rethrown. The finally still thaws
                    // and releases the form, so a failed load never leaves it frozen.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the event's form type equals the string exactly, using
        /// case-sensitive ordinal string equality.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead");
        }
    }
}
