/*
 * Handles the data events of the inspection reading form: before an add, update or delete it
 * creates a new inspection reading document, loads it from the form and lets it prepare or
 * validate the data, and after the action it calls the matching after-hook with the success flag.
 * The before and after handlers of each action share the TemporaryForm and TemporaryUdo fields, so
 * an after handler depends on its before handler having run and stored them. The form is frozen in
 * the before handler and is unfrozen and released in the after handler. The load handler uses only
 * local objects and also sets the form's controls and mode.
 */
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using System;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
            : base()
        {

        }
        /// <summary>
        /// Stores the form and a fresh document in the shared fields for OnFormDataAddAfter. When
        /// it succeeds, the form stays frozen until that handler runs. On any exception it
        /// unfreezes and releases the form here and cancels the add with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectionReading);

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
                this.SetBubbleEvent(false, e.Message);
            }
        }
        /// <summary>
        /// Runs for successful and failed adds alike and passes ActionSuccess so the document can
        /// react to either outcome. Exceptions are only shown, never rethrown, and the finally
        /// block unfreezes and releases the form that OnFormDataAddBefore froze.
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
        /// Same pattern as the add path, using the before-update hook, and it fills the shared
        /// fields for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectionReading);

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
                this.SetBubbleEvent(false, e.Message);
            }
        }
        /// <summary>
        /// After the update hook, the document is written back into the form. The user data source
        /// "Load" is then set to "3", and it is created first if it does not exist yet.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var datasources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no data source named "Load" exists. The catch below then
                    // adds it as a short number of size 5 and sets the same value.
                    try
                    {
                        var v = datasources.Item("Load");
                        try
                        {
                            v.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(v);
                        }
                    }
                    catch
                    {
                        var ds = datasources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            ds.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(ds);
                        }
                    }
                }
                finally
                {
                    // Releases the user data source collection before the DataSources object it
                    // was read from.
                    Memory.ReleaseComObject(datasources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even if the hooks threw, so the form frozen in OnFormDataUpdateBefore is
                // always unfrozen and released.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectionReading);
            // Decides who releases the form. If the delete is cancelled it is released here,
            // because no after handler will run; otherwise it is kept in TemporaryForm for
            // OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // If CanDelete returns false, the delete is blocked and the document's
                // ErrorDescription is shown as the reason.
                if (TemporaryUdo.CanDelete() == false)
                {
                    this.SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    cancelled = true;
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, e.Message);
                cancelled = true;
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here whether or not the delete goes
                // ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Passes the delete outcome to the document, then releases the form that
        /// OnFormDataDeleteBefore kept.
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
        /// Uses a local form and document instead of the shared fields, so it does not depend on
        /// any before handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            IInspectionReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otInspectionReading);

            try
            {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);
                // A form in view mode keeps that mode; any other mode is reset to OK mode after
                // loading.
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
        /// <summary>
        /// Only events from the form type "DORBEFEN_InspRead" are handled; the handlers above are
        /// skipped for any other form type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
