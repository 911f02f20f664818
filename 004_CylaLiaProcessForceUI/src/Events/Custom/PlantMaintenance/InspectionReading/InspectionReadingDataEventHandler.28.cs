/*
 * Keeps the inspection reading business object in step with its form around add, update, delete
 * and load. Each Before handler stores the event's form and a newly created document object in the
 * shared TemporaryForm and TemporaryUdo members, and the matching After handler reuses them. So
 * each After call relies on its Before call having run first for the same action. The form stays
 * frozen from a successful add or update Before until the After handler unfreezes it and releases
 * its COM reference. A Before handler that fails cancels the action through SetBubbleEvent with
 * the error text.
 */
using System;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using DataSource = SAPbouiCOM.DataSource;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Exceptions;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspRead")]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {
            
        }
        /// <summary>
        /// Fills the document from the form and lets it adjust the form before the add is carried
        /// out.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                // Stored in shared members because OnFormDataAddAfter has no other way to reach
                // the same form and document.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // Enum.Parse also accepts a numeric string, so this yields the ObjectTypes value
                // 219 even if that value has no named member.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)Enum.Parse(typeof(ObjectTypes), "219"));
                try
                {
                    // On success the freeze is deliberately left on; OnFormDataAddAfter lifts it
                    // in its finally block.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // Unfreezing and releasing here is needed because no After handler is expected
                    // once the add is cancelled.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    // Passing false stops the add, and the exception text becomes the message the
                    // user sees.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
           
        }

        /// <summary>
        /// Passes the add's success flag to the document, then always ends the freeze begun in
        /// OnFormDataAddBefore.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    // The error is shown rather than rethrown, so the finally block still runs and
                    // the form is not left frozen.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                throw;
            }           
            
        }

        /// <summary>
        /// Works like OnFormDataAddBefore, except that the document prepares the form through its
        /// before-update step.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)Enum.Parse(typeof(ObjectTypes), "219"));
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Reports the update result, reloads the form from the document, then writes to the form's
        /// "Load" user data source.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                    DataSource ds = TemporaryForm.DataSources;
                    UserDataSources uds = ds.UserDataSources;
                    try 
                    {
                        // If Item fails, for example because the form has no user data source with
                        // that id yet, the catch below adds one.
                        UserDataSource userDataSource = uds.Item("Load");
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
                        // The new source is a short number of length 5, which holds the value set
                        // next.
                        UserDataSource userDataSource = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        // The collection wrappers are released whichever branch ran, so no COM
                        // references are left behind.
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
                    // Ends the freeze begun in OnFormDataUpdateBefore, even if the reload or the
                    // data source step failed.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                throw;
            }
           

        }

        /// <summary>
        /// Fills the document from the form and cancels the delete when CanDelete returns false or
        /// loading throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {                
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)Enum.Parse(typeof(ObjectTypes), "219"));
                // Records whether the delete was stopped, which decides who releases the form.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        // ErrorDescription carries the reason CanDelete refused, and it is shown
                        // as the cancel message.
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }
                }
                catch ( System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    // Unlike add and update, the freeze is lifted here in every case.
                    TemporaryForm.Freeze(false);
                    // On a cancel the form is released now; otherwise it is kept for
                    // OnFormDataDeleteAfter, which releases it.
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (System.Exception)
            {
                throw;
            }            
        }

        /// <summary>
        /// Reports the delete result to the document created in OnFormDataDeleteBefore and releases
        /// the stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch ( System.Exception ex )
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // The form is already unfrozen by the Before handler, so this second
                    // Freeze(false) comes before the release.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {

                throw;
            }
            
        }

        /// <summary>
        /// Uses local variables that hide the shared members, so a load neither needs nor changes
        /// the state of an add, update or delete pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IInspectionReading TemporaryUdo = UdoFactoryClass.CreateDocument("", (ObjectTypes)Enum.Parse(typeof(ObjectTypes), "219"));

                try
                {
                    form.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(form);
                    (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);

                    // Applies the control settings for the form using the document just loaded
                    // from it.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, TemporaryUdo);

                    // After loading, the form is put into OK mode so it shows no unsaved changes,
                    // but view mode is left as it is, since switching would make the form
                    // editable.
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

            }
            catch (Exception)
            {
                throw;
            }
           
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx equals the id also named in the
        /// EnableEvent attribute; all other forms are ignored.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
