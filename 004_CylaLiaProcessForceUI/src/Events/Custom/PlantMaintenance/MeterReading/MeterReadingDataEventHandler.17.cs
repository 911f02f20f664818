/*
 * Handles the data events of meter reading forms, which are matched by form type. Before an add,
 * update or delete, it loads the form into a meter reading document object and runs that object's
 * pre-action step. After each action, it passes the action's success flag to the same object. A
 * Before handler stores the form and document in TemporaryForm and TemporaryUdo for its matching
 * After handler to use, so each Before call must be followed by its own After call. A failing
 * Before handler unfreezes and releases the form itself, then cancels the action.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// Registers the handler under the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

            try
            {
                // If nothing throws, the freeze stays on when this method returns;
                // OnFormDataAddAfter turns it off and releases the form.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                // Passing false cancels the add, with the exception message as the reason.
                SetBubbleEvent(false, e.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                // Errors are reported rather than rethrown, so the finally block still unfreezes
                // and releases the form captured before the add.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore, except that LoadToFormBeforeUpdate runs in place of the add
        /// step; the form again stays frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);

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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the document is written back to the form, the user data source named Load
                // is set to "3". Item throws when that source does not exist, and the catch then
                // adds it as a short number of size 5 and sets the same value.
                var df = TemporaryForm.DataSources;
                var udsc = df.UserDataSources;
                try
                {
                    try
                    {
                        var uds = udsc.Item("Load");
                        try
                        {
                            uds.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds);
                        }
                    }
                    catch
                    {
                        var uds = udsc.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            uds.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds);
                        }
                    }
                }
                finally
                {
                    // The collection and data source wrappers are COM objects and are released
                    // here whether or not setting the value succeeded.
                    Memory.ReleaseComObject(udsc);
                    Memory.ReleaseComObject(df);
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

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            // Decides who releases the form: a cancelled delete releases it here, otherwise it
            // stays captured for OnFormDataDeleteAfter.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, the delete is cancelled with the document's own
                // ErrorDescription as the message.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                    return;
                }
            }
            catch (Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                // Unlike add and update, the freeze ends here in every case, so the form is not
                // frozen while the delete runs.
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
                return;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                return;
            }
            finally
            {
                // Unfreezing again is harmless after the Before handler already did so; the
                // release matches the form kept when the delete was not cancelled.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document are locals here, so this handler leaves TemporaryForm and
            // TemporaryUdo untouched.
            Form form = businessObjectInfo.CurrentForm;
            IMeterReading dt = UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading);
            try
            {
                form.Freeze(true);
                (dt as UIUDOBean).LoadFromForm(form);
                (dt as UIUDOBean).LoadToFormAfterLoad(form);
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, dt);
                // Once the loaded values are written into the form, any mode other than view mode
                // is set to OK mode, so the record is shown as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
                return;
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only events whose form type equals the string in EnableEvent are handled; any other form
        /// returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
