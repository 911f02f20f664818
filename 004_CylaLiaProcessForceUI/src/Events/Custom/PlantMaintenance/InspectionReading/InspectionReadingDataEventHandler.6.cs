/*
 * Handles the SAP Business One form data events for forms of type "DORBEFEN_InspRead": before an
 * add, update or delete it builds an inspection reading document from the form, and the matching
 * after handler finishes the operation with ActionSuccess. The before and after handlers pass
 * their work through the shared TemporaryForm and TemporaryUdo fields, so each after handler
 * depends on the before handler of the same operation having filled them first. The load-after
 * handler uses only local variables and then sets the form mode. HandleEvent decides which forms
 * these handlers apply to.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using SAPbouiCOM;
using System;
using System.Runtime.CompilerServices;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{

    [EnableEvent("DORBEFEN_InspRead")]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {

        public InspectionReadingDataEventHandler()
        {
            
        }

        /// <summary>
        /// Stores the current form, creates a fresh document through the factory and copies the
        /// form into it, then lets the document write its pre-add values back. On success the form
        /// is left frozen and unreleased, because OnFormDataAddAfter unfreezes and releases it. If
        /// any of these steps throws, the form is unfrozen and released here, and the add is
        /// cancelled with the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;                
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PlantInspectionReading);
                
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);          
                }
                catch (Exception exc)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, exc.Message);                    
                }
                
            }
            catch (Exception)
            {
                // Exceptions from outside the inner try, such as document creation, go to the
                // caller unchanged.
                throw;
            }
            
        }

        /// <summary>
        /// Relies on the TemporaryUdo and TemporaryForm set in OnFormDataAddBefore. A failure in
        /// AfterAdd is registered and shown to the user, not rethrown.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);                    
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Runs on both paths, so the freeze set before the add always ends here.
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
        /// Works like the add-before handler, but the document applies its pre-update values with
        /// LoadToFormBeforeUpdate. On failure the form is released and the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;                
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PlantInspectionReading);
                
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);                    
                }
                catch (Exception exc)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, exc.Message);
                }
                
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Completes the update, reloads the form from the document, and then sets the form's
        /// "Load" user data source to "3". Errors are shown to the user, and the finally block
        /// always unfreezes and releases the shared form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    var dataSources = TemporaryForm.DataSources;
                    var userdataSources = dataSources.UserDataSources;
                    try
                    {
                        try
                        {
                            // The lookup is tried first. If it throws, the catch below creates the
                            // source as a short number of size 5 and sets the same value, so
                            // "Load" ends up as "3" either way.
                            var userDataSource = userdataSources.Item("Load");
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
                            var userDataSource = userdataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                userDataSource.ValueEx = "3";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSource);
                            }
                        }
                    }
                    finally
                    {
                        // Each COM wrapper taken in this block is released, including when setting
                        // the value throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userdataSources);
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
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Loads the form into a new document and asks CanDelete. A false result cancels the delete
        /// with the document's ErrorDescription, and an exception cancels it with its message. Both
        /// cases set cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;                
                TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PlantInspectionReading);
                
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }

                }
                catch (Exception exc)                
                {
                    SetBubbleEvent(false, exc.Message);
                    cancelled = true;
                }
                finally
                {
                    // The form is unfrozen on every path, but it is released only when the delete
                    // was cancelled. Otherwise it stays in TemporaryForm for OnFormDataDeleteAfter
                    // to release.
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
        /// Passes ActionSuccess to the document created in OnFormDataDeleteBefore. Errors are
        /// shown, not rethrown, and the form is always released afterwards.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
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
            catch (Exception)
            {
                throw;
            }
            
        }

        /// <summary>
        /// Uses only local variables, so it neither reads nor changes the shared fields. The local
        /// TemporaryUdo hides the field of the same name inside this method.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;                
                IInspectionReading TemporaryUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PlantInspectionReading);
                
                try
                {
                    form.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(form);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);                    
                    // Called after LoadToFormAfterLoad, so the controls are set up against values
                    // the document has already written into the form.
                    API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, TemporaryUdo);
                    // For example, a form in add or update mode is switched to OK mode here, while
                    // a form in view mode keeps that mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE )
                        form.Mode = BoFormMode.fm_OK_MODE;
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exact, case-sensitive comparison with the same form type given in the
                // EnableEvent attribute. Any other form type returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
            }
            catch (Exception)
            {
                throw;
            }
            
        }
    }
}
