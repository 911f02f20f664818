/*
 * Wires the inspection reading form's data events to a document object built by UdoFactoryClass,
 * so that add, update and delete run through that object's form-loading and after-action logic.
 * Each Before handler freezes the form, creates a fresh document and copies the form into it, then
 * stores the form and document in the shared TemporaryForm and TemporaryUdo fields. The matching
 * After handler reads those fields, so a Before call must come first for the same action. A
 * failure in a Before handler unfreezes and releases the form and cancels the action through
 * SetBubbleEvent(false, message). Load-after works on local objects only.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using System;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspRead")]
    partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are kept in fields because OnFormDataAddAfter reuses them; on
            // success the form stays frozen and unreleased until that handler's finally block.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InspectionReading);

            try
            {
                // Freezing suppresses redrawing while the document reads from and writes back to
                // the form.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // The form is unfrozen and released here only on failure, since the add is
                // cancelled and no After handler should then need it.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                // Passing false cancels the add and shows the exception message to the user.
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess tells the document whether the add succeeded. Any error is displayed
            // rather than cancelled, and the finally block always unfreezes and releases the form
            // taken in the Before handler.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same capture as in the add path; OnFormDataUpdateAfter depends on these fields being
            // set here.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InspectionReading);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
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
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the document is reloaded into the form, the user data source "Load" is set
                // to "3".
                var da = TemporaryForm.DataSources;
                var uda = da.UserDataSources;
                try
                {
                    // Item throws when "Load" does not exist on the form, which sends control to
                    // the catch below.
                    var x = uda.Item("Load");
                    try
                    {
                        x.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(x);
                    }
                }
                catch
                {
                    // Fallback that creates "Load" as a short number of size 5 and then sets the
                    // same value, so either path ends with "Load" holding "3".
                    var x = uda.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        x.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(x);
                    }
                }
                finally
                {
                    // The data source collections are released whether or not the lookup
                    // succeeded.
                    Memory.ReleaseComObject(uda);
                    Memory.ReleaseComObject(da);
                }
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InspectionReading);
            // Tracks whether the delete was refused, so that the form is released only in that
            // case and otherwise kept for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the document's ErrorDescription becomes the
                // message shown while the delete is cancelled.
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
                // Unlike the add and update paths, the form is unfrozen here in every case, before
                // the delete goes ahead.
                TemporaryForm.Freeze(false);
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
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // The form is already unfrozen at this point; this call and the release end the
                // use of the form captured in OnFormDataDeleteBefore.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Load-after has no matching handler, so it uses locals and releases the form itself.
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            IInspectionReading UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_InspectionReading);
            try
            {
                form.Freeze(true);
                (UDO as UIUDOBean).LoadFromForm(form);
                (UDO as UIUDOBean).LoadToFormAfterLoad(form);
                // Control state is set from the document that was just loaded.
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, UDO);

                // The form is put in OK mode after loading, while view mode is left as it is.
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
            // Events are handled only for the DORBEFEN_InspRead form type, matching the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
