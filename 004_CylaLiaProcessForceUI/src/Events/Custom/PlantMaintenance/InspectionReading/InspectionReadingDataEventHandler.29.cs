/*
 * Runs the inspection reading document's logic around adding, updating, deleting and loading forms
 * whose FormTypeEx is "DORBEFEN_InspRead", the same string HandleEvent checks. Each Before handler
 * stores the current form in TemporaryForm and a new document from UdoFactoryClass in
 * TemporaryUdo, freezes the form, and copies data from the form into the document and back. The
 * matching After handler reuses those stored values, so a Before call must come before its After
 * call. After handlers unfreeze and release the stored form in finally. OnFormDataLoadAfter uses
 * locals instead and shares no state with the other handlers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Reads the document from the form, then writes its pre-add values back through
        /// LoadToFormBeforeAdd. If either step throws, the form is unfrozen and released here, and
        /// SetBubbleEvent is called with false and the error text. On success the form stays frozen
        /// and held until OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.FormInspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);

                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes ActionSuccess to the document kept since OnFormDataAddBefore. Errors are
        /// registered and displayed rather than rethrown. The finally block always lifts the freeze
        /// and releases the form taken in the Before step.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same sequence as the add path but ends with LoadToFormBeforeUpdate. The
        /// frozen form and the document stay in TemporaryForm and TemporaryUdo for
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.FormInspectionReading);
                try
                {

                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);

                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, e.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After AfterUpdate runs, LoadToForm writes the document back to the form, and then the
        /// user data source "Load" is set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);

                TemporaryUdo.LoadToForm(TemporaryForm);

                var dataSource = TemporaryForm.DataSources;
                var userDataSources = dataSource.UserDataSources;

                try
                {
                    // If Item or the assignment throws, the catch adds a "Load" source as a short
                    // number of length 5 and assigns the same value, so either path leaves "3" in
                    // it.
                    try
                    {
                        var load = userDataSources.Item("Load");
                        try
                        {
                            load.ValueEx = 3.ToString();
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(load);
                        }
                    }
                    catch
                    {
                        var load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            load.ValueEx = 3.ToString();
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(load);
                        }

                    }
                }
                finally
                {
                    // Releases the COM wrappers for both collections, the inner one first, whether
                    // or not the Load step succeeded.
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        /// <summary>
        /// Unlike add and update, the freeze is always lifted in finally here. The form is released
        /// only when the delete is refused, either because CanDelete returns false, with
        /// ErrorDescription as the message, or because an exception occurs. When the delete goes
        /// ahead, TemporaryForm stays held for OnFormDataDeleteAfter to release.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.FormInspectionReading);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }

                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                    cancelled = true;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

                }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Reports ActionSuccess to the document stored by OnFormDataDeleteBefore, registers and
        /// displays any error, then unfreezes and releases the stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and writes back its load-time values,
        /// and UISetFormControls adjusts the controls from the document. Errors are registered and
        /// displayed instead of propagating. The finally block unfreezes and releases the local
        /// form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                IInspectionReading tUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.FormInspectionReading);
                try
                {
                    form.Freeze(true);

                    tUdo.LoadFromForm(form);

                    tUdo.LoadToFormAfterLoad(form);

                    API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, tUdo);

                    // Switching to OK mode marks the freshly loaded record as having no pending
                    // changes. A form in view mode is left in view mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        /// <summary>
        /// Claims the event only when the form's FormTypeEx equals "DORBEFEN_InspRead"; any other
        /// form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var handled = businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
                return handled;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
