/*
 * Handles data events on forms whose type is "DORBEFEN_MeterRead" and mirrors each add, update and
 * delete through a meter reading document from UdoFactoryClass. Each "before" handler stores the
 * form and a new document in the inherited TemporaryForm and TemporaryUdo, freezes the form and
 * loads its data into the document. The matching "after" handler reuses those two fields to run
 * the document's after-step, then unfreezes and releases the form, so a before call must precede
 * its after call. Loading works on its own local form and document and leaves the shared fields
 * alone.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Case;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.UI.Components.PopUp;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;

            // The document is created before the try block, so if creation throws, the form has
            // not been frozen yet.
            TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // On failure the form is unfrozen and released here, and the error text goes to
                // SetBubbleEvent with false.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // Errors in the after-step are shown rather than rethrown, so the finally block
                // still unfreezes and releases the form stored by OnFormDataAddBefore.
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
            TemporaryForm = businessObjectInfo.CurrentForm;

            // Same sequence as adding, except that the document's update-specific form step runs.
            TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                // After the update, the form's user data source "Load" is set to "3", and the data
                // source wrappers are released afterwards.
                SAPbouiCOM.DataSources ds = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources uds = ds.UserDataSources;

                try
                {
                    // Item throws when "Load" does not exist yet, and the catch below then creates
                    // it.
                    SAPbouiCOM.UserDataSource oDs = uds.Item("Load");
                    try
                    {
                        oDs.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oDs);
                    }
                }
                catch
                {
                    // The new data source is a short number of size 5 and gets the same value as
                    // the existing-source path.
                    SAPbouiCOM.UserDataSource oDs = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        oDs.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oDs);
                    }
                }
                finally
                {
                    // Runs whether the source was found or created, so both COM wrappers are
                    // released on every path.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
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

            TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            // Records whether the delete is being stopped. The form is released here only in that
            // case; otherwise OnFormDataDeleteAfter still needs it and releases it itself.
            bool cancelled = false;

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // When the document refuses deletion, its ErrorDescription becomes the message
                // passed to SetBubbleEvent.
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
                // The form is unfrozen on every path, so the after handler unfreezes a form that
                // is already unfrozen.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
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
            var form = businessObjectInfo.CurrentForm;

            // A local document is used, so loading a record does not replace TemporaryUdo or
            // TemporaryForm during a pending add, update or delete.
            IMeterReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

            try
            {
                form.Freeze(true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Control setup runs after the document has written its values back to the form.
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, udo);
                // Switches the form to OK mode after the values are written, unless it is in view
                // mode, which is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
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
            // Only forms whose type matches the string in the class attribute are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
