/*
 * Handles the business-object data events of the meter reading form. Each before-handler for add,
 * update and delete builds a meter reading object from the factory and loads it from the form. It
 * then writes values back to the form or checks whether the delete is allowed, and stops the event
 * with SetBubbleEvent on failure. The matching after-handler reuses the object and form kept in
 * the fields, passes ActionSuccess to the object, then unfreezes and releases the form. Before and
 * after calls must therefore come in pairs for one form, while the load-after handler uses only
 * locals.
 */
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Events.Hanlders;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Exceptions;
using Item = SAPbouiCOM.Item;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// HandleEvent compares the incoming FormTypeEx with this value, so it must match the
        /// EnableEvent attribute.
        /// </summary>
        private const string MeterReadFormType = "DORBEFEN_MeterRead";
        /// <summary>
        /// Stored as int and cast back to ObjectTypes in every CreateDocument call.
        /// </summary>
        private const int MeterReadObjectType = (int)ObjectTypes.MeterReading;

        public MeterReadingDataEventHandler() : base()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is kept in a field because OnFormDataAddAfter unfreezes and releases it; on
            // success it stays frozen until then.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)MeterReadObjectType);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released here, and the exception message
                // becomes the text passed with the cancelled event.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                // Errors are logged and displayed, but the finally block still unfreezes and
                // releases the form taken in the before-handler.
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
            // Same setup as the add path, except the form is prepared with LoadToFormBeforeUpdate.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)MeterReadObjectType);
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
                // After the update, the user data source "Load" is set to "3". If looking it up
                // throws, it is created as a short number of size 5 and then set.
                DataSources dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    UserDataSource item = userDataSources.Item("Load");
                    try
                    {
                        item.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                }
                catch
                {
                    // Any exception from Item is treated as the source being absent, so a failure
                    // of another kind also leads to an Add.
                    UserDataSource userDataSource = ((IUserDataSources)userDataSources).Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        userDataSource.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSource);
                    }
                }
                finally
                {
                    // The collection wrappers are released whether the lookup or the Add path ran.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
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
            TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)MeterReadObjectType);
            // Records whether the delete is blocked. Only then is the form released here,
            // otherwise OnFormDataDeleteAfter releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // The object is loaded without the second argument used on add and update, then
                // asked whether deletion is permitted. If not, its ErrorDescription is the
                // message.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, ((IUDOBean)TemporaryUdo).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unlike add and update, the form is unfrozen here in every case, not only on
                // failure.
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
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           SAPbouiCOM.Form sapForm = businessObjectInfo.CurrentForm;
          // This local shadows the TemporaryUdo field, so a load does not overwrite the object
          // kept between a before-handler and its after-handler.
          IMeterReading TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)MeterReadObjectType);
            try
            {
                sapForm.Freeze(true);
                TemporaryUdo.LoadFromForm(sapForm);
                TemporaryUdo.LoadToFormAfterLoad(sapForm);
                // Controls are set from the object just loaded, after its values reach the form.
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(sapForm, TemporaryUdo);

                // View mode is left unchanged; any other mode becomes OK mode once the data has
                // loaded.
                if (sapForm.Mode != BoFormMode.fm_VIEW_MODE)
                    sapForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                sapForm.Freeze(false);
                Memory.ReleaseComObject(sapForm);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // Only events whose FormTypeEx equals MeterReadFormType reach the overrides above.
            return businessObjectInfo.FormTypeEx == MeterReadFormType;
        }

        /// <summary>
        /// Declared dynamic, so its members are resolved at run time. It is cast to UIUDOBean or
        /// IUDOBean before each call, set by a before-handler and read by the matching
        /// after-handler.
        /// </summary>
        dynamic TemporaryUdo;

        Form TemporaryForm;
    }
}
