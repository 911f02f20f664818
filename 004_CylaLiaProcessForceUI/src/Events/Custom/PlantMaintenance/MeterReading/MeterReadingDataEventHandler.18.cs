/*
 * Handles the add, update, delete and load data events of forms whose type is
 * "DORBEFEN_MeterRead". Each Before handler for add, update and delete stores the current form and
 * a new meter reading document in TemporaryForm and TemporaryUdo. It then freezes the form and
 * fills the document from it. The matching After handler works on those same stored objects, then
 * unfreezes and releases the form, so each Before must run before its After on the same handler
 * instance. Load handling uses only local variables and shares no state with the other handlers.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// On success the form stays frozen and held until OnFormDataAddAfter. On any exception the
        /// form is unfrozen and released here, and the add is cancelled with the exception message
        /// through SetBubbleEvent(false, ...).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            // A new document is created for every add, so nothing carries over from an earlier
            // event.
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_MeterReading);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        /// <summary>
        /// Passes ActionSuccess so the document can react to a failed add as well as a successful
        /// one. Errors are displayed, not rethrown. The finally always unfreezes and releases the
        /// form stored by the Before handler.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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
        /// Mirrors the add path, but calls LoadToFormBeforeUpdate instead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;


            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_MeterReading);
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
            }

        }

        /// <summary>
        /// After the update, the document is written back to the form, and the user data source
        /// "Load" is set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var ds = TemporaryForm.DataSources;
                var uds = ds.UserDataSources;
                // If looking up "Load" fails, the catch creates it as a short number of size 5 and
                // sets the same value, so either path leaves "Load" at "3".
                try
                {
                    var lu = uds.Item("Load");
                    try
                    {
                        lu.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(lu);
                    }
                }
                catch
                {
                    var lu = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        lu.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(lu);
                    }
                }
                finally
                {
                    // The data source collections are released whichever branch ran.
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

        /// <summary>
        /// The delete is cancelled when CanDelete returns false, with the document's
        /// ErrorDescription as the message, or when an exception occurs. Unlike add and update,
        /// LoadFromForm is called here without the second argument.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_MeterReading);
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                   SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                }
            }
            catch (Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is unfrozen in both cases but released only on cancellation. Otherwise
                // it stays in TemporaryForm for OnFormDataDeleteAfter to release.
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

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
        /// Works only on a local form and document, so it does not depend on any Before handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IMeterReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_MeterReading);
            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, udo);
                // View mode is kept; any other mode is switched to OK mode, which in the SAP
                // Business One UI API marks the freshly loaded record as having no pending
                // changes.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
            // The comparison is exact and case-sensitive, and uses the same form type as the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }

    }
}
