/*
 * Handles the add, update, delete and load data events of the meter reading form, moving values
 * between the SAP Business One form and a meter reading document object. Each Before handler
 * stores the current form and a new document in the shared TemporaryForm and TemporaryUdo fields,
 * freezes the form and loads the form's values into the document. The matching After handler
 * reuses those fields, passes the action's success flag to the document, then unfreezes and
 * releases the form. A Before call must therefore precede its After call, or the After handler
 * works on stale or unset fields. Errors in Before handlers cancel the event through
 * SetBubbleEvent(false, message), while errors in After handlers are only registered and
 * displayed.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// The attribute carries the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() : base() { }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These are kept in fields so OnFormDataAddAfter works on the same form and document;
            // every Before call overwrites them.
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMeterRead);

            try
            {
                #region Main Process
                // On success the form stays frozen until OnFormDataAddAfter unfreezes and releases
                // it, so the freeze spans the whole add.
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm, true);
                ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeAdd(this.TemporaryForm);
                #endregion
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen and released here, and the add is cancelled with
                // the exception message.
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region User code
                try
                {
                    ((UIUDOBean)this.TemporaryUdo).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // The error is displayed rather than thrown, so the finally block below still
                    // runs.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

                }
                finally
                {
                    // The finally block runs whether AfterAdd succeeded or not, ending the freeze
                    // begun in OnFormDataAddBefore.
                    this.TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);

                }
                #endregion
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMeterRead);

            try
            {
                #region Main Process
                // As with add, the freeze is meant to last until OnFormDataUpdateAfter ends it.
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm, true);
                ((UIUDOBean)this.TemporaryUdo).LoadToFormBeforeUpdate(this.TemporaryForm);
                #endregion
            }
            catch (Exception ex)
            {
                this.TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Main Process
                // AfterUpdate gets the success flag, and LoadToForm then writes the document's
                // values back to the form.
                try
                {
                    ((UIUDOBean)this.TemporaryUdo).AfterUpdate(businessObjectInfo.ActionSuccess);
                    ((UIUDOBean)this.TemporaryUdo).LoadToForm(this.TemporaryForm);

                    // Writes "3" into the form's user data source named Load, adding that source
                    // first when Item throws because it does not exist.
                    var ds = this.TemporaryForm.DataSources;
                    var uds = ds.UserDataSources;
                    try
                    {
                        var refresher = uds.Item("Load");
                        try
                        {
                            refresher.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refresher);
                        }
                    }
                    catch
                    {
                        // The source is created as a short number of length 5 before the value is
                        // set.
                        var refresher = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            refresher.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(refresher);
                        }
                    }
                    finally
                    {
                        // The data source collections are released on every path, including when
                        // Add itself throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

                }
                finally
                {
                    this.TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region Standard Code
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMeterRead);
            #endregion

            #region User code
            // cancelled decides who releases the form: this method releases it when the delete is
            // refused, and OnFormDataDeleteAfter releases it otherwise.
            bool cancelled = false;
            try
            {
                this.TemporaryForm.Freeze(true);
                ((UIUDOBean)this.TemporaryUdo).LoadFromForm(this.TemporaryForm);

                // When CanDelete returns false, the delete is cancelled and the document's
                // ErrorDescription is shown.
                if (!((IUDOBean)this.TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, ((IUDOBean)this.TemporaryUdo).ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {               
                // Unlike add and update, the form is unfrozen here on every path, while it stays
                // referenced in TemporaryForm for the After handler.
                this.TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
            #endregion
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region User code
                try
                {
                    ((UIUDOBean)this.TemporaryUdo).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

                }
                finally
                {
                    // By this point the form was already unfrozen in OnFormDataDeleteBefore; this
                    // call and the release still run after any AfterDelete error.
                    this.TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Main Process
                // Local variables are used instead of the shared fields, so this handler does all
                // of its work and its release within a single call.
                Form form = businessObjectInfo.CurrentForm;
                IMeterReading meterReading = (IMeterReading)UdoFactoryClass.CreateDocument("", ObjectTypes.ptMeterRead);
                try
                {
                    form.Freeze(true);

                    ((UIUDOBean)meterReading).LoadFromForm(form);
                    ((UIUDOBean)meterReading).LoadToFormAfterLoad(form);

                    // Form controls are set from the loaded document after its values have been
                    // written to the form.
                    API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, meterReading);

                    // Any mode other than view mode becomes OK mode; for example, a form left in
                    // update mode after loading shows as OK, while a view mode form stays read
                    // only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only the data events of forms of type "DORBEFEN_MeterRead" are handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for that form type; any other form type returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
