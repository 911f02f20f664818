/*
 * Handles data events of the form whose type is "DORBEFEN_InspRead" by routing each add, update or
 * delete through an inspection-reading document built by UdoFactoryClass. Each Before handler
 * stores the form and a new document in TemporaryForm and TemporaryUdo, freezes the form, loads
 * the document from it and lets the document prepare the form. The matching After handler reuses
 * those two fields, passes ActionSuccess to the document, then unfreezes and releases the form, so
 * each Before must run ahead of its After. The load handler works only on local objects.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;

using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler() : base()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in a field so the matching After handler can reach the same form and release
            // it.
            TemporaryForm = businessObjectInfo.CurrentForm;
            // The empty first argument and the DORBEFEN_OINR object type are passed unchanged to
            // the factory; the result is used as a UIUDOBean.
            TemporaryUdo = UdoFactoryClass.CreateDocument("",API.Core.ObjectTypes.DORBEFEN_OINR);
            try
            {
                // The freeze is not lifted here on success; OnFormDataAddAfter lifts it in its
                // finally block.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released at once, and SetBubbleEvent
                // receives false with the exception message.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        /// <summary>
        /// ActionSuccess tells the document whether the add went through; the document comes from
        /// OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // Errors are registered and shown rather than rethrown, so the finally block still
                // unfreezes the form.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same sequence as the add pair, but the document prepares the form through
            // LoadToFormBeforeUpdate.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("",API.Core.ObjectTypes.DORBEFEN_OINR);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm,true);       
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After the update the document is written back to the form, then the "Load" user data
            // source is set to "3".
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                // Each COM object is held in its own variable so it can be released in the finally
                // block below.
                var dataSources = TemporaryForm.DataSources;
                var userdatasources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no "Load" data source exists; the catch then creates one,
                    // so either path leaves it at "3".
                    var load = userdatasources.Item("Load");
                    try
                    {
                        load.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                catch
                {
                    // Created as a short number of size 5, then set to the same "3" as the other
                    // path.
                    var load = userdatasources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        load.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdatasources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("",API.Core.ObjectTypes.DORBEFEN_OINR);
            // Decides who releases the form: released here when cancelled, otherwise left for
            // OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                // LoadFromForm is called here without the second argument passed in the add and
                // update handlers.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the document's ErrorDescription becomes the
                // message passed with false.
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
            { TemporaryForm.Freeze(false); if (cancelled) Memory.ReleaseComObject(TemporaryForm); }
        }
        /// <summary>
        /// Receives ActionSuccess for the delete; the form is released here when the Before handler
        /// did not cancel.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            // A fresh document is made on each load and not stored in the shared fields.
            IInspectionReading inspectionReading = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OINR);
            try
            {
                form.Freeze(true);
                (inspectionReading as API.Core.UIUDOBean).LoadFromForm(form);
                (inspectionReading as API.Core.UIUDOBean).LoadToFormAfterLoad(form); 
                // The static UISetFormControls sets the form's controls from the loaded document.
                API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form,inspectionReading);

                // A form in view mode keeps that mode; any other mode becomes OK mode after
                // loading.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match of the form type string.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
