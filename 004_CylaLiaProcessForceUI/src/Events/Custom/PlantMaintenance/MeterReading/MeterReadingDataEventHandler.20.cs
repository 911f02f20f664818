/*
 * Handles data events for meter reading forms of type "DORBEFEN_MeterRead". Before an add, update
 * or delete, it creates a meter reading document through the factory, loads it from the form, and
 * lets it prepare the form or refuse the action. After the action, it passes the success flag back
 * to that same document. The form and document are kept in TemporaryForm and TemporaryUdo between
 * each Before and After handler, so every After handler depends on the matching Before handler
 * having run first. The load handler uses only local variables.
 */
using CylaLia.Core.Application;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MeterReading
{
   /// <summary>
   /// The same form type string is checked in HandleEvent, so the two must be changed together.
   /// </summary>
   [EnableEvent("DORBEFEN_MeterRead")]
    class MeterReadingDataEventHandler : ApplicationDataEvent
    {
       public MeterReadingDataEventHandler()
        {
            
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in the shared field so OnFormDataAddAfter can unfreeze and release this
                // form once the add finishes.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MeterReading);

                try
                {
                    //UDO Object Init
                    TemporaryForm.Freeze(true);

                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(TemporaryForm, true);                    
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                    // ...) receives the exception message. On success the form stays frozen until
                    // OnFormDataAddAfter.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
             
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Works on the document and form stored by OnFormDataAddBefore and passes ActionSuccess so
        /// the document can react to both outcomes.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {


                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);                    
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    
                 
                    // Runs whether or not AfterAdd throws, ending the freeze begun in
                    // OnFormDataAddBefore and releasing the form.
                    TemporaryForm.Freeze(false);                   
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);                    
                   
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Same pattern as the add pair, except the document prepares the form with
        /// LoadToFormBeforeUpdate and OnFormDataUpdateAfter finishes the work.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MeterReading);

                try
                {
                    //UDO Object Init
                    TemporaryForm.Freeze(true);
                    
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(TemporaryForm,true);                    
                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // As in the add handler, cleanup happens here only on failure. Otherwise
                    // OnFormDataUpdateAfter unfreezes and releases the form.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// After AfterUpdate, the document's values are written back into the form, and the user
        /// data source "Load" is then set to "3".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    var dataSources = TemporaryForm.DataSources;
                    var usersDataSource = dataSources.UserDataSources;
                    try
                    {
                        // Item throws when "Load" does not exist yet, and the catch below uses
                        // that to create it. For example, on the first update of a form Item
                        // fails, Add creates "Load" as a short number of size 5, and it is set to
                        // "3". Later updates find it and only set the value.
                        var sourceDataType = usersDataSource.Item("Load");
                        try
                        {
                            sourceDataType.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sourceDataType);
                        }

                    }
                    catch
                    {
                        var sourceDataType = usersDataSource.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            sourceDataType.ValueEx = "3";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(sourceDataType);
                        }
                    }
                    finally
                    {
                        // Releases the COM wrappers for the collections whichever branch ran.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(usersDataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                    
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezes and releases the form even if writing to the form or the data
                    // source failed.
                    TemporaryForm.Freeze(false);
                   
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);                    
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // As with add and update, these are stored for OnFormDataDeleteAfter.
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MeterReading);
                
                // Records whether the delete was refused. The finally block uses it to decide who
                // releases the form.
                bool cancelled = false;
                try
                {
                    //UDO Object Init
                    TemporaryForm.Freeze(true);

                    ((TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(TemporaryForm);

                    // The document decides whether deletion is allowed, and its ErrorDescription
                    // becomes the message passed to SetBubbleEvent.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);

                    }
                }
                catch (Exception ex)
                {
                // An exception while loading or checking is treated like a refusal.
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unlike the add and update handlers, the form is unfrozen here in every case.
                    // It is released only when the delete was refused, because otherwise
                    // OnFormDataDeleteAfter releases it.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    
                    // The form was already unfrozen in OnFormDataDeleteBefore, so this call
                    // repeats it before the release.
                    TemporaryForm.Freeze(false);
                  
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);                    
                   

                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Uses a local form and a fresh document rather than the shared fields, so it does not
        /// depend on any Before handler.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                
                CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.IMeterReading meter = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MeterReading);
                try
                {
                    form.Freeze(true);
                    ((meter as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                    ((meter as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormAfterLoad(form);

                    // After the document's values are loaded into the form, the form's controls
                    // are set up from the same document.
                    CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.MeterReading.UISetFormControls(form, meter);

                    // Any mode other than view mode is set to OK mode once loading is complete.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The form obtained here is released in this handler, unlike the add, update
                    // and delete pairs.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                   
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
      
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            // Returns true only for the meter reading form type, so events from other forms are
            // not handled by this class.
            result = businessObjectInfo.FormTypeEx == "DORBEFEN_MeterRead";

            return result;


        }
    }
}
