/*
 * Keeps a meter reading document object in step with its SAP Business One form during add, update,
 * delete and load data events. Each Before handler freezes the form, creates a fresh meter reading
 * document from the factory, and loads it from the form. If that fails, it unfreezes and releases
 * the form and cancels the event through SetBubbleEvent with the error text. TemporaryForm and
 * TemporaryUdo carry state from each Before handler to its matching After handler. The After
 * handler passes the action's success flag to the document, then unfreezes and releases the form.
 * The load handler works only with locals.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
    /// <summary>
    /// Subscribes this handler only to data events of the "DORBEFEN_MeterRead" form type; HandleEvent
    /// repeats the same check.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public MeterReadingDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Kept in the shared member so OnFormDataAddAfter can pass the add result to the same
            // document and unfreeze the same form.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                // On success the form stays frozen and unreleased; OnFormDataAddAfter undoes both.
                TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // On failure the form is unfrozen and released here, and the add is cancelled with
                // the exception's message.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }
        #region AddData
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Depends on TemporaryUdo from OnFormDataAddBefore; ActionSuccess lets the
                // document react to whether the add actually succeeded.
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }

            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even if AfterAdd throws, so the form frozen in OnFormDataAddBefore is never
                // left frozen.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

            }
        }
        #endregion

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            // Replaces any document left from an earlier event, so update always works from the
            // form's current contents.
            TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm, true);
                // As with add, the form stays frozen here until OnFormDataUpdateAfter.
                TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, e.Message);
            }
        }

        #region UpdateData
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                // Writes the document's state back onto the form after the update, before the form
                // is unfrozen.
                TemporaryUdo.LoadToForm(TemporaryForm);
                DataSource dataSources = TemporaryForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource dataSource;
                try
                {
                    // Item throws when the form has no user data source named "Load". The catch
                    // below then adds one as a short number of size 5, so both paths end with it
                    // set to "3".
                    dataSource = userDataSources.Item("Load");
                    try
                    {
                        dataSource.ValueEx = "3";
                    }
                    finally
                    {
                        // Each data source handle is released in its own finally, so a failed
                        // assignment still frees it.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
                catch
                {
                    dataSource = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        dataSource.ValueEx = "3";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                    }
                }
                finally
                {
                    // Releases the collection wrappers on every path, whether "Load" was found or
                    // created.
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
        #endregion


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
            // Records whether the delete is refused, which decides below if the form is released
            // now or in OnFormDataDeleteAfter.
            bool cancelled = false;

            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm);
                // A refusal from the document cancels the delete and shows the document's own
                // ErrorDescription as the message.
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
                // Unlike add and update, the form is unfrozen here already, while TemporaryForm
                // stays unreleased until OnFormDataDeleteAfter unless the delete is cancelled.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        #region DeleteData
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Uses the document and form kept by OnFormDataDeleteBefore; ActionSuccess says
                // whether the record was really deleted.
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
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
        #endregion

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // These locals hide the shared members, so loading a record does not overwrite state
            // held between another action's Before and After handlers.
            Form TemporaryForm = businessObjectInfo.CurrentForm;
            CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.IMeterReading TemporaryUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.MeterReading);
            try
            {
                TemporaryForm.Freeze(true);
                TemporaryUdo.LoadFromForm(TemporaryForm);
                TemporaryUdo.LoadToFormAfterLoad(TemporaryForm);
                // Sets the form's controls from the freshly loaded document after its values are
                // on the form.
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(TemporaryForm, TemporaryUdo);
                // View mode is kept; any other mode is set to OK mode, so the freshly loaded
                // record does not show as changed.
                if (TemporaryForm.Mode != BoFormMode.fm_VIEW_MODE)
                    TemporaryForm.Mode = BoFormMode.fm_OK_MODE;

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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for the meter reading form type, matching the EnableEvent
            // attribute, so other forms' data events are ignored.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead");
        }
    }
}
