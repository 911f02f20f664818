/*
 * Handles data events for forms of type "DORBEFEN_InspRead" by pairing each Before event with its
 * After event. Each Before handler stores the current form and a new inspection reading document
 * in TemporaryForm and TemporaryUdo, freezes the form and copies its values into the document. The
 * matching After handler reports the action's success to that same document, unfreezes the form
 * and releases it. The pair therefore relies on Before running for the same action before After
 * does. The load-after handler stands alone, using local variables instead of the shared fields.
 */
using CylaLia.Core.Exceptions;

using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    using System;

    using CylaLia.Core.UI.Events;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.DI.Tools;

    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.ProductionOrder;
    using CylaLia.ProcessForce.API.Requests;

    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;

    [EnableEvent("DORBEFEN_InspRead")]
    [PostSharp.Patterns.Diagnostics.Log]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {
        }

        /// <summary>
        /// Copies form values into a new document, then lets LoadToFormBeforeAdd write prepared
        /// values back to the form. If either step throws, the form is unfrozen and released and
        /// the add is refused with the error message. On success the form stays frozen and held
        /// until OnFormDataAddAfter. The outer catch rethrows unchanged, so failures while reading
        /// the form or creating the document reach the caller.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoInspectionReading);
                try
                {
                    // When no error occurs, this freeze is undone in OnFormDataAddAfter, not in
                    // this method.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    // Passing false stops the add from going ahead and shows the message.
                    this.SetBubbleEvent(false, e.Message);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the document stored by OnFormDataAddBefore and passes it whether the add succeeded.
        /// Errors are logged and displayed rather than rethrown. The finally block unfreezes and
        /// releases the stored form even when the add failed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Mirrors OnFormDataAddBefore for updates, with LoadToFormBeforeUpdate preparing the form
        /// values.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoInspectionReading);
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
                    this.SetBubbleEvent(false, e.Message);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// After notifying the document, writes its values back into the form with LoadToForm. It
        /// then sets the user data source "Load" to "3", creating that source first if needed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var ds = TemporaryForm.DataSources;
                var uds = ds.UserDataSources;
                try
                {
                    try
                    {
                        var uds1 = uds.Item("Load");
                        try
                        {
                            uds1.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds1);
                        }
                    }
                    catch 
                    {
                        // Item throws when the form has no "Load" source yet. This creates it as a
                        // short number of size 5 and then sets the same value.
                        var uds2 = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            uds2.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(uds2);
                        }
                    }
                }
                finally
                {
                    // Releases the COM wrappers for the collections fetched above. TemporaryForm
                    // itself is released in the outer finally.
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                }

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Refuses the delete when CanDelete returns false, showing the document's
        /// ErrorDescription, or when loading throws. The form is always unfrozen here. It is
        /// released only when the delete was cancelled, because on the normal path
        /// OnFormDataDeleteAfter still needs it and releases it there.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoInspectionReading);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // Unlike add and update, LoadFromForm is called without the second argument
                    // before this check.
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
                finally { TemporaryForm.Freeze(false); if (cancelled) CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm); }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the delete result to the document from OnFormDataDeleteBefore, then unfreezes and
        /// releases the stored form whether the delete succeeded or not.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Builds a fresh document from the loaded form, lets it adjust the form and its controls,
        /// then puts the form in OK mode unless it is in view mode. The form is released here, so
        /// this handler leaves no state for another handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = businessObjectInfo.CurrentForm;

                // This local variable hides the TemporaryUdo field, so a load does not replace the
                // document held between a Before and After pair.
                IInspectionReading TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoInspectionReading);
                try
                {
                    Form.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(Form);
                    (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(Form);
                    InspectionReading.UISetFormControls(Form, TemporaryUdo);
                    if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                        Form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Load errors are displayed but not rethrown. The finally still unfreezes and
                    // releases the form.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    Form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                }
            }
            catch
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {


            // Only events from forms of type "DORBEFEN_InspRead" reach this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";


        }
    }
}
