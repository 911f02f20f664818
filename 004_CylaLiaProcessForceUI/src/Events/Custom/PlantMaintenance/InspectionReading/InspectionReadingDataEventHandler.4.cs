/*
 * Keeps an inspection reading's business object in step with SAP Business One form data events for
 * add, update, delete and load. Each Before handler puts the current form and a new inspection
 * reading document into the inherited TemporaryForm and TemporaryUdo fields, freezes the form and
 * loads the document from it. The matching After handler then uses that shared state: it passes
 * the action's success flag to the document, unfreezes the form and releases it. If a Before
 * handler fails, it cancels the event through SetBubbleEvent with the exception message. The load
 * handler keeps its form and document in local variables.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// Ties the handler to the same form type that HandleEvent checks.
    /// </summary>
    [EnableEvent((ProcessForce.Common.FormTypes.Document.DORBEFEN_InspRead))]
    internal class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are stored in fields because OnFormDataAddAfter reads them. On
            // success the form stays frozen until that handler runs.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
            try
            {
                // LoadFromForm reads the screen into the document, and LoadToFormBeforeAdd then
                // writes the document back to the form before the add goes ahead.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception ex)
            {
                // On failure the form is unfrozen and released here, and the add is cancelled with
                // the exception text as the message.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // Errors at this stage are registered and displayed rather than cancelling
                // anything.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Ends the freeze started in OnFormDataAddBefore and releases the form captured
                // there.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same capture as the add path. OnFormDataUpdateAfter relies on both fields being set
            // here.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);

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

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                // After the document is written back, the user data source named Load is set to 3.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no data source named Load exists yet, so the outer catch
                    // creates one as a short number of size 5 and sets the same value.
                    var item = userDataSources.Item("Load");
                    try
                    {
                        item.ValueEx = "3";
                    }
                    finally
                    {
                        // Each COM object obtained here is released in finally, even if the value
                        // assignment throws.
                        Memory.ReleaseComObject(item);
                    }
                }
                catch
                {
                    var add = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        add.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(add);
                    }
                }
                finally
                {
                    // The collection wrappers are released whichever branch ran.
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

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
            // The cancelled flag decides who releases the form. When the delete goes ahead, the
            // form stays held for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // CanDelete lets the document veto the delete, and its ErrorDescription becomes
                // the message shown.
                if (!TemporaryUdo.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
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
                // Unlike the add and update paths, the freeze is always lifted here.
                TemporaryForm.Freeze(false);
                if (cancelled)
                {
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }

        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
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
                // Releases the form kept from OnFormDataDeleteBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var myForm = businessObjectInfo.CurrentForm;
            // Load works on a local form and document, so TemporaryForm and TemporaryUdo are left
            // untouched.
            API.Documents.PlantMaintenance.InspectionReading.IInspectionReading document = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
            try
            {
                myForm.Freeze(true);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(myForm);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(myForm);
                // Adjusts the form's controls from the loaded document's data.
                ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(myForm, document);
                // Switches to OK mode so the freshly loaded record counts as unchanged, unless the
                // form is in read-only view mode.
                if (myForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    myForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                myForm.Freeze(false);
                Memory.ReleaseComObject(myForm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for events from the inspection reading form type.
            return (businessObjectInfo.FormTypeEx == ProcessForce.Common.FormTypes.Document.DORBEFEN_InspRead);
        }
    }
}
