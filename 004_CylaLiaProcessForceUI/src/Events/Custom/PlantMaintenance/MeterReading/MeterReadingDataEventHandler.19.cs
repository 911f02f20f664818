/*
 * Connects SAP Business One data events on the meter reading form to a meter reading document
 * object built by UdoFactoryClass. Each Before handler for add, update and delete stores the
 * current form and a new document in TemporaryForm and TemporaryUdo, freezes the form and loads
 * its data into the document. The matching After handler reads those same shared fields, so it
 * depends on its Before handler having run first for the same action. If a Before step fails, the
 * event is cancelled and the form is unfrozen and released right there. The load handler uses only
 * locals and sets control state itself.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using BoFormMode = SAPbouiCOM.BoFormMode;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Common;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using UDO = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// Handles data events only for forms of type DORBEFEN_MeterRead; HandleEvent repeats the same
    /// check on FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    [Log]
    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // TemporaryForm and TemporaryUdo are not declared in this class and are shared with
            // OnFormDataAddAfter, which uses whatever these assignments leave behind.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(UDO.NameTag);
            try
            {
                // On success the form stays frozen after this method returns; OnFormDataAddAfter
                // unfreezes and releases it.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, loadDefaultValues: true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception exception)
            {
                // When a step fails, the form is unfrozen and released here instead of in the
                // After handler.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                // Passing false cancels the add and reports the exception text.
                SetBubbleEvent(false, exception.Message);
            }
        }

        /// <summary>
        /// Uses the document and form captured by OnFormDataAddBefore; ActionSuccess tells the
        /// document whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // Runs whether AfterAdd succeeds or throws, so the freeze from the Before handler
                // is always lifted.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the add pair's pattern but loads the values for update and hands them to
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument(UDO.NameTag);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, loadDefaultValues: true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception exception)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, exception.Message);
            }
        }

        /// <summary>
        /// After AfterUpdate, the document's values are written back to the form, and the "Load"
        /// user data source is set.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // Intermediate COM objects are held in locals so that each one can be released in
                // the inner finally.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // When no data source named "Load" exists, this throws and the catch below
                    // creates it, so both paths end with the value set.
                    var dataSource = userDataSources.Item("Load");
                    try
                    {
                        dataSource.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    // Creates "Load" as a short number of length 5 and then sets the same value as
                    // the lookup path.
                    var dataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        dataSource.ValueEx = "3";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                finally
                {
                    // Runs on both the lookup and create paths.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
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
            TemporaryUdo = UdoFactoryClass.CreateDocument(UDO.NameTag);
            // Records whether the delete was stopped; only then is the form released here,
            // otherwise OnFormDataDeleteAfter releases it.
            bool cancelled = false;
            try
            {
                // Unlike add and update, the finally below unfreezes the form in every case, so it
                // is not left frozen between the Before and After events.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    // CanDelete returning false cancels the delete and shows the document's
                    // ErrorDescription as the message.
                    SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                }
            }
            catch (Exception exception)
            {
                cancelled = true;
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Depends on TemporaryUdo and TemporaryForm from OnFormDataDeleteBefore; that method
        /// releases the form only when it cancels, so here it is released after a delete that was
        /// allowed.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Works entirely on locals, so it neither reads nor changes the shared fields used by the
        /// add, update and delete pairs.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var CurrentForm = businessObjectInfo.CurrentForm;
            IMeterReading udo = UdoFactoryClass.CreateDocument(UDO.NameTag);
            try
            {
                CurrentForm.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(CurrentForm);
                (udo as UIUDOBean).LoadToFormAfterLoad(CurrentForm);
                // Sets control state from the loaded document once its values are on the form.
                API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(CurrentForm, udo);
                // Any mode other than view becomes OK after loading, for example a form found in
                // update mode ends in OK mode.
                if (CurrentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    CurrentForm.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                CurrentForm.Freeze(false);
                Memory.ReleaseComObject(CurrentForm);
            }
        }
        /// <summary>
        /// Ordinal, case-sensitive match: only the exact form type "DORBEFEN_MeterRead" returns
        /// true.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
        }
    }
}
