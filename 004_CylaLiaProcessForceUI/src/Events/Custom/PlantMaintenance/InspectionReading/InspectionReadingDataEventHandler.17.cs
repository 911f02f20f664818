/*
 * Handles SAP Business One form data events for the inspection reading form. Before an add, update
 * or delete, it gets an inspection reading document from the factory, fills it from the form, and
 * lets the document adjust the form or block the action. The Before handlers store the form and
 * document in the inherited TemporaryForm and TemporaryUdo fields. The matching After handler then
 * reports ActionSuccess to that same document and unfreezes and releases the stored form, so each
 * After handler depends on its Before handler having run first. The load handler uses only local
 * variables and handles its own cleanup.
 */
using System;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Interfaces;
using SAPbobsCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using SAPbouiCOM;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.Models;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.Logger;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_InspRead" form type, the same value that HandleEvent
    /// compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        { }
        /// <summary>
        /// Reads the form into a new document with LoadFromForm(form, true), then lets
        /// LoadToFormBeforeAdd write values back before the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // OnFormDataAddAfter reuses this instance, so it must not be replaced between the
                // two events.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.OT50000000_4) as IInspectionReading;

                try
                {
                    // On success the form stays frozen after this method returns;
                    // OnFormDataAddAfter unfreezes and releases it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as IInspectionReading).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as IInspectionReading).LoadToFormBeforeAdd(TemporaryForm);

                }
                catch (Exception ex)
                {
                    // On failure the form is unfrozen and released here. SetBubbleEvent(false,
                    // ...) cancels the add and passes the exception message.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace, for example when getting
                // the form or creating the document fails.
                throw;
            }

        }
        /// <summary>
        /// Passes ActionSuccess to the document stored by the add-before handler. Errors are shown
        /// to the user instead of thrown, and the finally block always unfreezes and releases the
        /// stored form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as IInspectionReading).AfterAdd(businessObjectInfo.ActionSuccess);


            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Follows the same steps as the add-before handler, but calls LoadToFormBeforeUpdate to
        /// prepare the form for the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.OT50000000_4) as IInspectionReading;

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as IInspectionReading).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as IInspectionReading).LoadToFormBeforeUpdate(TemporaryForm);

                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// After AfterUpdate, the document is written back with LoadToForm and the "Load" user data
        /// source is set to "3". COM wrappers picked up along the way are released in finally
        /// blocks.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as IInspectionReading).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as IInspectionReading).LoadToForm(TemporaryForm);
                DataSources dss = TemporaryForm.DataSources;
                UserDataSources uds = dss.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no "Load" data source exists. The catch block then adds
                        // it as a short number of size 5 and writes the same value, so the value
                        // is set either way.
                        UserDataSource dsLoad = uds.Item("Load");
                        try
                        {
                            dsLoad.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsLoad);
                        }
                    }
                    catch
                    {
                        UserDataSource dsLoad = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            dsLoad.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsLoad);
                        }
                    }
                }
                finally
                {
                    // Releases the data source collections in reverse order of acquisition,
                    // whether or not setting the value succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dss);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Loads the form with the single-argument LoadFromForm and asks the document whether
        /// deletion is allowed. The cancelled flag records whether the delete was blocked.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.OT50000000_4) as IInspectionReading;
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as IInspectionReading).LoadFromForm(TemporaryForm);
                    // When the check fails, the document's ErrorDescription becomes the message
                    // that cancels the delete.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    // The form is always unfrozen here, unlike the add and update paths. It is
                    // released only when cancelled, so it stays in TemporaryForm for
                    // OnFormDataDeleteAfter to release.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        /// <summary>
        /// Passes ActionSuccess to the document stored by the delete-before handler, shows any
        /// error instead of throwing, and always releases the stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as IInspectionReading).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
            
        }
        /// <summary>
        /// Uses a local form and document instead of the shared fields, so this handler needs no
        /// earlier event and releases everything itself.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.OT50000000_4) as IInspectionReading;
                try
                {
                    form.Freeze(true);
                    (udo as IInspectionReading).LoadFromForm(form);
                    (udo as IInspectionReading).LoadToFormAfterLoad(form);
                    // Sets the control states from the loaded document after its values have
                    // reached the form.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);
                    // View mode is kept as it is. Any other mode becomes OK mode, so a freshly
                    // loaded record shows no pending changes.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }
        /// <summary>
        /// Only events from the "DORBEFEN_InspRead" form type reach this handler's overrides; every
        /// other form returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
