/*
 * Handles data events for the meter reading form. Before an add, update or delete, it copies the
 * form into a new meter reading object, which can then adjust the form or refuse the action. After
 * the action, it tells that object whether the action succeeded. Each before handler stores the
 * form and object in TemporaryForm and TemporaryUdo, and the matching after handler reads them, so
 * an after event depends on its before event having run on this instance. A load builds its own
 * object, applies control settings, and resets the form mode.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent, so the attribute and that check
    /// have to stay in step.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MeterRead")]

    class MeterReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Both values go into fields rather than locals because OnFormDataAddAfter needs the
            // same form and object once the add completes.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfmeterreading);
            try
            {
                // If nothing fails, the form stays frozen after this method returns, and the
                // freeze is only lifted in the finally of OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the freeze is undone and the form released here, and the message goes
                // to SetBubbleEvent with false so the add does not go ahead.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // The add has already happened by this point, so errors are only registered and
                // displayed and nothing is cancelled.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This ends the freeze that OnFormDataAddBefore started.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
           
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfmeterreading);
            try
            {
                // As with adding, a successful run leaves the form frozen until
                // OnFormDataUpdateAfter's finally.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate runs before LoadToForm, so the form shows the object's state after it
            // has handled the update result.
            try
            {
                (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);

                var DataSource = TemporaryForm.DataSources;
                var UserDataSources = DataSource.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no "Load" user data source, and the catch
                        // below then creates one as a short number of length 5 and sets the same
                        // value.
                        var userDataSource = UserDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        var userDataSource = UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    // The collections are released after the data source object they produced has
                    // already been released.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSource);
                }
   
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfmeterreading);
            // This records whether the delete was refused, which decides below whether the form is
            // released now or later in OnFormDataDeleteAfter.
            var cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                // A false from CanDelete blocks the delete, and ErrorDescription is passed on as
                // the reason.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here in every case, and it is only
                // released when the delete was cancelled, so OnFormDataDeleteAfter can still use
                // TemporaryForm.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               
                    (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
 
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // This releases the form that OnFormDataDeleteBefore kept when the delete went
                // ahead.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var Form = businessObjectInfo.CurrentForm;
            // A local form and object are used here, so this method never changes the fields
            // shared by the add, update and delete pairs.
            IMeterReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.pfmeterreading);
            try
            {
                Form.Freeze(true);
                (udo as API.Core.UIUDOBean).LoadFromForm(Form);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(Form);
                API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(Form, udo);

                // A form left in add or update mode after loading is set to OK mode, while a form
                // in view mode keeps that mode.
                if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
                // Only events from the form type named in the class attribute are handled by this
                // class.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
