/*
 * Runs the SAP Business One form data events (add, update, delete, load) for forms whose type is
 * "DORBEFEN_InspRead", using an inspection reading UDO object as the go-between for form data.
 * Each Before handler stores the current form and a fresh UDO in the shared TemporaryForm and
 * TemporaryUdo fields, freezes the form and copies its data into the object. The matching After
 * handler reuses those fields, passes on ActionSuccess, then unfreezes and releases the form, so
 * each Before call must come before its After call on the same instance. Failures in a Before step
 * cancel the event through SetBubbleEvent; failures in an After step are registered and displayed
 * instead.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using SAPbouiCOM;
using System;
using InspectionReadingDocument = CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {
        }

        /// <summary>
        /// On success the form stays frozen and unreleased here; OnFormDataAddAfter unfreezes and
        /// releases it once the add has run.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a field because the After handler has no other way to reach the same
                // form and UDO.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(InspectionReadingDocument.UDOName);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // A failed load cancels the add, so no After call is expected; the form is
                    // unfrozen and released here instead.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Forwards whether the add succeeded to the object built in OnFormDataAddBefore; errors
        /// are shown rather than rethrown, and the finally block always ends the freeze begun
        /// before the add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same flow as the add pair, but calls LoadToFormBeforeUpdate; the form stays frozen until
        /// OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(InspectionReadingDocument.UDOName);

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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After the update, the object is written back to the form and the form's user data source
        /// "Load" is set to "3". Any error is displayed, and the form is always unfrozen and
        /// released at the end.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);


                    DataSource UDocumentLinesDataSource = TemporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources UDS = UDocumentLinesDataSource.UserDataSources;

                    try
                    {
                        try
                        {
                            // Item throws when no source named "Load" exists; the catch below then
                            // creates it as a short number of size 5 and sets the same value.
                            SAPbouiCOM.UserDataSource oDS = UDS.Item("Load");
                            try
                            {
                                oDS.ValueEx = "3";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(oDS);
                            }
                        }
                        catch
                        {
                            SAPbouiCOM.UserDataSource oDS = UDS.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                oDS.ValueEx = "3";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(oDS);
                            }
                        }
                    }
                    finally
                    {
                        // Releases the COM wrappers for the data source collections whichever path
                        // set the value.
                        Memory.ReleaseComObject(UDS);
                        Memory.ReleaseComObject(UDocumentLinesDataSource);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, this loads the form without the second argument and asks the UDO
        /// whether the record may be deleted; a refusal cancels the event with the object's
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(InspectionReadingDocument.UDOName);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    // The form is unfrozen in every case here, but released only when the delete
                    // is cancelled, because otherwise OnFormDataDeleteAfter still uses
                    // TemporaryForm and releases it.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the delete result on to the object built in OnFormDataDeleteBefore, then
        /// unfreezes and releases the stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses local variables rather than the shared fields, so this handler does not depend on,
        /// or disturb, a pending Before/After pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IInspectionReading iInspectionReading = UdoFactoryClass.CreateDocument(InspectionReadingDocument.UDOName);
                try
                {
                    form.Freeze(true);
                    (iInspectionReading as UIUDOBean).LoadFromForm(form);
                    (iInspectionReading as UIUDOBean).LoadToFormAfterLoad(form);
                    // Sets form controls from the loaded object, which needs the data copied into
                    // the object first.
                    InspectionReadingDocument.UISetFormControls(form, iInspectionReading);

                    // Any mode other than view mode is forced to OK mode once loading is done;
                    // view mode is left as it is.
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
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Only events from forms whose FormTypeEx exactly equals the id given in the EnableEvent
        /// attribute are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
