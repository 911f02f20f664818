/*
 * Runs data events for the meter reading form by building a meter reading document from the
 * factory, loading the form's data into it and letting it adjust the form. The add, update and
 * delete Before handlers store the form and document in TemporaryForm and TemporaryUdo. The
 * matching After handlers read those fields, so each After relies on its Before having run first.
 * Before handlers freeze the form; After handlers unfreeze it and release its COM reference. When
 * a Before step throws, the message goes to SetBubbleEvent with false. Load works on local
 * variables only.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// This form type string must match the one HandleEvent compares against FormTypeEx.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MeterRead")]
    internal class MeterReadingDataEventHandler : ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in the shared fields because OnFormDataAddAfter reads both of them.
                TemporaryForm                       = businessObjectInfo.CurrentForm;
                TemporaryUdo                        = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMeterR);

                try
                {
                    // The form stays frozen past this method on success; OnFormDataAddAfter
                    // unfreezes it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    // On failure the form is unfrozen and released here, since no After handler is
                    // counted on to do it.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, so errors from reading the form or
                // the factory reach the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterAdd gets ActionSuccess, so its post actions can tell whether the add went
            // through.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess); //Post Actions
            }
            catch (Exception e)
            {
                // Errors here are registered and shown rather than rethrown, and the finally block
                // still runs.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Ends the freeze begun in OnFormDataAddBefore and releases the form held since
                // then.
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Same pattern as the add path, but the document prepares the form with
                // LoadToFormBeforeUpdate.
                TemporaryForm                       = businessObjectInfo.CurrentForm;
                TemporaryUdo                        = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMeterR);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After the post actions, the document's values are written back to the form before
            // the "Load" user data source is set.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess); //Post Actions
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                var dataSources                     = TemporaryForm.DataSources;
                var userDataSources                 = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when no user data source named "Load" exists, which sends
                        // control to the catch that creates it.
                        var existingSource          = userDataSources.Item("Load");
                        try
                        {
                            // Sets the existing "Load" source to "3".
                            existingSource.ValueEx = "3";
                        }
                        finally
                        {
                            // Each COM object taken from the form is released in its own finally,
                            // even if setting the value fails.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(existingSource);
                        }
                    }
                    catch
                    {
                        // Creates "Load" as a short number of size 5 and then sets the same value
                        // "3".
                        var addedSource             = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            addedSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(addedSource);
                        }
                    }
                }
                finally
                {
                    // Released in reverse order of acquisition: the user data sources first, then
                    // the collection they came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm                       = businessObjectInfo.CurrentForm;
                TemporaryUdo                        = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMeterR);

                // Marks whether the delete was refused; only then is the form released here.
                // Otherwise it stays in TemporaryForm for OnFormDataDeleteAfter.
                bool deleteRefused                  = false;
                try
                {
                    // Unlike add and update, LoadFromForm is called here without the second
                    // argument.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as
                        UIUDOBean).LoadFromForm(TemporaryForm);

                    // When CanDelete returns false, the document's ErrorDescription becomes the
                    // message passed to SetBubbleEvent.
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        deleteRefused = true;
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    deleteRefused = true;
                }
                finally
                {
                    // The delete path unfreezes the form in every case here, not only on failure.
                    TemporaryForm.Freeze(false);
                    if (deleteRefused)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess); //Post Actions
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The form was already unfrozen in OnFormDataDeleteBefore, so this call only
                // repeats that state.
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Local variables are used, so loading does not disturb TemporaryForm or
                // TemporaryUdo between a Before and After pair.
                var Form                            = businessObjectInfo.CurrentForm;
                // The document is typed as IMeterReading so it can be passed to UISetFormControls.
                API.Documents.PlantMaintenance.MeterReading.IMeterReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OMeterR);

                try
                {
                    Form.Freeze(true);

                    (udo as UIUDOBean).LoadFromForm(Form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(Form);

                    // Form controls are set from the document after it has written its values to
                    // the form.
                    API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(Form, udo);
                    // Any mode except view becomes OK mode. A form in update mode after the load
                    // ends in OK mode, while view mode is left as it is.
                    if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are shown rather than rethrown, and the finally still unfreezes
                    // and releases the form.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    Form.Freeze(false);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for an exact, case-sensitive match of FormTypeEx with
        /// "DORBEFEN_MeterRead".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";
    }
}
