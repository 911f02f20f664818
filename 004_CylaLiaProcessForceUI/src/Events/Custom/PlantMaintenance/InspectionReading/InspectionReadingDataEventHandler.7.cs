/*
 * Handles SAP Business One form data events (add, update, delete and load) for one form type by
 * moving the form's data through an inspection reading document created by UdoFactoryClass. Each
 * Before handler stores the current form in TemporaryForm and a fresh document in TemporaryUdo,
 * freezes the form and loads the form's values into the document. The matching After handler
 * reuses those two members, passes ActionSuccess to the document, then thaws and releases the
 * form. A Before call must therefore come before its After call on the same instance. Load is
 * handled in a single call that uses only local variables.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.ServicesController;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using System;
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using InspectionReadingDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// HandleEvent compares FormTypeEx against this same string, so the two values have to stay in
    /// step.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Prepares an add: the document is filled from the form and may then write values back
        /// before the add proceeds.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
            try
            {
                // On success the form stays frozen here and is only thawed in OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                // A failure cancels the event with the exception text as the message, and the form
                // is thawed and released here because the after step is not relied on to do it.
                SetBubbleEvent(false, e.Message);
                return;
            }
        }

        /// <summary>
        /// Uses the TemporaryUdo and TemporaryForm stored by OnFormDataAddBefore, and ActionSuccess
        /// tells the document whether the add succeeded.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                // Errors at this point are only registered and displayed; nothing is cancelled.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs on both paths, so the freeze set in the before step is always paired with a
                // thaw.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore, but the document writes its values back through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
                return;
            }
        }

        /// <summary>
        /// After an update, the document refreshes the form and the form's "Load" user data source
        /// is set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                var DataSources = TemporaryForm.DataSources;
                var UserDataSources = DataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" source exists yet, so the catch below creates
                        // it.
                        var loadDataSource = UserDataSources.Item("Load");
                        try
                        {
                            loadDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            // Each COM object taken from the form is released in its own finally
                            // so that a failed assignment does not leak it.
                            Memory.ReleaseComObject(loadDataSource);
                        }
                    }
                    catch (Exception)
                    {
                        // The source is created as a short number of size 5 and given the same
                        // value "3".
                        var newLoadDataSource = UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            newLoadDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(newLoadDataSource);
                        }
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition, after the nested source objects.
                    Memory.ReleaseComObject(UserDataSources);
                    Memory.ReleaseComObject(DataSources);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, this handler can also veto the delete through the document's own
        /// CanDelete check.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the document's ErrorDescription becomes the cancel
                // message.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                }
            }
            catch (Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike add and update, delete thaws the form straight away, but the form
                // reference is kept in TemporaryForm for OnFormDataDeleteAfter to release,
                // unless the delete is cancelled here.
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        /// <summary>
        /// Relies on the form and document stored by OnFormDataDeleteBefore for a delete that was
        /// not cancelled.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Builds its own form and document references because no before step feeds this handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IInspectionReading inspectionReading;
            form = businessObjectInfo.CurrentForm;
            inspectionReading = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
            try
            {
                form.Freeze(true);
                (inspectionReading as UIUDOBean).LoadFromForm(form);
                (inspectionReading as UIUDOBean).LoadToFormAfterLoad(form);
                // Sets up the form's controls from the freshly loaded document.
                InspectionReadingDocument.UISetFormControls(form, inspectionReading);
                // After a load, any mode other than view becomes OK mode: a form in update mode
                // ends in OK mode, while view mode is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of this type are routed to the handlers above; any other form type
            // returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
