/*
 * Handles the add, update, delete and load data events of inspection reading forms, moving data
 * between the UI form and an inspection reading document object built by UdoFactoryClass. Each
 * Before handler stores the current form and a new document object in the shared TemporaryForm and
 * TemporaryUdo members, freezes the form and loads the form's data into the object. The matching
 * After handler reuses those same members, passes the action's success flag to the object, then
 * unfreezes and releases the form. A Before handler must therefore run before its After
 * counterpart, and the object and form stay held between the two calls. Load events use local
 * variables only, so they leave the stored pair untouched.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {
        public InspectionReadingDataEventHandler()
        {
        }

        /// <summary>
        /// On success the form is left frozen and not released, because OnFormDataAddAfter
        /// unfreezes and releases it; on failure this handler does both itself and passes false
        /// with the error message to SetBubbleEvent.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in a member so OnFormDataAddAfter can reach the same form instance.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);

                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);

                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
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
                // Exceptions raised before the inner try, such as from reading CurrentForm or from
                // CreateDocument, reach the caller unchanged and with the form never frozen.
                throw;
            }
        }

        /// <summary>
        /// Depends on TemporaryUdo and TemporaryForm set by OnFormDataAddBefore; ActionSuccess lets
        /// the object respond to whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even when AfterAdd throws, so the form never stays frozen after an add that
                // reached this point.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Same sequence as the add path, but prepares the form through LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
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

        /// <summary>
        /// After the object reacts to the update it writes its data back to the form, then sets the
        /// "Load" user data source to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    // Any exception in this block, whether from looking up "Load" or from setting
                    // its value, moves control to the catch branch, which adds the source as a
                    // short number of size 5 and sets the same value.
                    var userDataSource = userDataSources.Item("Load");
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
                    var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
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
                    // The collection wrappers are released here whichever branch ran.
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

        /// <summary>
        /// Unlike add and update, the form is unfrozen here in every case, and it is released only
        /// when the delete is refused, so a delete that goes ahead keeps the form for
        /// OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // When the object refuses, its ErrorDescription becomes the message given to
                    // SetBubbleEvent.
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
                    // If not cancelled, the form is still needed by OnFormDataDeleteAfter, which
                    // releases it.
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
        /// Reuses the object and form stored by OnFormDataDeleteBefore and releases the form in its
        /// finally.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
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

        /// <summary>
        /// Builds its own form reference and document object, so a load never overwrites
        /// TemporaryForm or TemporaryUdo stored for a pending After handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                IInspectionReading InspectionReading = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                try
                {
                    form.Freeze(true);

                    (InspectionReading as UIUDOBean).LoadFromForm(form);
                    (InspectionReading as UIUDOBean).LoadToFormAfterLoad(form);

                    // Adjusts the form's controls from the data just loaded into the object.
                    API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, InspectionReading);
                    // A form in view mode keeps that mode; a form in any other mode is set to OK
                    // mode, so a freshly loaded record starts unmodified.
                    if (form.Mode!=SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                    
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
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
        /// Only forms whose FormTypeEx is "DORBEFEN_InspRead" are handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive and matches the string given in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
        }
    }
}
