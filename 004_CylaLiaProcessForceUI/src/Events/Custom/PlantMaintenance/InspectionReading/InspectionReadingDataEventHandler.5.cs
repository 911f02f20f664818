/*
 * Handles SAP Business One form data events (add, update, delete and load) for forms of type
 * DORBEFEN_InspRead by passing the form contents through an inspection reading document created by
 * UdoFactoryClass. Each Before handler stores the current form and a new document in the inherited
 * TemporaryForm and TemporaryUdo fields, loads the document from the form and can cancel the
 * action through SetBubbleEvent. The matching After handler reuses those same fields, so it
 * depends on its Before handler having run first. After handlers report errors through
 * ExceptionHandler instead of cancelling, then unfreeze and release the stored form, while load
 * handling uses only local variables.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base() { }

        /// <summary>
        /// On success the form is left frozen, and OnFormDataAddAfter unfreezes and releases it. If
        /// loading fails, the form is unfrozen and released here and SetBubbleEvent(false, ...)
        /// cancels the add, showing the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // ActionSuccess is passed on, so the document is told whether the add actually
                    // succeeded.
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // This ends the freeze begun in OnFormDataAddBefore and releases the form
                    // stored there. Being in finally, it runs even when AfterAdd throws.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }
        /// <summary>
        /// This follows the same pattern as OnFormDataAddBefore. The form stays frozen on success
        /// for OnFormDataUpdateAfter to release, and a failure unfreezes it, releases it and
        /// cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    // The form is refilled from the document after AfterUpdate, so the form shows
                    // whatever values the document holds at that point.
                    TemporaryUdo.LoadToForm(TemporaryForm);

                    DataSources ds = TemporaryForm.DataSources;
                    UserDataSources uds = ds.UserDataSources;
                    // The user data source "Load" may not exist on the form yet. In that case
                    // uds.Item throws, and the catch creates it as a short number of size 5 before
                    // setting the same value. Either way, "Load" ends up holding "3".
                    try
                    {
                        UserDataSource udsLoad = uds.Item("Load");
                        try
                        {
                            udsLoad.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(udsLoad);
                        }
                    }
                    catch
                    {
                        UserDataSource udsLoad = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            udsLoad.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(udsLoad);
                        }
                    }
                    finally
                    {
                        // These release the COM wrappers for the data source collections on both
                        // paths, whether "Load" was found or newly added.
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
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
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                // cancelled decides who releases the form. If the delete goes ahead, TemporaryForm
                // is kept for OnFormDataDeleteAfter to release. If it is cancelled, the form is
                // released here. Unlike add and update, the form is unfrozen here in every case.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    // When CanDelete returns false, the delete is cancelled with the document's
                    // ErrorDescription as the message.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    cancelled = true;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // The form was already unfrozen in OnFormDataDeleteBefore, and this releases
                    // the form reference that handler kept when the delete was not cancelled.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form frm = businessObjectInfo.CurrentForm;
                // Local variables are used here instead of TemporaryForm and TemporaryUdo, so
                // loading a record does not touch the state shared by the Before and After pairs.
                IInspectionReading iInspectionReading = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                try
                {
                    frm.Freeze(true);
                    iInspectionReading.LoadFromForm(frm);
                    iInspectionReading.LoadToFormAfterLoad(frm);
                    // The type name is fully qualified because, inside this handler's namespace,
                    // the bare name InspectionReading would resolve to the namespace rather than
                    // the document class.
                    global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(frm, iInspectionReading);
                    // Any mode other than view is set to OK mode, so a freshly loaded record is
                    // shown without pending changes. For example, update mode becomes OK mode,
                    // while view mode stays as it is.
                    if (frm.Mode != BoFormMode.fm_VIEW_MODE) frm.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    frm.Freeze(false);                 
                    // The form is unfrozen and released whether or not loading succeeded.
                    Memory.ReleaseComObject(frm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Only events from forms of type "DORBEFEN_InspRead" are handled, which matches the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
