/*
 * Handles the data events of the template checkpoint form, loading a template checkpoint document
 * from the form around add, update, delete and load. Each Before handler stores the form and a
 * newly created document in TemporaryForm and TemporaryUdo, freezes the form and lets the document
 * read or rewrite the form data. The matching After handler passes the action's success flag to
 * that same document, then unfreezes and releases the stored form. A Before handler that fails
 * cancels the action with the error text and releases the form itself, while loading uses locals
 * instead of the shared state.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Events.SapEventsDescriptions;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler() { }

        /// <summary>
        /// On success the form stays frozen and held in TemporaryForm, and OnFormDataAddAfter
        /// unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
         
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
            try
            {
                // Freezing first keeps the form from redrawing while the document reads it, writes
                // back prepared values and resets the controls.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                // Passing false cancels the add and shows the exception message, after the form
                // has already been unfrozen and released.
                SetBubbleEvent(false, ex.Message);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
       
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                // Errors here are only registered and displayed, not used to cancel anything, and
                // the finally block still unfreezes and releases the form.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // When the add goes ahead, the form taken from businessObjectInfo in the Before
                // handler is released here, after the After handler is done with it.
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works like the add handler, leaving the form frozen and stored for
        /// OnFormDataUpdateAfter, but it does not reset the controls.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
          
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
         
            }
            catch (System.Exception ex)
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
                SetBubbleEvent(false, ex.Message);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // After the document reloads its values into the form, the "Load" user data source
                // is set to "1". Each COM wrapper fetched along the way is released in the finally
                // blocks, innermost first.
                var dataSources = TemporaryForm.DataSources;
                var dataSourcesUserDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        var userDataSource = dataSourcesUserDataSources.Item("Load");
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    catch
                    {
                        // Any failure of Item is taken as the data source not existing yet, so it
                        // is added as a short number of size 5 and then set the same way.
                        var userDataSource = dataSourcesUserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(dataSourcesUserDataSources);
                    Memory.ReleaseComObject(dataSources);
                }

            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);

            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
            // Tracks whether the delete is stopped, so the form is released here only in that case
            // and otherwise stays stored for OnFormDataDeleteAfter. Unlike add and update, the
            // form is unfrozen in every case.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // A refusal from CanDelete cancels the delete with a translated message that
                // includes the document's Code.
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (System.Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
         
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form stored in OnFormDataDeleteBefore; the Before handler releases
                // it only when it cancels the delete.
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);

            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            // These locals shadow the shared fields, so a load does not overwrite a form or
            // document stored by a pending Before handler, and the form is released within this
            // method.
            Form TemporaryForm = businessObjectInfo.CurrentForm;
            ITemplateCheckpoint TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TemplateCheckpoint);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(TemporaryForm);
                // After the document writes to the form, any mode other than view mode is set to
                // OK mode, and view mode is left as it is.
                if(TemporaryForm.Mode!=BoFormMode.fm_VIEW_MODE)
                {
                    TemporaryForm.Mode = BoFormMode.fm_OK_MODE;

                }
                TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
            }
            catch (System.Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }  
        /// <summary>
        /// Only events whose FormTypeEx is exactly "DORBEFEN_TempCheck" are handled; every other
        /// form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
          return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }

}
