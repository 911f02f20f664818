/*
 * Handles SAP Business One UI data events for forms of type "DORBEFEN_MeterRead" by passing form
 * data through a meter reading document made by UdoFactoryClass. The add, update and delete Before
 * handlers each store the current form and a new document in the shared TemporaryForm and
 * TemporaryUdo fields, freeze the form and load it into the document. The matching After handler
 * reads those same fields, so a Before call must come before its After call for the same form. The
 * load handler uses only local variables, and HandleEvent decides which forms reach these
 * handlers.
 */
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;


using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MeterRead")]
    [Log]
    partial class MeterReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Loads the form into the document, creating the record if needed, then lets
        /// LoadToFormBeforeAdd write values back before the add goes ahead. On an exception it
        /// calls SetBubbleEvent(false) with the message, then unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
                try
                {
                    // When the steps succeed, the form stays frozen here and is unfrozen only in
                    // OnFormDataAddAfter.
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, createIfNotExists: true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);

                }
                catch (Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, exception.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the TemporaryUdo and TemporaryForm stored by OnFormDataAddBefore. ActionSuccess
        /// lets AfterAdd act on whether the add worked, and the finally block unfreezes and
        /// releases the form even if AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Mirrors the add-before path but calls LoadToFormBeforeUpdate, and the form likewise
        /// stays frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, createIfNotExists: true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);

                }
                catch (Exception exception)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, exception.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After AfterUpdate, the document is written back into the form and the user data source
        /// "Load" is set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                TemporaryUdo.LoadToForm(TemporaryForm);

                var dataSource = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                try
                {
                    // Item throws when "Load" does not exist yet, and the catch then adds it as a
                    // short number of size 5 with the same value. For example, on the first update
                    // of a form Add creates it, and on later updates Item finds it.
                    SAPbouiCOM.UserDataSource userDataSource = userDataSources.Item("Load");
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
                    var usds = (SAPbouiCOM.UserDataSource)userDataSources.Add("Load",
                        SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);

                    try
                    {
                        usds.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(usds);
                    }
                }
                finally
                {
                    // Runs on both the found and the created path, so the collection and
                    // DataSources wrappers are released either way.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }

            }
            catch (Exception exception)
            {
                // Errors are shown rather than rethrown, and the finally block still unfreezes and
                // releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Loads without createIfNotExists and asks CanDelete, passing the document's
        /// ErrorDescription to SetBubbleEvent when deletion is refused.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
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
                    // Unlike add and update, this handler unfreezes the form in every case. It
                    // releases the form only when cancelled, otherwise keeping it in TemporaryForm
                    // for OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Relies on the fields set in OnFormDataDeleteBefore, and unfreezes and releases the form
        /// whether or not AfterDelete throws.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and document so the shared TemporaryForm and TemporaryUdo are left
        /// untouched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                IMeterReading udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MeterReading);

                try
                {
                    form.Freeze(true);
                    udo.LoadFromForm(form);
                    udo.LoadToFormAfterLoad(form);
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, udo);
                    // Any mode other than view, for example update mode after the controls are
                    // set, is switched to OK mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }

                }
                catch (Exception exception)
                {
                    // Load errors are displayed, not rethrown, and the form is still unfrozen and
                    // released.
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx exactly equals "DORBEFEN_MeterRead", the same value
        /// named in the EnableEvent attribute. The string comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
