/*
 * Handles the data events of meter reading forms whose type is "DORBEFEN_MeterRead". Each Before
 * handler for add, update and delete stores the current form and a new meter reading document in
 * TemporaryForm and TemporaryUdo and freezes the form. The matching After handler then uses those
 * same two members. So a Before call must come first, and the After call unfreezes and releases
 * the form. The load handler uses only locals and does not touch that shared state.
 */
using System;
using CylaLia.Core.DI.Database.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [EnableEvent("DORBEFEN_MeterRead")]

    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler()
        {
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form stays frozen and referenced after this method returns when no exception
            // occurs. OnFormDataAddAfter unfreezes and releases it.
            this.TemporaryForm = (businessObjectInfo.CurrentForm);
            // A fresh document is built for each add, so nothing from an earlier event carries
            // over in TemporaryUdo.
            this.TemporaryUdo = (IMeterReading)(UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading));
            try
            {
                this.TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                // The form is released here, on failure only, because OnFormDataAddAfter would
                // otherwise release it. Passing false with the message makes the bubble flag
                // false, which in the SDK stops the add.
                base.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess is passed through, so AfterAdd runs whether the add succeeded or
            // failed and must deal with both.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // This reads TemporaryForm as set by OnFormDataAddBefore. If that method never
                // ran, the form here is whatever an earlier event left.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Same pattern as the add path. The frozen form is kept for OnFormDataUpdateAfter
            // unless the catch below releases it.
            this.TemporaryForm = (businessObjectInfo.CurrentForm);
            this.TemporaryUdo = (IMeterReading)(UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading));
            try
            {
                this.TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                base.SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the document is reloaded into the form, the user data source "Load" is set
                // to "3". If it is missing, it is created first.
                SAPbouiCOM.DataSources dataSources = this.TemporaryForm.DataSources;                
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no source named "Load" exists, and the outer catch treats
                    // that as the cue to add it.
                    SAPbouiCOM.UserDataSource item2 = userDataSources.Item("Load");
                    try
                    {
                        item2.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item2);
                    }
                }
                catch
                {
                    // The source is added as a short number of size 5, then given the same value
                    // "3" as the branch above.
                    SAPbouiCOM.UserDataSource item3 = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        item3.ValueEx = "3";
                     }
                     finally
                     {
                        Memory.ReleaseComObject(item3);
                    }
                }
                finally {
                       // Both the collection and its parent are released whichever branch ran. The
                       // form itself is released later, in the outer finally.
                       Memory.ReleaseComObject(userDataSources);
                       Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception exc)
            {
               CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // This unfreezes the form frozen in OnFormDataUpdateBefore and releases it, even
                // when AfterUpdate or LoadToForm threw.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }


        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = (businessObjectInfo.CurrentForm);
            this.TemporaryUdo = (IMeterReading)(UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading));
            // This tracks whether the delete was stopped, either by CanDelete or by an exception,
            // so the finally block knows who owns the form.
            bool cancelled = false;
            try
            {
                this.TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete returns false, its ErrorDescription becomes the message shown to
                // the user.
                if(!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    base.SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // The form is always unfrozen here. The form reference is kept unless the delete
                // is cancelled, because OnFormDataDeleteAfter releases it.
                this.TemporaryForm.Freeze(false);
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
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore. This call repeats the
                // unfreeze, and the release here is the only one on the path where the delete was
                // allowed.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Locals are used instead of TemporaryForm and TemporaryUdo, so a load event does not
            // overwrite state an add, update or delete is still waiting on.
            Form form = businessObjectInfo.CurrentForm;
            IMeterReading UDO_Form = (UdoFactoryClass.CreateDocument("", ObjectTypes.MeterReading));
            try
            {
                form.Freeze(true);
                (UDO_Form as UIUDOBean).LoadFromForm(form);
                (UDO_Form as UIUDOBean).LoadToFormAfterLoad(form);
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, UDO_Form);
                // After the controls are filled in, the form is set to OK mode so it opens with no
                // pending changes. For example, a form in update mode ends in OK mode, while a
                // form in view mode stays read-only.
                if(form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                // The form is released in every case, since no later handler reads it.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is "DORBEFEN_MeterRead" are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
